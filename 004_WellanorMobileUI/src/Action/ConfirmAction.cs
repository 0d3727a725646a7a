/*
 * Forwards a confirmation question, and the script to go with it, to the IActionHandler. It does
 * so only when both the question and javascript keys are present; otherwise Process completes
 * without effect.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;
using Unity;

namespace Wellanor.Mobile.UI.Action
{
  public class ConfirmAction : AbstractAction
  {

    public ConfirmAction(UserContext context) : base(context) { }

    public override string Name
    {
      get { return "confirm"; }
    }

    public override async Task Process(Dictionary<string, string> parameters, MessageType messageType)
    {
        if (parameters.ContainsKey("question") && parameters.ContainsKey("javascript"))
        {
          //ask the question
          await Context.Container.Resolve<IActionHandler>().OnConfirmAction(parameters["question"], parameters["javascript"]);
        }
    }
  }
}
