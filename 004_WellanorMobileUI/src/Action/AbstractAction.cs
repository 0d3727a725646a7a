/*
 * Gives IAction implementations a shared base that keeps the UserContext for subclasses and
 * supplies do-nothing defaults for Name and Process.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.UI.Action
{
    public abstract class AbstractAction : IAction
    {
        public AbstractAction(UserContext context)
        {
            Context = context;
        }

        protected UserContext Context { get; private set; }

        /// <summary>
        /// A null name stops ActionManager.Register from adding the action, so a subclass must
        /// override this to be reachable.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return null;
            }
        }

        public virtual Task Process(Dictionary<string, string> parameters, MessageType messageType)
        {
            return Task.CompletedTask;
        }
    }
}
