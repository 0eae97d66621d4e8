/*
 * Gives code generators shared services: message and error counter setup, progress events, output
 * file naming, a ".gen" side file holding a generation identifier, and compilation of generated C#
 * sources into a DLL. CompileAssembly refuses to run if errors were already reported, references
 * the runtime assemblies and picks the compiler version from DotNetVersion. On success the source
 * files are deleted; on failure a GeneratorException or DuplicateSymbolException describes the
 * compiler errors.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    using Microsoft.CSharp;

    using Vector.CANoe.Runtime.Internal;
    using Vector.CANoe.TFS.Internal;
    using Vector.Tools.Internal;

    /// <summary>
    /// The base class for code generation.
    /// </summary>
    public class GeneratorBase
    {
        #region public method

        /// <summary>
        /// Points the shared AppMessages singleton at this handler and resets its counters, so a
        /// new generator affects messages of any earlier one.
        /// </summary>
        public GeneratorBase(IMessageHandler messageHandler)
        {
            AppMessages.Instance.MessageHandler = messageHandler;
            AppMessages.Instance.ResetCounter();
        }

        public bool ForceGeneration { get; set; }

        public DotNetVersionType DotNetVersion { get; set; }

        public bool GenerateDebugInfo { get; set; }

        public event EventHandler<ProgressEventArgs> ProgressChanged;

        #endregion public method

        #region protected methods

        /// <summary>
        /// Always passes this generator as sender, whatever sender the caller gives.
        /// </summary>
        protected void FireProgressChanged(object sender, ProgressEventArgs eventArgs)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Cuts at the last dot: "Lib.can" gives "Lib.dll", "a.b.c" gives "a.b.dll", "Lib" gives
        /// "Lib.dll".
        /// </summary>
        protected static string GetAssemblyName(string fileName)
        {
            // File without a extension or a '.' at the end.
            int point = fileName.LastIndexOf('.');
            if (point == -1)
            {
                return fileName + ".dll";
            }

            return fileName.Substring(0, point) + ".dll";
        }

        /// <summary>
        /// Overwrites outputFile plus ".gen" with the id on one line; a too long path becomes a
        /// GeneratorException.
        /// </summary>
        protected static void WriteGenerationID(string outputFile, string id)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(outputFile + ".gen"))
                {
                    sw.WriteLine(id);
                    sw.Flush();
                }
            }
            catch (PathTooLongException ex)
            {
                throw new GeneratorException(StringResources.PathTooLong, ex);
            }
        }

        /// <summary>
        /// Returns the first line of the ".gen" file, or "" when the file is missing or unreadable;
        /// an empty file yields null from ReadLine.
        /// </summary>
        protected static string ReadGenerationID(string outputFile)
        {
            string fileName = outputFile + ".gen";

            if (!File.Exists(fileName))
            {
                return "";
            }

            try
            {
                using (StreamReader reader = new StreamReader(fileName))
                {
                    return reader.ReadLine();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Errors counted by AppMessages during parsing stop the build before the compiler is
        /// started.
        /// </summary>
        protected void CompileAssembly(String assemblyFile, String[] sourceFiles)
        {
            if (AppMessages.Instance.HasErrors)
            {
                throw new GenerationParserException(AppMessages.Instance.ErrorCounter);
            }

            // Six references: the three runtime assemblies located by type, the assembly holding
            // IPAddress, and the threading and runtime DLLs added below.
            String[] assemblies = new String[6];
            assemblies[0] = Assembly.GetAssembly(typeof(Signal)).Location;
            assemblies[1] = Assembly.GetAssembly(typeof(TFSRuntimeProxy)).Location;
            assemblies[2] = Assembly.GetAssembly(typeof(IToolsFactory)).Location;

            assemblies[3] = Assembly.GetAssembly(typeof(System.Net.IPAddress)).Location;

            // Add Threading assembly and Vector.CANoe.Runtime to references.
            // Get Runtime directory path of TFSProxy assembly (same directory should contain Vector.CANoe.Runtime.dll).
            String runtimeDir = Path.GetDirectoryName(assemblies[1]);
            String v40 = "v40";
            // Strips a trailing "v40" so both framework variants start from the same directory,
            // e.g. "…\Exec\v40" becomes "…\Exec\".
            if (runtimeDir.EndsWith(v40))
            {
                runtimeDir = runtimeDir.Substring(0, runtimeDir.LastIndexOf(v40));
            }

            // To add referenced assemblies and don't break the MS Build .NET 2.0 migration.
            string dlldir = "";

            Dictionary<string, string> providerOptions = new Dictionary<string, string>();

            // .NET 2 uses the base directory; otherwise the DLLs come from its "v40" subdirectory.
            if (DotNetVersion == DotNetVersionType.DotNet2)
            {
                providerOptions.Add("CompilerVersion", "v2.0");
            }
            else
            {
                providerOptions.Add("CompilerVersion", "v4.0");
                dlldir = v40;
            }

            assemblies[4] = Path.Combine(runtimeDir, dlldir, "Vector.CANoe.Threading.dll");
            assemblies[5] = Path.Combine(runtimeDir, dlldir, "Vector.CANoe.Runtime.dll");

            // The false argument stops the generation of an executable, and the output goes to
            // assemblyFile.
            CompilerParameters compilerParameters = new CompilerParameters(assemblies, assemblyFile, false);

            // Collect compiler options .
            compilerParameters.CompilerOptions = "/optimize";
            compilerParameters.IncludeDebugInformation = GenerateDebugInfo;

            compilerParameters.GenerateInMemory = false;
            compilerParameters.GenerateExecutable = false;

            CSharpCodeProvider codeProvider = new CSharpCodeProvider(providerOptions);
            CompilerResults results = codeProvider.CompileAssemblyFromFile(compilerParameters, sourceFiles);
            // A non-zero compiler return value means failure even if no errors are listed.
            if (results.NativeCompilerReturnValue != 0)
            {
                if (results.Errors.HasErrors && results.Errors.Count > 0)
                {
                    // Only the first error is checked; CS0101 and CS0102 mean a type or member was
                    // defined twice, and the exception then carries an empty symbol.
                    if ((results.Errors[0].ErrorNumber == "CS0101") ||
                        (results.Errors[0].ErrorNumber == "CS0102"))
                    {
                        // Namespace or type defined twice.
                        throw new DuplicateSymbolException("", String.Format(StringResources.DuplicateTypeName, results.Errors[0].ErrorText.TrimEnd('.')));
                    }
                }

                // All errors and warnings are joined one per line into the exception text.
                String errorText = "";
                foreach (CompilerError error in results.Errors)
                {
                    errorText = errorText + error + Environment.NewLine;
                }
                throw new GeneratorException("Compile of generated code failed: " + Environment.NewLine +
                     "Errors: " + results.Errors.Count + Environment.NewLine +
                     errorText);
            }
            // Sources are deleted only after a successful compile, so they remain for inspection
            // on failure; deletion errors are ignored.
            try
            {
                // Delete sources.
                foreach (String sourceFile in sourceFiles)
                {
                    File.Delete(sourceFile);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion protected methods
    }
}
