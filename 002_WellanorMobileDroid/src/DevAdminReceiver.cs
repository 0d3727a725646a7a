using Android.App;
using Android.Util;
using Android.Widget;
using Android.Content;
using Android.App.Admin;
using Android.Content.PM;

namespace Wellanor.Mobile.Droid
{
    [BroadcastReceiver(Permission = Android.Manifest.Permission.BindDeviceAdmin)]
    [MetaData("android.app.device_admin", Resource = "@xml/device_admin")]
    [IntentFilter(new string[] { "android.app.action.DEVICE_ADMIN_ENABLED", Intent.ActionMain })]
    public class DevAdminReceiver : DeviceAdminReceiver
    {
        public override void OnEnabled(Context context, Intent intent)
        {
            base.OnEnabled(context, intent);
            Toast.MakeText(context, "DeviceAdmin enabled", ToastLength.Short).Show();
        }
    }
}
