/*
 * Logs each web view console message as a warning through the container's ILogger, then returns
 * the base client's result, so the default console handling is unchanged.
 */
using System;
using Android.Graphics;
using Android.Webkit;
using Wellanor.Mobile.UI.Logging;
using Unity;

namespace Wellanor.Mobile.Droid.Web
{
    public class DroidWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// Resolved once, when the class is first used.
        /// </summary>
        private static ILogger Log = App.Current.Container.Resolve<ILogger>();

        public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            try
            {
                // Messages with no text are skipped, and the base call still runs.
                if (consoleMessage != null && consoleMessage.Message() != null)
                {
                    Log.Warn(String.Format("WebView error: {0}", consoleMessage.Message()), null);
                }
            }
            catch
            {
                //Exception within exceptionhandling so nothing we can do here
            }
            return base.OnConsoleMessage(consoleMessage);
        }
    }
}
