/*
 * Carries a database frame with its name, numeric identifier, data length code and signal list.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System.Collections.Generic;

    public class DBFrameInfo
    {
        public DBFrameInfo(string aFrame, int aID, byte aDLC, List<DBFrameSignalInfo> aSignals)
        {
            Name = aFrame;
            frameID = aID;
            frameDLC = aDLC;
            SignalInfos = aSignals;
        }

        public string Name { get; set; }
        /// <summary>
        /// ID is not set by the constructor and stays null until assigned.
        /// </summary>
        public string ID { get; set; }
        public int frameID { get; set; } //IDType
        public byte frameDLC { get; set; } //DLCType
        public List<DBFrameSignalInfo> SignalInfos { get; set; }
    }
}
