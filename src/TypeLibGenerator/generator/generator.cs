/*
 * Generates .NET type-library assemblies from database files, and a single assembly from CAPL
 * export files. Each output is rebuilt only when it is missing, older than its inputs, or carries
 * a different generation ID. DoGenerateTypeLibraries filters the databases and shares one type
 * extractor across them. For each database, GenerateTypeLibrary extracts signals, frames,
 * environment variables and value tables, feeds them to an AssemblyGenerator, compiles the result
 * and writes the ID. Network names registered through AddNetworkInfo feed both the ID and the
 * generated network info, so they must be added before generating. InformOfProgress turns a
 * listener's Cancel into GenerationCanceledException, which the public entry points absorb.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Vector.CANoe.Runtime.Internal;

namespace Vector.CANalyzer.TypeLibGenerator
{
    public class Generator: GeneratorBase
    {
        protected class NetworkName
        {
            public string Name { get; set; }
            public string Alias { get; set; }
        }

        /// <summary>
        /// Two channels are equal when bus type and channel mask match. This lets mNetworkNames be
        /// keyed by value, so a freshly built AppChannel finds the entry registered for an equal
        /// one.
        /// </summary>
        protected class AppChannelComparer : IEqualityComparer<AppChannel>
        {
            public bool Equals(AppChannel x, AppChannel y)
            {
                return x.BusType == y.BusType &&
                    x.ChannelMask == y.ChannelMask;
            }

            public int GetHashCode(AppChannel obj)
            {
                int hashCode = 0;

                // Masks above int.MaxValue fold their upper 32 bits with the bus type and subtract
                // the result from int.MaxValue. Smaller masks just XOR the bus value with the
                // mask, e.g. bus value 1 and mask 4 give 5. Equal channels always hash alike,
                // which is all the dictionary needs.
                if (obj.ChannelMask > int.MaxValue)
                {
                    // use uint64 to int32 hash, because all possible uint64 numbers are too big to get unique comparable int32 numbers
                    hashCode = int.MaxValue - (int)(((uint)((int)obj.BusType)) ^ (obj.ChannelMask >> 32));
                }
                else
                {
                    hashCode = (int)obj.BusType ^ (int)obj.ChannelMask;
                }

                return hashCode;
            }
        }

        /// <summary>
        /// Each key holds a single-bit channel mask. Lookups in GetGenerationID and
        /// GenerateTypeLibrary test one bit at a time, so a registered multi-bit mask would never
        /// match.
        /// </summary>
        protected Dictionary<AppChannel, NetworkName> mNetworkNames;

        public Generator(IMessageHandler messageHandler) : base(messageHandler)
        {
            // Defaults: no namespace qualification, and special frame types are skipped. Callers
            // can change both before generating, and both become part of the generation ID.
            NamespaceMode = NamespaceMode.NoNamespace;
            mNetworkNames = new Dictionary<AppChannel, NetworkName>(new AppChannelComparer());
            IgnoreSpecialFrameTypes = true;
        }

        public NamespaceMode NamespaceMode { get; set; }

        /// <summary>
        /// Applies the same test that DoGenerateTypeLibraries uses to pick databases, so it
        /// predicts whether that call would build anything. It returns true at the first hit. An
        /// empty list gives false unless ForceGeneration is set.
        /// </summary>
        public bool IsLibraryGenerationNecessary(IList<DatabaseInformation> databaseFiles)
        {
            if (ForceGeneration)
                return true;

            foreach(DatabaseInformation database in databaseFiles)
            {
                if (IsGenerationNecessary(database))
                    return true;
            }

            return false;
        }

        public GenerationResult GenerateTypeLibraries(IList<DatabaseInformation> databaseFiles)
        {
            return DoGenerateTypeLibraries(databaseFiles);
        }

        public void GenerateCAPLTypeLibrary(IEnumerable<KeyValuePair<string, string>> exportFilesAndNamespaces, string outputFile, CaplFunctionsSet caplFunctionSet, bool filesChanged)
        {
            DoGenerateCAPLTypeLibrary(exportFilesAndNamespaces, outputFile, caplFunctionSet, filesChanged);
        }

        public bool IgnoreSpecialFrameTypes { get; set; }

        public void AddNetworkInfo(AppChannel channel, string name, string alias)
        {
            // Indexer assignment replaces any earlier entry for an equal channel instead of
            // throwing on a duplicate.
            mNetworkNames[channel] = new NetworkName { Name = name, Alias = alias };
        }

        public GenerationResult DoGenerateTypeLibraries(IList<DatabaseInformation> databaseFiles)
        {
            // Becomes true once any database is generated, and decides between LibrariesGenerated
            // and NoGenerationNeeded at the end.
            bool result = false;
            ProgressEventArgs progressEventArgs = new ProgressEventArgs(0);
            progressEventArgs.Message = "Initializing";

            try
            {
                InformOfProgress(progressEventArgs);

                List<DatabaseInformation> libsToGenerate = new List<DatabaseInformation>();

                foreach (DatabaseInformation database in databaseFiles)
                {
                    if (ForceGeneration ||
                        IsGenerationNecessary(database))
                    {
                        libsToGenerate.Add(database);
                    }
                }

                // One extractor serves every selected database. Namespace mode and special-frame
                // handling are set once, before the loop. GenerateTypeLibrary closes the database
                // file after each file, and this finally closes once more when all are done or one
                // fails.
                ITypeInfoExtractor typeExtractor = VTypeInfoExtractorFactory.CreateTypeInfoExtractor();
                try
                {
                    typeExtractor.SetNamespaceMode((int)NamespaceMode);
                    typeExtractor.IgnoreSpecialFrameTypes = IgnoreSpecialFrameTypes;

                    // NrOfFiles and CurrentFileNr drive the overall percentage in
                    // SubProcessProgressChanged. CurrentFileNr advances only after a file has
                    // finished.
                    NrOfFiles = libsToGenerate.Count;
                    CurrentFileNr = 0;

                    foreach (DatabaseInformation database in libsToGenerate)
                    {
                        result = true;

                        GenerateTypeLibrary(database, typeExtractor);

                        CurrentFileNr++;
                    }
                }
                finally
                {
                    if (typeExtractor != null)
                    {
                        // Must be called for proper release in .NET 4.0
                        typeExtractor.CloseDBFile();
                    }
                }

                // AppMessages is a process-wide singleton that is not reset here. Any error it
                // counted since its last ResetCounter turns a run whose files all built into a
                // GenerationParserException.
                if (AppMessages.Instance.HasErrors)
                {
                    throw new GenerationParserException(AppMessages.Instance.ErrorCounter);
                }
            }
            catch (GenerationCanceledException)
            {
                // A listener's cancellation ends the run with a Canceled result rather than an
                // exception.
                return GenerationResult.Canceled;
            }
            catch (GeneratorException)
            {
                // Generator exceptions, including duplicate-symbol and parser exceptions, pass
                // through unchanged. Any other exception is wrapped below with its message kept.
                throw;
            }
            catch (Exception exception)
            {
                throw new GeneratorException(exception.Message, exception);
            }

            if (!result)
                return GenerationResult.NoGenerationNeeded;
            return GenerationResult.LibrariesGenerated;
        }

        /// <summary>
        /// All export files go into one assembly. Each pair's key is the file path used by the
        /// freshness check and the ID; the pair is also passed to the function-info extractor with
        /// caplFunctionSet.
        /// </summary>
        public void DoGenerateCAPLTypeLibrary(IEnumerable<KeyValuePair<string, string>> exportFilesAndNamespaces, string outputFile, CaplFunctionsSet caplFunctionSet, bool filesChanged)
        {
            if (outputFile == null)
            {
                throw new ArgumentNullException("outputFile");
            }

            if (outputFile == "")
            {
                throw new ArgumentException("output file name must not be empty", "outputFile");
            }

            try
            {
                ProgressEventArgs progressEventArgs = new ProgressEventArgs(0);
                progressEventArgs.Message = "Initializing";
                InformOfProgress(progressEventArgs);

                // This query is lazy, so IsGenerationNecessary and GetGenerationID each enumerate
                // the pairs again.
                IEnumerable<string> files = from x in exportFilesAndNamespaces
                                            select x.Key;

                // filesChanged forces a rebuild even when the timestamps and the stored ID would
                // say the output is current.
                if (ForceGeneration ||
                    filesChanged ||
                    IsGenerationNecessary(files, outputFile))
                {
                    // all needed libraries are created within 1 assembly (reuses types)

                    using (AssemblyGenerator assemblyGenerator = CreateAssemblyGenerator(outputFile, DotNetVersion))
                    {
                        if (exportFilesAndNamespaces != null)
                        {
                            int nrOfElements = 0;
                            List<CaplLibraryInfo> libraryInfos = new List<CaplLibraryInfo>();

                            // FIRST: parse all exportFiles to get nrOfElements (for percent calculation) and stored infos
                            foreach (KeyValuePair<string, string> kvPair in exportFilesAndNamespaces)
                            {
                                // A file that yields null is skipped: it adds nothing to the
                                // element count and generates nothing.
                                CaplLibraryInfo libraryInfo = CaplFunctionInfoExtractor.ExtractFunctionInfos(kvPair.Key, kvPair.Value, caplFunctionSet);

                                if (libraryInfo != null)
                                {
                                    libraryInfos.Add(libraryInfo);
                                    nrOfElements += libraryInfo.CountTotal();
                                }
                            }

                            // SECOND: generate all enums and function calls, updating progress bar relatively
                            progressEventArgs = new ProgressEventArgs(33);
                            progressEventArgs.Message = "Generating Classes";
                            InformOfProgress(progressEventArgs);

                            // Progress starts at 33, and the remaining two thirds are spread over
                            // all elements. For example, with 50 elements each one is worth 2 ×
                            // 0.667 ≈ 1.33 points, so a library of 12 elements moves the bar from
                            // 33 to 49.
                            float percentPerElement = 100.0f / nrOfElements;
                            float percentPerFunctionOrClass = percentPerElement * 0.66666666f;

                            float percent = 33.0f;
                            float previousFilePercent = percent;

                            foreach (CaplLibraryInfo libraryInfo in libraryInfos)
                            {
                                assemblyGenerator.GenerateEnumerationTypes(libraryInfo);
                                assemblyGenerator.GenerateCaplFunctionCalls(libraryInfo);

                                percent += percentPerFunctionOrClass * libraryInfo.CountTotal();

                                // only update for integer percent values (to avoid refresh overload)
                                // or quit if file completed
                                if (percent - previousFilePercent >= 5.0f)
                                {
                                    progressEventArgs = new ProgressEventArgs((int)percent);
                                    progressEventArgs.Message = libraryInfo.Name;
                                    InformOfProgress(progressEventArgs);
                                    previousFilePercent = percent;
                                }
                            }
                        }

                        // THIRD: compile with inbuilt CaplHelper classes
                        string[] sourceFiles;
                        // The returned string and the out list of source files are handed together
                        // to CompileAssembly.
                        string result = assemblyGenerator.FinishGeneration(out sourceFiles);

                        CompileAssembly(result, sourceFiles);

                        // The ID is written only after compilation succeeds, so a failed compile
                        // leaves the output looking stale on the next check.
                        WriteGenerationID(outputFile, GetGenerationID(files, outputFile));

                    }
                }

                // 100 is reported even when no rebuild was needed, so listeners always see
                // completion.
                progressEventArgs = new ProgressEventArgs(100);
                progressEventArgs.Message = outputFile;
                InformOfProgress(progressEventArgs);

                if (AppMessages.Instance.HasErrors)
                {
                    throw new GenerationParserException(AppMessages.Instance.ErrorCounter);
                }
            }
            catch (GenerationCanceledException)
            {
            }
            catch (GeneratorException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new GeneratorException(exception.Message, exception);
            }
        }

        /// <summary>
        /// The base class returns false, so environment-variable extraction in GenerateTypeLibrary
        /// happens only in subclasses that override this.
        /// </summary>
        protected virtual bool HasEnvironmentVariables()
        {
            return false;
        }

        /// <summary>
        /// Resolves the output path the same way GenerateTypeLibrary does. It returns true when the
        /// file is missing or its stored ID differs. Otherwise it returns true only if the database
        /// file was written later than the output.
        /// </summary>
        protected bool IsGenerationNecessary(DatabaseInformation database)
        {
            string outputfile = string.IsNullOrEmpty(database.OutputFileName) ? GetAssemblyName(database.File) : database.OutputFileName;
            if (File.Exists(outputfile))
            {
                // check version of generator first
                if (ReadGenerationID(outputfile) != GetGenerationID(database))
                    return true;

                // We're generating an assembly when:
                //  - the database file is newer than the assembly file
                FileInfo fileInfo = new FileInfo(database.File);
                FileInfo outputFileInfo = new FileInfo(outputfile);

                return (fileInfo.LastWriteTimeUtc > outputFileInfo.LastWriteTimeUtc);
            }

            return true;
        }

        /// <summary>
        /// Both generation paths get their AssemblyGenerator here, so a subclass override changes
        /// the output of both.
        /// </summary>
        protected virtual AssemblyGenerator CreateAssemblyGenerator(string outputFile, DotNetVersionType dotnetVersion)
        {
            return new AssemblyGenerator(outputFile, dotnetVersion);
        }
        /// <summary>
        /// Joins with "|" the generator assembly's full name (which includes its version), the type
        /// name, the namespace mode, bus type, channel mask, custom network name, .NET version and
        /// special-frame flag. Any change in these forces a rebuild.
        /// </summary>
        protected string GetGenerationID(DatabaseInformation database)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Generator
            stringBuilder.Append(Assembly.GetAssembly(typeof(Generator)).FullName);
            stringBuilder.Append("|");

            // Generator type
            stringBuilder.Append(typeof(Generator).FullName);
            stringBuilder.Append("|");

            // Namespace Mode
            stringBuilder.Append(NamespaceMode.ToString());
            stringBuilder.Append("|");

            stringBuilder.Append((int)database.ChannelAssignment.BusType);
            stringBuilder.Append("|");
            stringBuilder.Append(database.ChannelAssignment.ChannelMask);
            stringBuilder.Append("|");
            stringBuilder.Append(database.CustomDBNetworkName);
            stringBuilder.Append("|");

            // DotNetVersion
            stringBuilder.Append(DotNetVersion);
            stringBuilder.Append("|");
            
            // Ignore Special Frame Types
            stringBuilder.Append(IgnoreSpecialFrameTypes);
            stringBuilder.Append("|");

            AppChannel channel = new AppChannel();
            channel.BusType = database.ChannelAssignment.BusType;

            // Bit n-1 stands for channel n. For example, mask 0b101 looks up masks 1 and 4. Only
            // the registered Name is appended, each followed by ";", so changing an alias alone
            // leaves the ID unchanged.
            for (int n = 1; n <= BusChannelsMax.MaxChannelNo; n++)
            {
                // check channel mask
                if ((database.ChannelAssignment.ChannelMask & (1L << (n - 1))) != 0)
                {
                    channel.ChannelMask = (1L << (n - 1));

                    if (mNetworkNames.ContainsKey(channel))
                    {
                        // add channel name
                        stringBuilder.Append(mNetworkNames[channel].Name);
                        stringBuilder.Append(";");
                    }
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The CAPL output is rebuilt when it is missing, when its ID differs, or when any export
        /// file was written after it. An empty file list with a current ID gives false.
        /// </summary>
        protected bool IsGenerationNecessary(IEnumerable<string> libraryInfos, string outputFile)
        {
            if (File.Exists(outputFile))
            {
                // check version of generator first
                if (ReadGenerationID(outputFile) != GetGenerationID(libraryInfos, outputFile))
                    return true;

                // We're generating an assembly when:
                //  - the database file is newer than the assembly file
                foreach (string fileName in libraryInfos)
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    FileInfo outputFileInfo = new FileInfo(outputFile);

                    if (fileInfo.LastWriteTimeUtc > outputFileInfo.LastWriteTimeUtc)
                        return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the database ID, this one has no namespace mode or network data. It lists every
        /// file path in order, so the same files in another order produce a different ID.
        /// </summary>
        protected string GetGenerationID(IEnumerable<string> libraryInfos, string outputFile)
        {
            StringBuilder stringBuilder = new StringBuilder();

            // Generator
            stringBuilder.Append(Assembly.GetAssembly(typeof(Generator)).FullName);
            stringBuilder.Append("|");

            // Generator type
            stringBuilder.Append(typeof(Generator).FullName);
            stringBuilder.Append("|");

            // DotNetVersion
            stringBuilder.Append(DotNetVersion);
            stringBuilder.Append("|");

            if (libraryInfos != null)
            {
                foreach (string fileName in libraryInfos)
                {
                    stringBuilder.Append(fileName);
                    stringBuilder.Append("|");
                }
            }

            return stringBuilder.ToString();
        }

        #region private members

        private void GenerateTypeLibrary(DatabaseInformation database, ITypeInfoExtractor extractor)
        {
            List<DBEVOrSignalInfo> signals = new List<DBEVOrSignalInfo>();
            int nrOfSignals = 0;

            List<DBFrameInfo> frames = new List<DBFrameInfo>();
            int nrOfFrames = 0;

            List<DBEVOrSignalInfo> environmentVariables = new List<DBEVOrSignalInfo>();
            int nrOfEnvironmentVariables = 0;

            List<DBValueTableInfo> valueTables = new List<DBValueTableInfo>();
            int nrOfValueTables = 0;

            Cluster ethernetClusterInfo = null;
            
            // load new DB
            string fileName = database.File;
            // The database stays open until the finally block below. That block also disposes the
            // assembly generator, even when extraction throws.
            extractor.OpenDBFile(database.OpenInfoString, database.CustomDBNetworkName);
            extractor.SetCustomDBNetworkName(database.CustomDBNetworkName);

            string outputFile = string.IsNullOrEmpty(database.OutputFileName) ? GetAssemblyName(fileName) : database.OutputFileName;

            AssemblyGenerator assemblyGenerator = CreateAssemblyGenerator(outputFile, DotNetVersion);
            try
            {
                // For every extractor call here, a negative result is an internal error. For the
                // signal, environment-variable and value-table calls, 1 means a symbol would
                // appear twice under the current namespace mode.
                long extractionResult = extractor.ExtractEthernetClusterInformation(ref ethernetClusterInfo);
                if (extractionResult < 0)
                {
                    throw new GeneratorException("Internal error while processing database file " + fileName + "!");
                }

                AppChannel channelAssignment = database.ChannelAssignment;
                // Frames are collected only for CAN. Other buses pass null, so nrOfFrames stays 0
                // and the frame loop does nothing.
                bool isCANNetwork = channelAssignment.BusType == BusType.CAN;
                // Extract Signal Information
                extractionResult = extractor.ExtractSignalInfos(isCANNetwork ? frames : null, signals);
                nrOfSignals = signals.Count;
                nrOfFrames = frames.Count;

                if (extractionResult < 0)
                {
                    throw new GeneratorException("Internal error while processing database file " + fileName + "!");
                }
                if (extractionResult == 1)
                {
                    string symbol = extractor.GetDuplicateSymbol();
                    string msg = "With the current namespace setting, the signal \n" + symbol + "\n would appear twice in the generated library for \n" + fileName + ".";
                    throw new DuplicateSymbolException(symbol, msg);
                }

                if (HasEnvironmentVariables())
                {
                    // Extract EV Information
                    extractionResult = extractor.ExtractEVInfos(environmentVariables);
                    nrOfEnvironmentVariables = environmentVariables.Count;

                    if (extractionResult < 0)
                    {
                        throw new GeneratorException("Internal error while processing database file " + fileName + "!");
                    }
                    if (extractionResult == 1)
                    {
                        string symbol = extractor.GetDuplicateSymbol();
                        string msg = "With the current namespace setting, the environment variable \n" + symbol + "\n would appear twice in the generated library for \n" + fileName + ".";
                        throw new DuplicateSymbolException(symbol, msg);
                    }
                }

                // collect network infos. networks are not added to databaseInfo directly since the DBInfo needs to be serialized to generate DB hash
                List<NetworkInfo> networkInfo = new List<NetworkInfo>();
                AppChannel channel = new AppChannel();
                channel.BusType = database.ChannelAssignment.BusType;

                // Channel numbers are 1-based: bit n gives channel n+1. For example, mask 0b110
                // adds channels 2 and 3, but only those with a registered name.
                for (int n = 0; n < BusChannelsMax.MaxChannelNo; n++)
                {
                    // check channel mask
                    channel.ChannelMask = 1L << n;

                    if ((database.ChannelAssignment.ChannelMask & channel.ChannelMask) != 0 && mNetworkNames.ContainsKey(channel))
                    {
                        NetworkName name = mNetworkNames[channel];

                        networkInfo.Add(new NetworkInfo(name.Name, name.Alias, (int)channel.BusType, n + 1));
                    }
                }

                // Extract Value Tables 
                extractionResult = extractor.ExtractValueTableInfos(valueTables, networkInfo.Count > 0 ? networkInfo[0].Alias : string.Empty);
                if (extractionResult < 0)
                {
                    throw new GeneratorException("Internal error while processing database file " + fileName + "!");
                }
                if (extractionResult == 1)
                {
                    string symbol = extractor.GetDuplicateSymbol();
                    string msg = "With the current namespace setting, the value table \n" + symbol + "\n would appear twice in the generated library for \n" + fileName + ".";
                    throw new DuplicateSymbolException(symbol, msg);
                }
                nrOfValueTables = valueTables.Count;

                // calculate progress percentage values
                float totalElements = nrOfSignals + nrOfFrames + nrOfEnvironmentVariables + nrOfValueTables;
                float percentPerElement = 100.0f / totalElements;
                float percentPerFunctionOrClass = percentPerElement * 0.66666666f;

                float percent = 0;
                float previousFilePercent = 0;

                // This range test depends on the declared order of the NamespaceMode members.
                bool specialExportModes = (NamespaceMode >= NamespaceMode.OnlyNetworkName && NamespaceMode <= NamespaceMode.Full);

                // we need to generate ethernet cluster at first time because it can be used as a parameter on frame
                assemblyGenerator.GenerateEthernetCluster(ethernetClusterInfo);

                // Generate Signals
                for (int i = 0; i < nrOfSignals; i++)
                {
                    DBEVOrSignalInfo signal = signals[i];
                    assemblyGenerator.GenerateSignal(signal, networkInfo, specialExportModes);

                    percent += percentPerFunctionOrClass;

                    // only update for integer percent values (to avoid refresh overload)
                    // or quit if file completed
                    if (percent - previousFilePercent >= 5.0f)
                    {
                        SubProcessProgressChanged(percent, signal.Name);
                        previousFilePercent = percent;
                    }
                }

                // Generate Frames
                for (int i = 0; i < nrOfFrames; i++)
                {
                    DBFrameInfo frame = frames[i];

                    assemblyGenerator.GenerateFrame(frame, networkInfo, specialExportModes);

                    percent += percentPerFunctionOrClass;

                    // only update for integer percent values (to avoid refresh overload)
                    // or quit if file completed
                    if (percent - previousFilePercent >= 5.0f)
                    {
                        SubProcessProgressChanged(percent, frame.Name);
                        previousFilePercent = percent;
                    }
                }

                // Generate EVs
                for (int i = 0; i < nrOfEnvironmentVariables; i++)
                {
                    DBEVOrSignalInfo ev = environmentVariables[i];

                    assemblyGenerator.GenerateEV(ev);

                    percent += percentPerFunctionOrClass;

                    // only update for integer percent values (to avoid refresh overload)
                    // or quit if file completed
                    if (percent - previousFilePercent >= 5.0f)
                    {
                        SubProcessProgressChanged(percent, ev.Name);
                        previousFilePercent = percent;
                    }
                }

                // Generate Value Tables
                for (int i = 0; i < nrOfValueTables; i++)
                {
                    DBValueTableInfo valueTable = valueTables[i];

                    assemblyGenerator.GenerateValueTable(valueTable);

                    percent += percentPerFunctionOrClass;

                    // only update for integer percent values (to avoid refresh overload)
                    // or quit if file completed
                    if (percent - previousFilePercent >= 5.0f)
                    {
                        SubProcessProgressChanged(percent, valueTable.Name);
                        previousFilePercent = percent;
                    }
                }

                // compile all generated code
                string[] helperFiles;
                string result = assemblyGenerator.FinishGeneration(out helperFiles);

                CompileAssembly(result, helperFiles);

                // The ID is written only after a successful compile, so a failure leaves the
                // library marked for regeneration.
                WriteGenerationID(outputFile, GetGenerationID(database));

                SubProcessProgressChanged(100, outputFile);
            }
            finally
            {
                assemblyGenerator.Dispose();

                // Must be called for proper release in .NET 4.0
                extractor.CloseDBFile();
            }
        }

        /// <summary>
        /// Maps a file's own 0–100 progress onto its slice of the whole run: (CurrentFileNr +
        /// percent/100) / NrOfFiles. For example, with 4 files, 50% on the second file gives (1 +
        /// 0.5) / 4 = 0.375, which is reported as 37.
        /// </summary>
        protected void SubProcessProgressChanged(float percent, string message)
        {
            float totalPercent = CurrentFileNr / (float)NrOfFiles;
            totalPercent += percent * 0.01f * (1.0f / NrOfFiles);

            ProgressEventArgs progressEventArgs = new ProgressEventArgs((int)(totalPercent * 100));
            progressEventArgs.Message = message;
            InformOfProgress(progressEventArgs);
        }

        /// <summary>
        /// Listeners cancel by setting Cancel on the event arguments. The exception thrown then
        /// unwinds through the finally blocks that dispose the generator and close the database.
        /// </summary>
        protected void InformOfProgress(ProgressEventArgs eventArgs)
        {
            FireProgressChanged(this, eventArgs);

            if (eventArgs.Cancel)
            {
                throw new GenerationCanceledException();
            }
        }

        protected int NrOfFiles { get; set; }
        protected int CurrentFileNr { get; set; }
        #endregion
    }
}
