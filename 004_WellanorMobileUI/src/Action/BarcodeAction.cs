/*
 * Lets a caller switch barcode scanning on and off and start a few related device features, chosen
 * by the value from GetFuncParameter. Enabling attaches ScanManager_OnBarcodeReceived to the
 * resolved IBarcodeManager's OnBarcodeReceived event. Each scanned barcode then flows to the
 * IActionHandler's OnBarcodeAction. The registeredToEvent flag records whether this instance is
 * attached, so enable, disable and cleanup keep the subscription balanced.
 */
using System.Collections.Generic;

using System.Threading.Tasks;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Barcodes;
using Unity;

namespace Wellanor.Mobile.UI.Action
{
  public class BarcodeAction : AbstractAction
  {

    /// <summary>
    /// True while this instance's handler is attached. It stops a second enable from attaching
    /// again, which would deliver each barcode twice, and stops a disable from detaching when
    /// nothing is attached.
    /// </summary>
    private bool registeredToEvent = false; 
    public BarcodeAction(UserContext context) : base(context) { }

    public override string Name
    {
      get { return "barcode"; }
    }

    public override Task Process(Dictionary<string, string> parameters, MessageType messageType)
    {
      IBarcodeManager scanManager = Context.Container.Resolve<IBarcodeManager>();
      if (scanManager != null)
      {
        // "enable" and "enable2" are handled identically. An enable while already registered
        // matches no branch and does nothing.
        if (parameters.GetFuncParameter().Equals("enable") && !registeredToEvent)
        {
          scanManager.OnBarcodeReceived += ScanManager_OnBarcodeReceived;
          registeredToEvent = true;
        }
        else if (parameters.GetFuncParameter().Equals("enable2") && !registeredToEvent)
        {
          scanManager.OnBarcodeReceived += ScanManager_OnBarcodeReceived;
          registeredToEvent = true;
        }
        else if (parameters.GetFuncParameter().Equals("disable") && registeredToEvent)
        {
          scanManager.OnBarcodeReceived -= ScanManager_OnBarcodeReceived;
          registeredToEvent = false; 
        }
        else if (parameters.GetFuncParameter().Equals("cleanup"))
        {
          // Cleanup calls the manager's CleanUp whatever the flag says, then detaches only if this
          // instance is attached.
          scanManager.CleanUp();
          if (registeredToEvent)
          {
            scanManager.OnBarcodeReceived -= ScanManager_OnBarcodeReceived;
            registeredToEvent = false; 
          }
        }
        else if (parameters.GetFuncParameter().Equals("generateBarcode"))
        {
          // A non-numeric size or smallSize leaves 0, since TryParse writes 0 on failure. The
          // size, smallSize, codetype and input keys must all exist, or the indexer throws
          // KeyNotFoundException.
          int size = 0;
          int.TryParse(parameters["size"], out size);
          int smallSize = 0;
          int.TryParse(parameters["smallSize"], out smallSize);
          var handler = Context.Container.Resolve<IActionHandler>();
          handler?.OnGenerateQRFromString(parameters["codetype"],parameters["input"],size,smallSize);
        }
        else if (parameters.GetFuncParameter().Equals("readgeneralnfc"))
        {
          var handler = Context.Container.Resolve<IActionHandler>();
          handler?.ReadGeneralNFC();
        }
        else if (parameters.GetFuncParameter().Equals("readNFC"))
        {
          var handler = Context.Container.Resolve<IActionHandler>();
          handler?.OnReadNFC();
        }
      }

      return Task.CompletedTask;
    }

    private async void ScanManager_OnBarcodeReceived(object sender, BarcodeEventArgs e)
    {
      // Null event args or a null barcode are ignored, so the handler is only resolved for real
      // scans.
      if (e?.Barcode != null)
      {
        IActionHandler actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler?.OnBarcodeAction(e.Barcode);
      }
    }
  }
}
