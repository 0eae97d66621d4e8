// Stand-in for Vector's COMdbLib: the FlexRay and Ethernet objects that VTypeInfoExtractor reads,
// plain classes with settable properties. No description file (ARXML, FIBEX) is read: tests build
// them and hand them in through COMdbLibModule.Databases.
namespace Vector.COMdbLib
{
    public enum FlexRayServiceType
    {
        Unused,
        SingleReceiver,
        MultipleReceiver
    }

    public class IFlexRayFrame : IFrameOrPDU
    {
        public FlexRayServiceType ServiceType { get; set; }
    }

    public class IFlexRayPDU : IFrameOrPDU
    {
        public FlexRayServiceType ServiceType { get; set; }
    }

    /// <summary>
    /// The answer of a property getter: whether the property is set.
    /// </summary>
    public struct PropertyResult
    {
        public bool PropertyOK;
    }

    public class IEthernetCluster : IDBNetwork
    {
        public IEthernetCluster()
        {
            EthernetNodes = new COMdbLibSet<IEthernetNode>();
        }

        public COMdbLibSet<IEthernetNode> EthernetNodes { get; private set; }
    }

    public class IEthernetNode : ICOMdbLibObject
    {
        public IEthernetNode()
        {
            ApplicationEndPoints = new COMdbLibSet<IApplicationEndPoint>();
        }

        public string Name { get; set; }

        public COMdbLibSet<IApplicationEndPoint> ApplicationEndPoints { get; private set; }
    }

    public class IApplicationEndPoint : ICOMdbLibObject
    {
        public IApplicationEndPoint()
        {
            EthernetNetworkEndpointAddresses = new COMdbLibSet<ICOMdbLibObject>();
            RxEthernetPDUs = new IEthernetPDUSet();
            TxEthernetPDUs = new IEthernetPDUSet();
            ProvidedServiceInstances = new IEthernetProvidedServiceInstanceSet();
            ConsumedServiceInstances = new IEthernetConsumedServiceInstanceSet();
        }

        public IEthernetTransportProtocolConfiguration EthernetTransportProtocolConfiguration { get; set; }

        public COMdbLibSet<ICOMdbLibObject> EthernetNetworkEndpointAddresses { get; private set; }

        public IEthernetPDUSet RxEthernetPDUs { get; private set; }

        public IEthernetPDUSet TxEthernetPDUs { get; private set; }

        public IEthernetProvidedServiceInstanceSet ProvidedServiceInstances { get; private set; }

        public IEthernetConsumedServiceInstanceSet ConsumedServiceInstances { get; private set; }
    }

    public class IRemoteApplicationEndPoint : ICOMdbLibObject
    {
        public IRemoteApplicationEndPoint()
        {
            ApplicationEndPoints = new COMdbLibSet<IApplicationEndPoint>();
        }

        public IEthernetTransportProtocolConfiguration EthernetTransportProtocolConfiguration { get; set; }

        public COMdbLibSet<IApplicationEndPoint> ApplicationEndPoints { get; private set; }

        public ICOMdbLibObject EthernetAddress { get; set; }
    }

    public enum EthernetTransportProtocolConfigurationType
    {
        UDP,
        TCP
    }

    public class IEthernetTransportProtocolConfiguration : ICOMdbLibObject
    {
        public EthernetTransportProtocolConfigurationType TransportProtocolConfigurationType { get; set; }

        public uint PortNumber { get; set; }
    }

    public class IEthernetIPv4Address : ICOMdbLibObject
    {
        /// <summary>
        /// The address as a number, its first byte the highest.
        /// </summary>
        public uint IPv4AddressAsUINT { get; set; }
    }

    public class IEthernetIPv6Address : ICOMdbLibObject
    {
        public byte[] IPv6AddressAsByteArray { get; set; }
    }

    public class IEthernetNetworkEndpointIPv4Address : ICOMdbLibObject
    {
        public IEthernetIPv4Address EthernetIPv4Address { get; set; }

        public IEthernetVLANMembershipSet EthernetVLANMemberships { get; set; }

        public IEthernetController EthernetController { get; set; }

        public IEthernetChannel EthernetChannel { get; set; }
    }

    public class IEthernetNetworkEndpointIPv6Address : ICOMdbLibObject
    {
        public IEthernetIPv6Address EthernetIPv6Address { get; set; }

        public IEthernetVLANMembershipSet EthernetVLANMemberships { get; set; }

        public IEthernetController EthernetController { get; set; }

        public IEthernetChannel EthernetChannel { get; set; }
    }

    public class IEthernetVLANMembershipSet : ICOMdbLibObject
    {
    }

    public class IEthernetController : ICOMdbLibObject
    {
        public ulong? MACUnicastAddress { get; set; }

        public PropertyResult GetMACUnicastAddress(ref ulong macAddress)
        {
            macAddress = MACUnicastAddress.GetValueOrDefault();
            return new PropertyResult { PropertyOK = MACUnicastAddress.HasValue };
        }
    }

    public class IEthernetChannel : ICOMdbLibObject
    {
        public IEthernetVLAN EthernetVLAN { get; set; }
    }

    public class IEthernetVLAN : ICOMdbLibObject
    {
        public uint VLANIdentifier { get; set; }
    }

    public class IEthernetPDUSet : COMdbLibSet<IEthernetPDU>
    {
    }

    public class IEthernetPDU : IFrameOrPDU
    {
        public IEthernetPDU()
        {
            PDUTransmissions = new COMdbLibSet<IEthernetPDUTransmission>();
        }

        public uint Bytecount { get; set; }

        public IAUTOSARInfo AUTOSARInfo { get; set; }

        public COMdbLibSet<IEthernetPDUTransmission> PDUTransmissions { get; private set; }
    }

    public enum AutosarPduType
    {
        none,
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

    public class IAUTOSARInfo : ICOMdbLibObject
    {
        public AutosarPduType AutosarPDUType { get; set; }

        public IContainedProps ContainedProps { get; set; }
    }

    public class IAUTOSARInfo2 : IAUTOSARInfo
    {
        public ITransmissionModeTiming TrueTiming { get; set; }

        public ITransmissionModeTiming FalseTiming { get; set; }
    }

    public class IContainedProps : ICOMdbLibObject
    {
        public uint HeaderLongHeader { get; set; }
    }

    public class ITransmissionModeTiming : ICOMdbLibObject
    {
        public ICyclicTiming CyclicTiming { get; set; }

        public ICOMdbLibObject EventControlledTiming { get; set; }
    }

    public class ICyclicTiming : ICOMdbLibObject
    {
        public ITimeValue TimePeriod { get; set; }
    }

    public class ITimeValue : ICOMdbLibObject
    {
        public string Value { get; set; }
    }

    public class IEthernetPDUTransmission : ICOMdbLibObject
    {
        public IRemoteApplicationEndPoint SourceRemoteApplicationEndpoint { get; set; }

        public IRemoteApplicationEndPoint DestinationRemoteApplicationEndpoint { get; set; }
    }

    public class IServiceDiscoveryParameter : ICOMdbLibObject
    {
        public uint TTL { get; set; }
    }

    public class IEthernetProvidedServiceInstanceSet : COMdbLibSet<IEthernetProvidedServiceInstance>
    {
    }

    public class IEthernetProvidedServiceInstance : ICOMdbLibObject
    {
        public uint InstanceID { get; set; }

        public IServiceDiscoveryParameter ServiceDiscoveryServerParameter { get; set; }

        public IEthernetServiceInterface ServiceInterface { get; set; }
    }

    public class IEthernetConsumedServiceInstanceSet : COMdbLibSet<IEthernetConsumedServiceInstance>
    {
    }

    public class IEthernetConsumedServiceInstance : ICOMdbLibObject
    {
        public uint InstanceID { get; set; }

        public IServiceDiscoveryParameter ServiceDiscoveryClientParameter { get; set; }

        public IEthernetServiceInterface ServiceInterface { get; set; }
    }

    public class IEthernetServiceInterface : ICOMdbLibObject
    {
        public IEthernetServiceInterface()
        {
            Methods = new COMdbLibSet<IEthernetMethod>();
            Fields = new COMdbLibSet<IEthernetField>();
            Events = new COMdbLibSet<IEthernetEvent>();
        }

        public string Name { get; set; }

        public uint ID { get; set; }

        public uint ApiMajorVersion { get; set; }

        public uint ApiMinorVersion { get; set; }

        public COMdbLibSet<IEthernetMethod> Methods { get; private set; }

        public COMdbLibSet<IEthernetField> Fields { get; private set; }

        public COMdbLibSet<IEthernetEvent> Events { get; private set; }
    }

    public class IEthernetMethod : ICOMdbLibObject
    {
        public string Name { get; set; }

        public uint ID { get; set; }
    }

    public class IEthernetEvent : ICOMdbLibObject
    {
        public string Name { get; set; }

        public uint ID { get; set; }

        public uint? ApplicationCycleInMs { get; set; }

        public PropertyResult GetApplicationCycleInMs(ref uint cycleTime)
        {
            cycleTime = ApplicationCycleInMs.GetValueOrDefault();
            return new PropertyResult { PropertyOK = ApplicationCycleInMs.HasValue };
        }
    }

    public class IEthernetField : ICOMdbLibObject
    {
        public string Name { get; set; }

        public IEthernetMethod Getter { get; set; }

        public IEthernetMethod Setter { get; set; }

        /// <summary>
        /// The notifier of the field, an event.
        /// </summary>
        public IEthernetEvent Notifier { get; set; }
    }
}
