namespace EldeLio
{
    /// <summary>
    /// Release of the DATALOG firmware, written as year and month (e.g. 2019.06).
    /// </summary>
    public class DatalogVersion
    {
        /// <summary>The DATALOG release that this plug-in writes configurations for.</summary>
        public static readonly DatalogVersion PlugIn = new DatalogVersion(2019, 6);

        public DatalogVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public int Major { get; }

        public int Minor { get; }

        public override string ToString()
        {
            // The minor part is padded to two digits: (2019, 6) gives "2019.06".
            return $"{Major}.{Minor:00}";
        }
    }
}
