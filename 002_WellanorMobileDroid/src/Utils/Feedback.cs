/*
 * Plays the beep and ring sounds through MediaPlayer on the current activity. Each beep gets its
 * own player, released on completion, while rings share one static looping player.
 */
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Java.Interop;

namespace Wellanor.Mobile.Droid.Utils
{
    public static class Feedback
    {
        static MediaPlayer ringPlayer;

        public static void Beep()
        {
            MediaPlayer mediaPlayer = MediaPlayer.Create(App.Current.CurrentActivity, Resource.Raw.beep);
            if (mediaPlayer != null)
            {
                mediaPlayer.Completion += (sender, e) => mediaPlayer.Release();
                mediaPlayer.Start();
            }
        }

        /// <summary>
        /// Loops until the next ring, which stops and releases it.
        /// </summary>
        public static void Ring()
        {
            MediaPlayer mediaPlayer = MediaPlayer.Create(App.Current.CurrentActivity, Resource.Raw.ring);
            if (mediaPlayer != null)
            {
                // The old ring is stopped only once the new player exists, so a failed Create
                // leaves it playing.
                ringPlayer?.Stop();
                ringPlayer?.Release();
                ringPlayer = mediaPlayer;
                mediaPlayer.Looping = true;
                mediaPlayer.Start();
            }
        }
    }
}
