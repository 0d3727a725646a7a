/*
 * Schema row per server, user and message type, holding the XML-serialized schema.
 */
namespace Wellanor.Mobile.UI.Storage.Sqlite
{
    public class SqliteSchema
    {
        public string Server { get; set; }

        public string User { get; set; }

        public string MessageType { get; set; }

        public byte[] Data { get; set; }
    }
}
