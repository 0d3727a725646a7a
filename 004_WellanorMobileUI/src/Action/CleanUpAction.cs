/*
 * Empties the queues, wipes stored device data for the current user, or logs out, depending on the
 * value from GetFuncParameter. Any other value does nothing.
 */
using Wellanor.Mobile.UI.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;
using Unity;

namespace Wellanor.Mobile.UI.Action
{
  public class CleanUpAction : AbstractAction
  {
    public CleanUpAction(UserContext context) : base(context) { }

    public override string Name
    {
      get { return "cleanup"; }
    }

    public override async Task Process(Dictionary<string, string> parameters, MessageType messageType)
    {
      if(parameters.GetFuncParameter().Equals("emptyqueue"))
        Context.ClearQueues();
      else if (parameters.GetFuncParameter().Equals("clearuser"))

      {
        IMobilityStorageProvider storage = Context.Container.Resolve<IMobilityStorageProvider>();
        storage.ClearDevice(Context.User);
      }
      else if (parameters.GetFuncParameter().Equals("logout"))
      {
        // The action handler is told about the logout before the context itself logs out.
        var barcodeHandler = Context.Container.Resolve<IActionHandler>();
        await barcodeHandler?.OnLogoutAction();

        await Context.Logout();

      }
    }
  }
}
