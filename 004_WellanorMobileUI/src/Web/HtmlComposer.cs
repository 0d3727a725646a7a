using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using HtmlAgilityPack;

namespace Wellanor.Mobile.UI.Web
{
    /// <summary>
    /// Builds page sources that carry JSON data in a hidden element, and maps file extensions to
    /// MIME types.
    /// </summary>
    public static class HtmlComposer
    {
        public const string MIMETYPE_HTML = "text/html";

        /// <summary>
        /// Returns the source of the given html page where the json data will be stored in the DOM.
        /// </summary>
        /// <param name="html">Html page.</param>
        /// <param name="json">Json data.</param>
        /// <param name="messageTypeName">The name of the message type. The name is used as id in the DOM for getting the data afterwards with JQuery.</param>
        /// <returns>The source of the <paramref name="html"/> with the additional json <paramref name="json"/>.</returns>
        public static string InsertJsonData(string html, string json, string messageTypeName)
        {
            HtmlDocument htmlDoc = new HtmlDocument();
            try 
            {
                // Parse errors are swallowed, so a page that cannot be read still goes on to the
                // node lookup below.
                htmlDoc.LoadHtml(html);
            }
            catch (Exception) { }

            HtmlNode body = null;
            List<HtmlNode> divNodes = htmlDoc.DocumentNode.Descendants("div").ToList();
            if (divNodes.Count > 0)
            {
                // With several divs with data-role="page", the data goes into the first.
                body = divNodes.FirstOrDefault(p => p.Attributes.Contains("data-role") && p.Attributes["data-role"].Value.Equals("page", StringComparison.CurrentCultureIgnoreCase));
            }
            if (body == null)
            {
                // With no page div, the data goes into the body element; First throws if the
                // document has no body either.
                body = htmlDoc.DocumentNode.Descendants("body").First();
            }
            // Both the id and the JSON are HTML-encoded, so quotes or angle brackets in them
            // cannot break out of the attribute or element.
            HtmlNode newNode = HtmlNode.CreateNode("<div class='' id='" + WebUtility.HtmlEncode(messageTypeName) + "' style='display:none'>" + WebUtility.HtmlEncode(json) + "</div>");
            // A null reference node inserts the new node as the first child of the page div or
            // body.
            body.InsertAfter(newNode, null);
            return htmlDoc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// Returns the MIME type of the given file by its file extension.
        /// </summary>
        /// <param name="fileExtension">File extension e.g. 'html'.</param>
        public static string GetMimeType(string fileExtension)
        {
            return HeyRed.Mime.MimeTypesMap.GetMimeType(fileExtension);
        }
    }
}
