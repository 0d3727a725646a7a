/*
 * Row type for app files unpacked per server and owner; SqliteStorageProvider stores each Filename
 * lowercased.
 */
namespace Wellanor.Mobile.UI.Storage.Sqlite
{
    public class SqliteAppFile
    {
        public string Server { get; set; }

        public string Owner { get; set; }

        public string Filename { get; set; }

        public byte[] Data { get; set; }
    }
}
