/*
 * Two message extensions that work through a UserContext: one appends the current position from a
 * registered location provider to a message, and the other hands schemas and messages to the
 * context's own ExtendSchema and ExtendMessage. Context must be set before Extend is called,
 * because both classes dereference it.
 */
using System.Xml.Linq;

using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Data;
using Wellanor.Mobile.UI.Locations;
using Wellanor.Mobile.UI.Logging;
using Wellanor.Mobile.UI.Medias;
using Wellanor.Mobile.UI.SecLock;
using Wellanor.Mobile.UI.Storage;
using Wellanor.Mobile.UI.Storage.Sqlite;
using Wellanor.Mobile.Api;

using Unity;


namespace Wellanor.Mobile.UI.Extensions
{
    public class LocationExtension : IMessageExtension
    {
        public UserContext Context { get; set; }
       
        public void Extend(Message message)
        {
            // The registration check means Resolve is only called when a location provider is
            // registered; the null-conditional calls leave the message unchanged when the provider
            // or its position is null.
            if (Context.Container.IsRegistered<ILocationProvider>())
                Context.Container.Resolve<ILocationProvider>()?.Position?.ExtendMessage(message);
        }
    }

    public class StatusExtension : IMessageExtension, ISchemaExtension
    {
        public UserContext Context { get; set; }

        public void Extend(Schema schema)
        {
            this.Context.ExtendSchema(schema);
        }

        public void Extend(Message message)
        {
            this.Context.ExtendMessage(message);
        }
    }
}
