/*
 * Handles the "goto" script action by reading the "func" parameter and forwarding to the
 * IActionHandler resolved from the context's container on each request. Branches are tested in
 * order, and a func value matching none of them does nothing and completes normally. Coordinates
 * are parsed with the invariant culture, so "48.1" reads as 48.1 whatever the device locale. A
 * missing required key makes the dictionary indexer throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;
using Unity;

namespace Wellanor.Mobile.UI.Action
{
    public class NavigationAction : AbstractAction
    {
        public NavigationAction(UserContext context) : base(context)
        {
        }

        public override string Name => "goto";

        public override async Task Process(Dictionary<string, string> parameters, MessageType messageType)
        {
            // Without "func" the request is a plain redirect, and "redirecturl" must then be
            // present or the indexer throws.
            if (!parameters.ContainsKey("func"))
            {
                await Context.Container.Resolve<IActionHandler>().OnRedirectAction(parameters["redirecturl"]);
            }
            else if (parameters.GetFuncParameter().Equals("back"))
            {
                await Context.Container.Resolve<IActionHandler>().OnBackPressed();
            }
            else if (parameters.GetFuncParameter().Equals("startpage"))
            {
                // The start page is made absolute by prefixing a slash, so StartPage "home" is
                // sent as "/home".
                await Context.Container.Resolve<IActionHandler>().OnRedirectAction("/" + Context.Configuration.StartPage);
            }
            else if (parameters.GetFuncParameter().Equals("driveto"))
            {
                // Only "driveto" passes a destination name; the "driveto13" and "drivetowaze"
                // branches send coordinates alone.
                await Context.Container.Resolve<IActionHandler>().OnStartNaviAction(
                    parameters["name"],
                    Convert.ToDouble(parameters["latitude"], CultureInfo.InvariantCulture),
                    Convert.ToDouble(parameters["longitude"], CultureInfo.InvariantCulture));
            }
            else if (parameters.GetFuncParameter().Equals("driveto13"))
            {
                await Context.Container.Resolve<IActionHandler>().OnStartNaviAction13(
                    Convert.ToDouble(parameters["latitude"], CultureInfo.InvariantCulture),
                    Convert.ToDouble(parameters["longitude"], CultureInfo.InvariantCulture));
            }
            else if (parameters.GetFuncParameter().Equals("drivetowaze"))
            {
                await Context.Container.Resolve<IActionHandler>().OnStartNaviActionWaze(
                    Convert.ToDouble(parameters["latitude"], CultureInfo.InvariantCulture),
                    Convert.ToDouble(parameters["longitude"], CultureInfo.InvariantCulture));
            }
            else if (parameters.GetFuncParameter().Equals("lockrotation"))
            {
                // ignored
            }
            else if (parameters.GetFuncParameter().Equals("currentpage"))
            {
                // The "current" value is forwarded unchanged as the page identifier.
                await Context.Container.Resolve<IActionHandler>().OnSetCurrentPage(parameters["current"]);
            }
            else if (parameters.GetFuncParameter().Equals("externalapp"))
            {
                // The "name" value is passed as the handler's package name argument.
                await Context.Container.Resolve<IActionHandler>().OnStartExternalApp(parameters["name"]);
            }
        }
    }
}
