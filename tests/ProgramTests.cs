/*
 * Runs Program.Main with real argument arrays and checks its exit codes: 0 when a command writes
 * its library, 1 when the input file is missing, and 2 for a bad option or too few arguments.
 */
using System.IO;
using Vector.CANalyzer.TypeLibGenerator;
using Xunit;

namespace TypeLibGenerator.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void EachCommandWritesItsLibrary()
        {
            string database = Support.CopyData("Engine.dbc");
            // The library is expected beside the database, with only the extension changed to
            // .dll.
            Assert.Equal(0, Program.Main(new[] { "GenerateTypeLibraries", "-namespace:OnlyMessageName", database }));
            Assert.True(File.Exists(Path.ChangeExtension(database, ".dll")));

            string library = Path.Combine(Support.NewFolder(), "Capl.dll");
            Assert.Equal(0, Program.Main(new[] { "GenerateCAPLTypeLibrary", library, Support.CopyData("TestLib.xml") }));
            Assert.True(File.Exists(library));
        }

        [Fact]
        public void FailureAndWrongArgumentsEndWithTheirExitCodes()
        {
            // A fresh empty folder guarantees this file does not exist.
            Assert.Equal(1, Program.Main(new[] { "GenerateTypeLibraries", Path.Combine(Support.NewFolder(), "Missing.dbc") }));
            Assert.Equal(2, Program.Main(new[] { "GenerateTypeLibraries", "-namespace:99", "Engine.dbc" }));
            Assert.Equal(2, Program.Main(new[] { "GenerateCAPLTypeLibrary", "Only.dll" }));
            Assert.Equal(2, Program.Main(new string[0]));
        }
    }
}
