/*
 * Builds an Ethernet cluster in memory from the COMdbLib object model and registers it in
 * COMdbLibModule.Databases. It then checks that the cluster class in the generated library
 * rebuilds it as runtime DBElements objects. Endpoint and Remote assemble the addressing parts.
 * AddCluster wires two ECUs that share one PDU and one service interface. The single test reads it
 * all back. The registration has to come before GenerateTypeLibraries, because generation finds
 * the database under the key it was registered with.
 */
using System;
using System.IO;
using System.Linq;
using Vector.CANalyzer.TypeLibGenerator;
using Vector.COMdbLib;
using Xunit;
using DB = Vector.CANoe.Runtime.Internal.DBElements;

namespace TypeLibGenerator.Tests
{
    public class EthernetTests
    {
        /// <summary>
        /// Creates an endpoint with one IPv4 address on the given controller and VLAN 5 on its
        /// channel. ip is the address as a 32-bit number with the most significant byte first, so
        /// 0x7F000001 reads back as 127.0.0.1. The protocol decides IsReliable: the TCP endpoint
        /// comes back true and the UDP endpoint false.
        /// </summary>
        private static IApplicationEndPoint Endpoint(uint ip, uint port, EthernetTransportProtocolConfigurationType protocol, IEthernetController controller)
        {
            var endpoint = new IApplicationEndPoint
            {
                EthernetTransportProtocolConfiguration = new IEthernetTransportProtocolConfiguration { TransportProtocolConfigurationType = protocol, PortNumber = port }
            };
            endpoint.EthernetNetworkEndpointAddresses.Add(new IEthernetNetworkEndpointIPv4Address
            {
                EthernetIPv4Address = new IEthernetIPv4Address { IPv4AddressAsUINT = ip },
                EthernetController = controller,
                EthernetChannel = new IEthernetChannel { EthernetVLAN = new IEthernetVLAN { VLANIdentifier = 5 } }
            });
            return endpoint;
        }

        /// <summary>
        /// Wraps an endpoint in the remote endpoint that PDU transmissions use as source and
        /// destination; the generated connection points back to the wrapped endpoint object itself.
        /// </summary>
        private static IRemoteApplicationEndPoint Remote(IApplicationEndPoint endpoint)
        {
            var remote = new IRemoteApplicationEndPoint();
            remote.ApplicationEndPoints.Add(endpoint);
            return remote;
        }

        /// <summary>
        /// Two ECUs: the first sends a PDU to the second and provides a service that the second consumes.
        /// </summary>
        private static void AddCluster(string key)
        {
            // The server controller's MAC 0x020000000001 comes back as the text 020000000001; the
            // client controller has none, so its MacAddress stays null.
            IApplicationEndPoint server = Endpoint(0x7F000001, 30490, EthernetTransportProtocolConfigurationType.UDP, new IEthernetController { MACUnicastAddress = 0x020000000001 });
            IApplicationEndPoint client = Endpoint(0x7F000002, 30501, EthernetTransportProtocolConfigurationType.TCP, new IEthernetController());

            // Header 0x10 becomes HeaderId, and the period text 50 becomes a CycleTime of 50.0. A
            // bare object as EventControlledTiming is enough to add the Event send type next to
            // Cyclic. No timing is set for the false case, so BehaviorIfFalse stays null.
            var pdu = new IEthernetPDU
            {
                Name = "StatusPdu",
                Bytecount = 8,
                AUTOSARInfo = new IAUTOSARInfo2
                {
                    AutosarPDUType = AutosarPduType.ISignalIPDU,
                    ContainedProps = new IContainedProps { HeaderLongHeader = 0x10 },
                    TrueTiming = new ITransmissionModeTiming
                    {
                        CyclicTiming = new ICyclicTiming { TimePeriod = new ITimeValue { Value = "50" } },
                        EventControlledTiming = new ICOMdbLibObject()
                    }
                }
            };
            pdu.MappedSignals.Add(new IMappedSignal { Signal = new Vector.COMdbLib.ISignal { Name = "Status", Bitcount = 16 } });
            pdu.PDUTransmissions.Add(new IEthernetPDUTransmission { SourceRemoteApplicationEndpoint = Remote(server), DestinationRemoteApplicationEndpoint = Remote(client) });
            // One PDU object is sent by the server and received by the client, and the generated
            // ECUs share a single DB.EthernetPDU for it as well.
            server.TxEthernetPDUs.Add(pdu);
            client.RxEthernetPDUs.Add(pdu);

            // The field gets a getter 2 and a notifier 0x8002 but no setter, so SetterId comes
            // back null. The test expects the field's Behavior to be the same object as that of
            // the event Changed, and both have a 100 ms cycle.
            var service = new IEthernetServiceInterface { Name = "Climate", ID = 0x1234, ApiMajorVersion = 1, ApiMinorVersion = 7 };
            service.Methods.Add(new IEthernetMethod { Name = "SetTemperature", ID = 1 });
            service.Events.Add(new IEthernetEvent { Name = "Changed", ID = 0x8001, ApplicationCycleInMs = 100 });
            service.Fields.Add(new IEthernetField
            {
                Name = "Temperature",
                Getter = new IEthernetMethod { ID = 2 },
                Notifier = new IEthernetEvent { ID = 0x8002, ApplicationCycleInMs = 100 }
            });
            // Server and client refer to the same interface object with instance ID 1, and the
            // generated provided and consumed instances share one ServiceInterface too; TTL 3
            // reaches Ttl.
            server.ProvidedServiceInstances.Add(new IEthernetProvidedServiceInstance
            {
                InstanceID = 1, ServiceInterface = service, ServiceDiscoveryServerParameter = new IServiceDiscoveryParameter { TTL = 3 }
            });
            client.ConsumedServiceInstances.Add(new IEthernetConsumedServiceInstance { InstanceID = 1, ServiceInterface = service });

            var cluster = new IEthernetCluster { Name = "Backbone" };
            var serverNode = new IEthernetNode { Name = "Server" };
            serverNode.ApplicationEndPoints.Add(server);
            var clientNode = new IEthernetNode { Name = "Client" };
            clientNode.ApplicationEndPoints.Add(client);
            cluster.EthernetNodes.Add(serverNode);
            cluster.EthernetNodes.Add(clientNode);
            // Registered under the output path, which the test also hands over as the database to
            // generate.
            COMdbLibModule.Databases[key] = new IDatabase { DBNetwork = cluster };
        }

        [Fact]
        public void ClusterClassRebuildsTheCluster()
        {
            string output = Path.Combine(Support.NewFolder(), "Backbone.dll");
            AddCluster(output);
            var database = Support.Database(output);
            // OutputFileName points at the registered key, so the DLL is written where
            // Support.Load then reads it.
            database.OutputFileName = output;
            Assert.Equal(GenerationResult.LibrariesGenerated, new Generator(new Messages()).GenerateTypeLibraries(new[] { database }));

            // The class is named after the cluster and derives from DB.Cluster; its ECUs keep the
            // node order Server, Client.
            var cluster = (DB.Cluster)Activator.CreateInstance(Support.Load(output).GetType("Backbone"));
            Assert.Equal("Backbone", cluster.Name);
            Assert.Equal(new[] { "Server", "Client" }, cluster.ECUs.Select(ecu => ecu.Name));
            var server = ((DB.EthernetECU)cluster.ECUs[0]).ApplicationEndpoints.Single();
            var client = ((DB.EthernetECU)cluster.ECUs[1]).ApplicationEndpoints.Single();

            Assert.Equal(new object[] { "127.0.0.1", "020000000001", true, (ushort)5, (ushort)30490, false },
                new object[] { server.NetEndpoint.IpAddress.ToString(), server.NetEndpoint.MacAddress.ToString(), server.NetEndpoint.HasVlan, server.NetEndpoint.VlanId, server.Port, server.IsReliable });
            // The endpoint's NetEndpoint is the same object the ECU lists in NetworkEndpoints, not
            // a second one.
            Assert.Same(server.NetEndpoint, ((DB.EthernetECU)cluster.ECUs[0]).NetworkEndpoints.Single());
            Assert.Null(client.NetEndpoint.MacAddress);
            Assert.True(client.IsReliable);

            DB.EthernetPDU pdu = server.TxEthernetPDUs.Single();
            Assert.Same(pdu, client.RxEthernetPDUs.Single());
            // Byte count, header and PDU type come from the IAUTOSARInfo2 built in AddCluster, and
            // the one mapped signal keeps its 16-bit length.
            Assert.Equal(new object[] { "StatusPdu", 8u, 0x10u, DB.PDUType.ISignalIPDU, "Status", 16u },
                new object[] { pdu.Name, pdu.ByteLength, pdu.HeaderId, pdu.Type, pdu.ISignals.Single().Name, pdu.ISignals.Single().BitLength });
            Assert.Equal(DB.SendBehavior.SendType.Cyclic | DB.SendBehavior.SendType.Event, pdu.TransmissionConditions.BehaviorIfTrue.Types);
            Assert.Equal(50.0, pdu.TransmissionConditions.BehaviorIfTrue.CycleTime);
            Assert.Null(pdu.TransmissionConditions.BehaviorIfFalse);
            Assert.Same(server, pdu.Connections.Single().Source);
            Assert.Same(client, pdu.Connections.Single().Destination);

            DB.ServiceInstance provided = server.ProvidedServiceInstances.Single();
            Assert.Equal(new object[] { (ushort)1, 3u }, new object[] { provided.InstanceId, provided.Ttl });
            DB.ServiceInterface service = provided.Interface;
            Assert.Same(service, client.ConsumedServiceInstances.Single().Interface);
            // Each value comes back in its own type: service ID as ushort, major version as byte,
            // and minor version as uint.
            Assert.Equal(new object[] { "Climate", (ushort)0x1234, (byte)1, 7u }, new object[] { service.Name, service.ServiceId, service.MajorVersion, service.MinorVersion });
            Assert.Equal(new object[] { "SetTemperature", (ushort)1 }, new object[] { service.Methods.Single().Name, service.Methods.Single().MethodId });
            DB.Event changed = service.Events.Single();
            Assert.Equal(new object[] { "Changed", (ushort)0x8001, 100.0 }, new object[] { changed.Name, changed.EventId, changed.Behavior.CycleTime });
            DB.Field temperature = service.Fields.Single();
            // Getter and notifier IDs carry over, and the setter that was never set gives null.
            Assert.Equal(new ushort?[] { 2, null, 0x8002 }, new[] { temperature.GetterId, temperature.SetterId, temperature.NotifierId });
            Assert.Same(changed.Behavior, temperature.Behavior);
        }
    }
}
