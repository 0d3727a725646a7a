/*
 * Script action contract, implemented by NavigationAction ("goto") and SecLockAction ("seclock");
 * Process receives key-value parameters and a message type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Action;

namespace Wellanor.Mobile.UI
{
    public interface IAction
    {
        string Name
        {
            get;
        }

        Task Process(Dictionary<string, string> parameters, MessageType messageType);
    }
}
