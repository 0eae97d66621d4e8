/*
 * Serializable parameter holders for generation requests. Database parameters carry namespace
 * mode, per-channel network names and database list; CAPL parameters carry input files, output
 * file and a changed flag. Both inherit the force flag, and a command string pairs with either.
 */
using System;
using System.Collections.Generic;


namespace Vector.CANalyzer.TypeLibGenerator
{
    [Serializable()]
    public class GenerationParams
    {
        public bool ForceGeneration;
    }

    [Serializable()]
    public class DBGenerationParams: GenerationParams
    {
        public NamespaceMode NamespaceMode { get; set; }
        public Dictionary<AppChannel, string> NetworkNames { get; set; }
        public List<DatabaseInformation> DatabaseFiles { get; set; }
    }

    [Serializable()]
    public class CaplGenerationParams: GenerationParams
    {
        public List<string> LibraryInfos { get; set; }
        public string OutputFile { get; set; }
        public bool FilesChanged { get; set; }
    }

    [Serializable()]
    public class GenerationCommand
    {
        public string Command { get; set; }
        public GenerationParams Params { get; set; }
    }

}
