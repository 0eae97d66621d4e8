/*
 * Reads an opened network database through the database library and turns its signals, frames,
 * environment variables, value tables and Ethernet topology into info lists and object graphs.
 * OpenDBFile must run before any extract method, since each of them reads from the one handle it
 * stores. The signal, environment-variable and value-table extractors report status codes: 0 for
 * success, 1 for a name clash whose text is kept for GetDuplicateSymbol, and negative values for a
 * missing handle, a null output list or an unknown value type. All three share mNames, so a name
 * handed out by one call is taken for every later call. Ethernet extraction walks cluster, nodes,
 * application endpoints, PDUs and service interfaces, memoizing each converted object in static
 * dictionaries keyed by the object's unique key; these are emptied when the cluster extraction
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Globalization;

using Vector.CANoe.Runtime.Internal.DBElements;
using Vector.COMdbLib;

namespace Vector.CANalyzer.TypeLibGenerator
{
    /// <summary>
    /// Holds one database manager and at most one open database handle per instance; every extract
    /// method reads from that handle.
    /// </summary>
    internal class VTypeInfoExtractor : ITypeInfoExtractor
    {
        /// <summary>
        /// Naming level passed to every SignalQualificationInfo and FrameQualificationInfo created
        /// here; ExtractEVInfos tests it against 4–7 and 12–15, and ExtractSignalInfos only adds
        /// namespace duplicates when it is 0.
        /// </summary>
        private long mNamespaceMode = 0;

        private IDBManager mDBManager = null;

		// Beim ersten öffnen einer Datenbank erzeugen wir ein DB-Handle:
        private IDatabase mDBHandle = null;

        /// <summary>
        /// Names already handed out across extract calls. Generated value-table names, environment
        /// variable names and global value-table names share this one set, so a name used by one
        /// call is seen as taken by the next. Nothing in this class clears it, CloseDBFile
        /// included.
        /// </summary>
        private List<string> mNames = new List<string>();

        /// <summary>
        /// Set to the clashing name whenever an extract method returns 1 and read through
        /// GetDuplicateSymbol; success does not reset it, so it only describes the most recent
        /// return of 1.
        /// </summary>
        private string mDuplicateSymbol = null;
        /// <summary>
        /// When non-null, replaces the database network name in signal, frame and environment
        /// variable names and forms part of the third candidate prefix in ExtractValueTableInfos.
        /// </summary>
        private string mCustomDBNetworkName = null;

        
        public VTypeInfoExtractor()
        {
            // If this leaves mDBManager null, OpenDBFile throws a GeneratorException rather than
            // opening anything.
            mDBManager = COMdbLibModule.CreateDBManagerEx(false);

			unchecked
			{
				// The three SetConfiguration calls run in this order: the value read from the
				// manager is XORed with the constant, the configuration is set to that value,
				// reset to zero, and finally set to the current process id XORed with that same
				// value.
				long configuration = mDBManager.Configuration ^ 0x7878D87E797965AB;
				mDBManager.SetConfiguration(configuration);
				mDBManager.SetConfiguration(0);
				mDBManager.SetConfiguration(System.Diagnostics.Process.GetCurrentProcess().Id ^ configuration);
			}
        }

        /// <summary>
        /// Makes every pair of names in the list distinct by qualifying entries one level further
        /// until they differ. It returns false as soon as an entry that still clashes can't be
        /// qualified any more, and leaves that name in duplicateName. Entries are changed in place,
        /// so a failed run leaves some of them partly qualified.
        /// </summary>
        private static bool Disambiguate(List<SignalQualificationInfo> list, string dbName, ref string duplicateName)
        {
            for (int i = 0; i < list.Count; i++) 
            {
                SignalQualificationInfo sig1 = list[i];

                for (int j = i + 1; j < list.Count; j++) 
                {
                    SignalQualificationInfo sig2 = list[j];

                    // A while rather than an if, because one extra level may still leave the names
                    // equal. For example, with two entries named Speed, both are qualified once
                    // and compared again, and this repeats until they differ or one can't go
                    // further.
                    while (sig1.CreateName(dbName) == sig2.CreateName(dbName))
                    {
                        // dup
                        string dupString = sig1.CreateName(dbName);

                        // unqualify all duplicate entries with this name
                        for (int k = j; k != list.Count; k++) 
                        {
                            SignalQualificationInfo candidate = list[k];

                            // Each later entry that carries the clashing name, sig2 included at k
                            // == j, is qualified once as a side effect of this test. The first one
                            // that can't be qualified ends the search with failure.
                            if (candidate.CreateName(dbName) == dupString && !candidate.QualifyMore()) 
                            {
                                // candidate cannot be unqualified more than it already is
                                duplicateName = dupString;
                                return false;
                            }
                        }

                        // sig1 is qualified after the later entries, so both sides of the pair
                        // gain a level before the while compares them again.
                        if (!sig1.QualifyMore())
                        {
                            duplicateName = dupString;
                            return false;
                        }
                    }
                }
            }

            // Reached only when no pair among all i < j ended in a failed qualification.
            return true;
        }

        private static bool ContainsAmbiguousSignals(List<SignalQualificationInfo> list, string dbName)
        {
            return false;
        }

        /// <summary>
        /// Appends a one-level-more-qualified copy of each eligible signal, with the original's
        /// value table, so that signal can be reached under both names. list and valueTables grow
        /// in step, so their indices stay paired.
        /// </summary>
        private static void DuplicateInNamespaces(List<SignalQualificationInfo> list, List<DBValueTableInfo> valueTables)
        {
            List<SignalQualificationInfo> auxList = new List<SignalQualificationInfo>();
            foreach (SignalQualificationInfo info in list)
            {
                // Only entries at namespace mode 0 that have a non-empty node name are copied.
                // Signals taken from frames without tx nodes carry an empty node and are left
                // alone.
                if (info.GetNamespaceMode() == 0 && !string.IsNullOrEmpty(info.GetNode()))
                {
                    var aux = new SignalQualificationInfo(info);
                    // If the copy can't be qualified any further it would equal the original, so
                    // it is dropped.
                    bool qualToNetwork = aux.QualifyMore();
                    if (qualToNetwork)
                    {
                        auxList.Add(aux);
                        // valueTables is indexed in parallel with list, so the table at the
                        // original's position is appended now, and the copy is appended to list in
                        // the same order below.
                        valueTables.Add(valueTables[list.IndexOf(info)]);
                    }
                }
            }

            // Copies are added only after the scan, because changing a List inside a foreach over
            // it throws InvalidOperationException.
            foreach (SignalQualificationInfo info in auxList)
            {
                list.Add(info);
            }
        }

        /// <summary>
        /// Builds the output record from the name and id qualified for dbName and the value table
        /// at the signal's matching index.
        /// </summary>
        private static DBEVOrSignalInfo CreateDBTypeInfo(SignalQualificationInfo info, string dbName, DBValueTableInfo valueTable)
        {
            return new DBEVOrSignalInfo(info.CreateName(dbName), info.CreateID(dbName), info.valueType, valueTable);
        }

        #region Helper methods to extract System Variables and Signal informations

        // check whether the given string is a valid .NET identifier
        private static bool IsDotNetIdentifier(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
              return false;
            }

            // The first character must be a letter or an underscore, and later ones may also be
            // digits. For example, "_x1" passes, "1x" fails here and "a-b" fails in the loop
            // below. char.IsLetter also accepts non-ASCII letters such as "ä".
            if (!char.IsLetter(value, 0) && value[0] != '_')
            {
              return false;
            }

            for (int i = 1; i < value.Length; ++i)
            {
                if (!char.IsLetterOrDigit(value, i) && value[i] != '_')
                {
                  return false;
                }
            }

            return true;
        }

        private static DBValueTableInfo CreateValueTable(ITextualEncodingSet valueList)
        {
            // Maps each accepted identifier to its single value; an entry marked invalid stays in
            // the map so later duplicates can't bring it back as new.
            var dict = new Dictionary<string, ValueMapEntry>();

            // Erlaubte Identifier sind alle gültigen Identifier
            // in .NET SIL 2.0. Alle ungültigen Identifier werden verworfen.
            // Desweiteren müssen alle Bound-Werte gleich sein, da sonst
            // das nummerische Ergebnis nicht vorhersagbar ist (daher
            // auch die Prüfung in der Schleife).
            foreach (ITextualEncoding choice in valueList)
            {
                // Range entries are skipped. For example, "Low" with bounds 0..3 is dropped, while
                // "Off" with bounds 0..0 is kept.
                if (IsDotNetIdentifier(choice.Text) &&
                    choice.LowerBound == choice.UpperBound)
                {
                    // The first occurrence fixes the value that every later entry with the same
                    // text is compared against.
                    if (!dict.ContainsKey(choice.Text))
                    {
                        var entry = new ValueMapEntry();
                        entry.valid = true;
                        entry.value = (int)choice.LowerBound;
                        dict[choice.Text] = entry;
                    }
                    else 
                    {
                        ValueMapEntry targetEntry = dict[choice.Text];
                        if (targetEntry.value != (int) choice.LowerBound)
                        {
                            // ValueMapEntry is a class, so this change affects the entry stored in
                            // dict. For example, "Off"=0 followed by "Off"=2 marks "Off" invalid,
                            // and a third "Off"=0 does not make it valid again, because only the
                            // flag is cleared.
                            targetEntry.valid = false;
                        }
                    }
                }
            }

            // schreibe nach DBValueTableInfo
            DBValueTableInfo result = new DBValueTableInfo();
            // Identifiers and values are appended together, so EnumIdentifiers[i] always pairs
            // with EnumValues[i]. Invalid entries are left out entirely.
            foreach (string identifier in dict.Keys)
            {
                if (dict[identifier].valid)
                {
                    result.EnumIdentifiers.Add(identifier);
                    result.EnumValues.Add(dict[identifier].value);
                }
            }

            return result;
        }

        #endregion

		public void OpenDBFile(string openInfoString, string networkName)
		{
			// Any handle already held is closed first, so an instance keeps at most one database
			// open.
			CloseDBFile();

		    if (mDBManager == null)
		    {
		        throw new GeneratorException("Could not open database: '" + openInfoString + "'");
		    }

		    // Any result other than the enum's default value counts as a failure. The error text
		    // is taken from the handle if the call filled it in, otherwise a fixed message is
		    // used.
		    if (mDBManager.OpenDatabase(openInfoString, ref mDBHandle) != default(OpenDatabaseResult))
		    {
                string strDBMError = (mDBHandle != null) ? mDBHandle.GetFormattedErrorString(1) : "Parameter database not loaded.";
                throw new GeneratorException("Could not open database: '" + openInfoString + "': " + strDBMError);
            }
        }

        /// <summary>
        /// Works with no database open. The handle is nulled either way, so later extract calls
        /// return -1 until OpenDBFile succeeds again.
        /// </summary>
        public void CloseDBFile()
        {
            if (mDBHandle != null && mDBManager != null)
            {
                mDBManager.CloseDatabase(mDBHandle);
            }
            mDBHandle = null;
        }

        /// <summary>
        /// Only affects extraction calls made after it, because the mode is copied into each
        /// qualification info when that info is created.
        /// </summary>
        public void SetNamespaceMode(long mode)
        {
            mNamespaceMode = mode;
        }

        // set this flag to prevent extraction of frames of the follwing database file types:
        // CanDB20AddOnFrameworkDatabaseFile, KmatrixDatabaseFile
        //
        // since extracting frame information currently takes long on large databases, we must
        // provide a way to suppress it
        //
        public bool IgnoreSpecialFrameTypes { get; set; }

		/// <summary>
		/// Maps the database's length value to a 4-bit DLC code. Values 0–8 pass through unchanged,
		/// and the payload sizes 12, 16, 20, 24, 32, 48 and 64 become 9 to 15; for example, 20
		/// gives 11. Any other value gives 0.
		/// </summary>
		private byte GetRealDLC(ushort dbLibDLC)
		{
			if (0 <= dbLibDLC && dbLibDLC <= 8)
			{
				return (byte)dbLibDLC;
			}
			if (12 == dbLibDLC)
			{
				return 9;
			}
			if (16 == dbLibDLC)
			{
				return 10;
			}
			if (20 == dbLibDLC)
			{
				return 11;
			}
			if (24 == dbLibDLC)
			{
				return 12;
			}
			if (32 == dbLibDLC)
			{
				return 13;
			}
			if (48 == dbLibDLC)
			{
				return 14;
			}
			if (64 == dbLibDLC)
			{
				return 15;
			}
			return 0;
		}

        // helper function to take care of ip byte order

        private uint NetworkToHostByteOrder(uint netOrder)
        {
            // Reverses the four bytes on little-endian hosts. For example, 0x0A000001 becomes
            // 0x0100000A, and IPAddress(long) reads the low byte as the first octet, giving
            // 10.0.0.1. On big-endian hosts the value is returned unchanged.
            if (BitConverter.IsLittleEndian)
            {
                uint hostOrder = (netOrder >> 24) |
                                ((netOrder >> 8) & 0xff00) |
                                ((netOrder << 8) & 0xff0000) |
                                ((netOrder << 24));
                return hostOrder;
            }
            return netOrder;
        }

        private byte[] GetMacAddressArray(IEthernetController iEthController)
        {
            unchecked
            {
                ulong macAddress = 0;
                // Returns null when there is no controller or the library reports the property as
                // not OK, so callers can leave the MAC unset.
                if (iEthController != null && iEthController.GetMACUnicastAddress(ref macAddress).PropertyOK)
                {
                    byte[] macArray = new byte[6];
                    // The six low bytes of the ulong are written most significant first. For
                    // example, 0x001122334455 gives 00-11-22-33-44-55, and bits above 47 are
                    // ignored.
                    macArray[0] = Convert.ToByte((macAddress >> 40) & 0xff);
                    macArray[1] = Convert.ToByte((macAddress >> 32) & 0xff);
                    macArray[2] = Convert.ToByte((macAddress >> 24) & 0xff);
                    macArray[3] = Convert.ToByte((macAddress >> 16) & 0xff);
                    macArray[4] = Convert.ToByte((macAddress >> 8) & 0xff);
                    macArray[5] = Convert.ToByte((macAddress >> 0) & 0xff);
                    return macArray;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills sTypeInfos with one record per extracted signal and, if fTypeInfos is given, one
        /// record per CAN frame. It returns -1 with no open database, -2 for a null signal list, -3
        /// on an unknown value type and 1 when names can't be disambiguated. On -3 or 1 the frame
        /// list may already be partly filled, but nothing has been added to sTypeInfos yet.
        /// </summary>
        public long ExtractSignalInfos(List<DBFrameInfo> fTypeInfos, List<DBEVOrSignalInfo> sTypeInfos)
        {
            if (mDBHandle == null)
            {
                return -1;
            }
            if (sTypeInfos == null)
            {
                return -2;
            }

            IDBNetwork network = mDBHandle.DBNetwork;
			string name = network.Name;
            // The custom name, if set, replaces the network name in every signal and frame name
            // built below.
            if (mCustomDBNetworkName != null)
            {
				name = mCustomDBNetworkName;
            }

			// sigInfos and valueTables are filled in step, so index i of each describes the same
			// signal right up to CreateDBTypeInfo.
			List<SignalQualificationInfo> sigInfos = new List<SignalQualificationInfo>();
			List<DBValueTableInfo> valueTables = new List<DBValueTableInfo>();

			foreach (IFrameOrPDU frame in network.FrameOrPDUs)
			{
                // ignore helper message created by CANdb for "VECTOR__INDEPENDENT_SIG_MSG" signals
                if (frame.IsHelperMessageVectorIndependentSigMsg == true) {
                    continue;
                }

                // The filter applies only to FlexRay frames and PDUs in the two listed file types;
                // frames of other kinds are always processed.
                if (IgnoreSpecialFrameTypes &&
                    ((network.Database.FileType == DatabaseFileType.CanDB20AddOnFrameworkDatabaseFile) || (network.Database.FileType == DatabaseFileType.KMatrixDatabaseFile)))
                {
                    IFlexRayFrame flexFrame = frame as IFlexRayFrame;
                    IFlexRayPDU flexPdu = frame as IFlexRayPDU;
                    if (flexFrame != null || flexPdu != null)
                    {
                        FlexRayServiceType serviceType = (flexFrame != null) ? flexFrame.ServiceType : flexPdu.ServiceType;
                        // Such a frame is kept only if its service type is SingleReceiver, or
                        // Unused with at least one tx node; every other case is skipped.
                        if (serviceType != FlexRayServiceType.SingleReceiver && (serviceType != FlexRayServiceType.Unused || frame.TxNodes.Count == 0))
                        {
                            continue;
                        }
                    }
                }

                // First extract general frame information
                List<string> txNodeNames = new List<string>();
                // Each signal is registered once per tx node, so a frame sent by two nodes yields
                // two qualification infos per signal, differing only in the node name.
                INodeSet txNodes = frame.TxNodes;
                foreach (INode oNode in txNodes)
                {
                    txNodeNames.Add(oNode.Name);
                }
                // if a frame has no Tx nodes, the extraction crashes oncreating sound names -> avoid that situation
                if (txNodeNames.Count == 0) {
                    // The empty name gives the loop below exactly one pass, so the frame's signals
                    // are still collected, with an empty node name.
                    txNodeNames.Add("");
                }


				// Filled only on the first tx-node pass, so each frame's signal layout appears
				// once whatever the number of senders.
				List<DBFrameSignalInfo> sigs = new List<DBFrameSignalInfo>();	// Signals extracted in the following foreach loop
				bool first = true;

                // The frame's signals are read again for each sender name, which produces the
                // per-node duplicates that Disambiguate later separates.
                foreach (string txNodeName in txNodeNames)
                {
					// Then extract signal information

					foreach (IMappedSignal it in frame.MappedSignals)
					{
						Vector.COMdbLib.ISignal sig = it.Signal;
						// Uses the current tx node name, frame name and signal name together with
						// the current namespace mode; the value type is filled in once it is
						// known.
						SignalQualificationInfo si = new SignalQualificationInfo(txNodeName, frame.Name, sig.Name, mNamespaceMode);
						int type = 0;
						// Integers are split by sign and by a 32-bit limit. For example, a signed
						// 40-bit signal gives 3, an unsigned 16-bit signal gives 0, Float gives 4
						// and Real gives 5.
						switch (sig.ValueType)
						{
							case RuntimeValueType.Integer:
								if (sig.IsSigned)
								{
									if (sig.Bitcount > 32)
									{
										type = 3;
									}
									else
									{
										type = 1;
									}
								}
								else
								{
									if (sig.Bitcount > 32)
									{
										type = 2;
									}
									else
									{
										type = 0;
									}
								}
								break;
							case RuntimeValueType.Float:
								type = 4;
								break;
							case RuntimeValueType.Real:
								type = 5;
								break;
							case RuntimeValueType.String:
								// String and byte-array signals produce a warning and type -1, so
								// they are skipped without stopping the extraction.
								AppMessages.Instance.AddWarning(String.Format(StringResources.StringSignalNotSupported, si.CreateName(name)));
								type = -1;
								break;
							case RuntimeValueType.ByteArray:		// not supported yet by CANoe API
								AppMessages.Instance.AddWarning(String.Format(StringResources.ByteArraySignalNotSupported, si.CreateName(name)));
								type = -1;
                                break;
							default:
								// Any other value type aborts the whole extraction with -3.
								return -3;
						}

						if (type != -1)
						{
							sigInfos.Add(si);
							// Built from the signal's own textual encodings, even when its
							// generated table name is already taken.
							DBValueTableInfo valueTable = CreateValueTable(sig.TextualEncodingAccess.TextualEncodings);
							string sGeneratedValueTableName = sig.TextualEncodingAccess.GeneratedValueTableName;
							// Only the first signal or variable that uses a generated table name
							// gets it; later ones keep their entries but get a null name, so one
							// name never labels two tables.
							if (!mNames.Contains(sGeneratedValueTableName))
							{
								valueTable.Name = sGeneratedValueTableName;
								mNames.Add(sGeneratedValueTableName);
							}
							else
							{
								valueTable.Name = null;
							}
							valueTables.Add(valueTable);

							si.valueType = type;

							// Update frame information
							if (fTypeInfos != null)
							{
								// Multiplexed signals are left out of the frame layout, and the
								// first flag stops the same signals being added once per tx node.
								if (it.Multiplexor == null && first)
								{
									double dValueFactor = sig.GetHeuristicalFactor();
									double dValueOffset = sig.GetHeuristicalOffset();

									// The byte-order field is 1 for Motorola layout and 0
									// otherwise; factor and offset come from the signal's
									// heuristic values.
									sigs.Add(new DBFrameSignalInfo(sig.Name,			// name of the signal
										(ushort)type,									// data type of the signal
										(ushort)it.Startbit,							// slot ID of the first slot we need
										(ushort)sig.Bitcount,							// amount of slots that we need
                                        (it.IsMotorola) ? (ushort)1 : (ushort)0,     // type of the Byte arrangement
                                        dValueFactor,
                                        dValueOffset));
								}
							}
						}
					}

					first = false;
                }

				// Update frame information, but not for mirrored frames
				if (fTypeInfos != null && ((frame.ID & 0x40000000u) == 0))
				{
					// Only CAN frames become frame records, each with the signals collected on the
					// first tx-node pass.
					ICANFrame canFrame = frame as ICANFrame;
					if (canFrame != null)
					{
						FrameQualificationInfo fi = new FrameQualificationInfo(canFrame.Name, mNamespaceMode);
						// The frame's DLC value is passed through GetRealDLC before it is stored.
						fTypeInfos.Add(new DBFrameInfo(fi.CreateName(name), (int)canFrame.ID, GetRealDLC(canFrame.DLC), sigs));
					}
				}
            }

			// Runs once over all collected signals, after every frame has been read, so clashes
			// across frames and senders are resolved together.
			if (!Disambiguate(sigInfos, name, ref mDuplicateSymbol)) 
			{
                // possible reasons:
                // - Less namespace levels are available for signals than number of levels needed
                //   to resolve name conflicts -> e.g. prefix "VECTOR__INDEPENDENT_SIG_MSG.", but no multiple networks in the database
                // - Test: 206775

                mDuplicateSymbol = mDuplicateSymbol.Replace("VECTOR__INDEPENDENT_SIG_MSG.", string.Empty);

				// The clash name in mDuplicateSymbol has the helper-message prefix stripped before
				// the caller reads it.
				return 1;
			}

			if (mNamespaceMode == 0)
			{
				// Copies are appended only after disambiguation, so the more qualified copies are
				// not checked against each other here.
				DuplicateInNamespaces(sigInfos, valueTables);
			}

			// Reads valueTables[i] together with sigInfos[i], which relies on both lists having
			// been extended in step.
			for (int i = 0; i < sigInfos.Count; i++)
            {
                sTypeInfos.Add(CreateDBTypeInfo(sigInfos[i], name, valueTables[i]));
            }
            return 0;
        }

        /// <summary>
        /// Adds one record per environment variable. It returns -1 with no open database, -2 for a
        /// null list, -3 on an unknown data type and 1 on a name that is already taken. Variables
        /// before the failing one stay in typeInfos.
        /// </summary>
        public long ExtractEVInfos(List<DBEVOrSignalInfo> typeInfos)
        {
            if (mDBHandle == null)
            {
                return -1;
            }
            if (typeInfos == null)
            {
                return -2;
            }

            IDBNetwork network = mDBHandle.DBNetwork;
			string name = network.Name;
            if (mCustomDBNetworkName != null)
            {
				name = mCustomDBNetworkName;
            }

            string prefix = string.Empty;
            // Within 0..15 these are exactly the modes that have the value-4 bit set; only those
            // prefix the variable name with the network name, for example "Net1.MyVar".
            if ((mNamespaceMode >= 4 && mNamespaceMode <= 7) || (mNamespaceMode >= 12 && mNamespaceMode <= 15))
            {
                prefix += name;
                prefix += ".";
            }

            // An empty variable set returns success without touching mNames.
            if (mDBHandle.EnvVars.Count == 0)
            {
                return 0;
            }

            foreach (IEnvVar envVar in mDBHandle.EnvVars)
            {
                int type = 0;

            	// Integer gives 3, Real 5, String 6 and Data 7; any other data type ends the call
            	// with -3.
            	switch (envVar.DataType)
            	{
					case EnvVarDataType.Integer:
            			type = 3;
						break;

					case EnvVarDataType.Real:
						type = 5;
						break;

					case EnvVarDataType.String:
						type = 6;
						break;
					case EnvVarDataType.Data:
						type = 7;
						break;
					default:
            			return -3;
            	}

                string envVarName = prefix + envVar.Name;

                // The check runs against every name in mNames, so a variable can clash with a
                // generated value-table name or with a variable found in an earlier call.
                if (mNames.Contains(envVarName))
                {
                    mDuplicateSymbol = envVarName;
                    return 1; // duplicate Name
                }
                else
                {
                    mNames.Add(envVarName);
                }
                // The id uses the bare variable name without the network prefix, so two prefixes
                // of the same variable would give the same id.
                string id = "envvar://";
                id += envVar.Name;

                DBValueTableInfo valueTable = CreateValueTable(envVar.TextualEncodingAccess.TextualEncodings);
                string sGeneratedValueTableName = envVar.TextualEncodingAccess.GeneratedValueTableName;
                if (!mNames.Contains(sGeneratedValueTableName))
                {
                    valueTable.Name = sGeneratedValueTableName;
                    mNames.Add(sGeneratedValueTableName);
                }
                else
                {
                    valueTable.Name = null;
                }

                typeInfos.Add(new DBEVOrSignalInfo(envVarName, id, type, valueTable));
            }

            return 0;
        }

        public string GetDuplicateSymbol()
        {
            return mDuplicateSymbol;
        }

        /// <summary>
        /// Adds each global value table under the first free name among its bare name and three
        /// prefixed forms. It returns 1, recording the last tried name, when all of them are taken;
        /// -1 means no open database and -2 a null list.
        /// </summary>
        public long ExtractValueTableInfos(List<DBValueTableInfo> infos, string networkName)
        {
            if (mDBHandle == null)
            {
                return -1;
            }
            if (infos == null)
            {
                return -2;
            }

            uint count = mDBHandle.GlobalValueTables.Count;

            if (count == 0)
            {
                // The list is cleared only when the database has no global tables; otherwise new
                // entries are appended to whatever it already holds.
                infos.Clear();
                return 0;
            }
            foreach (IGlobalValueTable vtable in mDBHandle.GlobalValueTables)
            {
                var name = vtable.Name;
                string value = "ValueTables.";
                // VTT-443: allow use of <networkname.valuetable> to prevent use of global value tables/envvars
                // vttable could be "ValueTables.vtable", "<networkName>.ValueTables.vtable" or even "<networkName>.<custom dbnetwork name>.ValueTables.vtable"
                string[] vttables = new string[3] { value, string.IsNullOrEmpty(networkName) ? value : networkName + "." + value, string.IsNullOrEmpty(networkName) ? mCustomDBNetworkName + "." + value : networkName + "." + mCustomDBNetworkName + "." + value };
                // Candidates are tried in order. For example, if "Gear" is taken,
                // "ValueTables.Gear" is tried next, then networkName + ".ValueTables.Gear", then
                // the form that also includes the custom network name. With no networkName, the
                // second candidate equals the first.
                bool bFound = !mNames.Contains(name);
                for (int i = 0; !bFound && i < vttables.Length; i++)
                {
                    name = vttables[i] + vtable.Name;
                    if (!mNames.Contains(name))
                    {
                        bFound = true;
                    }
                }
                if (!bFound)
                {
                    mDuplicateSymbol = name;
                    return 1;
                }
                // The chosen name is reserved at once, so a later table with the same name moves
                // on to the next prefix.
                mNames.Add(name);
                DBValueTableInfo valueTable = CreateValueTable(vtable.TextualEncodingAccess.TextualEncodings);
                valueTable.Name = name;
                infos.Add(valueTable);
            }

            return 0;
        }
        #region ETH

        public void SetCustomDBNetworkName(string networkName)
        {
            mCustomDBNetworkName = networkName;
        }

        /// <summary>
        /// Prevents the following error in Ethernet databases with many ECUs that must not have a name collision according to design:
        /// two ECUs have a SOME/IP application endpoint with the same transport protocol, port, IP-Address, MAC-Address, VLAN.
        /// Why not rely on the IDs of endpoints in the database? It is possible, that the IDs vary. But the content is identical.
        /// So the APIs of the orignal objects are called only once, the results are cached.
        /// </summary>
        private static Dictionary<uint, object> sRegisteredCOMdbLibObjects = new Dictionary<uint, object>();
        /// <summary>
        /// Shares one SendBehavior per (send type, cycle time) pair, so equal timings anywhere in a
        /// cluster extraction map to the same instance. Like the object cache, it is static, shared
        /// by all instances, and emptied at the end of ExtractEthernetClusterInformation.
        /// </summary>
        private static Dictionary<Tuple<SendBehavior.SendType, double>, SendBehavior> sRegisteredSendBehavior = new Dictionary<Tuple<SendBehavior.SendType, double>, SendBehavior>();

        private bool IsKnownCOMdbLibObject(ICOMdbLibObject comObject)
        {
            if (comObject == null)
            {
                return false;
            }
            // Lookup is by UniqueKey, so two library objects with the same key count as the same
            // object.
            if (sRegisteredCOMdbLibObjects.ContainsKey(comObject.UniqueKey))
            {
                return true;
            }
            return false;
        }

        private object GetRegisteredCOMdbLibObject(ICOMdbLibObject comObject)
        {
            if (comObject != null && sRegisteredCOMdbLibObjects.ContainsKey(comObject.UniqueKey))
            {
                // A registered value may be null, and callers then get null back even though
                // IsKnownCOMdbLibObject returned true.
                return sRegisteredCOMdbLibObjects[comObject.UniqueKey];
            }
            return null;
        }

        private void RegisterCOMdbLibObject(ICOMdbLibObject comObject, object dbAccessObject)
        {
            if (comObject != null)
            {
                // Dictionary.Add throws on a key that is already present, so every caller checks
                // IsKnownCOMdbLibObject before registering.
                sRegisteredCOMdbLibObjects.Add(comObject.UniqueKey, dbAccessObject);
            }
        }


        private NetworkEndpoint GetNetworkEndpoint(IPAddress ip, PhysicalAddress mac, bool hasVlan, ushort vlanId)
        {
            // The VLAN id is set only when hasVlan is true, so callers pass 0 when there is none.
            NetworkEndpoint nep = new NetworkEndpoint(ip, mac);
            if (hasVlan)
            {
                nep.SetVlanIdentifier(vlanId);
            }
            return nep;
        }

        private ApplicationEndpoint GetApplicationEndpoint(NetworkEndpoint nep, ushort port, bool isReliable)
        {
            return new ApplicationEndpoint(nep, port, isReliable);
        }

        /// <summary>
        /// Reads the port and protocol from a local or remote endpoint's transport configuration;
        /// if both casts succeed, the remote configuration is the one used.
        /// </summary>
        private ushort GetPort(ICOMdbLibObject iApplicationEndpoint, ref bool isReliable)
        {
            IEthernetTransportProtocolConfiguration tpc = null;

            IApplicationEndPoint iAep = iApplicationEndpoint as IApplicationEndPoint;
            if (iAep != null)
            {
                tpc = iAep.EthernetTransportProtocolConfiguration;
            }

            IRemoteApplicationEndPoint iRemoteEp = iApplicationEndpoint as IRemoteApplicationEndPoint;
            if (iRemoteEp != null)
            {
                tpc = iRemoteEp.EthernetTransportProtocolConfiguration;
            }

            if (tpc != null)
            {
                // Only TCP counts as reliable, and any other protocol type sets isReliable to
                // false.
                isReliable = (tpc.TransportProtocolConfigurationType == EthernetTransportProtocolConfigurationType.TCP);
                // Convert.ToUInt16 throws if the port number doesn't fit into 16 bits.
                return Convert.ToUInt16(tpc.PortNumber);
            }

            // With no transport configuration the result is port 0 and unreliable.
            isReliable = false;
            return 0;
        }

        private IPAddress GetIpAddress(ICOMdbLibObject iApplicationEndpoint)
        {
            IEthernetChannel dummy1 = null;
            IEthernetVLANMembershipSet dummy2 = null;
            IEthernetController dummy3 = null;
            // Overload for callers that need only the address; the channel, VLAN set and
            // controller outputs are discarded.
            return GetIpAddress(iApplicationEndpoint, ref dummy1, ref dummy2, ref dummy3);
        }

        /// <summary>
        /// Resolves the first address object of an endpoint into an IPAddress and sets the channel,
        /// VLAN memberships and controller that go with it. It tries dynamic IPv4, static IPv4,
        /// dynamic IPv6 and static IPv6 in that order, and returns null, with all outputs null,
        /// when none of them matches.
        /// </summary>
        private IPAddress GetIpAddress(ICOMdbLibObject iApplicationEndpoint, ref IEthernetChannel iEthChannel, ref IEthernetVLANMembershipSet iVlanMembershipSet, ref IEthernetController iAepController)
        {
            // get address. this depends on the size of the address pool
            ICOMdbLibObject addressObject = null;
            IPAddress ipAdr = null;
            // The outputs are reset first, so a static address, which supplies no channel, VLAN or
            // controller, leaves them null rather than holding stale values.
            iEthChannel = null;
            iVlanMembershipSet = null;
            iAepController = null;

            IApplicationEndPoint iAep = iApplicationEndpoint as IApplicationEndPoint;
            if (iAep != null && iAep.EthernetNetworkEndpointAddresses.Count > 0)
            {
                addressObject = iAep.EthernetNetworkEndpointAddresses[0];
            }

            IRemoteApplicationEndPoint iRemoteEp = iApplicationEndpoint as IRemoteApplicationEndPoint;
            // For a remote endpoint, the first address of its first local endpoint takes
            // precedence, and its own address is used only when there is none.
            if (iRemoteEp != null)
            {
                if (iRemoteEp.ApplicationEndPoints.Count > 0 &&  iRemoteEp.ApplicationEndPoints[0].EthernetNetworkEndpointAddresses.Count > 0)
                {
                    addressObject = iRemoteEp.ApplicationEndPoints[0].EthernetNetworkEndpointAddresses[0];
                }
                else
                {
                    addressObject = iRemoteEp.EthernetAddress;
                }
            }

            // The cached tuple restores all four outputs together, so a second endpoint sharing
            // the address object gets the same channel and controller without querying the library
            // again.
            if (IsKnownCOMdbLibObject(addressObject))
            {
                var tuple = GetRegisteredCOMdbLibObject(addressObject) as Tuple<IPAddress, IEthernetChannel, IEthernetVLANMembershipSet, IEthernetController>;
                ipAdr = tuple.Item1;
                iEthChannel = tuple.Item2;
                iVlanMembershipSet = tuple.Item3;
                iAepController = tuple.Item4;
                return ipAdr;
            }

            IEthernetNetworkEndpointIPv4Address dynIpAddress = addressObject as IEthernetNetworkEndpointIPv4Address;
            // The dynamic form is used only if it actually holds an address object; otherwise the
            // checks fall through to the static forms.
            if (dynIpAddress != null && dynIpAddress.EthernetIPv4Address != null)
            {
                ipAdr = new IPAddress(NetworkToHostByteOrder(dynIpAddress.EthernetIPv4Address.IPv4AddressAsUINT));
                iVlanMembershipSet = dynIpAddress.EthernetVLANMemberships;
                iAepController = dynIpAddress.EthernetController;
                iEthChannel = dynIpAddress.EthernetChannel;
                RegisterCOMdbLibObject(addressObject, new Tuple<IPAddress, IEthernetChannel, IEthernetVLANMembershipSet, IEthernetController>(ipAdr, iEthChannel, iVlanMembershipSet, iAepController));
                return ipAdr;
            }

            // try to extract an ipv4 address with static addressing
            IEthernetIPv4Address statIpAddress = addressObject as IEthernetIPv4Address;
            // Static addresses register a tuple whose channel, VLAN and controller are null.
            if (statIpAddress != null)
            {
                ipAdr = new IPAddress(NetworkToHostByteOrder(statIpAddress.IPv4AddressAsUINT));
                RegisterCOMdbLibObject(addressObject, new Tuple<IPAddress, IEthernetChannel, IEthernetVLANMembershipSet, IEthernetController>(ipAdr, iEthChannel, iVlanMembershipSet, iAepController));
                return ipAdr;
            }

            // try to extract an ipv6 address with dynamic addressing
            IEthernetNetworkEndpointIPv6Address dynIpv6Address = addressObject as IEthernetNetworkEndpointIPv6Address;
            if (dynIpv6Address != null  && dynIpv6Address.EthernetIPv6Address != null)
            {
                ipAdr = new IPAddress(dynIpv6Address.EthernetIPv6Address.IPv6AddressAsByteArray);
                iVlanMembershipSet = dynIpv6Address.EthernetVLANMemberships;
                iAepController = dynIpv6Address.EthernetController;
                iEthChannel = dynIpv6Address.EthernetChannel;
                RegisterCOMdbLibObject(addressObject, new Tuple<IPAddress, IEthernetChannel, IEthernetVLANMembershipSet, IEthernetController>(ipAdr, iEthChannel, iVlanMembershipSet, iAepController));
                return ipAdr;
            }

            // try to extract an ipv6 address with static addressing
            IEthernetIPv6Address statIpv6Address = addressObject as IEthernetIPv6Address;
            if (statIpv6Address != null)
            {
                ipAdr = new IPAddress(statIpv6Address.IPv6AddressAsByteArray);
                RegisterCOMdbLibObject(addressObject, new Tuple<IPAddress, IEthernetChannel, IEthernetVLANMembershipSet, IEthernetController>(ipAdr, iEthChannel, iVlanMembershipSet, iAepController));
                return ipAdr;
            }

            // Nothing is registered here, so an address object that can't be resolved is tried
            // again on every call.
            return ipAdr;
        }

        /// <summary>
        /// Returns null for a null timing; otherwise it returns the shared instance for the
        /// timing's send type and cycle time.
        /// </summary>
        private SendBehavior GetSendBehavior(ITransmissionModeTiming iTransmissionModeTiming)
        {
            SendBehavior sendBehavior = null;

            if (iTransmissionModeTiming != null)
            {
                SendBehavior.SendType sendType = SendBehavior.SendType.None;
                double dCycleTimeMs = 0;
                double period;
                if (iTransmissionModeTiming.CyclicTiming != null && iTransmissionModeTiming.CyclicTiming.TimePeriod != null)
                {
                    sendType |= SendBehavior.SendType.Cyclic;
                    // The parse uses the invariant culture and allows only a decimal point. For
                    // example, "10.5" gives 10.5, while "1e3" or a value with a leading sign
                    // fails, leaving the cycle time at 0 but still marked cyclic.
                    if (double.TryParse(iTransmissionModeTiming.CyclicTiming.TimePeriod.Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out period))
                        dCycleTimeMs = period;
                }
                if (iTransmissionModeTiming.EventControlledTiming != null)
                {
                    sendType |= SendBehavior.SendType.Event;
                }

                // The key holds the combined flags, so cyclic plus event with 10 ms and cyclic
                // alone with 10 ms are cached separately.
                var genericKey = new Tuple<SendBehavior.SendType, double>(sendType, dCycleTimeMs);
                if (sRegisteredSendBehavior.ContainsKey(genericKey))
                {
                    sendBehavior = sRegisteredSendBehavior[genericKey];
                }
                else
                {
                    sendBehavior = new SendBehavior(sendType, dCycleTimeMs);
                    sRegisteredSendBehavior[genericKey] = sendBehavior;
                }
            }

            return sendBehavior;
        }

        private SendBehavior GetSendBehavior(IEthernetField iField)
        {
            SendBehavior sendBehavior = null;

            if (iField != null)
            {
                SendBehavior.SendType sendType = SendBehavior.SendType.None;
                double dCycleTimeMs = 0;
                uint iCycleTimeMs = 0;
                // The notifier's cycle counts only when the read succeeds and is above 0;
                // otherwise the key is (None, 0).
                if (iField.Notifier != null && iField.Notifier.GetApplicationCycleInMs(ref iCycleTimeMs).PropertyOK && iCycleTimeMs > 0)
                {
                    sendType |= SendBehavior.SendType.Cyclic;
                    dCycleTimeMs = Convert.ToDouble(iCycleTimeMs);
                }

                // Note: it is always event-controlled

                // register for repetitions
                var genericKey = new Tuple<SendBehavior.SendType, double>(sendType, dCycleTimeMs);
                if (sRegisteredSendBehavior.ContainsKey(genericKey))
                {
                    sendBehavior = sRegisteredSendBehavior[genericKey];
                }
                else
                {
                    sendBehavior = new SendBehavior(sendType, dCycleTimeMs);
                    sRegisteredSendBehavior[genericKey] = sendBehavior;
                }
            }

            return sendBehavior;
        }

        private SendBehavior GetSendBehavior(IEthernetEvent iEvent)
        {
            SendBehavior sendBehavior = null;

            if (iEvent != null)
            {
                SendBehavior.SendType sendType = SendBehavior.SendType.None;
                double dCycleTimeMs = 0; 
                uint iCycleTimeMs = 0;
                // Same rule as for fields, but the cycle is read from the event itself rather than
                // from a notifier.
                if (iEvent.GetApplicationCycleInMs(ref iCycleTimeMs).PropertyOK && iCycleTimeMs > 0)
                {
                    sendType |= SendBehavior.SendType.Cyclic;
                    dCycleTimeMs = Convert.ToDouble(iCycleTimeMs);
                }

                // Note: it is always event-controlled

                // register for repetitions
                var genericKey = new Tuple<SendBehavior.SendType, double>(sendType, dCycleTimeMs);
                if (sRegisteredSendBehavior.ContainsKey(genericKey))
                {
                    sendBehavior = sRegisteredSendBehavior[genericKey];
                }
                else
                {
                    sendBehavior = new SendBehavior(sendType, dCycleTimeMs);
                    sRegisteredSendBehavior[genericKey] = sendBehavior;
                }
            }

            return sendBehavior;
        }

        /// <summary>
        /// Builds the cluster object graph for an Ethernet database; for any other network type,
        /// cluster is left unchanged. It always returns 0 and needs a database opened by
        /// OpenDBFile.
        /// </summary>
        public long ExtractEthernetClusterInformation(ref Cluster cluster)
        {
            IDBNetwork network = mDBHandle.DBNetwork;

            // prepare cluster information
            IEthernetCluster iEthCluster = network as IEthernetCluster;
            if (iEthCluster != null)
            {

                // Can only match before the caches are emptied at the end of this method, so each
                // call rebuilds the graph from scratch.
                if (IsKnownCOMdbLibObject(iEthCluster))
                {
                    cluster = GetRegisteredCOMdbLibObject(iEthCluster) as Cluster;
                    return 0;
                }

                cluster = new Cluster(iEthCluster.Name);
                RegisterCOMdbLibObject(iEthCluster, cluster);

                // Each node is registered before its endpoints are read, and each endpoint also
                // adds its network endpoint to the node the first time that endpoint is seen.
                foreach (IEthernetNode iEthNode in iEthCluster.EthernetNodes)
                {
                    EthernetECU ethNode = new EthernetECU(iEthNode.Name);
                    RegisterCOMdbLibObject(iEthNode, ethNode);


                    foreach (IApplicationEndPoint iApplicationEndpoint in iEthNode.ApplicationEndPoints)
                    {
                        var appEndpoint = ExtractApplicationEndpoint(iApplicationEndpoint, false);
                        if (appEndpoint != null)
                        {
                            ethNode.AddApplicationEndpoint(appEndpoint);
                            // Contains avoids listing a network endpoint twice when several
                            // application endpoints share it.
                            if (appEndpoint.NetEndpoint != null && !ethNode.GetNeps().Contains(appEndpoint.NetEndpoint))
                            {
                                ethNode.AddNetworkEndpoint(appEndpoint.NetEndpoint);
                            }
                        }
                    }

                    cluster.AddIECU(ethNode);
                }
            }
            // Clearing both static caches ends object sharing for this extraction, so objects from
            // a later database never reuse earlier ones.
            sRegisteredCOMdbLibObjects.Clear();
            sRegisteredSendBehavior.Clear();
            return 0;
        }

        /// <summary>
        /// Converts a local application endpoint, reusing the cached object when there is one.
        /// isRecursiveCall is true when called while resolving PDU transmissions; the PDU and
        /// service-instance walk is then skipped, which stops extraction from going from PDU to
        /// endpoint to PDU again.
        /// </summary>
        private ApplicationEndpoint ExtractApplicationEndpoint(IApplicationEndPoint iAep, bool isRecursiveCall)
        {
            ApplicationEndpoint ret = null;
            if (IsKnownCOMdbLibObject(iAep))
            {
                ret = GetRegisteredCOMdbLibObject(iAep) as ApplicationEndpoint;
            }
            else
            {
                IEthernetChannel iEthChannel = null;
                IEthernetVLANMembershipSet iVlanMembershipSet = null;
                IEthernetController iAepController = null;
                PhysicalAddress mac = null;
                bool hasVlan = false;
                ushort vlanId = 0;

                IPAddress ipAdr = GetIpAddress(iAep, ref iEthChannel, ref iVlanMembershipSet, ref iAepController);

                bool isReliable = false;
                ushort port = GetPort(iAep, ref isReliable);

                // An endpoint counts as VLAN-tagged only if its address came with a channel that
                // names a VLAN; its id is converted to 16 bits.
                if (iEthChannel != null && iEthChannel.EthernetVLAN != null)
                {
                    vlanId = Convert.ToUInt16(iEthChannel.EthernetVLAN.VLANIdentifier);
                    hasVlan = true;
                }

                if (iAepController != null)
                {
                    if (IsKnownCOMdbLibObject(iAepController))
                    {
                        mac = GetRegisteredCOMdbLibObject(iAepController) as PhysicalAddress;
                    }
                    else
                    {
                        byte[] macArray = GetMacAddressArray(iAepController);
                        if (macArray != null)
                        {
                            mac = new PhysicalAddress(macArray);
                        }
                        // The MAC is registered even when null, so a controller without a readable
                        // address is not queried again.
                        RegisterCOMdbLibObject(iAepController, mac);
                    }
                }

                NetworkEndpoint networkEndpoint = GetNetworkEndpoint(ipAdr, mac, hasVlan, vlanId);

                ret = GetApplicationEndpoint(networkEndpoint, port, isReliable);
                // The endpoint is registered before its PDUs are walked, so nested lookups of the
                // same endpoint find it in the cache.
                RegisterCOMdbLibObject(iAep, ret);
            }

            // Runs on cached endpoints too, whenever the call is not recursive.
            if (ret != null && !isRecursiveCall)
            {
                // extract further information
                foreach(var pdu in ExtractPDUs(iAep.RxEthernetPDUs))
                {
                    ret.AddRxEthernetPDU(pdu);
                }

                foreach (var pdu in ExtractPDUs(iAep.TxEthernetPDUs))
                {
                    ret.AddTxEthernetPDU(pdu);
                }

                foreach (var instance in ExtractServiceInstances(iAep.ProvidedServiceInstances))
                {
                    ret.AddProvidedServiceInstance(instance);
                }

                foreach (var instance in ExtractServiceInstances(iAep.ConsumedServiceInstances))
                {
                    ret.AddConsumedServiceInstance(instance);
                }
            }

            return ret;
        }

        /// <summary>
        /// Pairs the source and destination endpoints of one PDU transmission, and returns null if
        /// either side can't be built.
        /// </summary>
        private ConnectionInformation ExtractConnectionInformation(IRemoteApplicationEndPoint iRemoteSrc, IRemoteApplicationEndPoint iRemoteDst)
        {
            ConnectionInformation ret = null;
            ApplicationEndpoint src = null;
            ApplicationEndpoint dst = null;

            // build source network endpoint
            if (iRemoteSrc != null && iRemoteSrc.ApplicationEndPoints.Count == 1)
            {
                // With exactly one local endpoint behind the remote one, the full local endpoint,
                // including MAC and VLAN, is used.
                src = ExtractApplicationEndpoint(iRemoteSrc.ApplicationEndPoints[0], true);
            }
            else if (iRemoteSrc != null)
            {
                bool isReliable = false;
                var my_ip = GetIpAddress(iRemoteSrc);
                var my_port = GetPort(iRemoteSrc, ref isReliable);
                // Otherwise the endpoint is built from the remote object's own address and port,
                // with no MAC and no VLAN.
                var my_nep = GetNetworkEndpoint(my_ip, null, false, 0);
                src = GetApplicationEndpoint(my_nep, my_port, isReliable);
            }

            // build destination network endpoint
            if (iRemoteDst != null && iRemoteDst.ApplicationEndPoints.Count > 0)
            {
                if (iRemoteDst.ApplicationEndPoints.Count == 1)
                {
                    dst = ExtractApplicationEndpoint(iRemoteDst.ApplicationEndPoints[0], true);
                }
                else
                {
                    ApplicationEndpoint candidate = null;
                    foreach(IApplicationEndPoint iApplicationEndpoint in iRemoteDst.ApplicationEndPoints)
                    { 
                        // With several candidates, the first one whose reliability and VLAN
                        // presence, and VLAN id if any, match the source is chosen. If none
                        // matches, dst stays null and no connection is created.
                        candidate = ExtractApplicationEndpoint(iApplicationEndpoint, true);

                        // prove for correct Port & Vlan, Reliability & Remote-EP-Determination-Mode-Based
                        if (src != null && src.NetEndpoint != null && candidate.NetEndpoint != null &&
                            src.IsReliable == candidate.IsReliable && src.NetEndpoint.HasVlan == candidate.NetEndpoint.HasVlan)
                        {
                            if (!src.NetEndpoint.HasVlan || (src.NetEndpoint.VlanId == candidate.NetEndpoint.VlanId))
                            {
                                dst = candidate;
                                break;
                            }
                        }
                    }
                }
            }
            else if (iRemoteDst != null)
            {
                bool isReliable = false;
                var remote_ip = GetIpAddress(iRemoteDst);
                var remote_port = GetPort(iRemoteDst, ref isReliable);
                var remote_nep = GetNetworkEndpoint(remote_ip, null, false, 0);
                dst = GetApplicationEndpoint(remote_nep, remote_port, isReliable);
            }


            if (src != null && dst != null)
            {

                ret = new ConnectionInformation(src, dst);
            }

            return ret;
        }

        /// <summary>
        /// Converts each PDU in the set, reusing cached ones, and returns an empty list for a null
        /// set.
        /// </summary>
        private List<EthernetPDU> ExtractPDUs(IEthernetPDUSet pduSet)
        {
            var result = new List<EthernetPDU>();
            if (pduSet == null)
            {
                return result;
            }

            foreach(IEthernetPDU iPdu in pduSet)
            {
         	    EthernetPDU ethPdu = null;
                if (IsKnownCOMdbLibObject(iPdu))
                {
                    ethPdu = GetRegisteredCOMdbLibObject(iPdu) as EthernetPDU;
                }
                else
                {
                    // PDUs without AUTOSAR info stay at PDUType.None, and unknown AUTOSAR types
                    // fall to the same value.
                    PDUType pduType = PDUType.None;
                    if (iPdu.AUTOSARInfo != null)
                    {
                        switch(iPdu.AUTOSARInfo.AutosarPDUType)
                        {
                            case AutosarPduType.ARPDU:
                            {
                                pduType = PDUType.ARPDU;
                                break;
                            }
                            case AutosarPduType.DLTPDU:
                            {
                                pduType = PDUType.DLTPDU;
                                break;
                            }
                            case AutosarPduType.DoIPPDU:
                            {
                                pduType = PDUType.DoIPPDU;
                                break;
                            }
                            case AutosarPduType.ISignalIPDU:
                            {
                                pduType = PDUType.ISignalIPDU;
                                break;
                            }
                            case AutosarPduType.IdsMPDU:
                            {
                                pduType = PDUType.IdsMPDU;
                                break;
                            }
                            case AutosarPduType.NPDU:
                            {
                                pduType = PDUType.NPDU;
                                break;
                            }
                            case AutosarPduType.NMPDU:
                            {
                                pduType = PDUType.NMPDU;
                                break;
                            }
                            case AutosarPduType.SecuredIPDU:
                            {
                                pduType = PDUType.SecuredIPDU;
                                break;
                            }
                            case AutosarPduType.TTPDU:
                            {
                                pduType = PDUType.TTPDU;
                                break;
                            }
                            case AutosarPduType.UDPNMPDU:
                            {
                                pduType = PDUType.UDPNMPDU;
                                break;
                            }
                            case AutosarPduType.hidden:
                            {
                                pduType = PDUType.hidden;
                                break;
                            }
                            case AutosarPduType.none:
                            default:
                            {
                                pduType = PDUType.None;
                                break;
                            }
                        }
                    }

                    uint headerId = 0;
                    if (iPdu.AUTOSARInfo != null && iPdu.AUTOSARInfo.ContainedProps != null)
                    {
                        // The header id is the long header of the contained-PDU properties, or 0
                        // when they are absent.
                        headerId = iPdu.AUTOSARInfo.ContainedProps.HeaderLongHeader;
                    }

                    // extract transmission condition for this one time only per database
                    TransmissionCondition transmissionCondition = null;
                    if (iPdu.AUTOSARInfo != null)
                    {
                        IAUTOSARInfo2 iAutosarInfo2 = iPdu.AUTOSARInfo as IAUTOSARInfo2;
                        if (iAutosarInfo2 != null)
                        {
                            if (IsKnownCOMdbLibObject(iAutosarInfo2))
                            {
                                transmissionCondition = GetRegisteredCOMdbLibObject(iAutosarInfo2) as TransmissionCondition;
                            }
                            else
                            {
                                SendBehavior trueTiming = GetSendBehavior(iAutosarInfo2.TrueTiming);
                                SendBehavior falseTiming = GetSendBehavior(iAutosarInfo2.FalseTiming);
                                // A condition is created only if at least one timing exists;
                                // otherwise the PDU gets null and nothing is registered, so the
                                // check runs again for the next PDU sharing that info.
                                if (trueTiming != null || falseTiming != null)
                                {
                                    transmissionCondition = new TransmissionCondition(trueTiming, falseTiming);
                                    RegisterCOMdbLibObject(iAutosarInfo2, transmissionCondition);
                                }
                            }
                        }
                    }

                    ethPdu = new EthernetPDU(iPdu.Name, iPdu.Bytecount, headerId, pduType, transmissionCondition);
                    // Registered before its signals and transmissions are added, so the cached
                    // object is the same one that gets filled below.
                    RegisterCOMdbLibObject(iPdu, ethPdu);
                    foreach (Vector.CANoe.Runtime.Internal.DBElements.ISignal signal in ExtractISignals(iPdu.MappedSignals))
                    {
                        ethPdu.AddISignal(signal);
                    }

                    foreach(IEthernetPDUTransmission iTransmission in iPdu.PDUTransmissions)
                    {
                        ConnectionInformation iTransmissionInfo = null;
                        if (IsKnownCOMdbLibObject(iTransmission))
                        {
                            iTransmissionInfo = GetRegisteredCOMdbLibObject(iTransmission) as ConnectionInformation;
                        }
                        else
                        {
 	                        // Each transmission is resolved once per extraction, and a null result
 	                        // is cached and added as it is.
 	                        iTransmissionInfo = ExtractConnectionInformation(iTransmission.SourceRemoteApplicationEndpoint, iTransmission.DestinationRemoteApplicationEndpoint);
                            RegisterCOMdbLibObject(iTransmission, iTransmissionInfo);
                        }

                        ethPdu.AddConnectionInformation(iTransmissionInfo);
                    }
                }
                result.Add(ethPdu);
            }
            return result;
        }

        /// <summary>
        /// Converts mapped signals that have a signal attached, skipping the others, and shares one
        /// object per mapped-signal entry through the cache.
        /// </summary>
        private List<Vector.CANoe.Runtime.Internal.DBElements.ISignal> ExtractISignals(IMappedSignalSet iMappedSignals)
        {
            var result = new List<Vector.CANoe.Runtime.Internal.DBElements.ISignal>();

            foreach(IMappedSignal iMappedSignal in iMappedSignals)
            {
                if (iMappedSignal.Signal != null)
                {
                    Vector.CANoe.Runtime.Internal.DBElements.ISignal iSignal = null;
                    if (IsKnownCOMdbLibObject(iMappedSignal))
                    {
                        iSignal = GetRegisteredCOMdbLibObject(iMappedSignal) as Vector.CANoe.Runtime.Internal.DBElements.ISignal;
                    }
                    else
                    {
                        iSignal = new Vector.CANoe.Runtime.Internal.DBElements.ISignal(iMappedSignal.Signal.Name, iMappedSignal.Signal.Bitcount);
                        RegisterCOMdbLibObject(iMappedSignal, iSignal);
                    }

                    result.Add(iSignal);
                }
            }
            return result;
        }

        private List<ServiceInstance> ExtractServiceInstances(IEthernetProvidedServiceInstanceSet iProvidedServiceInstances)
        {
            var result = new List<ServiceInstance>();
            if (iProvidedServiceInstances != null)
            {
                foreach(IEthernetProvidedServiceInstance iProvinstance in iProvidedServiceInstances)
                {
                    ServiceInstance provInstance = null;
                    if (IsKnownCOMdbLibObject(iProvinstance))
                    {
                        provInstance = GetRegisteredCOMdbLibObject(iProvinstance) as ServiceInstance;
                    }
                    else
                    {
                        // The TTL is 0 when there is no service-discovery server parameter.
                        uint ttl = (uint)(iProvinstance.ServiceDiscoveryServerParameter != null ? (int)iProvinstance.ServiceDiscoveryServerParameter.TTL : 0);
                        ServiceInterface serviceInterface = ExtractServiceInterface(iProvinstance.ServiceInterface);
                        // An instance without a resolvable interface is neither returned nor
                        // registered.
                        if (serviceInterface != null)
                        {
                            provInstance = new ServiceInstance(Convert.ToUInt16(iProvinstance.InstanceID), ttl, serviceInterface);
                            RegisterCOMdbLibObject(iProvinstance, provInstance);
                        }
                    }

                    if (provInstance != null)
                    {
                        result.Add(provInstance);
                    }
                }
            }

            return result;
        }

        private List<ServiceInstance> ExtractServiceInstances(IEthernetConsumedServiceInstanceSet iConsumedServiceInstances)
        {
            var result = new List<ServiceInstance>();
            if (iConsumedServiceInstances != null)
            {
                foreach (IEthernetConsumedServiceInstance iConsinstance in iConsumedServiceInstances)
                {
                    ServiceInstance consInstance = null;
                    if (IsKnownCOMdbLibObject(iConsinstance))
                    {
                        consInstance = GetRegisteredCOMdbLibObject(iConsinstance) as ServiceInstance;
                    }
                    else
                    {
                        // Same rules as for provided instances, but the TTL comes from the
                        // client-side parameter.
                        uint ttl = (uint)(iConsinstance.ServiceDiscoveryClientParameter != null ? (int)iConsinstance.ServiceDiscoveryClientParameter.TTL : 0);
                        ServiceInterface serviceInterface = ExtractServiceInterface(iConsinstance.ServiceInterface);
                        if (serviceInterface != null)
                        {
                            consInstance = new ServiceInstance(Convert.ToUInt16(iConsinstance.InstanceID), ttl, serviceInterface);
                            RegisterCOMdbLibObject(iConsinstance, consInstance);
                        }
                    }

                    if (consInstance != null)
                    {
                        result.Add(consInstance);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a service interface together with its methods, fields and events; a null input
        /// gives null.
        /// </summary>
        private ServiceInterface ExtractServiceInterface(IEthernetServiceInterface iServiceInterface)
        {
            if (iServiceInterface != null)
            {
                ServiceInterface result = null;
                if (IsKnownCOMdbLibObject(iServiceInterface))
                {
                    result = GetRegisteredCOMdbLibObject(iServiceInterface) as ServiceInterface;
                }
                else
                {
                    // Registered before its members are read, and ids and the major version are
                    // narrowed with Convert, which throws on overflow.
                    result = new ServiceInterface(iServiceInterface.Name, Convert.ToUInt16(iServiceInterface.ID), Convert.ToByte(iServiceInterface.ApiMajorVersion), iServiceInterface.ApiMinorVersion);
                    RegisterCOMdbLibObject(iServiceInterface, result);

                    foreach (IEthernetMethod iMethod in iServiceInterface.Methods)
                    {
                        Method me = null;
                        if (IsKnownCOMdbLibObject(iMethod))
                        {
                            me = GetRegisteredCOMdbLibObject(iMethod) as Method;
                        }
                        else
                        {
                            me = new Method(iMethod.Name, Convert.ToUInt16(iMethod.ID));
                            RegisterCOMdbLibObject(iMethod, me);
                        }
                        result.AddMethod(me);
                    }

                    foreach (IEthernetField iField in iServiceInterface.Fields)
                    {
                        Field fi = null;
                        if (IsKnownCOMdbLibObject(iField))
                        {
                            fi = GetRegisteredCOMdbLibObject(iField) as Field;
                        }
                        else
                        {
                            // The send behavior comes from the field's notifier cycle; setter,
                            // getter and notifier ids are set only for the parts that exist.
                            var sendBehavior = GetSendBehavior(iField);
                            fi = new Field(iField.Name, sendBehavior);
                            if (iField.Setter != null)
                            {
                                fi.SetSetterId(Convert.ToUInt16(iField.Setter.ID));
                            }
                            if (iField.Getter != null)
                            {
                                fi.SetGetterId(Convert.ToUInt16(iField.Getter.ID));
                            }
                            if (iField.Notifier != null)
                            {
                                fi.SetNotifierId(Convert.ToUInt16(iField.Notifier.ID));
                            }
                            RegisterCOMdbLibObject(iField, fi);
                        }

                        result.AddField(fi);
                    }

                    foreach (IEthernetEvent iEvent in iServiceInterface.Events)
                    {
                        Event ev = null;
                        if (IsKnownCOMdbLibObject(iEvent))
                        {
                            ev = GetRegisteredCOMdbLibObject(iEvent) as Event;
                        }
                        else
                        {
                            var sendBehavior = GetSendBehavior(iEvent);
                            ev = new Event(iEvent.Name, Convert.ToUInt16(iEvent.ID), sendBehavior);
                            RegisterCOMdbLibObject(iEvent, ev);
                        }

                        result.AddEvent(ev);
                    }
                }

                return result;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// A mutable class, not a struct, so CreateValueTable can clear valid on an entry it has
        /// fetched from the dictionary.
        /// </summary>
        private class ValueMapEntry
        {
            public int value { get; set; }

            public bool valid { get; set; }
        }
    }
}
