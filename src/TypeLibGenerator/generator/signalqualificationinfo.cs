/*
 * Builds qualified signal names and IDs from node, message and signal names under a numeric
 * namespace mode read as flags. An odd mode adds the message, mode % 4 of 2 or 3 adds the node,
 * and modes 4–7 or 12–15 add the database name. CreateName uses the current mode with "."
 * separators; CreateID forces full qualification with "/". QualifyMore raises low modes one step
 * and reports whether it could.
 */
using System;


namespace Vector.CANalyzer.TypeLibGenerator
{
    class SignalQualificationInfo
    {
        private string node;
        private string message;
        private string signal;
        private long namespaceMode;

        /// <summary>
        /// Set to 0 by the first constructor and carried over by the copy constructor; nothing else
        /// here reads it.
        /// </summary>
        public int valueType;
        
        private void CreateName(string separator, string dbName, bool forceNodeName, ref string name)
        {
            //DB-name
            if ((namespaceMode >= 4 && namespaceMode <= 7) ||
                (namespaceMode >= 12 && namespaceMode <= 15))
            {
                if (dbName.Length > 0)
                {
                    name += dbName + separator;
                }
            }

            if ((namespaceMode % 4 == 2 || namespaceMode % 4 == 3) && !String.IsNullOrEmpty(node))
            {
                // Add node-name
                name += node + separator;
            }
            else
            {
                // Add always a separator to split node and message
                if (forceNodeName)
                {
                    name += separator;
                }
            }

            // Add message-name
            if (namespaceMode % 2 == 1)
            {
                if (!String.IsNullOrEmpty(message))
                {
                    name += message + separator;
                }
            }

            name += signal;
        }

        public SignalQualificationInfo(string aNode, string aMessage, string aSignal, long aNamespaceMode)
        {
            node = aNode;
            message = aMessage;
            signal = aSignal;
            namespaceMode = aNamespaceMode;
            valueType = 0;
        }

        /// <summary>
        /// QualifyMore changes the mode in place, so a copy lets one instance be raised while the
        /// original keeps its mode.
        /// </summary>
        public SignalQualificationInfo(SignalQualificationInfo oldInfo)
        {
            node = oldInfo.node;
            message = oldInfo.message;
            signal = oldInfo.signal;
            namespaceMode = oldInfo.namespaceMode;
            valueType = oldInfo.valueType;
        }

        public string CreateName(string dbName)
        {
            string outName = string.Empty;
            CreateName(".", dbName, false, ref outName);

            return outName;
        }

        public string CreateID(string dbName)
        {
            long oldMode = namespaceMode;
            // Mode 15 turns on database, node and message parts, so IDs stay fully qualified
            // whatever the stored mode. The stored mode is restored afterward.
            namespaceMode = 15;

            string outName = @"signal://";
            CreateName("/", dbName, true, ref outName);

            namespaceMode = oldMode;
            return outName;
        }


        public long GetNamespaceMode()
        {
            return namespaceMode;
        }

        public string GetNode()
        {
            return node;
        }

        /// <summary>
        /// Goes 0 → 2 → 3, or 1 → 3, and returns true when it changed the mode. Modes 3 and above,
        /// including all database-name modes, stay unchanged and return false.
        /// </summary>
        public bool QualifyMore()
        {
            switch (namespaceMode)
            {
                case 0:   // no qualification -> node qualification
                    namespaceMode = 2;
                    break;

                case 1:
                case 2:   // message or node qualification -> node and message qualification
                    namespaceMode = 3;
                    break;

                default:
                    return false;
            }
            return true;
        }
    }
}
