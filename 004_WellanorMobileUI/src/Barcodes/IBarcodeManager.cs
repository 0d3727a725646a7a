/*
 * Scanner contract: enable or disable asynchronously, check Enabled and Id, clean up, and receive
 * barcodes through OnBarcodeReceived events.
 */
using System;
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Barcodes
{
    public interface IBarcodeManager
    {
        event EventHandler<BarcodeEventArgs> OnBarcodeReceived;
        Task EnableScanner();
        Task DisableScanner();
        void CleanUp();
        bool Enabled
        {
            get;
        }
        string Id
        {
            get;
        }
    }
}
