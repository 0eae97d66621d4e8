namespace Vector.CANalyzer.TypeLibGenerator
{
    struct FrameQualificationInfo
    {
        private string frame;
        private long namespaceMode;

        private void CreateName(string separator, string dbName, ref string name)
        {
            //DB-name
            if ((namespaceMode >= 4 && namespaceMode <= 7) ||
                (namespaceMode >= 12 && namespaceMode <= 15))
            {
                // dbName must not be null when the mode carries the database prefix.
                if (dbName.Length > 0)
                {
                    name += dbName + separator;
                }
            }

            // For example, mode 5 with dbName "DB" and frame "F" gives "DB.Frames.F", and mode 0
            // gives "Frames.F".
            name += "Frames" + separator + frame;
        }

        public FrameQualificationInfo(string aFrame, long aNamespaceMode)
        {
            frame = aFrame;
            namespaceMode = aNamespaceMode;
        }

        public string CreateName(string dbName)
        {
            string outName = string.Empty;
            CreateName(".", dbName, ref outName);

            return outName;
        }

        public string CreateID(string dbName)
        {
            long oldMode = namespaceMode;
            namespaceMode = 0;

            string outName = @"frame://";
            CreateName("/", dbName, ref outName);

            namespaceMode = oldMode;

            return outName;
        }


        public long GetNamespaceMode()
        {
            return namespaceMode;
        }
    }
}
