/*
 * A background task that awaits the context's Receive and sets Running for its duration. The empty
 * catch swallows any exception, so a failed receive ends without an error reaching the caller.
 */
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Tasks
{
    public class ReceiveMessagesTask : IBackgroundWorkerTask
    {
        public async Task Process()
        {
            try
            {
                Running = true;

                await Context.Receive();
                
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
