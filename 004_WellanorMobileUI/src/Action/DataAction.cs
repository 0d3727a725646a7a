/*
 * Dispatches general data commands by the value returned by GetFuncParameter. Submit turns form
 * values into change messages. Other branches trigger the context's send and receive, or pass
 * device requests such as contacts, phone calls, mail, images, log files and barcodes to the
 * resolved IActionHandler. FormData turns the flat parameter dictionary into name, key and value
 * triples, which the submit branch groups by form name. Unmatched values fall through every branch
 * and do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Barcodes;
using Unity;

namespace Wellanor.Mobile.UI.Action
{
  public class DataAction : AbstractAction
  {
    public DataAction(UserContext context) : base(context) { }

    public override string Name
    {
      get { return "data"; }
    }

    public override async Task Process(Dictionary<string, string> parameters, MessageType messageType)
    {
      if (parameters.GetFuncParameter().Equals("submit"))
      {
        //first collection contains all the form id names - so parese alle these form id;s and create distinct list

        //second collection contains formid name and key value pairs

        List<FormData> formDatas = FormData.Parse(parameters);

        //now group all formname, then collect createmessage for change and save it

        List<string> namesList = formDatas.Select(p => p.Name).Distinct().ToList();
        // Each distinct form name gets its own ChangeMessage holding all of its key/value changes,
        // and the forms are saved and applied one at a time. For example, keys formA~x, formA~y
        // and formB~z yield two messages: one with x and y, one with z.
        foreach (string formName in formDatas.Select(p => p.Name).Distinct().ToList())
        {
          ChangeMessage changeMessage = new ChangeMessage(messageType, Context.User);
          
          foreach (var formData in formDatas.Where(p => p.Name.Equals(formName)))
          {
            changeMessage.AddChange(formData.Key, formData.Value);
          }
          await Context.SaveAndApplyMessage(changeMessage);
        }

        // The redirect is evaluated only after every form message has been saved and applied.
        if(parameters.ContainsKey("redirecturl"))
        {
          IActionHandler handler = Context.Container.Resolve<IActionHandler>();
          await handler.OnEvalInjectionAction(parameters["redirecturl"]);
        }

      }
      else if (parameters.GetFuncParameter().Equals("receive"))
      {
        await Context.Receive();
      }
      else if (parameters.GetFuncParameter().Equals("disableBackBtn"))
      {
        //{ "cmd":"data","func":"disableBackBtn","disabled":"yes"}
        var barcodeHandler = Context.Container.Resolve<IActionHandler>();
        // The raw "disabled" string, such as "yes" in the example above, goes to the handler
        // unchanged.
        await barcodeHandler?.DisableBackPress(parameters["disabled"]);
      }
      else if (parameters.GetFuncParameter().Equals("getContact"))
      {
        var actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler.OnReadContacts(parameters["contact"]);
      }
      else if (parameters.GetFuncParameter().Equals("test"))
      {
        //{"cmd":"data","func":"test"}
        var actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler.OnTestNFC();
      }
      else if (parameters.GetFuncParameter().Equals("wakelock"))
      {
        var actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler.OnWakeLock(parameters["release"]);
      }
      else if (parameters.GetFuncParameter().Equals("tel"))
      {
        var actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler.OnPhone(parameters["tel"]);
      }
      else if (parameters.GetFuncParameter().Equals("sendMail"))
      {
        

        var actionHandler = Context.Container.Resolve<IActionHandler>();
        // The false argument is fixed for this command. All six keys must be present, or the
        // indexer throws KeyNotFoundException.
        await actionHandler.OnSendMail(parameters["driver"], parameters["vehicle"], parameters["subject"], parameters["text"], false, parameters["destination"]);
      }
      else if (parameters.GetFuncParameter().Equals("saveimage"))
      {


        var actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler.OnExportBitmapAsPNG(parameters["base64"], parameters["filename"], parameters["extension"]);
      }
      else if (parameters.GetFuncParameter().Equals("savelogdata"))
      {
        string type = parameters["type"];
        string file = parameters["logfile"];

        var actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler.OnFileWriteToStorage(file, type);
      }
      else if(parameters.GetFuncParameter().Equals("checkifnfc"))
      {
      }
      else if (parameters.GetFuncParameter().Equals("trafficstats"))
      {
        IActionHandler actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler?.OnGetTrafficStats();
      }
      else if (parameters.GetFuncParameter().Equals("sendandreceive"))
      {
        await Context.SendMessages();
        await Context.Receive();
        await Context.SendLog();
      }
      else if (parameters.GetFuncParameter().Equals("deviceId"))
      {
        // The device id is obtained by blocking on the GetDeviceId task's Result before the
        // handler call.
        await Context.Container.Resolve<IActionHandler>()?.OnGetDeviceId(Context.GetDeviceId().Result, parameters["scope"]);
      }
      else if (parameters.GetFuncParameter().Equals("phoneId"))
      {
        await Context.Container.Resolve<IActionHandler>()?.OnGetPhoneId();
      }
      else if (parameters.GetFuncParameter().Equals("memoryUsage"))
      {
        IActionHandler actionHandler = Context.Container.Resolve<IActionHandler>();
        actionHandler?.OnGetMemoryUsage();
      }
      else if (parameters.GetFuncParameter().Equals("resolution"))
      {
        IActionHandler actionHandler = Context.Container.Resolve<IActionHandler>();
        actionHandler?.OnGetResolution();
      }
      else if (parameters.GetFuncParameter().Equals("manualBc"))
      {
        // A manually typed barcode is wrapped with an empty Format and handed to the same
        // OnBarcodeAction used for scans.
        var barcodeData = new Barcode() { Format = "", Text = parameters["barcode"] };
        IActionHandler actionHandler = Context.Container.Resolve<IActionHandler>();
        await actionHandler?.OnBarcodeAction(barcodeData);
      }
    }
  }

  /// <summary>
  /// Holds one form field: the form it belongs to, the field key and the submitted value.
  /// </summary>
  public class FormData
  {
    public string Name { get; set; }

    public string Key { get; set; }

    public string Value { get; set; }

    public static List<FormData> Parse(Dictionary<string, string> parameters)
    {
      List<FormData> formDatas = new List<FormData>();
      // Every key starting with "form" must contain a '~', or fragment[1] is out of range and
      // Parse throws IndexOutOfRangeException. Text after a second '~' is ignored.
      foreach (var formKey in parameters.Keys.Where(p=>p.StartsWith("form")))
      {
        string[] fragment = formKey.Split('~');
        // The form name is the first fragment without its four-letter "form" prefix. For example,
        // "formorder~qty" with value "5" gives Name "order", Key "qty" and Value "5".
        FormData item = new FormData() { Name = fragment[0].Substring(4), Key = fragment[1], Value = parameters[formKey] };
        formDatas.Add(item);
      }

      return formDatas;
    }
  }
}
