/*
 * A background task that awaits the context's SendLog and sets Running while it runs. The empty
 * catch swallows every exception, so a failed send completes the task normally.
 */
using System;
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Tasks
{
    public class SendLogTask : IBackgroundWorkerTask
    {
        public async Task Process()
        {
            try
            {
                Running = true;

                await Context.SendLog();                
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
