using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wellanor.Mobile.Model.Service;

namespace Wellanor.Mobile.Api
{
    public static class SignatureUtil
    {
        /// <summary>
        /// The text a response's signature covers: the entity's JSON without its signature.
        /// </summary>
        public static string GetStringForSigning(BaseResponse entity)
        {
            var json = JObject.FromObject(entity);
            // The signature field is dropped so it is not part of the text it signs.
            json.Remove(nameof(BaseResponse.ResponseSignature));
            // Compact JSON without whitespace; any change to this text changes what the signature
            // must cover.
            return json.ToString(Formatting.None);
        }

        public static byte[] FromHex(this string hex)
        {
            // Throws FormatException on an odd length or a non-hex character.
            return Convert.FromHexString(hex);
        }
    }
}
