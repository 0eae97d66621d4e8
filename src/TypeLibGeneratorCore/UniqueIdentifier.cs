/*
 * Wraps runtime database element classes in subclasses that each take a process-wide sequential
 * number when constructed, so elements can be told apart by number. Every wrapper runs its base
 * constructor and then takes the next value from UniqueIdentifier, so numbers rise in construction
 * order and are shared by all element kinds. Container types such as Cluster, EthernetECU,
 * ApplicationEndpoint, ServiceInterface and EthernetPDU receive children through Add methods that
 * skip null, and hand them out through read-only getters. Because constructors take their parts,
 * graphs are built bottom-up: SendBehavior before TransmissionCondition, Event and Field;
 * NetworkEndpoint before ApplicationEndpoint; ServiceInterface before ServiceInstance.
 */
using System.Collections.Generic;

namespace Vector.CANalyzer.TypeLibGenerator
{
    /// <summary>
    /// Internal interface to support unique identification of DBTypes that represented by used classes.
    /// </summary>
    internal interface UniquelyIdentifiable
    {
        /// <summary>
        /// Every implementing class in this file sets this once in its constructor from
        /// UniqueIdentifier.GetNextId and has only a private setter, so the value does not change
        /// after construction.
        /// </summary>
        uint UniqueId
        {
            get;
        }
    }

    /// <summary>
    /// Helper class to generate unique identifiers.
    /// </summary>
    internal class UniqueIdentifier
    {
        /// <summary>
        /// One counter for the whole process, shared by all wrapper kinds; it starts at 0 and is
        /// only advanced by GetNextId.
        /// </summary>
        private static uint sUniqueId;

        /// <summary>
        /// Pre-increments before returning, so the first call yields 1, not 0. Example: if a
        /// Cluster is the first wrapper built and an EthernetECU the second, they get 1 and 2, and
        /// the next SendBehavior gets 3.
        /// </summary>
        internal static uint GetNextId()
        {
            return ++sUniqueId;
        }
    }


    /// <summary>
    /// Signal wrapper that adds only the identifier; name and bit length are passed straight to the
    /// base class.
    /// </summary>
    internal sealed class ISignal : Vector.CANoe.Runtime.Internal.DBElements.ISignal, UniquelyIdentifiable
    {
        internal ISignal(string name, uint bitLength) : base(name, bitLength)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        public uint UniqueId { get; private set; }
    }

    /// <summary>
    /// Holds the behavior used when the condition is true and the one used when it is false; both
    /// SendBehavior objects must exist before this is constructed.
    /// </summary>
    internal sealed class TransmissionCondition : Vector.CANoe.Runtime.Internal.DBElements.TransmissionCondition, UniquelyIdentifiable
    {
        internal TransmissionCondition(SendBehavior behaviorIfTrue, SendBehavior behaviorIfFalse) : base(behaviorIfTrue, behaviorIfFalse)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        internal SendBehavior BehaviorIfTrue
        {
            // Explicit cast of the base value: a non-null behavior that is not this file's
            // SendBehavior throws InvalidCastException here, whereas the 'as' casts in other
            // wrappers yield null instead.
            get { return (SendBehavior)base.BehaviorIfTrue; }
        }

        internal SendBehavior BehaviorIfFalse
        {
            get { return (SendBehavior)base.BehaviorIfFalse; }
        }

        public uint UniqueId { get; private set; }
    }

    /// <summary>
    /// Combines a send type with a cycle time; the same instance can be passed to several
    /// conditions, events and fields and keeps one identifier however often it is referenced.
    /// </summary>
    internal sealed class SendBehavior : Vector.CANoe.Runtime.Internal.DBElements.SendBehavior, UniquelyIdentifiable
    {
        internal SendBehavior(SendType types, double cycleTime) : base(types, cycleTime)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        public uint UniqueId { get; private set; }
    }

    /// <summary>
    /// Class to represent a cluster.
    /// </summary>
    internal sealed class Cluster : Vector.CANoe.Runtime.Internal.DBElements.Cluster, UniquelyIdentifiable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of the cluster.</param>
        internal Cluster(string name)
            : base(name)
        {
            // The base constructor runs first, so if it throws, no number is taken from the
            // counter.
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        /// <summary>
        /// Method to add IECUs to the cluster. Nulls are ignored.
        /// </summary>
        /// <param name="ecu"></param>
        internal void AddIECU(Vector.CANoe.Runtime.Internal.DBElements.IECU ecu)
        {
            // A null ECU leaves the list unchanged, so GetEcus only reports ECUs that were
            // actually supplied.
            if (ecu != null)
            {
                base.InternalIECUList.Add(ecu);
            }
        }

        public uint UniqueId
        {
            get;
            private set;
        }

        /// <summary>
        /// Callers can enumerate the ECUs through this collection but cannot add to it; additions
        /// go through AddIECU.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.IECU> GetEcus()
        {
            return base.InternalIECUList.AsReadOnly();
        }
    }

    /// <summary>
    /// Links a source and a destination endpoint, so both ApplicationEndpoint objects have to be
    /// built before the connection.
    /// </summary>
    internal sealed class ConnectionInformation : Vector.CANoe.Runtime.Internal.DBElements.ConnectionInformation, UniquelyIdentifiable
    {
        internal ConnectionInformation(ApplicationEndpoint source, ApplicationEndpoint destination)
            : base(source, destination)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        internal ApplicationEndpoint Source
        {
            // Uses 'as', so an endpoint stored in the base that is not this file's
            // ApplicationEndpoint comes back as null; callers need to check for null.
            get { return base.Source as ApplicationEndpoint; }
        }

        internal ApplicationEndpoint Destination
        {
            get { return base.Destination as ApplicationEndpoint; }
        }

        public uint UniqueId
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// The transmission condition is fixed by the constructor, while signals and connections are
    /// added afterwards.
    /// </summary>
    internal sealed class EthernetPDU : Vector.CANoe.Runtime.Internal.DBElements.EthernetPDU, UniquelyIdentifiable
    {
        internal EthernetPDU(string name, uint byteLength, uint headerId, Vector.CANoe.Runtime.Internal.DBElements.PDUType type, TransmissionCondition transmissionConditions)
            : base(name, byteLength, headerId, type, transmissionConditions)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        /// <summary>
        /// Null when the condition held by the base is not this file's TransmissionCondition
        /// wrapper.
        /// </summary>
        internal TransmissionCondition TransmissionConditions
        {
            get { return base.TransmissionConditions as TransmissionCondition; }
        }

        /// <summary>
        /// Method to add a signal to the PDU. Nulls will be ignored.
        /// </summary>
        /// <param name="sig">Signal to be added</param>
        internal void AddISignal(Vector.CANoe.Runtime.Internal.DBElements.ISignal sig)
        {
            if (sig != null)
            {
                base.InternalISignalList.Add(sig);
            }
        }

        /// <summary>
        /// Method to add ConnectionInformation to the PDU. Nulls will be ignored.
        /// </summary>
        /// <param name="connection">ConnectionInformation to be added</param>
        internal void AddConnectionInformation(Vector.CANoe.Runtime.Internal.DBElements.ConnectionInformation connection)
        {
            if (connection != null)
            {
                base.InternalConnectionInformationList.Add(connection);
            }
        }

        public uint UniqueId { get; private set; }

        /// <summary>
        /// Read-only collections over the signal and connection lists filled by AddISignal and
        /// AddConnectionInformation.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.ISignal> GetISignals()
        {
            return base.InternalISignalList.AsReadOnly();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.ConnectionInformation> GetConnections()
        {
            return base.InternalConnectionInformationList.AsReadOnly();
        }
    }

    /// <summary>
    /// Adds only the identifier to a method known by its name and numeric method id.
    /// </summary>
    internal sealed class Method : Vector.CANoe.Runtime.Internal.DBElements.Method, UniquelyIdentifiable
    {
        internal Method(string name, ushort methodId) : base(name, methodId)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        public uint UniqueId
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Event built with its numeric id and a SendBehavior, which therefore must be created first.
    /// </summary>
    internal sealed class Event : Vector.CANoe.Runtime.Internal.DBElements.Event, UniquelyIdentifiable
    {
        internal Event(string name, ushort eventId, SendBehavior behavior)
            : base(name, eventId, behavior)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        /// <summary>
        /// 'as' cast: null when the stored behavior is not this file's SendBehavior.
        /// </summary>
        internal SendBehavior Behavior
        {
            get { return base.Behavior as SendBehavior; }
        }

        public uint UniqueId
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Created with its send behavior only; getter, setter and notifier ids are assigned later
    /// through the forwarding methods below.
    /// </summary>
    internal sealed class Field : Vector.CANoe.Runtime.Internal.DBElements.Field, UniquelyIdentifiable
    {
        internal Field(string name, SendBehavior behavior)
            : base(name, behavior)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        internal SendBehavior Behavior
        {
            get { return base.Behavior as SendBehavior; }
        }

        /// <summary>
        /// Forwards to the base setter so code in this assembly can assign the id after
        /// construction; the same pattern holds for the setter and notifier ids.
        /// </summary>
        internal void SetGetterId(ushort getterId)
        {
            base.SetGetterId(getterId);
        }

        internal void SetSetterId(ushort setterId)
        {
            base.SetSetterId(setterId);
        }

        internal void SetNotifierId(ushort notifierId)
        {
            base.SetNotifierId(notifierId);
        }

        public uint UniqueId
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Collects fields, methods and events in three separate lists, each filled through an Add
    /// method that skips null.
    /// </summary>
    internal sealed class ServiceInterface : Vector.CANoe.Runtime.Internal.DBElements.ServiceInterface, UniquelyIdentifiable
    {
        internal ServiceInterface(string name, ushort serviceId, byte majorVersion, uint minorVersion) : base(name, serviceId, majorVersion, minorVersion)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        internal void AddField(Vector.CANoe.Runtime.Internal.DBElements.Field field)
        {
            if (field != null)
            {
                base.InternalFieldList.Add(field);
            }
        }

        internal void AddMethod(Vector.CANoe.Runtime.Internal.DBElements.Method method)
        {
            if (method != null)
            {
                base.InternalMethodList.Add(method);
            }
        }

        internal void AddEvent(Vector.CANoe.Runtime.Internal.DBElements.Event ev)
        {
            if (ev != null)
            {
                base.InternalEventList.Add(ev);
            }
        }

        public uint UniqueId
        {
            get;
            private set;
        }

        /// <summary>
        /// Each getter returns a read-only collection over one of the three lists, so new entries
        /// can only come in through the Add methods and their null check.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.Field> GetFields()
        {
            return base.InternalFieldList.AsReadOnly();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.Event> GetEvents()
        {
            return base.InternalEventList.AsReadOnly();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.Method> GetMethods()
        {
            return base.InternalMethodList.AsReadOnly();
        }
    }

    /// <summary>
    /// A concrete instance of a service interface, given by instance id and time-to-live; the
    /// ServiceInterface has to exist before this is built.
    /// </summary>
    internal sealed class ServiceInstance : Vector.CANoe.Runtime.Internal.DBElements.ServiceInstance, UniquelyIdentifiable
    {
        internal ServiceInstance(ushort instanceId, uint ttl, ServiceInterface serviceInterface)
            : base(instanceId, ttl, serviceInterface)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        /// <summary>
        /// 'as' cast: null when the base holds an interface object of another type.
        /// </summary>
        internal ServiceInterface Interface
        {
            get { return base.Interface as ServiceInterface; }
        }

        public uint UniqueId
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Built from an IP address and a MAC address; the VLAN id is not part of the constructor and
    /// is set afterwards through SetVlanIdentifier.
    /// </summary>
    internal sealed class NetworkEndpoint : Vector.CANoe.Runtime.Internal.DBElements.NetworkEndpoint, UniquelyIdentifiable
    {
        internal NetworkEndpoint(System.Net.IPAddress ipAddress, System.Net.NetworkInformation.PhysicalAddress macAddress) : base(ipAddress, macAddress)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        internal void SetVlanIdentifier(ushort vlanId)
        {
            base.SetVlanIdentifier(vlanId);
        }

        public uint UniqueId
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Endpoint on a network endpoint and port, flagged reliable or not; it keeps four lists:
    /// provided and consumed service instances, and received and sent PDUs.
    /// </summary>
    internal sealed class ApplicationEndpoint : Vector.CANoe.Runtime.Internal.DBElements.ApplicationEndpoint, UniquelyIdentifiable
    {
        internal ApplicationEndpoint(NetworkEndpoint netEndpoint, ushort port, bool isReliable) : base(netEndpoint, port, isReliable)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        /// <summary>
        /// Null when the base holds a network endpoint that is not this file's NetworkEndpoint.
        /// </summary>
        internal NetworkEndpoint NetEndpoint
        {
            get { return base.NetEndpoint as NetworkEndpoint; }
        }

        /// <summary>
        /// Provided and consumed instances go into different lists, so an instance is classified
        /// only by which of the two methods is called.
        /// </summary>
        internal void AddProvidedServiceInstance(Vector.CANoe.Runtime.Internal.DBElements.ServiceInstance instance)
        {
            if (instance != null)
            {
                base.InternalProvidedServiceInstanceList.Add(instance);
            }
        }

        internal void AddConsumedServiceInstance(Vector.CANoe.Runtime.Internal.DBElements.ServiceInstance instance)
        {
            if (instance != null)
            {
                base.InternalConsumedServiceInstanceList.Add(instance);
            }
        }

        /// <summary>
        /// Received and sent PDUs are stored separately; nothing here compares the two lists, so
        /// one PDU can be added to both.
        /// </summary>
        internal void AddRxEthernetPDU(Vector.CANoe.Runtime.Internal.DBElements.EthernetPDU pdu)
        {
            if (pdu != null)
            {
                base.InternalRxEthernetPDUList.Add(pdu);
            }
        }

        internal void AddTxEthernetPDU(Vector.CANoe.Runtime.Internal.DBElements.EthernetPDU pdu)
        {
            if (pdu != null)
            {
                base.InternalTxEthernetPDUList.Add(pdu);
            }
        }

        public uint UniqueId
        {
            get;
            private set;
        }

        /// <summary>
        /// Read-only collections over the four lists filled by the Add methods above.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.ServiceInstance> GetProvidedServices()
        {
            return base.InternalProvidedServiceInstanceList.AsReadOnly();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.ServiceInstance> GetConsumedServices()
        {
            return base.InternalConsumedServiceInstanceList.AsReadOnly();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.EthernetPDU> GetRxPdus()
        {
            return base.InternalRxEthernetPDUList.AsReadOnly();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.EthernetPDU> GetTxPdus()
        {
            return base.InternalTxEthernetPDUList.AsReadOnly();
        }
    }

    /// <summary>
    /// ECU that owns lists of application and network endpoints, both filled after construction
    /// through Add methods that skip null.
    /// </summary>
    internal sealed class EthernetECU : Vector.CANoe.Runtime.Internal.DBElements.EthernetECU, UniquelyIdentifiable
    {
        internal EthernetECU(string name) : base(name)
        {
            this.UniqueId = UniqueIdentifier.GetNextId();
        }

        internal void AddApplicationEndpoint(Vector.CANoe.Runtime.Internal.DBElements.ApplicationEndpoint aep)
        {
            if (aep != null)
            {
                base.InternalApplicationEndpointList.Add(aep);
            }
        }

        internal void AddNetworkEndpoint(Vector.CANoe.Runtime.Internal.DBElements.NetworkEndpoint nep)
        {
            if (nep != null)
            {
                base.InternalNetworkEndpointList.Add(nep);
            }
        }

        public uint UniqueId
        {
            get;
            private set;
        }

        /// <summary>
        /// Read-only collections over the endpoint lists filled by AddApplicationEndpoint and
        /// AddNetworkEndpoint.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.ApplicationEndpoint> GetAeps()
        {
            return base.InternalApplicationEndpointList.AsReadOnly();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Vector.CANoe.Runtime.Internal.DBElements.NetworkEndpoint> GetNeps()
        {
            return base.InternalNetworkEndpointList.AsReadOnly();
        }
    }
}
