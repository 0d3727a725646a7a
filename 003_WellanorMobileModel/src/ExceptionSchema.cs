using System;

namespace Wellanor.Mobile.Model
{
    /// <summary>
    /// Schema whose Data holds an XML error report built from an exception; Owner is null.
    /// </summary>
    public class ExceptionSchema : Schema
    {
        public ExceptionSchema()
        { }

        public ExceptionSchema(MessageType messageType, Exception exc)
            : base(messageType, null)
        {
            this.Data = CreateXml(exc);
        }

        /// <summary>
        /// The message text is escaped for XML. Stack lines are joined with "&lt;br/&gt;" inside
        /// CDATA, so they stay literal text.
        /// </summary>
        public static string CreateXml(Exception exc)
        {
            var xml = "<error>" +
                        "<message>" + System.Security.SecurityElement.Escape(exc.Message) + "</message>" +
                        "<stack>";

            if (exc.StackTrace != null)
                xml += "<![CDATA[" + exc.StackTrace.Replace("\r\n", "<br/>") + "]]>";

            xml += "</stack></error>";

            return xml;
        }
    }
}
