/*
 * Takes, caches and forwards photos and camera-based scans, choosing a branch by the value from
 * GetFuncParameter. The picture branches resolve IMediaManager and capture a Media. They write it
 * to disk only when Configuration.SavePicture equals "TRUE" and queue it with Context.SaveMessage.
 * The counted variants also hand a base64 data URI to the IActionHandler. The static
 * pictureCounter and pictureCache are shared by every CameraAction instance and persist until
 * resetCounter clears both, so the cache branch can later replay earlier pictures. The OCR,
 * scanner, speech and transfer branches route captured data to the handler or the context instead.
 */
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Medias;
using System.Collections.Generic;
using Unity;
using Wellanor.Mobile.UI.Barcodes;
using System.Threading.Tasks;

namespace Wellanor.Mobile.UI.Action
{
  public class CameraAction : AbstractAction
  {
    public CameraAction(UserContext context) : base(context) { }

    public override string Name
    {
      get { return "camera"; }
    }
    /// <summary>
    /// Maps keys built from ref, an optional documenttype and the counter value to encoded
    /// pictures. The rising counter keeps each new key distinct until resetCounter clears both
    /// fields together.
    /// </summary>
    private static Dictionary<string, string> pictureCache = new Dictionary<string, string>();
    /// <summary>
    /// Counts cached captures, starting at 1 for the first. The picture, pictureBrand,
    /// pictureBrandLine and ocr branches all increment it, so their numbers interleave.
    /// </summary>
    private static int pictureCounter = 0;
    public override async Task Process(Dictionary<string, string> parameters, MessageType messageType)
    {
        
      IMediaManager mediaManager = null;
      // This check stands apart from the else-if chain below. That chain is still evaluated
      // afterwards but matches none of its names when the value is "picture".
      if (parameters.GetFuncParameter().Equals("picture"))
      {
        mediaManager = Context.Container.Resolve<IMediaManager>();
        // maxwidth and maxheight must be integer strings. Otherwise int.Parse throws
        // FormatException before TakePicture is called.
        Media media = await mediaManager.TakePicture(parameters["ref"], int.Parse(parameters["maxwidth"]),
        int.Parse(parameters["maxheight"]));
        if (media != null)
        {
          pictureCounter++;
          // The key here is ref plus counter: ref "A" as the third capture gives "A 3". It carries
          // no documenttype, so the cache branch, which looks up ref, documenttype and index, does
          // not find these entries.
          pictureCache.Add(parameters["ref"] + " " + pictureCounter.ToString(), "data:image/jpg;base64," + System.Convert.ToBase64String(media.Data));

          if (Context.Configuration.SavePicture != null && Context.Configuration.SavePicture.Equals("TRUE"))
          {
            await mediaManager.SavePictureToDisk("test", media);
          }
          Context.SaveMessage(media);
          if (pictureCounter > 0)
          {
            // The first argument is the cache entry just added and the second is the same data URI
            // rebuilt from media.Data, followed by the ref and this capture's number.
            await Context.Container.Resolve<IActionHandler>().OnGetPictureAction(pictureCache[parameters["ref"] + " " + pictureCounter.ToString()], "data:image/jpg;base64," + System.Convert.ToBase64String(media.Data), parameters["ref"],pictureCounter);
          }
        }
        mediaManager = null;
      }
      if (parameters.GetFuncParameter().Equals("resetCounter"))
      {
        pictureCache.Clear();
        pictureCounter = 0;
      }
      else if (parameters.GetFuncParameter().Equals("pictureBrandLine"))
      {
        // Works like pictureBrand, but also passes orderLineNo to the capture. Keys include
        // documenttype: ref "A", type "D" as the fourth capture gives "A D 4".
        mediaManager = Context.Container.Resolve<IMediaManager>();
        Media media = await mediaManager.TakePictureWithBrand(parameters["ref"],
         int.Parse(parameters["maxwidth"]),
         int.Parse(parameters["maxheight"]), parameters["documenttype"],parameters["orderLineNo"]);
        if (media != null)
        {
          pictureCounter++;
          pictureCache.Add(parameters["ref"] + " " + parameters["documenttype"] + " " + pictureCounter.ToString(), "data:image/jpg;base64," + System.Convert.ToBase64String(media.Data));

          if (Context.Configuration.SavePicture != null && Context.Configuration.SavePicture.Equals("TRUE"))
          {
            await mediaManager.SavePictureToDisk(System.DateTime.Now.ToString(), media);
          }
          Context.SaveMessage(media);
          if (pictureCounter > 0)
          {

            // Exceptions from the handler are swallowed, so OnGetPictureCounter below still
            // reports the successful capture.
            try
            {
              await Context.Container.Resolve<IActionHandler>().OnGetPictureAction(pictureCache[parameters["ref"] + " " + parameters["documenttype"] + " " + pictureCounter.ToString()], "data:image/jpg;base64," + System.Convert.ToBase64String(media.Data), parameters["ref"], pictureCounter);
            }
            catch(System.Exception)
            {

            }
          }
          // Reports true with the documenttype after a capture. The else branch reports false when
          // the capture returned null.
          await Context.Container.Resolve<IActionHandler>().OnGetPictureCounter(true, parameters["documenttype"]);
        }
        else
        {
          await Context.Container.Resolve<IActionHandler>().OnGetPictureCounter(false, parameters["documenttype"]);
        }
        
      }
      else if (parameters.GetFuncParameter().Equals("pictureBrand"))
      {
        mediaManager = Context.Container.Resolve<IMediaManager>();
        Media media = await mediaManager.TakePictureWithBrand(parameters["ref"],
         int.Parse(parameters["maxwidth"]),
         int.Parse(parameters["maxheight"]), parameters["documenttype"]);
        if (media != null)
        {
          pictureCounter++;
          pictureCache.Add(parameters["ref"] + " " + parameters["documenttype"] + " " + pictureCounter.ToString(), "data:image/jpg;base64," + System.Convert.ToBase64String(media.Data));

          if (Context.Configuration.SavePicture != null && Context.Configuration.SavePicture.Equals("TRUE"))
          {
            await mediaManager.SavePictureToDisk(System.DateTime.Now.ToString(), media);
          }
          Context.SaveMessage(media);
          if (pictureCounter > 0)
          {

            try
            {
              await Context.Container.Resolve<IActionHandler>().OnGetPictureAction(pictureCache[parameters["ref"] + " " + parameters["documenttype"] + " " + pictureCounter.ToString()], "data:image/jpg;base64," + System.Convert.ToBase64String(media.Data), parameters["ref"], pictureCounter);
            }
            catch(System.Exception)
            {

            }
          }
          await Context.Container.Resolve<IActionHandler>().OnGetPictureCounter(true, parameters["documenttype"]);
        }
        else
        {
          await Context.Container.Resolve<IActionHandler>().OnGetPictureCounter(false, parameters["documenttype"]);
        }
      }
      else if (parameters.GetFuncParameter().Equals("pictureBrand11"))
      {
        // The pictureBrand11 and pictureBrandTest captures are saved but neither counted nor
        // cached, and nothing is sent to the handler.
        mediaManager = Context.Container.Resolve<IMediaManager>();
        Media media = await mediaManager.TakePictureWithBrandAndroid11(parameters["ref"],
         int.Parse(parameters["maxwidth"]),
         int.Parse(parameters["maxheight"]), parameters["documenttype"]);
        if (media != null)
        {
          if (Context.Configuration.SavePicture != null && Context.Configuration.SavePicture.Equals("TRUE"))
          {
            await mediaManager.SavePictureToDisk(System.DateTime.Now.ToString(), media);
          }
          Context.SaveMessage(media);
        }
      }
      else if (parameters.GetFuncParameter().Equals("pictureBrandTest"))
      {
        mediaManager = Context.Container.Resolve<IMediaManager>();
        Media media = await mediaManager.TakePictureWithBrandAndroidTest(parameters["ref"],
         int.Parse(parameters["maxwidth"]),
         int.Parse(parameters["maxheight"]), parameters["documenttype"]);
        if (media != null)
        {
          if (Context.Configuration.SavePicture != null && Context.Configuration.SavePicture.Equals("TRUE"))
          {
            await mediaManager.SavePictureToDisk(System.DateTime.Now.ToString(), media);
          }
          Context.SaveMessage(media);
        }
      }
      else if (parameters.GetFuncParameter().Equals("pcitureQuality"))
      {
        // 80 when "quality" is not numeric.
        int quality = int.TryParse(parameters["quality"], out var q) ? q : 80;
        mediaManager = Context.Container.Resolve<IMediaManager>();
        // Uses the parsed quality with TakePictureScaleQual. As with pictureBrand11, the result is
        // not counted or cached.
        Media media = await mediaManager.TakePictureScaleQual(parameters["ref"], int.Parse(parameters["maxwidth"]),
        int.Parse(parameters["maxheight"]),quality);
        if (media != null)
        {
          if (Context.Configuration.SavePicture != null && Context.Configuration.SavePicture.Equals("TRUE"))
          {
            await mediaManager.SavePictureToDisk(System.DateTime.Now.ToString(), media);
          }
          Context.SaveMessage(media);
        }
      }
      else if (parameters.GetFuncParameter().Equals("cache"))
      {

        IActionHandler actionHandler = Context.Container.Resolve<IActionHandler>();
        // Replays captures 1 through pictureCounter for the given ref and documenttype: with
        // counter 3, ref "A" and type "D" it looks up "A D 1" to "A D 3". An index whose key is
        // absent, such as one taken under another ref, throws KeyNotFoundException. The catch
        // skips that index and the loop continues. The cached data URI is passed as both picture
        // arguments.
        for (var i=1; i<= pictureCounter; i++)
        {
          try
          {
            await actionHandler.OnGetPictureAction(pictureCache[parameters["ref"] + " " + parameters["documenttype"] + " " + i.ToString()], pictureCache[parameters["ref"] + " " + parameters["documenttype"] + " " + i.ToString()], parameters["ref"], i);
          }
          catch(System.Exception)
          {
            
          }
        }
      }
      else if (parameters.GetFuncParameter().Equals("scanner"))
      {
        IActionHandler actionHandler = Context.Container.Resolve<IActionHandler>();
        // An empty or null scan result is dropped. Otherwise it becomes a Barcode with an empty
        // Format and goes to the same OnBarcodeAction that receives hardware scans.
        string result = await actionHandler.OnScanWithCamera();
        if (!string.IsNullOrEmpty(result))
        {
          var barcodeData = new Barcode() { Text = result, Format = "" };
          await actionHandler?.OnBarcodeAction(barcodeData);
        }

      }
      else if (parameters.GetFuncParameter().Equals("speech"))
      {


        await Context.StartSowana();
      }
      else if (parameters.GetFuncParameter().Equals("transferPicture"))
      {
        string newPicBlob = "";
        // Any exception from the handler leaves newPicBlob empty, so nothing is saved.
        try
        {
          newPicBlob = await Context.Container.Resolve<IActionHandler>()?.OnTransferPicture(parameters["blob"]); 
        }
        catch (System.Exception)
        {
        }
        if (!string.IsNullOrEmpty(newPicBlob))
        {
          Media media = new Media();
          media.Timestamp = System.DateTime.Now;
          // The returned string passes through RegexHelpers.SplitString before base64 decoding.
          // The decoded bytes are queued as a JPEG stamped with the current local time.
          media.Data = System.Convert.FromBase64String(Wellanor.Mobile.UI.Utils.RegexHelpers.SplitString(newPicBlob));
          media.MimeType = "image/jpeg";
          Context.SaveMessage(media);
        }
      }
      else if (parameters.GetFuncParameter().Equals("ocr"))
      {
        IMediaManager mManager = Context.Container.Resolve<IMediaManager>();
        // OCR captures use the fixed ref "OCR" and a 1000 by 1000 limit. A null capture ends
        // Process here, before the counter changes.
        Media media = await mManager.TakePicture("OCR", 1000, 1000);
        if (media == null)
          return;
        string picBlob=System.Convert.ToBase64String(media.Data);
        pictureCounter++;
        // Unlike the other branches, this one removes any existing entry under the same key first,
        // so the Add cannot collide. The stored value is bare base64 without the data URI prefix.
        if (pictureCache.ContainsKey("OCR" + pictureCounter.ToString()))
        {
          pictureCache.Remove("OCR" + pictureCounter.ToString());
        }
        pictureCache.Add("OCR" + pictureCounter.ToString(), picBlob);
        if (media != null)
        {
          await Context.Container.Resolve<IActionHandler>().OnGetOCRPictureAction(pictureCache["OCR" + pictureCounter.ToString()]);
        }

      }
      else if (parameters.GetFuncParameter().Equals("execOcr"))
      {

        // The result of RemoveFromHTMLBlob must be valid base64, or Convert.FromBase64String
        // throws FormatException.
        string picBlob = Utils.RegexHelpers.RemoveFromHTMLBlob(parameters["picBlob"]);
        await Context.Container.Resolve<IActionHandler>().OnOCR(System.Convert.FromBase64String(picBlob));
      }

    }
  }
}
