/*
 * Runs one registered background worker task per intent on an Android IntentService and restarts
 * itself with the same intent after that task's interval, which turns each task into a repeating
 * loop. OnHandleIntent finds the task in DroidBackgroundTasksLauncher.Instance.Tasks by comparing
 * the "hash" extra with each task's GetHashCode. It runs the task, logs any exception, and then in
 * finally posts a restart on the launcher's shared TaskHandler. On Android O and later, OnCreate
 * first creates notification channel "1" and moves the service to the foreground, and restarts use
 * StartForegroundService.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Wellanor.Mobile.UI.Tasks;
using Wellanor.Mobile.UI.Web;

namespace Wellanor.Mobile.Droid.Tasks
{
    [Service]
    public class BackgroundTaskIntentService : IntentService
    {
        /// <summary>
        /// Delay in seconds when the intent is null or has no "interval" extra; GetInterval
        /// multiplies it by 1000, so 120 becomes 120000 ms.
        /// </summary>
        public const int DEFAULT_TASK_INTERVAL = 120;

        public BackgroundTaskIntentService() : base(typeof(BackgroundTaskIntentService).FullName)
        {
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            // IntentService queues the intent and delivers it to OnHandleIntent on its worker
            // thread.
            return base.OnStartCommand(intent, flags, startId);
        }


        public override void OnCreate()
        {
            
            base.OnCreate();
            //Plattform >= oreo
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                // The channel has to exist before a notification with channel id "1" is built and
                // shown.
                CreateNotificationChannel();
                Notification notification = new NotificationCompat.Builder(this, "1").SetSmallIcon(17301628)
                    .SetContentTitle("Benachrichtung")
                    .SetContentText("Hintergrunddienste erfolgreich gestartet")
                    .SetAutoCancel(true)
                    .SetOngoing(true)
                    .Build();
                // On O and later the service is started with StartForegroundService, which
                // requires the service to call StartForeground soon after it starts.
                StartForeground(101, notification);
            }
        }

        private void CreateNotificationChannel()
        {
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            string name = "Name";
            string descriptionText = "Beschreibung";
            // Id "1" must match the channel id given to NotificationCompat.Builder in OnCreate.
            var channel = new NotificationChannel("1", name, NotificationImportance.Default)
            {
                Description = descriptionText
            };

            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        protected override void OnHandleIntent(Intent intent)
        {
            // A missing "hash" extra compares as -1, and a null Tasks list or no match gives null.
            // Two tasks with equal hash codes make SingleOrDefault throw here, outside the try
            // block.
            IBackgroundWorkerTask task = DroidBackgroundTasksLauncher.Instance.Tasks?.SingleOrDefault(p => p.GetHashCode() == intent?.GetIntExtra("hash", -1));
            try
            {
                Process(intent, task);
            }
            catch (Exception e)
            {
                // Swallowing the exception lets finally still schedule the next run; the type
                // shown is empty when no task matched.
                App.Current.Mobility.Log.Warn(string.Format("IntentService: Error running task {0}: {1}", task?.GetType().ToString(), e?.Message), e);
            }
            finally
            {
                // run method after interval
                Java.Lang.IRunnable task2 = null;                  
                // Uses the same start call as the launcher, and an IllegalStateException thrown by
                // that start is ignored inside the runnable.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
                {
                    // oreo+
                    task2 = new Java.Lang.Runnable(() => { try { Android.App.Application.Context.StartForegroundService(intent); } catch (Java.Lang.IllegalStateException) { } });
                }
                else
                {
                    // pre-oreo
                    task2 = new Java.Lang.Runnable(() => { try { Android.App.Application.Context.StartService(intent); } catch (Java.Lang.IllegalStateException) { } });
                }
                // Posting on the shared Handler lets StopAllTasks cancel every pending restart;
                // for example, an interval of 30 waits 30000 ms.
                DroidBackgroundTasksLauncher.Instance.TaskHandler.PostDelayed(task2, GetInterval(intent) * 1000);
            }
        }

        private int GetInterval(Intent intent)
        {
            if (intent == null)
            {
                return DEFAULT_TASK_INTERVAL;
            }

            return intent.GetIntExtra("interval", DEFAULT_TASK_INTERVAL);
        }

        private System.Threading.Tasks.Task Process(Intent intent, IBackgroundWorkerTask task)
        {
            int interval = intent.GetIntExtra("interval", DEFAULT_TASK_INTERVAL);
            // The returned Task is not awaited by OnHandleIntent, so only exceptions thrown before
            // its first await reach that catch.
            return task.Process();
        }
    }
}
