/*
 * Carries one signal's layout in a database frame: name, signal type code, start bit, bit count
 * and byte order code, plus factor and offset.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    public class DBFrameSignalInfo
    {
        public DBFrameSignalInfo(string aName, ushort signalType, ushort startBit, ushort bitCount, ushort byteOrder, double factor, double offset)
        {
            Name = aName;
            SignalType = signalType;
            StartBit = startBit;
            BitCount = bitCount;
            ByteOrder = byteOrder;
            Factor = factor;
            Offset = offset;
        }

        public string Name { get; set;}
        public ushort SignalType { get; set; }
        public ushort StartBit { get; set; }
        public ushort BitCount { get; set; }
        public ushort ByteOrder { get; set; }
        public double Factor { get; set; }
        public double Offset { get; set; }
    }
}
