/*
 * Dispatches script notifications to registered actions. The constructor registers a fixed set of
 * actions under their Name, and GetJavascriptForInjection returns script text from an embedded
 * resource. Process parses a notification string into parameters and awaits the action named by
 * its 'action' parameter, passing the message type through unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.UI.Action
{
    public class ActionManager
    {
        Dictionary<string, IAction> actions = new Dictionary<string, IAction>();

        public ActionManager(UserContext context)
        {
            Register(new ConfirmAction(context));
            Register(new DataAction(context));
            Register(new CleanUpAction(context));
            Register(new NavigationAction(context));
            Register(new LogAction(context));
            Register(new CameraAction(context));
            Register(new BarcodeAction(context));
            Register(new SecLockAction(context));
        }

        /// <summary>
        /// Actions that are null or have no name are skipped; a second action with an already
        /// registered name makes Dictionary.Add throw ArgumentException.
        /// </summary>
        void Register(IAction action)
        {
            if (action != null && !string.IsNullOrEmpty(action.Name))
            {
                actions.Add(action.Name, action);
            }
        }

        public string GetJavascriptForInjection()
        {
            // The resource name is the runtime type's namespace plus '.actions.js', looked up in
            // the assembly that defines that type, and the bytes are decoded as UTF-8.
            using (var stream = this.GetType().GetTypeInfo().Assembly.GetManifestResourceStream(this.GetType().GetTypeInfo().Namespace + ".actions.js"))
            {
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
        }

        public async Task Process(string input, MessageType messageType)
        {
            // Example: 'action|nav#page|a%20b' splits on '#' then '|' and unescapes to {action:
            // nav, page: a b}. A segment without '|' maps to an empty value, segments with an
            // empty key are dropped, parts after a second '|' are ignored, and a repeated key
            // makes ToDictionary throw.
            var parameters = input.Split(new[] { '#' }, System.StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split('|')).Where(c => c[0].Length > 0)
                                .ToDictionary(c => System.Uri.UnescapeDataString(c[0]), c => c.Length > 1 ? System.Uri.UnescapeDataString(c[1]) : "") ?? new Dictionary<string, string>();

            if (parameters?.Count == 0) throw new System.Exception("No valid paramters on script notification");
            if (!parameters.ContainsKey("action")) throw new System.Exception("No action name recognized on script notification");
            // A missing or unknown action name ends in an exception, so callers of Process must
            // handle failures.
            if (!actions.ContainsKey(parameters["action"])) throw new System.Exception("Action name " + parameters["action"] + " not recognized on script notification");

            await actions[parameters["action"]].Process(parameters, messageType);
        }
    }
}
