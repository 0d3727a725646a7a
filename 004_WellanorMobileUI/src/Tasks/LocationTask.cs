/*
 * A background task that saves the current position from the container's location provider as a
 * message through the context. The position is saved only when the provider and its position are
 * non-null, and Running is true only while Process is working.
 */
using System.Threading.Tasks;

using Unity;

namespace Wellanor.Mobile.UI.Tasks
{
    public class LocationTask : IBackgroundWorkerTask
    {
        public Task Process()
        {
            try
            {
                Running = true;

                if (Context.Container.Resolve<Locations.ILocationProvider>()?.Position != null)
                {
                    Context.SaveMessage(Context.Container.Resolve<Locations.ILocationProvider>().Position);
                }
            }
            finally
            {
                Running = false;
            }

            // The work runs synchronously, so an already-completed task is returned. An exception
            // is not caught here; it leaves Process before any task is returned.
            return Task.CompletedTask;
        }

        public bool Running { get; set; }

        public int Interval { get; set; }

        public ProcessType ProcessType { get; set; }

        public UserContext Context { get; set; }
    }
}
