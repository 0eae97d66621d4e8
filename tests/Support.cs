using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Vector.CANalyzer.TypeLibGenerator;
using Xunit;

// The generator's messages, the runtime proxy and the extractor's caches are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TypeLibGenerator.Tests
{
    /// <summary>
    /// Collects the generator's messages.
    /// </summary>
    internal class Messages : IMessageHandler
    {
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Warnings = new List<string>();

        /// <summary>
        /// Info messages are dropped, so tests check only errors and warnings.
        /// </summary>
        public void AddInfo(string message)
        {
        }

        public void AddWarning(string message)
        {
            Warnings.Add(message);
        }

        public void AddError(string message)
        {
            Errors.Add(message);
        }
    }

    /// <summary>
    /// A CANoe-like generator that also generates environment variables.
    /// </summary>
    internal class EVGenerator : Generator
    {
        public EVGenerator(IMessageHandler handler) : base(handler)
        {
        }

        protected override bool HasEnvironmentVariables()
        {
            // Returning true makes the base generator also emit environment variables.
            return true;
        }
    }

    internal static class Support
    {
        /// <summary>
        /// A new empty folder.
        /// </summary>
        public static string NewFolder()
        {
            // Each call gets a unique folder, so tests never share or overwrite each other's
            // outputs.
            string folder = Path.Combine(Path.GetTempPath(), "tlg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a file into a new folder; returns its path.
        /// </summary>
        public static string WriteFile(string name, string text)
        {
            string path = Path.Combine(NewFolder(), name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// A copy of a file of tests/data in a new folder.
        /// </summary>
        public static string CopyData(string name)
        {
            // Data files are read from the build output's data folder. Copying them keeps
            // generated files out of that folder.
            return WriteFile(name, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name)));
        }

        /// <summary>
        /// Loads a generated library; each load is a new assembly.
        /// </summary>
        public static Assembly Load(string path)
        {
            // Loading from bytes leaves the file unlocked. A later load of a same-named library
            // still yields fresh types.
            return Assembly.Load(File.ReadAllBytes(path));
        }

        public static object Constant(Type type, string name)
        {
            // Null is the instance because only static fields, such as constants, are read.
            return type.GetField(name).GetValue(null);
        }

        /// <summary>
        /// A channel mask of 1 sets only the lowest bit.
        /// </summary>
        public static DatabaseInformation Database(string path, long channelMask = 1)
        {
            return new DatabaseInformation { File = path, OpenInfoString = path, ChannelAssignment = new AppChannel { BusType = BusType.CAN, ChannelMask = channelMask } };
        }
    }
}
