/*
 * Carries a value table as two lists; an identifier and the value at the same index belong
 * together.
 */
namespace Vector.CANalyzer.TypeLibGenerator
{
    using System.Collections.Generic;

    public class DBValueTableInfo
    {
         public DBValueTableInfo()
        {
            EnumIdentifiers = new List<string>();
            EnumValues = new List<int>();
        }

         public string Name { get; set; }
         public List<string> EnumIdentifiers { get; set; }
         public List<int> EnumValues { get; set; }
     }
}
