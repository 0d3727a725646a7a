/*
 * Holds a Filename for an HTML page; the constructor sets nothing.
 */
namespace Wellanor.Mobile.UI.Web
{
    public class HtmlPage
    {
        public string Filename { get; set; }

        public HtmlPage()
        {
        }
    }
}
