/*
 * A background task that awaits the context's SendMessages and sets Running for its duration. Any
 * exception is swallowed by the empty catch, so failures never reach the caller.
 */
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Tasks
{
    public class SendMessagesTask : IBackgroundWorkerTask
    {
        public async Task Process()
        {
            try
            {
                Running = true;
                await Context.SendMessages();
            }
            catch
            {
            }
            finally
            {
                Running = false;
            }
        }

        public bool Running { get; set; }
        
        public int Interval { get; set; }
        
        public ProcessType ProcessType { get; set; }

        public UserContext Context { get; set; }
    }
}
