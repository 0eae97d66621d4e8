// Replacement for Vector's COMdbLib: the database objects that VTypeInfoExtractor reads, as plain
// classes under the names it uses. DBCReader.cs fills them from a DBC file; tests may build them.
namespace Vector.COMdbLib
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Base of all database objects: each has its own key.
    /// </summary>
    public class ICOMdbLibObject
    {
        private static uint sNextKey;

        public ICOMdbLibObject()
        {
            UniqueKey = ++sNextKey;
        }

        public uint UniqueKey { get; private set; }
    }

    /// <summary>
    /// A set of database objects.
    /// </summary>
    public class COMdbLibSet<T> : IEnumerable<T>
    {
        private readonly List<T> mItems = new List<T>();

        public uint Count
        {
            get { return (uint)mItems.Count; }
        }

        public T this[int index]
        {
            get { return mItems[index]; }
        }

        public void Add(T item)
        {
            mItems.Add(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class INodeSet : COMdbLibSet<INode>
    {
    }

    public class IMappedSignalSet : COMdbLibSet<IMappedSignal>
    {
    }

    public class ITextualEncodingSet : COMdbLibSet<ITextualEncoding>
    {
    }

    public enum DatabaseFileType
    {
        CanDBDatabaseFile,
        CanDB20AddOnFrameworkDatabaseFile,
        KMatrixDatabaseFile
    }

    public enum RuntimeValueType
    {
        Integer,
        Float,
        Real,
        String,
        ByteArray
    }

    public enum EnvVarDataType
    {
        Integer,
        Real,
        String,
        Data
    }

    /// <summary>
    /// An opened database.
    /// </summary>
    public class IDatabase : ICOMdbLibObject
    {
        private IDBNetwork mDBNetwork;

        public IDatabase()
        {
            EnvVars = new COMdbLibSet<IEnvVar>();
            GlobalValueTables = new COMdbLibSet<IGlobalValueTable>();
        }

        public DatabaseFileType FileType { get; set; }

        /// <summary>
        /// The network of the database; it points back to this database.
        /// </summary>
        public IDBNetwork DBNetwork
        {
            get { return mDBNetwork; }
            set
            {
                mDBNetwork = value;
                mDBNetwork.Database = this;
            }
        }

        public COMdbLibSet<IEnvVar> EnvVars { get; private set; }

        public COMdbLibSet<IGlobalValueTable> GlobalValueTables { get; private set; }

        /// <summary>
        /// Why the database could not be read, null where it was read.
        /// </summary>
        public string Error { get; set; }

        public string GetFormattedErrorString(int format)
        {
            return Error;
        }
    }

    public class IDBNetwork : ICOMdbLibObject
    {
        public IDBNetwork()
        {
            FrameOrPDUs = new COMdbLibSet<IFrameOrPDU>();
        }

        public string Name { get; set; }

        public IDatabase Database { get; set; }

        public COMdbLibSet<IFrameOrPDU> FrameOrPDUs { get; private set; }
    }

    public class INode : ICOMdbLibObject
    {
        public string Name { get; set; }
    }

    public class IFrameOrPDU : ICOMdbLibObject
    {
        public IFrameOrPDU()
        {
            TxNodes = new INodeSet();
            MappedSignals = new IMappedSignalSet();
        }

        public string Name { get; set; }

        public uint ID { get; set; }

        public bool IsHelperMessageVectorIndependentSigMsg { get; set; }

        public INodeSet TxNodes { get; private set; }

        public IMappedSignalSet MappedSignals { get; private set; }
    }

    public class ICANFrame : IFrameOrPDU
    {
        public ushort DLC { get; set; }
    }

    /// <summary>
    /// A signal as it is placed in a frame or PDU.
    /// </summary>
    public class IMappedSignal : ICOMdbLibObject
    {
        public ISignal Signal { get; set; }

        /// <summary>
        /// The multiplexor signal of a multiplexed signal, else null.
        /// </summary>
        public ISignal Multiplexor { get; set; }

        public uint Startbit { get; set; }

        public bool IsMotorola { get; set; }
    }

    public class ISignal : ICOMdbLibObject
    {
        public ISignal()
        {
            TextualEncodingAccess = new ITextualEncodingAccess();
        }

        public string Name { get; set; }

        public uint Bitcount { get; set; }

        public bool IsSigned { get; set; }

        public RuntimeValueType ValueType { get; set; }

        public double Factor { get; set; }

        public double Offset { get; set; }

        public ITextualEncodingAccess TextualEncodingAccess { get; private set; }

        public double GetHeuristicalFactor()
        {
            return Factor;
        }

        public double GetHeuristicalOffset()
        {
            return Offset;
        }
    }

    /// <summary>
    /// The value descriptions of a signal, environment variable or value table.
    /// </summary>
    public class ITextualEncodingAccess
    {
        public ITextualEncodingAccess()
        {
            TextualEncodings = new ITextualEncodingSet();
        }

        public ITextualEncodingSet TextualEncodings { get; private set; }

        public string GeneratedValueTableName { get; set; }
    }

    public class ITextualEncoding
    {
        public string Text { get; set; }

        public long LowerBound { get; set; }

        public long UpperBound { get; set; }
    }

    public class IEnvVar : ICOMdbLibObject
    {
        public IEnvVar()
        {
            TextualEncodingAccess = new ITextualEncodingAccess();
        }

        public string Name { get; set; }

        public EnvVarDataType DataType { get; set; }

        public ITextualEncodingAccess TextualEncodingAccess { get; private set; }
    }

    public class IGlobalValueTable : ICOMdbLibObject
    {
        public IGlobalValueTable()
        {
            TextualEncodingAccess = new ITextualEncodingAccess();
        }

        public string Name { get; set; }

        public ITextualEncodingAccess TextualEncodingAccess { get; private set; }
    }
}
