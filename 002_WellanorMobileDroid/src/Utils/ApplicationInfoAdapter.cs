/*
 * List adapter that shows each activity entry as a row with its label and icon, both loaded
 * through the host activity's package manager.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Wellanor.Mobile.Droid.Medias;

namespace Wellanor.Mobile.Droid.Utils
{
    public class ApplicationInfoAdapter : ArrayAdapter<ActivityInfo>
    {
        Activity context;

        public ApplicationInfoAdapter(Activity context, IList<ActivityInfo> objects) : base(context, Android.Resource.Id.Text1, objects)
        {
            this.context = context;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A fresh row is inflated on every call, so rows never keep state from an earlier
            // position.
            View view = context.LayoutInflater.Inflate(Resource.Layout.apps_resolve_activity, null);
            var item = GetItem(position);

            var label = view.FindViewById<TextView>(Resource.Id.label);
            label.Text = item.LoadLabel(context.PackageManager);

            var icon = view.FindViewById<ImageView>(Resource.Id.icon);
            icon.SetImageDrawable(item.LoadIcon(context.PackageManager));

            return view;
        }
    }
}
