/*
 * Declares a class with no fields and a constructor that does nothing.
 */
using ZXing;

namespace Wellanor.Mobile.Droid.Barcodes
{
    public class CamScannerManager
    {
        public CamScannerManager()
        {
        }
    }
}
