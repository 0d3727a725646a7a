/*
 * Starts a list of background worker tasks and stops them all.
 */
using System.Collections.Generic;

namespace Wellanor.Mobile.UI.Tasks
{
    public interface IBackgroundTasksLauncher
    {
        void StartTasks(List<IBackgroundWorkerTask> tasks);
        void StopAllTasks();
    }
}
