/*
 * A single shared instance holds the worker tasks and one Handler. StartTasks stores the list and
 * starts BackgroundTaskIntentService once per task, passing the task's interval and hash code as
 * extras; the service uses these to find the task and to post its own restarts on TaskHandler.
 * StopAllTasks clears those posts.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Wellanor.Mobile.UI.Logging;
using Wellanor.Mobile.UI.Tasks;
using Unity;

namespace Wellanor.Mobile.Droid.Tasks
{
    public class DroidBackgroundTasksLauncher : IBackgroundTasksLauncher
    {
        /// <summary>
        /// StartTasks replaces this list as a whole, and the service reads it to resolve tasks by
        /// hash code.
        /// </summary>
        public List<IBackgroundWorkerTask> Tasks = new List<IBackgroundWorkerTask>();

        public Handler TaskHandler { get; } = new Handler();

        private DroidBackgroundTasksLauncher() { }

        private static DroidBackgroundTasksLauncher instance = new DroidBackgroundTasksLauncher();

        public static DroidBackgroundTasksLauncher Instance
        {
            get
            {
                return instance;
            }
        }

        public void StartTasks(List<IBackgroundWorkerTask> tasks)
        {
            // After this assignment, tasks from an earlier call no longer resolve in the service.
            Tasks = tasks;

            foreach (var task in tasks)
			{
                Intent intent = new Intent(Application.Context, typeof(BackgroundTaskIntentService));
                intent.PutExtra("interval", task.Interval);
                intent.PutExtra("hash", task.GetHashCode()); // needed to find appropriate task

                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // oreo+
                    Application.Context.StartForegroundService(intent);
                }
                else
                {
                    // pre-oreo
                    Application.Context.StartService(intent);
                }
            }
        }

        public void StopAllTasks()
        {
            // A null token removes every pending callback and message, which stops the restart
            // loops; a task that is already running is not interrupted.
            TaskHandler.RemoveCallbacksAndMessages(null);
        }
    }
}
