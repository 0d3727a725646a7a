/*
 * Tags how data was received: schema message, cached schema, or Manuell.
 */
namespace Wellanor.Mobile.UI.Data
{
    public enum DataReceivedType
    {
        SchemaMessage,
        CachedSchema,
        Manuell
    }
}
