/*
 * Tests CAPL type library generation from XML export files: each test builds an assembly with
 * Generator.GenerateCAPLTypeLibrary, loads it and calls its static wrapper methods through
 * reflection. TFSRuntimeProxy stands in for the runtime that the wrappers call. A test sets its
 * static Answer before a call and reads its Last* properties afterwards. Those values carry over
 * from one call to the next, so each assertion has to follow the call it checks. Errors and
 * warnings from generation collect in the Messages instance, which a test reads after a failed or
 * partial generation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Vector.CANalyzer.TypeLibGenerator;
using Vector.CANoe.TFS.Internal;
using Xunit;

namespace TypeLibGenerator.Tests
{
    public class CaplTests
    {
        /// <summary>
        /// Both Generator constructions in this class receive this instance, so the errors and
        /// warnings of every generation in a test collect here.
        /// </summary>
        private readonly Messages mMessages = new Messages();

        /// <summary>
        /// The export file is paired with its file name without extension: TestLib.xml gives
        /// TestLib, which names the generated types (TestLib.Functions) and is the library name the
        /// runtime receives.
        /// </summary>
        private Assembly GenerateLibrary(string exportFile, CaplFunctionsSet functionsSet = CaplFunctionsSet.TestModule)
        {
            string output = Path.Combine(Support.NewFolder(), "Capl.dll");
            new Generator(mMessages).GenerateCAPLTypeLibrary(
                new[] { new KeyValuePair<string, string>(exportFile, Path.GetFileNameWithoutExtension(exportFile)) }, output, functionsSet, false);
            return Support.Load(output);
        }

        /// <summary>
        /// Invokes a public static method with a null target. A wrong type or method name ends in a
        /// NullReferenceException. An exception thrown inside the wrapper arrives wrapped in a
        /// TargetInvocationException.
        /// </summary>
        private static object Call(Assembly library, string type, string function, params object[] arguments)
        {
            return library.GetType(type).GetMethod(function).Invoke(null, arguments);
        }

        [Fact]
        public void WrappersReachTheRuntimeWithTheirArguments()
        {
            // The Engine database library is generated first, so that a wrapper parameter can
            // receive an instance of its EngineSpeed signal class.
            string database = Support.CopyData("Engine.dbc");
            new Generator(mMessages).GenerateTypeLibraries(new[] { Support.Database(database) });
            object speed = Activator.CreateInstance(Support.Load(Path.ChangeExtension(database, ".dll")).GetType("EngineSpeed"));
            Assembly library = GenerateLibrary(Support.CopyData("TestLib.xml"));
            Type color = library.GetType("CaplEnums.TestLib.Color");
            Assert.Equal(typeof(int), Enum.GetUnderlyingType(color));

            // The proxy returns the integer 2, and Compute hands it back as a member of the
            // generated Color enum, here Green.
            TFSRuntimeProxy.Answer = 2;
            var payload = new byte[] { 1, 2 };
            object result = Call(library, "TestLib.Functions", "Compute", Enum.Parse(color, "Red"), speed, payload);
            Assert.Equal(Enum.Parse(color, "Green"), result);
            // The runtime is told the function kind as an int, the library name taken from the
            // export file, and the function name.
            Assert.Equal(new object[] { (int)CaplFunctionType.kFunction, "TestLib", "Compute" },
                new object[] { TFSRuntimeProxy.LastFunctionType, TFSRuntimeProxy.LastLibrary, TFSRuntimeProxy.LastFunctionName });
            // The arguments reach the runtime in order: the enum value as it is, the signal object
            // as its signal URI string, and the byte array with the same contents.
            Assert.Equal(new object[] { Enum.Parse(color, "Red"), "signal://Engine/Engine/EngineData/EngineSpeed", payload }, TFSRuntimeProxy.LastArguments);

            // Here the runtime answers with the text 1.5, and Scale returns it as its double
            // result 1.5.
            TFSRuntimeProxy.Answer = "1.5";
            Assert.Equal(1.5, Call(library, "TestLib.Functions", "Scale", (short)3));

            // Test cases and test functions are published on classes of their own and are reported
            // with their own function kinds; CheckEngine's argument list holds only the 7.
            Call(library, "TestLib.TestCases", "CheckEngine", 7);
            Assert.Equal((int)CaplFunctionType.kTestcase, TFSRuntimeProxy.LastFunctionType);
            Assert.Equal(new object[] { 7 }, TFSRuntimeProxy.LastArguments);
            Call(library, "TestLib.TestFunctions", "WaitFor", 5u);
            Assert.Equal((int)CaplFunctionType.kTestfunction, TFSRuntimeProxy.LastFunctionType);
        }

        [Fact]
        public void TestSequencesOnlyForTestUnits()
        {
            string exportFile = Support.CopyData("TestLib.xml");
            // With the default TestModule set, no TestSequences class is generated at all; with
            // TestUnit the class exists and RunAll reports kTestSequence.
            Assert.Null(GenerateLibrary(exportFile).GetType("TestLib.TestSequences"));

            Call(GenerateLibrary(exportFile, CaplFunctionsSet.TestUnit), "TestLib.TestSequences", "RunAll");
            Assert.Equal((int)CaplFunctionType.kTestSequence, TFSRuntimeProxy.LastFunctionType);
        }

        [Fact]
        public void InvalidExportFilesStopTheGeneration()
        {
            // An export file named my-lib stops generation with a GenerationParserException, and
            // the logged error names the library.
            string invalidNamespace = Support.WriteFile("my-lib.xml", "<tclibrary><function name=\"f\" /></tclibrary>");
            Assert.Throws<GenerationParserException>(() => GenerateLibrary(invalidNamespace));
            Assert.Contains(mMessages.Errors, error => error.Contains("my-lib"));

            string unnamed = Support.WriteFile("Unnamed.xml", "<tclibrary><function /></tclibrary>");
            // A function element without a name fails while the export file is parsed, and the
            // resulting GeneratorException message mentions Parsing.
            Assert.Contains("Parsing", Assert.Throws<GeneratorException>(() => GenerateLibrary(unnamed)).Message);

            // The first element converts to the long integral type, but raw_value x cannot, so the
            // failure comes from the second element.
            string badValue = Support.WriteFile("BadValue.xml",
                "<tclibrary><enumeration name=\"E\" integral_type=\"long\"><element raw_value=\"0\">A</element><element raw_value=\"x\" /></enumeration></tclibrary>");
            Assert.Contains("can not be converted", Assert.Throws<GeneratorException>(() => GenerateLibrary(badValue)).Message);
        }

        [Fact]
        public void FunctionsWithUnsupportedParametersAreLeftOut()
        {
            // Set is left out of Vars.Functions because of its sysvar Struct parameter, and a
            // warning names that type. The class itself is still generated, so GetType returns it.
            string exportFile = Support.WriteFile("Vars.xml", "<tclibrary><function name=\"Set\"><parameter name=\"a\" type=\"long\" />" +
                "<parameter name=\"v\" type=\"sysvar Struct\" /></function><function name=\"Get\" /></tclibrary>");
            Assert.Null(GenerateLibrary(exportFile).GetType("Vars.Functions").GetMethod("Set"));
            Assert.Contains(mMessages.Warnings, warning => warning.Contains("sysvar Struct"));
        }
    }
}
