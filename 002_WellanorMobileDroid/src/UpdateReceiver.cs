using Android.App;
using Android.OS;
using Android.Widget;
using Wellanor.Mobile.Droid.Activities;

namespace Wellanor.Mobile.Droid
{
    [Android.Content.BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new [] { "android.intent.action.PACKAGE_REPLACED", Android.Content.Intent.ActionMain}, DataScheme = "package")]
    public class UpdateReceiver : Android.Content.BroadcastReceiver
    {
        public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
        {
            if (intent?.DataString == "package:" + context.PackageName)
            {
                Android.Content.Intent i = new Android.Content.Intent(context, typeof(LoginActivity));
                i.AddFlags(Android.Content.ActivityFlags.NewTask);
                context.StartActivity(i);
            }
        }
    }
}
