/*
 * Turns the command line into a GenerationCommand whose Params is either DBGenerationParams or
 * CaplGenerationParams, then runs it on a Generator that reports its messages and progress to the
 * console. Run chooses the generation path from the runtime type of Params. Main maps the outcome
 * to an exit code: 2 when parsing yields no command, 1 when a GeneratorException is thrown,
 * otherwise 0.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The start of the generator: runs one GenerationCommand from the command line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed whenever ParseCommandLine returns null, including for an unknown command name.
        /// </summary>
        private const string Usage =
            "Usage: TypeLibGenerator GenerateTypeLibraries [-force] [-namespace:<mode>] [-network:<name>] <database>..." + "\n" +
            "       TypeLibGenerator GenerateCAPLTypeLibrary [-force] <output dll> <export file>...";

        /// <summary>
        /// Prints the generator's messages.
        /// </summary>
        private class ConsoleMessageHandler : IMessageHandler
        {
            public void AddInfo(string message)
            {
                Console.WriteLine("Info: " + message);
            }

            public void AddWarning(string message)
            {
                Console.WriteLine("Warning: " + message);
            }

            public void AddError(string message)
            {
                Console.WriteLine("Error: " + message);
            }
        }

        /// <summary>
        /// Runs the command; returns 0, 1 where the generation failed, 2 for wrong arguments.
        /// </summary>
        public static int Main(string[] args)
        {
            // A null command stands for any wrong argument list, including an empty one.
            GenerationCommand command = ParseCommandLine(args);
            if (command == null)
            {
                Console.WriteLine(Usage);
                return 2;
            }

            try
            {
                // Only GeneratorException is mapped to exit code 1; any other exception leaves
                // Main unhandled.
                Run(command);
            }
            catch (GeneratorException exception)
            {
                Console.WriteLine(exception.Message);
                return 1;
            }
            return 0;
        }

        private static GenerationCommand ParseCommandLine(string[] args)
        {
            if (args.Length == 0)
            {
                return null;
            }

            bool force = false;
            NamespaceMode namespaceMode = NamespaceMode.NoNamespace;
            string network = null;
            List<string> files = new List<string>();
            // args[0] is the command name, and the remaining arguments may mix options and files
            // in any order. A repeated -namespace: or -network: option keeps the value of its last
            // occurrence.
            foreach (string arg in args.Skip(1))
            {
                if (arg == "-force")
                {
                    force = true;
                }
                else if (arg.StartsWith("-namespace:") && args[0] == "GenerateTypeLibraries")
                {
                    // Substring(11) drops the "-namespace:" prefix. Enum.TryParse also accepts
                    // numbers, so IsDefined rejects values such as "-namespace:99" that name no
                    // member.
                    if (!Enum.TryParse(arg.Substring(11), out namespaceMode) || !Enum.IsDefined(typeof(NamespaceMode), namespaceMode))
                    {
                        return null;
                    }
                }
                else if (arg.StartsWith("-network:") && args[0] == "GenerateTypeLibraries")
                {
                    // Substring(9) drops "-network:", so "-network:" alone gives an empty name.
                    network = arg.Substring(9);
                }
                else if (arg.StartsWith("-"))
                {
                    // Reached by unknown options, and also by -namespace: and -network: under
                    // GenerateCAPLTypeLibrary, so those options fail the parse there.
                    return null;
                }
                else
                {
                    files.Add(arg);
                }
            }

            // One AppChannel instance is both the network dictionary key and every database's
            // channel assignment, so all databases share CAN channel mask 1.
            AppChannel channel = new AppChannel { BusType = BusType.CAN, ChannelMask = 1 };
            // Needs at least one database; otherwise the parse falls through to the checks below.
            if (args[0] == "GenerateTypeLibraries" && files.Count > 0)
            {
                return new GenerationCommand
                {
                    Command = args[0],
                    Params = new DBGenerationParams
                    {
                        ForceGeneration = force,
                        NamespaceMode = namespaceMode,
                        NetworkNames = network == null ? new Dictionary<AppChannel, string>() : new Dictionary<AppChannel, string> { { channel, network } },
                        DatabaseFiles = files.Select(file => new DatabaseInformation { File = file, OpenInfoString = file, ChannelAssignment = channel }).ToList()
                    }
                };
            }
            // Needs the output dll plus at least one export file, so two or more; files[0] is
            // taken as the output.
            if (args[0] == "GenerateCAPLTypeLibrary" && files.Count > 1)
            {
                return new GenerationCommand
                {
                    Command = args[0],
                    Params = new CaplGenerationParams { ForceGeneration = force, OutputFile = files[0], LibraryInfos = files.Skip(1).ToList() }
                };
            }
            return null;
        }

        private static void Run(GenerationCommand command)
        {
            Generator generator = new Generator(new ConsoleMessageHandler());
            generator.ForceGeneration = command.Params.ForceGeneration;
            generator.ProgressChanged += (sender, e) => Console.WriteLine(e.Progress + "% " + e.Message);

            // A null cast result means the command was GenerateCAPLTypeLibrary, so the cast below
            // assumes CaplGenerationParams.
            DBGenerationParams dbParams = command.Params as DBGenerationParams;
            if (dbParams != null)
            {
                generator.NamespaceMode = dbParams.NamespaceMode;
                foreach (KeyValuePair<AppChannel, string> network in dbParams.NetworkNames)
                {
                    // The single network name is passed as both string arguments.
                    generator.AddNetworkInfo(network.Key, network.Value, network.Value);
                }
                Console.WriteLine(generator.GenerateTypeLibraries(dbParams.DatabaseFiles));
                return;
            }

            CaplGenerationParams caplParams = (CaplGenerationParams)command.Params;
            // Each export file is paired with its name without extension, e.g. "exports/Tests.xml"
            // becomes "Tests".
            generator.GenerateCAPLTypeLibrary(
                caplParams.LibraryInfos.Select(file => new KeyValuePair<string, string>(file, Path.GetFileNameWithoutExtension(file))),
                caplParams.OutputFile, CaplFunctionsSet.TestModule, caplParams.FilesChanged);
        }
    }
}
