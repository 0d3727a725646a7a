/*
 * Carries one flag, set at construction, telling whether a downloaded file was saved.
 */
using System;

namespace Wellanor.Mobile.Droid.Utils
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved;

        public DownloadEventArgs(bool fileSaved)
        {
            this.FileSaved = fileSaved;
        }
    }
}
