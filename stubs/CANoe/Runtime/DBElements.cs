// Stand-in for CANoe's runtime: the database elements of an Ethernet cluster, the bases of the
// classes in the generator's UniqueIdentifier.cs. They only hold their values. CANoe is not rebuilt.
namespace Vector.CANoe.Runtime.Internal.DBElements
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Net;
    using System.Net.NetworkInformation;

    /// <summary>
    /// An ECU of a cluster.
    /// </summary>
    public interface IECU
    {
        string Name { get; }
    }

    public class ISignal
    {
        public ISignal(string name, uint bitLength)
        {
            Name = name;
            BitLength = bitLength;
        }

        public string Name { get; private set; }

        public uint BitLength { get; private set; }
    }

    public class SendBehavior
    {
        [Flags]
        public enum SendType
        {
            None = 0,
            Cyclic = 1,
            Event = 2
        }

        protected SendBehavior(SendType types, double cycleTime)
        {
            Types = types;
            CycleTime = cycleTime;
        }

        public SendType Types { get; private set; }

        public double CycleTime { get; private set; }
    }

    public class TransmissionCondition
    {
        protected TransmissionCondition(SendBehavior behaviorIfTrue, SendBehavior behaviorIfFalse)
        {
            BehaviorIfTrue = behaviorIfTrue;
            BehaviorIfFalse = behaviorIfFalse;
        }

        public SendBehavior BehaviorIfTrue { get; private set; }

        public SendBehavior BehaviorIfFalse { get; private set; }
    }

    public class Cluster
    {
        private readonly List<IECU> mECUs = new List<IECU>();

        protected Cluster(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public ReadOnlyCollection<IECU> ECUs
        {
            get { return mECUs.AsReadOnly(); }
        }

        protected List<IECU> InternalIECUList
        {
            get { return mECUs; }
        }
    }

    public class ConnectionInformation
    {
        protected ConnectionInformation(ApplicationEndpoint source, ApplicationEndpoint destination)
        {
            Source = source;
            Destination = destination;
        }

        public ApplicationEndpoint Source { get; private set; }

        public ApplicationEndpoint Destination { get; private set; }
    }

    public enum PDUType
    {
        None,
        ARPDU,
        DLTPDU,
        DoIPPDU,
        ISignalIPDU,
        IdsMPDU,
        NPDU,
        NMPDU,
        SecuredIPDU,
        TTPDU,
        UDPNMPDU,
        hidden
    }

    public class EthernetPDU
    {
        private readonly List<ISignal> mISignals = new List<ISignal>();
        private readonly List<ConnectionInformation> mConnections = new List<ConnectionInformation>();

        protected EthernetPDU(string name, uint byteLength, uint headerId, PDUType type, TransmissionCondition transmissionConditions)
        {
            Name = name;
            ByteLength = byteLength;
            HeaderId = headerId;
            Type = type;
            TransmissionConditions = transmissionConditions;
        }

        public string Name { get; private set; }

        public uint ByteLength { get; private set; }

        public uint HeaderId { get; private set; }

        public PDUType Type { get; private set; }

        public TransmissionCondition TransmissionConditions { get; private set; }

        public ReadOnlyCollection<ISignal> ISignals
        {
            get { return mISignals.AsReadOnly(); }
        }

        public ReadOnlyCollection<ConnectionInformation> Connections
        {
            get { return mConnections.AsReadOnly(); }
        }

        protected List<ISignal> InternalISignalList
        {
            get { return mISignals; }
        }

        protected List<ConnectionInformation> InternalConnectionInformationList
        {
            get { return mConnections; }
        }
    }

    public class Method
    {
        protected Method(string name, ushort methodId)
        {
            Name = name;
            MethodId = methodId;
        }

        public string Name { get; private set; }

        public ushort MethodId { get; private set; }
    }

    public class Event
    {
        protected Event(string name, ushort eventId, SendBehavior behavior)
        {
            Name = name;
            EventId = eventId;
            Behavior = behavior;
        }

        public string Name { get; private set; }

        public ushort EventId { get; private set; }

        public SendBehavior Behavior { get; private set; }
    }

    public class Field
    {
        protected Field(string name, SendBehavior behavior)
        {
            Name = name;
            Behavior = behavior;
        }

        public string Name { get; private set; }

        public SendBehavior Behavior { get; private set; }

        public ushort? GetterId { get; private set; }

        public ushort? SetterId { get; private set; }

        public ushort? NotifierId { get; private set; }

        protected void SetGetterId(ushort getterId)
        {
            GetterId = getterId;
        }

        protected void SetSetterId(ushort setterId)
        {
            SetterId = setterId;
        }

        protected void SetNotifierId(ushort notifierId)
        {
            NotifierId = notifierId;
        }
    }

    public class ServiceInterface
    {
        private readonly List<Field> mFields = new List<Field>();
        private readonly List<Method> mMethods = new List<Method>();
        private readonly List<Event> mEvents = new List<Event>();

        protected ServiceInterface(string name, ushort serviceId, byte majorVersion, uint minorVersion)
        {
            Name = name;
            ServiceId = serviceId;
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
        }

        public string Name { get; private set; }

        public ushort ServiceId { get; private set; }

        public byte MajorVersion { get; private set; }

        public uint MinorVersion { get; private set; }

        public ReadOnlyCollection<Field> Fields
        {
            get { return mFields.AsReadOnly(); }
        }

        public ReadOnlyCollection<Method> Methods
        {
            get { return mMethods.AsReadOnly(); }
        }

        public ReadOnlyCollection<Event> Events
        {
            get { return mEvents.AsReadOnly(); }
        }

        protected List<Field> InternalFieldList
        {
            get { return mFields; }
        }

        protected List<Method> InternalMethodList
        {
            get { return mMethods; }
        }

        protected List<Event> InternalEventList
        {
            get { return mEvents; }
        }
    }

    public class ServiceInstance
    {
        protected ServiceInstance(ushort instanceId, uint ttl, ServiceInterface serviceInterface)
        {
            InstanceId = instanceId;
            Ttl = ttl;
            Interface = serviceInterface;
        }

        public ushort InstanceId { get; private set; }

        public uint Ttl { get; private set; }

        public ServiceInterface Interface { get; private set; }
    }

    public class NetworkEndpoint
    {
        protected NetworkEndpoint(IPAddress ipAddress, PhysicalAddress macAddress)
        {
            IpAddress = ipAddress;
            MacAddress = macAddress;
        }

        public IPAddress IpAddress { get; private set; }

        public PhysicalAddress MacAddress { get; private set; }

        public bool HasVlan { get; private set; }

        public ushort VlanId { get; private set; }

        protected void SetVlanIdentifier(ushort vlanId)
        {
            HasVlan = true;
            VlanId = vlanId;
        }
    }

    public class ApplicationEndpoint
    {
        private readonly List<ServiceInstance> mProvidedServiceInstances = new List<ServiceInstance>();
        private readonly List<ServiceInstance> mConsumedServiceInstances = new List<ServiceInstance>();
        private readonly List<EthernetPDU> mRxEthernetPDUs = new List<EthernetPDU>();
        private readonly List<EthernetPDU> mTxEthernetPDUs = new List<EthernetPDU>();

        protected ApplicationEndpoint(NetworkEndpoint netEndpoint, ushort port, bool isReliable)
        {
            NetEndpoint = netEndpoint;
            Port = port;
            IsReliable = isReliable;
        }

        public NetworkEndpoint NetEndpoint { get; private set; }

        public ushort Port { get; private set; }

        /// <summary>
        /// True for TCP, false for UDP.
        /// </summary>
        public bool IsReliable { get; private set; }

        public ReadOnlyCollection<ServiceInstance> ProvidedServiceInstances
        {
            get { return mProvidedServiceInstances.AsReadOnly(); }
        }

        public ReadOnlyCollection<ServiceInstance> ConsumedServiceInstances
        {
            get { return mConsumedServiceInstances.AsReadOnly(); }
        }

        public ReadOnlyCollection<EthernetPDU> RxEthernetPDUs
        {
            get { return mRxEthernetPDUs.AsReadOnly(); }
        }

        public ReadOnlyCollection<EthernetPDU> TxEthernetPDUs
        {
            get { return mTxEthernetPDUs.AsReadOnly(); }
        }

        protected List<ServiceInstance> InternalProvidedServiceInstanceList
        {
            get { return mProvidedServiceInstances; }
        }

        protected List<ServiceInstance> InternalConsumedServiceInstanceList
        {
            get { return mConsumedServiceInstances; }
        }

        protected List<EthernetPDU> InternalRxEthernetPDUList
        {
            get { return mRxEthernetPDUs; }
        }

        protected List<EthernetPDU> InternalTxEthernetPDUList
        {
            get { return mTxEthernetPDUs; }
        }
    }

    public class EthernetECU : IECU
    {
        private readonly List<ApplicationEndpoint> mApplicationEndpoints = new List<ApplicationEndpoint>();
        private readonly List<NetworkEndpoint> mNetworkEndpoints = new List<NetworkEndpoint>();

        protected EthernetECU(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public ReadOnlyCollection<ApplicationEndpoint> ApplicationEndpoints
        {
            get { return mApplicationEndpoints.AsReadOnly(); }
        }

        public ReadOnlyCollection<NetworkEndpoint> NetworkEndpoints
        {
            get { return mNetworkEndpoints.AsReadOnly(); }
        }

        protected List<ApplicationEndpoint> InternalApplicationEndpointList
        {
            get { return mApplicationEndpoints; }
        }

        protected List<NetworkEndpoint> InternalNetworkEndpointList
        {
            get { return mNetworkEndpoints; }
        }
    }
}
