using System.Xml.Linq;

namespace Wellanor.Mobile.UI.Data
{
    // handle special messages in xml format only
    public interface ISimpleXmlMessage
    {
        /// <summary>
        /// Name used to tell which special message this is.
        /// </summary>
        string GetMessageTypeName();

        XDocument GetXmlDocument();
    }
}
