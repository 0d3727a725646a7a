using Android.Content.Res;
using Android.Media;
using Android.OS;
using Java.Interop;

namespace Wellanor.Mobile.Droid.Utils
{
    /// <summary>
    /// Plays short sounds through the current activity's media player.
    /// </summary>
    public static class Feedback
    {
        public static void Beep()
        {
            // Returns without sound when the player cannot be created.
            MediaPlayer mediaPlayer = MediaPlayer.Create(App.Current.CurrentActivity, 2131492865);
            if (mediaPlayer != null)
            {
                mediaPlayer.Start();
            }
        }

        /// <summary>
        /// Loops until the player is stopped; this method keeps no reference to it.
        /// </summary>
        public static void Ring()
        {
            MediaPlayer mediaPlayer = MediaPlayer.Create(App.Current.CurrentActivity, 2131492864);
            if (mediaPlayer != null)
            {
                mediaPlayer.Looping = true;
                mediaPlayer.Start();
            }
        }
    }
}
