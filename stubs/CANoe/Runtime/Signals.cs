// Stand-in for CANoe's runtime: the bases of the generated signal, environment variable and
// system variable classes. CANoe, the host program, is not rebuilt.
namespace Vector.CANoe.Runtime
{
    /// <summary>
    /// A signal of a bus database.
    /// </summary>
    public abstract class Signal
    {
        private readonly string mID;

        protected Signal(string id)
        {
            mID = id;
        }

        /// <summary>
        /// What the runtime hands to CAPL for this signal: here its ID.
        /// </summary>
        public object SignalInterface
        {
            get { return mID; }
        }
    }

    /// <summary>
    /// An environment variable of a bus database.
    /// </summary>
    public abstract class EnvironmentVariable
    {
        private readonly string mID;

        protected EnvironmentVariable(string id, int valueType)
        {
            mID = id;
            ValueType = valueType;
        }

        /// <summary>
        /// The value type the generator passed.
        /// </summary>
        public int ValueType { get; private set; }

        /// <summary>
        /// What the runtime hands to CAPL for this variable: here its ID.
        /// </summary>
        public object SignalInterface
        {
            get { return mID; }
        }
    }

    /// <summary>
    /// A system variable.
    /// </summary>
    public abstract class SystemVariableBase
    {
        private readonly string mID;

        protected SystemVariableBase(string id)
        {
            mID = id;
        }

        /// <summary>
        /// What the runtime hands to CAPL for this variable: here its ID.
        /// </summary>
        public object SignalInterface
        {
            get { return mID; }
        }
    }
}

namespace Vector.CANoe.Runtime.Internal
{
    /// <summary>
    /// The base of the generated signal classes.
    /// </summary>
    public abstract class Signal : Vector.CANoe.Runtime.Signal
    {
        protected Signal(string id, int valueType)
            : base(id)
        {
            ValueType = valueType;
        }

        /// <summary>
        /// The value type the generator passed.
        /// </summary>
        public int ValueType { get; private set; }
    }

    /// <summary>
    /// Number of channels per bus type.
    /// </summary>
    public static class BusChannelsMax
    {
        public const int MaxChannelNo = 32;
    }
}

namespace Vector.Tools.Internal
{
    /// <summary>
    /// Only its assembly is referenced by the generated libraries.
    /// </summary>
    public interface IToolsFactory
    {
    }
}
