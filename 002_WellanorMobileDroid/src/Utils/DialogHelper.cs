/*
 * Shows alert and progress dialogs on the current activity, posting the UI work to its UI thread
 * so any thread can call it. The two error dialogs differ only in their button: one just closes,
 * the other ends the process. The progress methods share one static dialog: ShowProgress replaces
 * it, UpdateProgress changes its message and HideProgress dismisses it.
 */
using System;
using Android.App;
using Android.Content;

namespace Wellanor.Mobile.Droid.Utils
{
    public static class DialogHelper
    {
        /// <summary>
        /// Holds only the latest progress dialog; calling ShowProgress again closes the earlier one
        /// and replaces the reference.
        /// </summary>
        static ProgressDialog progress;

        /// <summary>
        /// The OK handler is empty, so tapping it only closes the dialog.
        /// </summary>
        public static void ShowErrorDialog(string message)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                AlertDialog alert = new AlertDialog.Builder(App.Current.CurrentActivity)
                    .SetIcon(Resource.Drawable.logo_erp)
                    .SetMessage(message)
                    .SetTitle("Leider ist ein Fehler aufgetreten.")
                    .SetPositiveButton("OK", (object erAlert, DialogClickEventArgs args) =>
                    {
                        // do nothing
                    })
                    .Create();

                alert.Show();
            });
        }

        /// <summary>
        /// Tapping the button calls Environment.Exit(0), ending the whole process with exit code 0.
        /// </summary>
        public static void ShowAppErrorDialog(string message)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                AlertDialog alert = new AlertDialog.Builder(App.Current.CurrentActivity)
                    .SetIcon(Resource.Drawable.logo_erp)
                    .SetMessage(message)
                    .SetTitle("Leider ist ein Fehler aufgetreten.")
                    .SetPositiveButton("Schliessen", (object senderAlert, DialogClickEventArgs args) =>
                    {
                        // Beende die App
                        Environment.Exit(0);
                    })
                    .Create();

                alert.Show();
            });
        }

        public static void ShowProgress(string text)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                progress?.Dismiss();
                progress = new ProgressDialog(App.Current.CurrentActivity);
                progress.SetProgressStyle(ProgressDialogStyle.Spinner);
                progress.SetMessage(text);
                // Back presses and outside taps do not close it, so it stays until HideProgress or
                // the next ShowProgress.
                progress.SetCancelable(false);
                progress.Show();
            });
        }

        public static void UpdateProgress(string text)
        {
            // The null check runs on the calling thread; only the message change is posted to the
            // UI thread.
            if (progress != null)
            {
                App.Current.CurrentActivity.RunOnUiThread(() =>
                {
                    progress.SetMessage(text);
                });
            }
        }

        public static void HideProgress()
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                if (progress != null)
                {
                    // Dismiss keeps the dialog object, so a later UpdateProgress still updates the
                    // closed dialog.
                    progress.Dismiss();
                }
            });
        }
    }
}
