namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Globalization;

    using Vector.CANoe.TFS.Internal;

    /// <summary>
    /// The inbuilt helper of the generated CAPL libraries: AssemblyGenerator.FinishGeneration writes
    /// this source out and compiles it with them. The wrappers pass their calls through it to the runtime.
    /// </summary>
    internal static class CaplHelper
    {
        /// <summary>
        /// Calls a CAPL function without return value.
        /// </summary>
        internal static void Call(int functionType, string library, string functionName, object[] arguments)
        {
            TFSRuntimeProxy.CallCaplFunction(functionType, library, functionName, arguments);
        }

        /// <summary>
        /// Calls a CAPL function and turns its answer into the declared return type.
        /// </summary>
        internal static T Call<T>(int functionType, string library, string functionName, object[] arguments)
        {
            object answer = TFSRuntimeProxy.CallCaplFunction(functionType, library, functionName, arguments);
            if (typeof(T).IsEnum)
            {
                return (T)Enum.ToObject(typeof(T), answer);
            }
            return (T)Convert.ChangeType(answer, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
