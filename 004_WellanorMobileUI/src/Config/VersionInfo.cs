/*
 * Holds a three-part dotted version as both its text and its major, minor and build numbers, built
 * either from a string or from the numbers.
 */
namespace Wellanor.Mobile.UI.Config
{
    public class VersionInfo
    {
        public VersionInfo(string version)
        {
            Version = version;
            // Needs at least three integer parts: '2.5.17' gives 2, 5 and 17, while '2.5' throws
            // IndexOutOfRangeException; a fourth part is ignored, but Version keeps the whole
            // string.
            var values = version.Split('.');
            MajorVersion = int.Parse(values[0]);
            MinorVersion = int.Parse(values[1]);
            Build = int.Parse(values[2]);
        }

        public VersionInfo(int major, int minor, int build)
        {
            MajorVersion = major;
            MinorVersion = minor;
            Build = build;
            Version = string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, Build);
        }

        public string Version { get; set; }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public int Build { get; set; }

        public override string ToString()
        {
            return this?.Version;
        }
    }
}
