/*
 * Holds one scanned barcode as its decoded text and the name of its format.
 */
namespace Wellanor.Mobile.UI.Barcodes
{
    public class Barcode
    {
        public string Text { get; set; }
        public string Format { get; set; }
    }
}
