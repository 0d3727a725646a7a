/*
 * A unit of background work: Process holds the work, and an Interval, a Running flag, a
 * ProcessType and a UserContext are all settable.
 */
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Tasks
{
    public interface IBackgroundWorkerTask
    {
        // defines the task that is going to be executed
        Task Process();
        int Interval
        {
            get;
            set;
        }
        bool Running
        {
            get;
            set;
        }
        ProcessType ProcessType
        {
            get;
            set;
        }
        UserContext Context
        {
            get;
            set;
        }
    }
}
