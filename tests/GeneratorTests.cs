/*
 * Runs Generator.GenerateTypeLibraries end to end on DBC files and inspects the produced assembly
 * through reflection. The checks cover signal classes, frame classes with nested signal layout
 * constants, and enums for value tables and environment variables. GenerateLibrary sets the
 * namespace mode on a given or new generator, requires LibrariesGenerated, and loads the DLL
 * written next to the database. Further tests check that regeneration is skipped unless forced,
 * that network modes put the network name first, and that generation stops on an invalid name or
 * on cancellation from ProgressChanged.
 */
using System;
using System.IO;
using System.Reflection;
using Vector.CANalyzer.TypeLibGenerator;
using Xunit;
using Runtime = Vector.CANoe.Runtime;

namespace TypeLibGenerator.Tests
{
    public class GeneratorTests
    {
        private readonly Messages mMessages = new Messages();

        /// <summary>
        /// channelMask is the channel the database is assigned to; the network test passes bit 31
        /// so that it matches the channel given to AddNetworkInfo.
        /// </summary>
        private Assembly GenerateLibrary(string database, NamespaceMode mode, Generator generator = null, long channelMask = 1)
        {
            generator = generator ?? new Generator(mMessages);
            generator.NamespaceMode = mode;
            Assert.Equal(GenerationResult.LibrariesGenerated, generator.GenerateTypeLibraries(new[] { Support.Database(database, channelMask) }));
            return Support.Load(Path.ChangeExtension(database, ".dll"));
        }

        [Fact]
        public void DatabaseLibraryHoldsSignalsFramesAndValueTables()
        {
            string database = Support.CopyData("Engine.dbc");
            Assembly library = GenerateLibrary(database, NamespaceMode.OnlyMessageName);
            // A .dll.gen file is written next to the DLL.
            Assert.True(File.Exists(Path.ChangeExtension(database, ".dll.gen")));

            var speed = (Runtime.Internal.Signal)Activator.CreateInstance(library.GetType("EngineData.EngineSpeed"));
            Assert.Equal("signal://Engine/Engine/EngineData/EngineSpeed", speed.SignalInterface);
            Assert.Equal(0, speed.ValueType);
            Assert.Equal(4, ((Runtime.Internal.Signal)Activator.CreateInstance(library.GetType("EngineData.Torque"))).ValueType);

            Type frame = library.GetType("Frames.EngineData");
            // The constants keep their own types: ID as int, DLC as byte, StartBit, BitCount and
            // ByteOrder as ushort, and Offset as double.
            Assert.Equal(100, Support.Constant(frame, "ID"));
            Assert.Equal((byte)8, Support.Constant(frame, "DLC"));
            Type temperature = frame.GetNestedType("EngineTemp");
            Assert.Equal((ushort)16, Support.Constant(temperature, "StartBit"));
            Assert.Equal((ushort)8, Support.Constant(temperature, "BitCount"));
            Assert.Equal(-40.0, Support.Constant(temperature, "Offset"));
            Assert.Equal((ushort)1, Support.Constant(library.GetType("Frames.GatewayStatus").GetNestedType("Mode"), "ByteOrder"));

            // Enum members keep the table's order, and OnOff's On keeps its value 1.
            Assert.Equal(new[] { "Neutral", "First", "Second" }, Enum.GetNames(library.GetType("VtSig_Gear")));
            Assert.Equal(1, (int)Enum.Parse(library.GetType("OnOff"), "On"));

            var generator = new Generator(mMessages) { NamespaceMode = NamespaceMode.OnlyMessageName };
            // The same database with the same mode again gives NoGenerationNeeded, and
            // ForceGeneration makes it generate anyway.
            Assert.Equal(GenerationResult.NoGenerationNeeded, generator.GenerateTypeLibraries(new[] { Support.Database(database) }));
            generator.ForceGeneration = true;
            Assert.Equal(GenerationResult.LibrariesGenerated, generator.GenerateTypeLibraries(new[] { Support.Database(database) }));
        }

        [Fact]
        public void EnvironmentVariablesAreGeneratedWhereTheGeneratorHasThem()
        {
            // An EVGenerator is passed in so that environment variables go into the library.
            Assembly library = GenerateLibrary(Support.CopyData("Engine.dbc"), NamespaceMode.NoNamespace, new EVGenerator(mMessages));

            var key = (Runtime.EnvironmentVariable)Activator.CreateInstance(library.GetType("EnvKey"));
            Assert.Equal("envvar://EnvKey", key.SignalInterface);
            Assert.Equal(3, key.ValueType);
            Assert.Equal(new[] { "Released", "Pressed" }, Enum.GetNames(library.GetType("VtEv_EnvKey")));
        }

        [Fact]
        public void NetworkModesPutTheNetworkFirst()
        {
            // the last channel: a new network name there generates the library again
            string database = Support.CopyData("Engine.dbc");
            foreach (string network in new[] { "Powertrain", "Body" })
            {
                // Each pass uses a new Generator, so only the network name differs between the two
                // generations.
                var generator = new Generator(mMessages);
                generator.AddNetworkInfo(new AppChannel { BusType = BusType.CAN, ChannelMask = 1L << 31 }, network, network);
                Assembly library = GenerateLibrary(database, NamespaceMode.NetworkAndMessageName, generator, 1L << 31);

                Assert.NotNull(library.GetType(network + ".EngineData.EngineSpeed"));
                Assert.NotNull(library.GetType(network + ".Frames.EngineData"));
            }
        }

        [Fact]
        public void InvalidNamesAndCancelingStopTheGeneration()
        {
            // A signal named class, a C# keyword, stops generation with a
            // GenerationParserException whose logged error names it. Afterwards the folder holds
            // only the database, with no DLL and no .gen file.
            string database = Support.WriteFile("Keyword.dbc", "BO_ 1 M: 1 Vector__XXX\n SG_ class : 0|8@1+ (1,0) [0|0] \"\" Vector__XXX\n");
            Assert.Throws<GenerationParserException>(() => new Generator(mMessages).GenerateTypeLibraries(new[] { Support.Database(database) }));
            Assert.Contains(mMessages.Errors, error => error.Contains("class"));
            Assert.False(File.Exists(Path.ChangeExtension(database, ".dll")));
            Assert.Equal(new[] { database }, Directory.GetFiles(Path.GetDirectoryName(database)));

            var generator = new Generator(mMessages);
            // Cancel is set once a report shows progress above 0, and the run returns Canceled.
            generator.ProgressChanged += (sender, e) => e.Cancel = e.Progress > 0;
            Assert.Equal(GenerationResult.Canceled, generator.GenerateTypeLibraries(new[] { Support.Database(Support.CopyData("Engine.dbc")) }));
        }
    }
}
