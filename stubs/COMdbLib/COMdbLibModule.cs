// Replacement for Vector's COMdbLib: the entry that VTypeInfoExtractor opens databases through.
namespace Vector.COMdbLib
{
    using System.Collections.Generic;

    public enum OpenDatabaseResult
    {
        Ok,
        FileNotFound,
        ReadError,
        SyntaxError
    }

    public static class COMdbLibModule
    {
        /// <summary>
        /// Databases by open-info string, answered before a file is read. Only tests fill it.
        /// </summary>
        public static readonly Dictionary<string, IDatabase> Databases = new Dictionary<string, IDatabase>();

        public static IDBManager CreateDBManagerEx(bool reserved)
        {
            return new IDBManager();
        }
    }

    /// <summary>
    /// Opens and closes databases.
    /// </summary>
    public class IDBManager
    {
        /// <summary>
        /// The configuration last set; nothing is checked.
        /// </summary>
        public long Configuration { get; private set; }

        public void SetConfiguration(long configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// Opens the database that openInfoString names: one of Databases, else a DBC file.
        /// </summary>
        public OpenDatabaseResult OpenDatabase(string openInfoString, ref IDatabase database)
        {
            if (COMdbLibModule.Databases.TryGetValue(openInfoString, out database))
            {
                return OpenDatabaseResult.Ok;
            }
            return DBCReader.Read(openInfoString, out database);
        }

        public void CloseDatabase(IDatabase database)
        {
        }
    }
}
