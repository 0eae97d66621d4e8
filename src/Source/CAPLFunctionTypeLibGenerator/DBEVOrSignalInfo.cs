/*
 * Carries a database environment variable or signal: name, identifier, raw value type code and an
 * optional value table.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    public class DBEVOrSignalInfo
    {
        public DBEVOrSignalInfo(string name, string id, int rawType, DBValueTableInfo valueTable)
        {
            Name       = name;
            ID         = id;
            ValueType  = rawType;
            ValueTable = valueTable;
        }

        public string Name { get; set;}
        public string ID { get; set;}
        public int ValueType { get; set; }
        public DBValueTableInfo ValueTable { get; set;}
    }
}
