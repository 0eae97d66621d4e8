/*
 * Drives VTypeInfoExtractor directly. Each test opens a database either by DBC path or by a key in
 * COMdbLibModule.Databases, extracts signal, frame, environment variable or value table infos into
 * lists it supplies, and checks their names, IDs and values. Open sets the namespace mode and
 * IgnoreSpecialFrameTypes before OpenDBFile. TableDatabase and WithSignal build small databases in
 * memory for cases that a DBC file does not express. ExtractSignalInfos returns 0 when every name
 * is unique. In the duplicate case below it returns 1, and GetDuplicateSymbol then names the
 * symbol.
 */
using System.Collections.Generic;
using System.Linq;
using Vector.CANalyzer.TypeLibGenerator;
using Vector.COMdbLib;
using Xunit;

namespace TypeLibGenerator.Tests
{
    public class ExtractorTests
    {
        private readonly Messages mMessages = new Messages();

        public ExtractorTests()
        {
            // The new object is thrown away and only the constructor's effect counts: the
            // extractor never receives mMessages, yet its warnings are later found there.
            new GeneratorBase(mMessages);
        }

        /// <summary>
        /// The mode enum travels as an int, and special frame types are ignored unless a test
        /// clears the flag after opening; a missing or malformed file throws GeneratorException
        /// here.
        /// </summary>
        private static VTypeInfoExtractor Open(string openInfoString, NamespaceMode mode = NamespaceMode.NoNamespace)
        {
            var extractor = new VTypeInfoExtractor();
            extractor.SetNamespaceMode((int)mode);
            extractor.IgnoreSpecialFrameTypes = true;
            extractor.OpenDBFile(openInfoString, null);
            return extractor;
        }

        /// <summary>
        /// Without a frame list a throwaway one is filled. The assertion makes any duplicate-name
        /// result fail the calling test.
        /// </summary>
        private static List<DBEVOrSignalInfo> Signals(VTypeInfoExtractor extractor, List<DBFrameInfo> frames = null)
        {
            var signals = new List<DBEVOrSignalInfo>();
            Assert.Equal(0, extractor.ExtractSignalInfos(frames ?? new List<DBFrameInfo>(), signals));
            return signals;
        }

        /// <summary>
        /// The key serves as the network name and as the open-info string that Open later receives
        /// instead of a file path.
        /// </summary>
        private static IDatabase TableDatabase(string key, DatabaseFileType fileType, params IFrameOrPDU[] frames)
        {
            var network = new IDBNetwork { Name = key };
            foreach (IFrameOrPDU frame in frames)
            {
                network.FrameOrPDUs.Add(frame);
            }
            var database = new IDatabase { FileType = fileType, DBNetwork = network };
            COMdbLibModule.Databases[key] = database;
            return database;
        }

        /// <summary>
        /// Names the frame Msg plus the signal name, adds the sender node unless node is null (then
        /// TxNodes stays empty), and maps one 8-bit signal whose generated value table is VtSig_
        /// plus the signal name.
        /// </summary>
        private static T WithSignal<T>(T frame, string name, string node = "Node", RuntimeValueType type = RuntimeValueType.Integer) where T : IFrameOrPDU
        {
            frame.Name = "Msg" + name;
            if (node != null)
            {
                frame.TxNodes.Add(new INode { Name = node });
            }
            var signal = new Vector.COMdbLib.ISignal { Name = name, Bitcount = 8, ValueType = type };
            signal.TextualEncodingAccess.GeneratedValueTableName = "VtSig_" + name;
            frame.MappedSignals.Add(new IMappedSignal { Signal = signal });
            return frame;
        }

        [Fact]
        public void SignalNamesFollowTheNamespaceMode()
        {
            // EngineSpeed sits in message EngineData of node Engine in database Engine; in each
            // mode tested only Name changes, and the ID stays the same.
            string dbc = Support.CopyData("Engine.dbc");
            var expected = new Dictionary<NamespaceMode, string>
            {
                { NamespaceMode.NoNamespace, "EngineSpeed" },
                { NamespaceMode.OnlyMessageName, "EngineData.EngineSpeed" },
                { NamespaceMode.DatabaseAndNodeAndMessageName, "Engine.Engine.EngineData.EngineSpeed" },
            };
            foreach (KeyValuePair<NamespaceMode, string> mode in expected)
            {
                List<DBEVOrSignalInfo> signals = Signals(Open(dbc, mode.Key));
                Assert.Equal(mode.Value, signals[0].Name);
                Assert.Equal("signal://Engine/Engine/EngineData/EngineSpeed", signals[0].ID);
            }
            // without namespace, each signal of a node also stands under the node's name
            Assert.Contains("Gateway.Level", Signals(Open(dbc)).Select(signal => signal.Name));
        }

        [Fact]
        public void SameNamedSignalsAreQualifiedFurtherOrReported()
        {
            // Speed occurs in M1 and M2 sent by A and in M3 sent by B. The two in A need node and
            // message to differ, while B's copy only needs the node.
            string dbc = Support.WriteFile("Twice.dbc",
                "BU_: A B\nBO_ 1 M1: 8 A\n SG_ Speed : 0|8@1+ (1,0) [0|0] \"\" B\nBO_ 2 M2: 8 A\n SG_ Speed : 0|8@1+ (1,0) [0|0] \"\" B\n" +
                "BO_ 3 M3: 8 B\n SG_ Speed : 0|8@1+ (1,0) [0|0] \"\" A\n");
            Assert.Equal(new[] { "A.M1.Speed", "A.M2.Speed", "B.Speed" }, Signals(Open(dbc)).Select(signal => signal.Name).OrderBy(name => name));

            string sameMessages = Support.WriteFile("Same.dbc",
                "BU_: A\nBO_ 1 M: 8 A\n SG_ Speed : 0|8@1+ (1,0) [0|0] \"\" A\nBO_ 2 M: 8 A\n SG_ Speed : 0|8@1+ (1,0) [0|0] \"\" A\n");
            // Both messages are named M in node A, so both signals become A.M.Speed, and no
            // further qualifying tells them apart. A null frame list is accepted in this call.
            VTypeInfoExtractor extractor = Open(sameMessages, NamespaceMode.NodeAndMessageName);
            Assert.Equal(1, extractor.ExtractSignalInfos(null, new List<DBEVOrSignalInfo>()));
            Assert.Equal("A.M.Speed", extractor.GetDuplicateSymbol());
        }

        [Fact]
        public void ValueTablesKeepIdentifiersWithOneValue()
        {
            // Trace: the two Low entries for 0 collapse into one; Middle covers 1 to 5 and is
            // dropped; Very high is dropped; Twice maps to 7 and 8 and is dropped; Low 0 and High
            // 9 remain.
            ICANFrame frame = WithSignal(new ICANFrame(), "Level");
            ITextualEncodingSet encodings = frame.MappedSignals[0].Signal.TextualEncodingAccess.TextualEncodings;
            encodings.Add(new ITextualEncoding { Text = "Low", LowerBound = 0, UpperBound = 0 });
            encodings.Add(new ITextualEncoding { Text = "Low", LowerBound = 0, UpperBound = 0 });
            encodings.Add(new ITextualEncoding { Text = "Middle", LowerBound = 1, UpperBound = 5 });
            encodings.Add(new ITextualEncoding { Text = "Very high", LowerBound = 6, UpperBound = 6 });
            encodings.Add(new ITextualEncoding { Text = "Twice", LowerBound = 7, UpperBound = 7 });
            encodings.Add(new ITextualEncoding { Text = "Twice", LowerBound = 8, UpperBound = 8 });
            encodings.Add(new ITextualEncoding { Text = "High", LowerBound = 9, UpperBound = 9 });
            TableDatabase("ValueTables", DatabaseFileType.CanDBDatabaseFile, frame);

            // The table keeps the generated name VtSig_Level set on the signal.
            DBValueTableInfo valueTable = Signals(Open("ValueTables"))[0].ValueTable;
            Assert.Equal("VtSig_Level", valueTable.Name);
            Assert.Equal(new[] { "Low", "High" }, valueTable.EnumIdentifiers);
            Assert.Equal(new[] { 0, 9 }, valueTable.EnumValues);
        }

        [Fact]
        public void CANFramesCarryTheirSignalLayout()
        {
            var frames = new List<DBFrameInfo>();
            List<DBEVOrSignalInfo> signals = Signals(Open(Support.CopyData("Engine.dbc")), frames);

            // Frames come in database order under the Frames prefix and are filled by the same
            // call that extracts signals; each DLC, Diagnostics' 15 included, is passed through as
            // it stands.
            Assert.Equal(new[] { "Frames.EngineData", "Frames.GatewayStatus", "Frames.Diagnostics" }, frames.Select(frame => frame.Name));
            Assert.Equal(100, frames[0].frameID);
            Assert.Equal(8, frames[0].frameDLC);
            Assert.Equal(15, frames[2].frameDLC);
            DBFrameSignalInfo speed = frames[0].SignalInfos[0];
            // EngineSpeed: type 0, start bit 0, 16 bits, byte order 0, factor 0.1 and offset 0,
            // all read back in their own types.
            Assert.Equal(new object[] { "EngineSpeed", (ushort)0, (ushort)0, (ushort)16, (ushort)0, 0.1, 0.0 },
                new object[] { speed.Name, speed.SignalType, speed.StartBit, speed.BitCount, speed.ByteOrder, speed.Factor, speed.Offset });
            Assert.Equal(new ushort[] { 0, 1, 0, 4 }, frames[0].SignalInfos.Select(signal => signal.SignalType));
            Assert.Equal(-40.0, frames[0].SignalInfos[1].Offset);
            // the multiplexed signal has no fixed place in its frame; Mode is Motorola
            Assert.Equal(new[] { "Mode" }, frames[1].SignalInfos.Select(signal => signal.Name));
            Assert.Equal(1, frames[1].SignalInfos[0].ByteOrder);
            Assert.Contains("Level", signals.Select(signal => signal.Name));
        }

        [Fact]
        public void EnvironmentVariablesHaveTypesAndValueTables()
        {
            string dbc = Support.CopyData("Engine.dbc");
            var variables = new List<DBEVOrSignalInfo>();
            Assert.Equal(0, Open(dbc).ExtractEVInfos(variables));

            Assert.Equal(new[] { "EnvKey", "EnvBlob" }, variables.Select(variable => variable.Name));
            Assert.Equal(new[] { 3, 7 }, variables.Select(variable => variable.ValueType));
            Assert.Equal("envvar://EnvKey", variables[0].ID);
            Assert.Equal("VtEv_EnvKey", variables[0].ValueTable.Name);
            Assert.Equal(new[] { "Released", "Pressed" }, variables[0].ValueTable.EnumIdentifiers);

            variables.Clear();
            // OnlyDatabaseName prefixes each variable with the database name, so EnvKey becomes
            // Engine.EnvKey.
            Assert.Equal(0, Open(dbc, NamespaceMode.OnlyDatabaseName).ExtractEVInfos(variables));
            Assert.Equal("Engine.EnvKey", variables[0].Name);
        }

        [Fact]
        public void GlobalValueTablesMoveToValueTablesWhenTheirNameIsTaken()
        {
            // VtSig_Gear is the name the Gear signal's generated table takes, so the three global
            // tables of that name move: to ValueTables, to Net.ValueTables using the prefix passed
            // below, and to Net.Custom.ValueTables using the custom network name. OnOff keeps its
            // own name.
            string dbc = Support.WriteFile("Tables.dbc",
                "BO_ 1 M: 1 Vector__XXX\n SG_ Gear : 0|8@1+ (1,0) [0|0] \"\" Vector__XXX\n" +
                "VAL_TABLE_ VtSig_Gear 0 \"Neutral\" ;\nVAL_TABLE_ VtSig_Gear 0 \"N\" ;\nVAL_TABLE_ VtSig_Gear 0 \"N\" ;\nVAL_TABLE_ OnOff 1 \"On\" 0 \"Off\" ;\n");
            VTypeInfoExtractor extractor = Open(dbc);
            extractor.SetCustomDBNetworkName("Custom");
            // Signals runs before the value tables are extracted; the test expects the signal's
            // table name to be taken by then.
            Signals(extractor);
            var tables = new List<DBValueTableInfo>();
            Assert.Equal(0, extractor.ExtractValueTableInfos(tables, "Net"));

            Assert.Equal(new[] { "ValueTables.VtSig_Gear", "Net.ValueTables.VtSig_Gear", "Net.Custom.ValueTables.VtSig_Gear", "OnOff" }, tables.Select(table => table.Name));
            // OnOff keeps the DBC order of its values, 1 before 0.
            Assert.Equal(new[] { 1, 0 }, tables[3].EnumValues);
        }

        [Fact]
        public void UnreadableDatabasesRaiseGeneratorException()
        {
            string missing = System.IO.Path.Combine(Support.NewFolder(), "Missing.dbc");
            Assert.Contains("File not found", Assert.Throws<GeneratorException>(() => Open(missing)).Message);

            string malformed = Support.WriteFile("Bad.dbc", "BU_: A\nBO_ x M: 8 A\n");
            Assert.Contains("line 2", Assert.Throws<GeneratorException>(() => Open(malformed)).Message);
        }

        [Fact]
        public void StringSignalsAreWarnedAndLeftOut()
        {
            // A signal of value type String is warned about by name and not extracted.
            TableDatabase("Strings", DatabaseFileType.CanDBDatabaseFile, WithSignal(new ICANFrame(), "Text", "Node", RuntimeValueType.String));

            Assert.Empty(Signals(Open("Strings")));
            Assert.Contains(mMessages.Warnings, warning => warning.Contains("Text"));
        }

        [Fact]
        public void IgnoreSpecialFrameTypesLeavesOutFlexRayFramesOfKMatrixDatabases()
        {
            // The MultipleReceiver frame and the Unused PDU without a sender are left out, while
            // the SingleReceiver frame and the Unused PDU with a sender stay. Names holding a dot
            // are the node-qualified copies, so they are filtered out.
            TableDatabase("KMatrix", DatabaseFileType.KMatrixDatabaseFile,
                WithSignal(new IFlexRayFrame { ServiceType = FlexRayServiceType.SingleReceiver }, "Single"),
                WithSignal(new IFlexRayFrame { ServiceType = FlexRayServiceType.MultipleReceiver }, "Multiple"),
                WithSignal(new IFlexRayPDU { ServiceType = FlexRayServiceType.Unused }, "UnusedSent"),
                WithSignal(new IFlexRayPDU { ServiceType = FlexRayServiceType.Unused }, "UnusedUnsent", null));

            Assert.Equal(new[] { "Single", "UnusedSent" }, Signals(Open("KMatrix")).Select(signal => signal.Name).Where(name => !name.Contains(".")));

            VTypeInfoExtractor extractor = Open("KMatrix");
            // With the flag cleared after opening, all four signals are extracted.
            extractor.IgnoreSpecialFrameTypes = false;
            Assert.Equal(4, Signals(extractor).Count(signal => !signal.Name.Contains(".")));
        }
    }
}
