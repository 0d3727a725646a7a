/*
 * Callback contract through which script actions reach the app host. NavigationAction and
 * SecLockAction resolve it from the container and await its methods. Most members return a plain
 * Task, and a few return a value such as a string, a flag, a brightness or a PhoneContact.
 */
using System.Threading.Tasks;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Action;
using Wellanor.Mobile.UI.Barcodes;
using Wellanor.Mobile.UI.Medias;

namespace Wellanor.Mobile.UI.Action
{
    public interface IActionHandler // Callback Interface for Scripts
    {
        Task ShowPushMessage(string message, bool toastLength);
        Task OnConfirmAction(string question, string javascriptFunc);
        Task OnGetPictureCounter(bool isValid, string type);
        /// <summary>
        /// Receives either the raw "redirecturl" value or "/" joined to the configured StartPage.
        /// </summary>
        Task OnRedirectAction(string redirectUriPath);
        Task OnBackPressed();
        Task<bool> OnExportBitmapAsPNG(string base64, string filename, string extension);
        Task DisableBackPress(string disable);
        /// <summary>
        /// Receives the destination name plus latitude and longitude already parsed with the
        /// invariant culture by NavigationAction; the 13 and Waze variants get coordinates only.
        /// </summary>
        Task OnStartNaviAction(string name, double latitude, double longitude);
        Task OnStartNaviAction13(double latitude, double longitude);
        Task OnGetOCRPictureAction(string reference);
        Task<string> OnTransferPicture(string blob);
        Task<string> OnOCR(byte[] picture);
        Task OnGetDeviceId(string id, string scope);
        Task OnGetPhoneId();
        Task OnGetMemoryUsage();
        Task<string> OnScanWithCamera();
        Task OnExitAction();
        Task OnStartExternalApp(string packagename);
        Task OnLogoutAction();
        Task<bool> OnCheckNFC();

        Task OnSendMail(string driver, string vehicle, string subject, string text, bool isPrio, string destination);

        Task OnBarcodeAction(Barcode barcode);

        Task OnFileWriteToStorage(object file, string type);

        /// <summary>
        /// From SecLockAction, action is either the caller's actionref with the result JSON, or
        /// "Exception" with error text whose JSON-like characters were replaced by spaces.
        /// </summary>
        Task OnSecLockAction(string action, string id, string lockdata);
        Task<string> OnSecLockActionTest(string action, byte[] generalLockData);
        Task<string> NFCResult(string result);
        Task OnGetPictureAction(string reference, string raw, string no, int pictureCounter);
        Task OnEvalInjectionAction(string javascript);
        Task OnReadNFC();
        Task OnLockRotationAction(string orientation);
        Task OnSetCurrentPage(string current);
        Task OnWakeLock(string release);
        Task OnPhone(string phone);
        Task OnGenerateQRFromString(string codeType, string input, int size, int smallSize);
        Task OnTestNFC();
        Task<string> ReadGeneralNFC();
        Task OnGetResolution();
        Task<string> OnGetTrafficStats();
        Task<PhoneContact> OnReadContacts(string searchName);
        Task<float> GetBrightness();
        Task SetBrightness(float brightness);
        Task OnStartNaviActionWaze(double latitude, double longitude);
    }
}
