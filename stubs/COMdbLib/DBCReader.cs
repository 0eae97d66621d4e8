// Replacement for Vector's COMdbLib: reads a CAN database in the DBC format into the objects of
// Objects.cs, with the statements that the type library generator needs.
namespace Vector.COMdbLib
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    internal static class DBCReader
    {
        private const string IndependentSignalsMessage = "VECTOR__INDEPENDENT_SIG_MSG";
        private const string NoNode = "Vector__XXX";

        private static readonly Regex sMessage = new Regex(@"^BO_\s+(\d+)\s+(\w+)\s*:\s*(\d+)\s+(\w+)$");
        private static readonly Regex sSignal = new Regex(@"^SG_\s+(\w+)\s*(M|m\d+M?)?\s*:\s*(\d+)\|(\d+)@([01])([+-])\s*\(([^,()]+),([^,()]+)\)");
        private static readonly Regex sTransmitters = new Regex(@"^BO_TX_BU_\s+(\d+)\s*:([^;]*);$");
        private static readonly Regex sSignalType = new Regex(@"^SIG_VALTYPE_\s+(\d+)\s+(\w+)\s*:?\s*([012])\s*;$");
        private static readonly Regex sValues = new Regex(@"^VAL_\s+(?:(\d+)\s+)?(\w+)((?:\s+-?\d+\s+""[^""]*"")*)\s*;$");
        private static readonly Regex sValueTable = new Regex(@"^VAL_TABLE_\s+(\w+)((?:\s+-?\d+\s+""[^""]*"")*)\s*;$");
        private static readonly Regex sValue = new Regex(@"(-?\d+)\s+""([^""]*)""");
        private static readonly Regex sEnvVar = new Regex(@"^EV_\s+(\w+)\s*:\s*([012])\s*\[[^\]]*\]\s*""[^""]*""\s*\S+\s+\d+\s+DUMMY_NODE_VECTOR([0-9A-Fa-f]+)");
        private static readonly Regex sDBName = new Regex(@"^BA_\s+""DBName""\s+""([^""]*)""\s*;$");

        /// <summary>
        /// Reads a DBC file. Where it can't, the database's error string says why.
        /// </summary>
        public static OpenDatabaseResult Read(string fileName, out IDatabase database)
        {
            database = new IDatabase();
            string text;
            try
            {
                text = File.ReadAllText(fileName);
            }
            catch (Exception exception) when (exception is FileNotFoundException || exception is DirectoryNotFoundException)
            {
                database.Error = "File not found: " + fileName;
                return OpenDatabaseResult.FileNotFound;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is ArgumentException || exception is NotSupportedException)
            {
                database.Error = exception.Message;
                return OpenDatabaseResult.ReadError;
            }

            try
            {
                Parse(text, Path.GetFileNameWithoutExtension(fileName), database);
            }
            catch (Exception exception) when (exception is FormatException || exception is OverflowException)
            {
                database.Error = fileName + ": " + exception.Message;
                return OpenDatabaseResult.SyntaxError;
            }
            return OpenDatabaseResult.Ok;
        }

        private static void Parse(string text, string defaultName, IDatabase database)
        {
            var network = new IDBNetwork { Name = defaultName };
            database.DBNetwork = network;

            var nodes = new Dictionary<string, INode>();
            var frames = new Dictionary<string, IFrameOrPDU>();
            var signals = new Dictionary<string, ISignal>();
            var envVars = new Dictionary<string, IEnvVar>();
            var multiplexors = new Dictionary<IFrameOrPDU, ISignal>();
            var multiplexed = new List<KeyValuePair<IMappedSignal, IFrameOrPDU>>();
            IFrameOrPDU frame = null;

            foreach (KeyValuePair<int, string> statement in SplitStatements(text))
            {
                string line = statement.Value.Trim();
                string keyword = line.Split(' ', '\t', ':')[0];
                if (line == keyword)
                {
                    // a name in the NS_ list, or an empty line
                    continue;
                }
                Match match = null;
                // Only the keywords below are read; other DBC statements, such as CM_ comments,
                // BA_DEF_ attribute definitions or SG_MUL_VAL_ extended multiplexing, fall out of
                // the switch and are dropped without error.
                switch (keyword)
                {
                    case "BU_":
                        foreach (string name in line.Substring(line.IndexOf(':') + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            GetNode(nodes, name);
                        }
                        continue;
                    case "BO_":
                        match = Expect(sMessage, line, statement.Key);
                        frame = new ICANFrame
                        {
                            ID = uint.Parse(match.Groups[1].Value),
                            Name = match.Groups[2].Value,
                            DLC = ushort.Parse(match.Groups[3].Value),
                            IsHelperMessageVectorIndependentSigMsg = match.Groups[2].Value == IndependentSignalsMessage
                        };
                        if (match.Groups[4].Value != NoNode)
                        {
                            frame.TxNodes.Add(GetNode(nodes, match.Groups[4].Value));
                        }
                        frames[match.Groups[1].Value] = frame;
                        network.FrameOrPDUs.Add(frame);
                        continue;
                    case "SG_":
                        match = Expect(sSignal, line, statement.Key);
                        if (frame == null)
                        {
                            throw new FormatException("line " + statement.Key + ": signal outside a message");
                        }
                        var signal = new ISignal
                        {
                            Name = match.Groups[1].Value,
                            Bitcount = uint.Parse(match.Groups[4].Value),
                            IsSigned = match.Groups[6].Value == "-",
                            Factor = ParseDouble(match.Groups[7].Value, statement.Key),
                            Offset = ParseDouble(match.Groups[8].Value, statement.Key)
                        };
                        signal.TextualEncodingAccess.GeneratedValueTableName = "VtSig_" + signal.Name;
                        var mappedSignal = new IMappedSignal
                        {
                            Signal = signal,
                            Startbit = uint.Parse(match.Groups[3].Value),
                            IsMotorola = match.Groups[5].Value == "0"
                        };
                        string multiplexing = match.Groups[2].Value;
                        if (multiplexing.EndsWith("M"))
                        {
                            multiplexors[frame] = signal;
                        }
                        // In the DBC format a multiplexed signal carries its switch value, as in
                        // m3 for a signal sent when the multiplexor reads 3; here that value is
                        // matched but not kept, and the signal only gets linked to its frame's
                        // multiplexor.
                        if (multiplexing.StartsWith("m"))
                        {
                            multiplexed.Add(new KeyValuePair<IMappedSignal, IFrameOrPDU>(mappedSignal, frame));
                        }
                        frame.MappedSignals.Add(mappedSignal);
                        signals[frame.ID + " " + signal.Name] = signal;
                        continue;
                    case "BO_TX_BU_":
                        match = Expect(sTransmitters, line, statement.Key);
                        IFrameOrPDU txFrame = Find(frames, match.Groups[1].Value, statement.Key);
                        foreach (string name in match.Groups[2].Value.Split(new[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            INode node = GetNode(nodes, name);
                            if (!txFrame.TxNodes.Contains(node))
                            {
                                txFrame.TxNodes.Add(node);
                            }
                        }
                        continue;
                    case "SIG_VALTYPE_":
                        match = Expect(sSignalType, line, statement.Key);
                        ISignal typedSignal = Find(signals, match.Groups[1].Value + " " + match.Groups[2].Value, statement.Key);
                        typedSignal.ValueType = match.Groups[3].Value == "1" ? RuntimeValueType.Float : match.Groups[3].Value == "2" ? RuntimeValueType.Real : RuntimeValueType.Integer;
                        continue;
                    case "VAL_":
                        match = Expect(sValues, line, statement.Key);
                        ITextualEncodingAccess access = match.Groups[1].Success
                            ? Find(signals, match.Groups[1].Value + " " + match.Groups[2].Value, statement.Key).TextualEncodingAccess
                            : Find(envVars, match.Groups[2].Value, statement.Key).TextualEncodingAccess;
                        AddValues(access, match.Groups[3].Value);
                        continue;
                    case "VAL_TABLE_":
                        match = Expect(sValueTable, line, statement.Key);
                        var valueTable = new IGlobalValueTable { Name = match.Groups[1].Value };
                        AddValues(valueTable.TextualEncodingAccess, match.Groups[2].Value);
                        database.GlobalValueTables.Add(valueTable);
                        continue;
                    case "EV_":
                        match = Expect(sEnvVar, line, statement.Key);
                        var envVar = new IEnvVar { Name = match.Groups[1].Value };
                        envVar.TextualEncodingAccess.GeneratedValueTableName = "VtEv_" + envVar.Name;
                        if ((int.Parse(match.Groups[3].Value, NumberStyles.HexNumber) & 0x8000) != 0)
                        {
                            envVar.DataType = EnvVarDataType.Data;
                        }
                        else
                        {
                            envVar.DataType = match.Groups[2].Value == "0" ? EnvVarDataType.Integer : match.Groups[2].Value == "1" ? EnvVarDataType.Real : EnvVarDataType.String;
                        }
                        envVars[envVar.Name] = envVar;
                        database.EnvVars.Add(envVar);
                        continue;
                    case "BA_":
                        // Of the BA_ attribute assignments only the network's DBName is taken; any
                        // other BA_ line is skipped, and unlike the statements above, a line that
                        // fails the pattern raises no FormatException.
                        match = sDBName.Match(line);
                        if (match.Success)
                        {
                            network.Name = match.Groups[1].Value;
                        }
                        continue;
                }
            }

            foreach (KeyValuePair<IMappedSignal, IFrameOrPDU> entry in multiplexed)
            {
                ISignal multiplexor;
                if (!multiplexors.TryGetValue(entry.Value, out multiplexor))
                {
                    throw new FormatException("message " + entry.Value.Name + ": multiplexed signal " + entry.Key.Signal.Name + " without multiplexor");
                }
                entry.Key.Multiplexor = multiplexor;
            }
        }

        /// <summary>
        /// Splits the text into its lines, with their line numbers; a quoted string may span lines.
        /// </summary>
        private static IEnumerable<KeyValuePair<int, string>> SplitStatements(string text)
        {
            var current = new StringBuilder();
            bool quoted = false;
            int lineNumber = 1;
            int startLine = 1;
            foreach (char c in text)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                }
                if (c == '\n')
                {
                    lineNumber++;
                }
                if ((c == '\n' || c == '\r') && !quoted)
                {
                    yield return new KeyValuePair<int, string>(startLine, current.ToString());
                    current.Clear();
                    startLine = lineNumber;
                }
                else
                {
                    current.Append(c);
                }
            }
            yield return new KeyValuePair<int, string>(startLine, current.ToString());
        }

        private static Match Expect(Regex regex, string line, int lineNumber)
        {
            Match match = regex.Match(line);
            if (!match.Success)
            {
                throw new FormatException("line " + lineNumber + ": malformed statement: " + line);
            }
            return match;
        }

        private static T Find<T>(Dictionary<string, T> objects, string key, int lineNumber)
        {
            T found;
            if (!objects.TryGetValue(key, out found))
            {
                throw new FormatException("line " + lineNumber + ": unknown object " + key);
            }
            return found;
        }

        private static double ParseDouble(string value, int lineNumber)
        {
            double result;
            if (!double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                throw new FormatException("line " + lineNumber + ": no number: " + value);
            }
            return result;
        }

        private static INode GetNode(Dictionary<string, INode> nodes, string name)
        {
            INode node;
            if (!nodes.TryGetValue(name, out node))
            {
                node = new INode { Name = name };
                nodes[name] = node;
            }
            return node;
        }

        private static void AddValues(ITextualEncodingAccess access, string values)
        {
            foreach (Match value in sValue.Matches(values))
            {
                long number = long.Parse(value.Groups[1].Value);
                access.TextualEncodings.Add(new ITextualEncoding { Text = value.Groups[2].Value, LowerBound = number, UpperBound = number });
            }
        }
    }
}
