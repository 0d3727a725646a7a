/*
 * Reports whether the device declares the microphone system feature through PackageManager. It
 * does not check the record permission or whether the microphone is free.
 */
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Java.IO;
using Java.Net;
using Java.Util;
using static Android.Provider.MediaStore;

namespace Wellanor.Mobile.Droid.Utils
{
    public static class SpeechRecognitionHelpers
    {
        public static bool CheckIfMicrophoneAvaible()
        {
            var hasSystemFeature = Android.App.Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureMicrophone);
            bool contains = hasSystemFeature;

            return contains;
        }
    }
}
