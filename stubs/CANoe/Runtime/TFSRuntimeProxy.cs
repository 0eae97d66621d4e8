// Stand-in for CANoe's runtime: the entry that the generated CaplHelper calls to run a CAPL
// function. It records the call and answers with the value a test set. CANoe is not rebuilt.
namespace Vector.CANoe.TFS.Internal
{
    /// <summary>
    /// Passes calls of CAPL functions to the runtime.
    /// </summary>
    public static class TFSRuntimeProxy
    {
        /// <summary>
        /// The answer of the next calls; only a test sets it.
        /// </summary>
        public static object Answer { get; set; }

        public static int LastFunctionType { get; private set; }

        public static string LastLibrary { get; private set; }

        public static string LastFunctionName { get; private set; }

        public static object[] LastArguments { get; private set; }

        /// <summary>
        /// Calls a CAPL function of a library.
        /// </summary>
        /// <param name="functionType">The CaplFunctionType of the function.</param>
        /// <param name="library">The CAPL library.</param>
        /// <param name="functionName">The function.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The function's return value.</returns>
        public static object CallCaplFunction(int functionType, string library, string functionName, object[] arguments)
        {
            LastFunctionType = functionType;
            LastLibrary = library;
            LastFunctionName = functionName;
            LastArguments = arguments;
            // Until a test sets Answer, every call returns null, whatever function is named.
            return Answer;
        }
    }
}
