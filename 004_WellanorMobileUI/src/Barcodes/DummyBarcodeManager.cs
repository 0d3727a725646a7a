/*
 * Implements IBarcodeManager as a no-op: enabling, disabling and cleanup do nothing, Enabled
 * always returns false, and this class never raises OnBarcodeReceived, so subscribers get no
 * barcodes.
 */
using System;
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Barcodes
{
    public class DummyBarcodeManager : IBarcodeManager
    {
        public event EventHandler<BarcodeEventArgs> OnBarcodeReceived;

        public async Task EnableScanner()
        {
        }

        public async Task DisableScanner()
        {
        }

        public void CleanUp()
        {
        }

        public bool Enabled
        {
            get
            {
                return false;
            }
        }

        public string Id
        {
            get
            {
                return "DummyBarcodeManager";
            }
        }
    }
}
