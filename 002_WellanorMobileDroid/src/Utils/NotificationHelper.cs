/*
 * Informs the user with a modal dialog, whose one button either goes to the configured start page
 * or closes it, or with a system notification that new data arrived. All texts are fixed German
 * strings.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Wellanor.Mobile.UI.Action;
using Wellanor.Mobile.UI.Config;
using Unity;

namespace Wellanor.Mobile.Droid.Utils
{
    public static class NotificationHelper
    {
        public static void ShowFreetextNotification(string title, string message, Android.Content.Context context, bool isButton)
        {
            // The context must be able to host a window, such as an Activity. Show runs on the
            // calling thread, so the caller must be on the UI thread.
            AlertDialog.Builder alert = new AlertDialog.Builder(context);
            AlertDialog alertDialog = alert.Create();
            alertDialog.SetIcon(2131165507);
            alertDialog.SetTitle(title);
            alertDialog.SetMessage(message);
            if (isButton)
            {
                alertDialog.SetButton("Startseite", (senderAlert, args) =>
                {
                    // The action handler is resolved when the button is clicked, not when the
                    // dialog is built.
                    App.Current.Container.Resolve<IActionHandler>().OnRedirectAction(App.Current.Mobility.Configuration.StartPage);
                });
            }
            else
            {
                alertDialog.SetButton2("Zurück", (s, e) =>
                {                   
                     alertDialog.Dismiss();
                   
                });

            }
            alertDialog.Show();
        }

        public static void ShowNewSchemaNotification()
        {
            var notificationManger = App.Current.CurrentActivity.GetSystemService(Context.NotificationService) as NotificationManager;
            // Id 0 is fixed, so each call replaces the previous notification instead of adding
            // one. Auto-cancel removes it when tapped.
            notificationManger.Notify(0, new Notification.Builder(App.Current.CurrentActivity)
                .SetContentTitle("Hinweis")
                .SetContentText("Neue Daten erhalten")
                .SetSmallIcon(2131165507)
                .SetDefaults(Android.App.NotificationDefaults.Sound | Android.App.NotificationDefaults.Vibrate)
                .SetPriority((int)NotificationPriority.Default)
                .SetAutoCancel(true)
                .Build());
        }
    }
}
