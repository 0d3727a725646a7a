/*
 * Carries a scanned Barcode to handlers of a barcode-received event.
 */
using System;

namespace Wellanor.Mobile.UI.Barcodes
{
    public class BarcodeEventArgs : EventArgs
    {
        public Barcode Barcode { get; set; }
    }
}
