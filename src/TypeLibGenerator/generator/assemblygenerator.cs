/*
 * Builds the C# source of one type library in memory and writes it to disk at the end. Each public
 * Generate call turns database elements or CAPL library descriptions into type declarations and
 * files them by namespace through AddType. Any name that fails the C# name check is skipped
 * without error. An Ethernet cluster becomes a constructor whose statements rebuild the cluster's
 * object graph. Elements reached by more than one path are declared once and then referred to by
 * their variable. FinishGeneration must come last: it joins all namespaces into one source file,
 * adds the embedded helper sources that the generated code uses, and reports every file written,
 * which Dispose later deletes.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Vector.CANoe.Runtime.Internal.DBElements;

    /// <summary>
    /// Writes the C# source of one type library: the types of a database, or the wrappers of CAPL libraries.
    /// </summary>
    public class AssemblyGenerator : IDisposable
    {
        #region private members

        /// <summary>
        /// The global:: prefix stops the reference from resolving against a generated namespace or
        /// type of the same name, since generated code is emitted inside namespaces taken from the
        /// database.
        /// </summary>
        private const string InbuiltNamespace = "global::Vector.CANalyzer.TypeLibGenerator.";

        private readonly string mOutputFile;

        /// <summary>
        /// The types to write, by namespace ("" for none).
        /// </summary>
        private readonly SortedDictionary<string, StringBuilder> mNamespaces = new SortedDictionary<string, StringBuilder>();

        /// <summary>
        /// Names of the value tables already handled. A name is added before SplitName checks it,
        /// so a table whose name fails the check is also not tried again.
        /// </summary>
        private readonly HashSet<string> mValueTables = new HashSet<string>();

        /// <summary>
        /// Every file WriteSource has started, in order of writing; FinishGeneration returns them
        /// and Dispose deletes them.
        /// </summary>
        private readonly List<string> mSourceFiles = new List<string>();

        /// <summary>
        /// The variables of the cluster's elements already created, by element.
        /// </summary>
        private readonly Dictionary<object, string> mElementNames = new Dictionary<object, string>();

        /// <summary>
        /// The statements of the cluster class's constructor; null without a cluster.
        /// </summary>
        private StringBuilder mClusterCode;

        /// <summary>
        /// Set once any CAPL library with a valid namespace is passed in, even if none of its
        /// functions yields a wrapper; it makes FinishGeneration add CaplHelper.cs.
        /// </summary>
        private bool mHasCaplFunctions;

        #endregion private members

        #region public methods

        /// <summary>
        /// Creates a generator for one library.
        /// </summary>
        /// <param name="outputFile">The library to build.</param>
        /// <param name="dotNetVersion">The .NET version it is built for.</param>
        public AssemblyGenerator(string outputFile, DotNetVersionType dotNetVersion)
        {
            mOutputFile = outputFile;
        }

        /// <summary>
        /// Generates the class of a signal, once per network in the network namespace modes, and its value table.
        /// </summary>
        public void GenerateSignal(DBEVOrSignalInfo signal, List<NetworkInfo> networkInfo, bool specialExportModes)
        {
            // With two networks, one aliased "Body" and one named "CAN2" without an alias, a
            // signal "Speed" yields the classes Body.Speed and CAN2.Speed; otherwise it yields
            // just "Speed".
            foreach (string name in QualifiedNames(signal.Name, networkInfo, specialExportModes))
            {
                GenerateElementClass(name, signal.ID, signal.ValueType, "global::Vector.CANoe.Runtime.Internal.Signal");
            }
            // The value table is emitted once, outside the loop, under its own unqualified name;
            // mValueTables makes a second signal that shares the table add nothing.
            GenerateValueTable(signal.ValueTable);
        }

        /// <summary>
        /// Generates the class of a frame with its ID, DLC and signal layout, once per network in the network namespace modes.
        /// </summary>
        public void GenerateFrame(DBFrameInfo frame, List<NetworkInfo> networkInfo, bool specialExportModes)
        {
            foreach (string qualifiedName in QualifiedNames(frame.Name, networkInfo, specialExportModes))
            {
                string ns;
                string name;
                // A qualified name whose namespace or type name fails the check drops only that
                // copy of the frame; the other networks still get theirs.
                if (!SplitName(qualifiedName, out ns, out name))
                {
                    continue;
                }

                StringBuilder code = new StringBuilder();
                code.AppendLine("    public static class " + name);
                code.AppendLine("    {");
                code.AppendLine("        public const int ID = " + frame.frameID + ";");
                code.AppendLine("        public const byte DLC = " + frame.frameDLC + ";");
                foreach (DBFrameSignalInfo signal in frame.SignalInfos)
                {
                    // A signal with an invalid name is left out of the layout, but the frame class
                    // is still written.
                    if (!CSharpLanguageHelper.Instance.IsValidName(signal.Name))
                    {
                        continue;
                    }
                    code.AppendLine();
                    code.AppendLine("        public static class " + signal.Name);
                    code.AppendLine("        {");
                    code.AppendLine("            public const ushort StartBit = " + signal.StartBit + ";");
                    code.AppendLine("            public const ushort BitCount = " + signal.BitCount + ";");
                    code.AppendLine("            public const ushort ByteOrder = " + signal.ByteOrder + ";");
                    // Factor and Offset go through DoubleLiteral, so the text uses a decimal point
                    // whatever the machine's culture.
                    code.AppendLine("            public const double Factor = " + DoubleLiteral(signal.Factor) + ";");
                    code.AppendLine("            public const double Offset = " + DoubleLiteral(signal.Offset) + ";");
                    code.AppendLine("            public const ushort Type = " + signal.SignalType + ";");
                    code.AppendLine("        }");
                }
                code.AppendLine("    }");
                AddType(ns, code);
            }
        }

        /// <summary>
        /// Generates the class of an environment variable and its value table.
        /// </summary>
        public void GenerateEV(DBEVOrSignalInfo environmentVariable)
        {
            GenerateElementClass(environmentVariable.Name, environmentVariable.ID, environmentVariable.ValueType, "global::Vector.CANoe.Runtime.EnvironmentVariable");
            GenerateValueTable(environmentVariable.ValueTable);
        }

        /// <summary>
        /// Generates the enum of a value table that has a name and identifiers; each name once.
        /// </summary>
        public void GenerateValueTable(DBValueTableInfo valueTable)
        {
            string ns;
            string name;
            // The checks short-circuit in order, so mValueTables.Add runs only for a named table
            // that has at least one identifier.
            if (valueTable == null || valueTable.Name == null || valueTable.EnumIdentifiers.Count == 0 ||
                !mValueTables.Add(valueTable.Name) || !SplitName(valueTable.Name, out ns, out name))
            {
                return;
            }

            StringBuilder code = new StringBuilder();
            code.AppendLine("    public enum " + name);
            code.AppendLine("    {");
            for (int i = 0; i < valueTable.EnumIdentifiers.Count; i++)
            {
                if (CSharpLanguageHelper.Instance.IsValidName(valueTable.EnumIdentifiers[i]))
                {
                    // EnumValues is read at the same index as EnumIdentifiers, so the two lists
                    // are paired by position. An identifier that fails the check is skipped
                    // together with its value, e.g. "Off = 0," is written and an invalid "2x = 1"
                    // is not.
                    code.AppendLine("        " + valueTable.EnumIdentifiers[i] + " = " + valueTable.EnumValues[i] + ",");
                }
            }
            code.AppendLine("    }");
            AddType(ns, code);
        }

        /// <summary>
        /// Generates a class named after the cluster whose construction rebuilds the cluster's elements;
        /// an element that the cluster shares is created once.
        /// </summary>
        internal void GenerateEthernetCluster(Cluster cluster)
        {
            if (cluster == null || !CSharpLanguageHelper.Instance.IsValidName(cluster.Name))
            {
                return;
            }

            // A fresh builder for each cluster collects the constructor statements that Statement
            // appends. Being non-null, it also tells FinishGeneration to add UniqueIdentifier.cs.
            mClusterCode = new StringBuilder();
            foreach (IECU ecu in cluster.GetEcus())
            {
                // An ECU that is not an EthernetECU becomes null here; IsKnown then answers
                // "null", so the statement written is base.InternalIECUList.Add(null).
                Statement("base.InternalIECUList.Add(" + Ecu(ecu as EthernetECU) + ")");
            }

            StringBuilder code = new StringBuilder();
            code.AppendLine("    public class " + cluster.Name + " : global::Vector.CANoe.Runtime.Internal.DBElements.Cluster");
            code.AppendLine("    {");
            code.AppendLine("        public " + cluster.Name + "()");
            code.AppendLine("            : base(" + Literal(cluster.Name) + ")");
            code.AppendLine("        {");
            // The collected statements land in the constructor body after the base call, so each
            // variable is declared before the later statements that use it.
            code.Append(mClusterCode);
            code.AppendLine("        }");
            code.AppendLine("    }");
            AddType("", code);
        }

        /// <summary>
        /// Generates the enumerations of a CAPL library in its enum namespace.
        /// </summary>
        public void GenerateEnumerationTypes(CaplLibraryInfo libraryInfo)
        {
            string ns = libraryInfo.GetEnumNamespace();
            if (!CSharpLanguageHelper.Instance.IsValidNamespace(ns))
            {
                return;
            }

            foreach (CaplEnumInfo enumInfo in libraryInfo.GetEnumerations())
            {
                if (!CSharpLanguageHelper.Instance.IsValidName(enumInfo.Name))
                {
                    continue;
                }
                StringBuilder code = new StringBuilder();
                // An enum named "Mode" with EnumType "byte" is written as "public enum Mode :
                // byte".
                code.AppendLine("    public enum " + enumInfo.Name + " : " + enumInfo.EnumType);
                code.AppendLine("    {");
                foreach (KeyValuePair<string, System.Numerics.BigInteger> element in enumInfo.GetElements())
                {
                    if (CSharpLanguageHelper.Instance.IsValidName(element.Key))
                    {
                        // BigInteger prints as plain decimal digits; a value outside the range of
                        // the declared underlying type makes the generated source fail to compile.
                        code.AppendLine("        " + element.Key + " = " + element.Value + ",");
                    }
                }
                code.AppendLine("    }");
                AddType(ns, code);
            }
        }

        /// <summary>
        /// Generates the wrappers of a CAPL library's functions: one static class per kind of function.
        /// </summary>
        public void GenerateCaplFunctionCalls(CaplLibraryInfo libraryInfo)
        {
            if (!CSharpLanguageHelper.Instance.IsValidNamespace(libraryInfo.Name))
            {
                return;
            }

            // The flag is set before the classes are built, so it holds even when all four classes
            // come out empty.
            mHasCaplFunctions = true;
            GenerateCaplFunctionClass(libraryInfo, "TestCases", CaplFunctionType.kTestcase, libraryInfo.GetTestCases());
            GenerateCaplFunctionClass(libraryInfo, "TestFunctions", CaplFunctionType.kTestfunction, libraryInfo.GetTestFunctions());
            GenerateCaplFunctionClass(libraryInfo, "TestSequences", CaplFunctionType.kTestSequence, libraryInfo.GetTestSequences());
            GenerateCaplFunctionClass(libraryInfo, "Functions", CaplFunctionType.kFunction, libraryInfo.GetSimpleFunctions());
        }

        /// <summary>
        /// Writes the source files, with the inbuilt sources the generated code needs.
        /// </summary>
        /// <param name="sourceFiles">The source files written.</param>
        /// <returns>The library to compile them into.</returns>
        public string FinishGeneration(out string[] sourceFiles)
        {
            StringBuilder code = new StringBuilder();
            foreach (KeyValuePair<string, StringBuilder> ns in mNamespaces)
            {
                // Types without a namespace (key "") are written at top level. In the sorted
                // dictionary the empty key comes before every other, so they open the file.
                if (ns.Key.Length == 0)
                {
                    code.Append(ns.Value);
                    continue;
                }
                code.AppendLine("namespace " + ns.Key);
                code.AppendLine("{");
                code.Append(ns.Value);
                code.AppendLine("}");
            }
            // For an output file "Types.dll", all generated types go into "Types.dll.cs" next to
            // it.
            WriteSource(mOutputFile + ".cs", code.ToString());

            // The embedded helper sources are added only when generated code refers to them:
            // cluster classes need UniqueIdentifier.cs and CAPL wrappers need CaplHelper.cs.
            if (mClusterCode != null)
            {
                WriteSource(mOutputFile + ".UniqueIdentifier.cs", ReadInbuiltSource("UniqueIdentifier.cs"));
            }
            if (mHasCaplFunctions)
            {
                WriteSource(mOutputFile + ".CaplHelper.cs", ReadInbuiltSource("CaplHelper.cs"));
            }

            sourceFiles = mSourceFiles.ToArray();
            return mOutputFile;
        }

        /// <summary>
        /// Removes the source files that a stopped generation left behind.
        /// </summary>
        public void Dispose()
        {
            // Deletes every file WriteSource recorded that still exists, whether or not
            // FinishGeneration completed.
            foreach (string sourceFile in mSourceFiles)
            {
                if (File.Exists(sourceFile))
                {
                    File.Delete(sourceFile);
                }
            }
        }

        #endregion public methods

        #region private methods

        private static IEnumerable<string> QualifiedNames(string name, List<NetworkInfo> networkInfo, bool specialExportModes)
        {
            // Without the network export mode, or without networks, the name is used unchanged as
            // the only result.
            if (!specialExportModes || networkInfo == null || networkInfo.Count == 0)
            {
                return new[] { name };
            }
            // The alias wins over the network name whenever it is non-empty.
            return networkInfo.Select(network => (string.IsNullOrEmpty(network.Alias) ? network.Name : network.Alias) + "." + name);
        }

        /// <summary>
        /// Splits a dotted name into namespace and type name and checks both.
        /// </summary>
        private static bool SplitName(string qualifiedName, out string ns, out string name)
        {
            // "A.B.Speed" splits into namespace "A.B" and name "Speed". "Speed" has no dot, so dot
            // is -1, the namespace is "" and Substring(0) keeps the whole name.
            int dot = qualifiedName.LastIndexOf('.');
            ns = dot < 0 ? "" : qualifiedName.Substring(0, dot);
            name = qualifiedName.Substring(dot + 1);
            // An empty namespace is accepted without the namespace check; the type name is always
            // checked.
            return (ns.Length == 0 || CSharpLanguageHelper.Instance.IsValidNamespace(ns)) && CSharpLanguageHelper.Instance.IsValidName(name);
        }

        private static string Literal(string value)
        {
            // A verbatim literal needs only its quotes doubled: the value He said "hi" becomes
            // @"He said ""hi""".
            return "@\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static string DoubleLiteral(double value)
        {
            // "R" gives text that parses back to the same double, e.g. 0.1 gives "0.1" and 1E+20
            // gives "1E+20". Whole numbers print without a point ("2"), which still converts
            // implicitly to a double constant.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private void AddType(string ns, StringBuilder code)
        {
            StringBuilder types;
            // The first type of a namespace creates its builder; each later one is preceded by a
            // blank line.
            if (!mNamespaces.TryGetValue(ns, out types))
            {
                types = new StringBuilder();
                mNamespaces[ns] = types;
            }
            else
            {
                types.AppendLine();
            }
            types.Append(code);
        }

        private void GenerateElementClass(string qualifiedName, string id, int valueType, string baseClass)
        {
            string ns;
            string name;
            if (!SplitName(qualifiedName, out ns, out name))
            {
                return;
            }

            StringBuilder code = new StringBuilder();
            code.AppendLine("    public sealed class " + name + " : " + baseClass);
            code.AppendLine("    {");
            code.AppendLine("        public " + name + "()");
            // For id "S1" and value type 3, the generated constructor reads ": base(@"S1", 3)".
            code.AppendLine("            : base(" + Literal(id) + ", " + valueType + ")");
            code.AppendLine("        {");
            code.AppendLine("        }");
            code.AppendLine("    }");
            AddType(ns, code);
        }

        private void GenerateCaplFunctionClass(CaplLibraryInfo libraryInfo, string className, CaplFunctionType functionType, IEnumerable<CaplFunctionInfo> functions)
        {
            // Local parameter types and return types are qualified with the library's enum
            // namespace under global::, so they resolve no matter which namespace the wrapper sits
            // in.
            string enumNamespace = "global::" + libraryInfo.GetEnumNamespace();
            StringBuilder code = new StringBuilder();
            foreach (CaplFunctionInfo function in functions)
            {
                if (!CSharpLanguageHelper.Instance.IsValidName(function.Name))
                {
                    continue;
                }

                List<string> parameters = new List<string>();
                List<string> arguments = new List<string>();
                bool validParameters = true;
                foreach (CaplParamInfo parameter in function.GetParameters())
                {
                    // The &= keeps every parameter in the list but remembers any invalid name; one
                    // bad parameter name drops the whole function.
                    validParameters &= CSharpLanguageHelper.Instance.IsValidName(parameter.Name);
                    // A local array parameter "Mode" named "m" becomes "global::<enum
                    // namespace>.Mode[] m". A parameter with Accessor "Value" is passed as
                    // "m.Value" rather than "m".
                    parameters.Add((parameter.IsLocalType ? enumNamespace + "." : "") + parameter.DataType + (parameter.IsArrayType ? "[] " : " ") + parameter.Name);
                    arguments.Add(string.IsNullOrEmpty(parameter.Accessor) ? parameter.Name : parameter.Name + "." + parameter.Accessor);
                }

                if (!validParameters)
                {
                    continue;
                }

                string returnType = function.GetReturnTypeString(enumNamespace);
                code.AppendLine("        public static " + returnType + " " + function.Name + "(" + string.Join(", ", parameters) + ")");
                code.AppendLine("        {");
                // For a function "Add" returning int, the body is "return
                // global::Vector.CANalyzer.TypeLibGenerator.CaplHelper.Call<int>(<type>, @"Lib",
                // @"Add", new object[] { a, b });". Without a return type, no "return" is written
                // and the non-generic Call is used.
                code.AppendLine("            " + (function.ReturnType == null ? "" : "return ") + InbuiltNamespace + "CaplHelper.Call" +
                    (function.ReturnType == null ? "" : "<" + returnType + ">") + "(" + (int)functionType + ", " + Literal(libraryInfo.Name) + ", " +
                    Literal(function.Name) + ", new object[] { " + string.Join(", ", arguments) + " });");
                code.AppendLine("        }");
            }

            if (code.Length > 0)
            {
                // The class header is inserted only when some function survived, so a kind with no
                // valid functions yields no class at all.
                code.Insert(0, "    public static class " + className + Environment.NewLine + "    {" + Environment.NewLine);
                code.AppendLine("    }");
                AddType(libraryInfo.Name, code);
            }
        }

        private void WriteSource(string fileName, string source)
        {
            // The name is recorded before writing, so Dispose also removes a file whose write
            // failed partway.
            mSourceFiles.Add(fileName);
            File.WriteAllText(fileName, source);
        }

        private static string ReadInbuiltSource(string name)
        {
            // The resource is looked up by its exact manifest name. If no resource has that name,
            // GetManifestResourceStream returns null and the StreamReader constructor throws
            // ArgumentNullException.
            using (StreamReader reader = new StreamReader(typeof(AssemblyGenerator).Assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }

        #endregion private methods

        #region Ethernet cluster elements

        /// <summary>
        /// Appends to the current cluster's constructor, so it may only run while
        /// GenerateEthernetCluster is filling mClusterCode.
        /// </summary>
        private void Statement(string statement)
        {
            mClusterCode.AppendLine("            " + statement + ";");
        }

        /// <summary>
        /// Tells whether an element needs no creation: null, or created already. Name is its variable.
        /// </summary>
        private bool IsKnown(object element, out string name)
        {
            // "null" is set first because a null element short-circuits before TryGetValue. On a
            // miss, TryGetValue overwrites name with null and the caller goes on to Declare.
            name = "null";
            return element == null || mElementNames.TryGetValue(element, out name);
        }

        /// <summary>
        /// Creates the variable of an element: an instance of its class in UniqueIdentifier.cs.
        /// </summary>
        private string Declare(object element, string className, string arguments)
        {
            // Names run e0, e1, e2, ... because the count rises by one with each Declare and
            // entries are never removed.
            string name = "e" + mElementNames.Count;
            // The element is registered before its own child statements are written, so a path
            // that leads back to it gets the variable instead of recursing again.
            mElementNames[element] = name;
            Statement("var " + name + " = new " + InbuiltNamespace + className + "(" + arguments + ")");
            return name;
        }

        private string Ecu(EthernetECU ecu)
        {
            string name;
            if (IsKnown(ecu, out name))
            {
                return name;
            }
            // Declare writes the ECU's declaration first; the endpoint calls below then write any
            // new endpoint declarations ahead of the Add statement that uses them.
            name = Declare(ecu, "EthernetECU", Literal(ecu.Name));
            foreach (NetworkEndpoint nep in ecu.GetNeps())
            {
                Statement(name + ".AddNetworkEndpoint(" + Nep(nep) + ")");
            }
            foreach (ApplicationEndpoint aep in ecu.GetAeps())
            {
                Statement(name + ".AddApplicationEndpoint(" + Aep(aep) + ")");
            }
            return name;
        }

        private string Nep(NetworkEndpoint nep)
        {
            string name;
            if (IsKnown(nep, out name))
            {
                return name;
            }
            // Addresses are rebuilt at run time from their text form. PhysicalAddress.ToString
            // gives bare hex digits such as "001122334455", a form that PhysicalAddress.Parse
            // accepts.
            name = Declare(nep, "NetworkEndpoint",
                (nep.IpAddress == null ? "null" : "global::System.Net.IPAddress.Parse(" + Literal(nep.IpAddress.ToString()) + ")") + ", " +
                (nep.MacAddress == null ? "null" : "global::System.Net.NetworkInformation.PhysicalAddress.Parse(" + Literal(nep.MacAddress.ToString()) + ")"));
            if (nep.HasVlan)
            {
                Statement(name + ".SetVlanIdentifier(" + nep.VlanId + ")");
            }
            return name;
        }

        private string Aep(ApplicationEndpoint aep)
        {
            string name;
            if (IsKnown(aep, out name))
            {
                return name;
            }
            // Nep runs while the argument text is built, so a new network endpoint is declared on
            // the line before this application endpoint.
            name = Declare(aep, "ApplicationEndpoint", Nep(aep.NetEndpoint) + ", " + aep.Port + ", " + (aep.IsReliable ? "true" : "false"));
            // A PDU's connections call Aep again for their source and destination; an endpoint
            // already being built is found by IsKnown, so the walk ends.
            foreach (EthernetPDU pdu in aep.GetRxPdus())
            {
                Statement(name + ".AddRxEthernetPDU(" + Pdu(pdu) + ")");
            }
            foreach (EthernetPDU pdu in aep.GetTxPdus())
            {
                Statement(name + ".AddTxEthernetPDU(" + Pdu(pdu) + ")");
            }
            foreach (ServiceInstance instance in aep.GetProvidedServices())
            {
                Statement(name + ".AddProvidedServiceInstance(" + Instance(instance) + ")");
            }
            foreach (ServiceInstance instance in aep.GetConsumedServices())
            {
                Statement(name + ".AddConsumedServiceInstance(" + Instance(instance) + ")");
            }
            return name;
        }

        private string Pdu(EthernetPDU pdu)
        {
            string name;
            if (IsKnown(pdu, out name))
            {
                return name;
            }
            // pdu.Type prints as its enum member name, giving e.g.
            // "global::Vector.CANoe.Runtime.Internal.DBElements.PDUType.NPDU".
            name = Declare(pdu, "EthernetPDU", Literal(pdu.Name) + ", " + pdu.ByteLength + ", " + pdu.HeaderId +
                ", global::Vector.CANoe.Runtime.Internal.DBElements.PDUType." + pdu.Type + ", " + Condition(pdu.TransmissionConditions));
            foreach (Vector.CANoe.Runtime.Internal.DBElements.ISignal signal in pdu.GetISignals())
            {
                Statement(name + ".AddISignal(" + Signal(signal) + ")");
            }
            foreach (ConnectionInformation connection in pdu.GetConnections())
            {
                Statement(name + ".AddConnectionInformation(" + Connection(connection) + ")");
            }
            return name;
        }

        private string Signal(Vector.CANoe.Runtime.Internal.DBElements.ISignal signal)
        {
            string name;
            return IsKnown(signal, out name) ? name : Declare(signal, "ISignal", Literal(signal.Name) + ", " + signal.BitLength);
        }

        private string Condition(TransmissionCondition condition)
        {
            string name;
            return IsKnown(condition, out name) ? name : Declare(condition, "TransmissionCondition", Behavior(condition.BehaviorIfTrue) + ", " + Behavior(condition.BehaviorIfFalse));
        }

        private string Behavior(SendBehavior behavior)
        {
            string name;
            // The send type is written as a cast of its integer value, so a combination of flags
            // such as 3 compiles without listing member names.
            return IsKnown(behavior, out name) ? name : Declare(behavior, "SendBehavior",
                "(global::Vector.CANoe.Runtime.Internal.DBElements.SendBehavior.SendType)" + (int)behavior.Types + ", " + DoubleLiteral(behavior.CycleTime));
        }

        private string Connection(ConnectionInformation connection)
        {
            string name;
            // A new connection declares its source and destination endpoints first, as arguments,
            // unless they were declared earlier.
            return IsKnown(connection, out name) ? name : Declare(connection, "ConnectionInformation", Aep(connection.Source) + ", " + Aep(connection.Destination));
        }

        private string Instance(ServiceInstance instance)
        {
            string name;
            return IsKnown(instance, out name) ? name : Declare(instance, "ServiceInstance", instance.InstanceId + ", " + instance.Ttl + ", " + Interface(instance.Interface));
        }

        private string Interface(ServiceInterface serviceInterface)
        {
            string name;
            if (IsKnown(serviceInterface, out name))
            {
                return name;
            }
            name = Declare(serviceInterface, "ServiceInterface", Literal(serviceInterface.Name) + ", " + serviceInterface.ServiceId + ", " +
                serviceInterface.MajorVersion + ", " + serviceInterface.MinorVersion);
            foreach (Method method in serviceInterface.GetMethods())
            {
                string methodName;
                // Methods and events get the same check-or-declare step inline, so one shared by
                // two interfaces is declared once.
                Statement(name + ".AddMethod(" + (IsKnown(method, out methodName) ? methodName : Declare(method, "Method", Literal(method.Name) + ", " + method.MethodId)) + ")");
            }
            foreach (Field field in serviceInterface.GetFields())
            {
                Statement(name + ".AddField(" + Field(field) + ")");
            }
            foreach (Event ev in serviceInterface.GetEvents())
            {
                string eventName;
                Statement(name + ".AddEvent(" + (IsKnown(ev, out eventName) ? eventName : Declare(ev, "Event", Literal(ev.Name) + ", " + ev.EventId + ", " + Behavior(ev.Behavior))) + ")");
            }
            return name;
        }

        private string Field(Field field)
        {
            string name;
            if (IsKnown(field, out name))
            {
                return name;
            }
            name = Declare(field, "Field", Literal(field.Name) + ", " + Behavior(field.Behavior));
            // Each optional id produces a setter call only when it has a value; the generated
            // object's missing ids are left at its defaults.
            if (field.GetterId.HasValue)
            {
                Statement(name + ".SetGetterId(" + field.GetterId + ")");
            }
            if (field.SetterId.HasValue)
            {
                Statement(name + ".SetSetterId(" + field.SetterId + ")");
            }
            if (field.NotifierId.HasValue)
            {
                Statement(name + ".SetNotifierId(" + field.NotifierId + ")");
            }
            return name;
        }

        #endregion Ethernet cluster elements
    }
}
