/*
 * Carries a network's name, alias, bus type code and channel number.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    public class NetworkInfo
    {
        public NetworkInfo(string name, string alias, int bus, int channel)
        {
            Name = name;
            Alias = alias;
            this.BusType = bus;
            Channel = channel;
        }

        public string Name { get; set;}
        public string Alias { get; set; }
        public int  BusType { get; set; }
        public int Channel { get; set; }
    }
}
