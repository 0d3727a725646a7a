using System;
using System.Text.RegularExpressions;

namespace Wellanor.Mobile.UI.Utils
{
    public class RegexHelpers
    {
        /// <summary>
        /// Returns the payload after the first comma of a data URI. Input that does not match
        /// yields an empty string rather than an error.
        /// </summary>
        public static string SplitString(string blob)
        {
            //Matches the base64 data
            Regex dataSplit = new Regex(@"data:(?<mime>[\w/\-\.]+);(?<encoding>\w+),(?<data>.*)", RegexOptions.Compiled);
            Match data = dataSplit.Match(blob);
            return data.Groups["data"].Value;
        }

        public static string RemoveFromHTMLBlob(string blob)
        {
            String fullData = blob;

            // Only the png, jpg, jpeg and tiff base64 prefixes are removed; any other data URI prefix
            // stays in the text.
            Regex regImgBase64 = new Regex(@"data:image/(png|jpe?g|tiff);base64,", RegexOptions.Compiled);
            fullData = regImgBase64.Replace(fullData, "");
            return fullData;

        }
    }
}
