using System;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Webkit;
using Java.Interop;
using Wellanor.Mobile.Droid.Utils;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Logging;
using Wellanor.Mobile.UI.Storage;
using Wellanor.Mobile.UI.Web;
using Unity;
using Sys = Android.Telephony;
using static Android.OS.Build;

namespace Wellanor.Mobile.Droid.Web
{
    public class DroidWebViewClient : WebViewClient
    {
        private static ILogger Log = App.Current.Container.Resolve<ILogger>();
               
        public const string BASEURL = "http://mobility/";
        public const string BASEURL_SEGMENT = "mobility/";
        public const string ENCODING_UTF8 = "UTF-8";
        public const string JAVASCRIPT_NAME = "Xamarin";
        public const string JAVASCRIPT_FOR_NOTIFY = @"
                window.external = {
                    'Notify': function(s) {
                        Xamarin.Notify(s); 
                    }, 
                    'notify': function(s) {
                        Xamarin.Notify(s); 
                    }
                };";

        private bool isRecording = false;
        private WebView view = null;

        public App App { get; } = App.Current;
        public MessageType CurrentMessageType { get; private set; }

        public DroidWebViewClient(WebView view)
        {
            this.view = view;
            this.view.AddJavascriptInterface(this, JAVASCRIPT_NAME);
            var settings = this.view.Settings;
            settings.JavaScriptEnabled = true;
            Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            view.EvaluateJavascript(JAVASCRIPT_FOR_NOTIFY + App.Current.Mobility.GetJavascriptForInjection(), null);
            Log.Debug(String.Format("Mobility Javascript injected."), null);
        }

        public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
        {
            string destination = GetRelativePath(request.Url.ToString());

            try
            {
                if(destination.Equals("#") || LeavesBaseFolder(destination))
                {
                    return null;
                }

                string extension = System.IO.Path.GetExtension(request.Url.Path.ToLower());
                string mimeType = HtmlComposer.GetMimeType(extension);
                
                if (mimeType.Equals("text/html") && !extension.EndsWith("htm"))
                {
                    MessageType messageType = CurrentMessageType = App.Current.Mobility.Configuration.GetMessageTypeByFilename(destination);
                    if (messageType == null)
                    {
                        return CreateResourceResponse(destination, mimeType);
                    }                  

                    string html = App.Current.Container.Resolve<IMobilityStorageProvider>().ReadContentAsString(App.Current.Mobility.ServerInfo, App.Current.Mobility.User, destination);

                    if (destination.Equals("info.html") || destination.Equals("tourcard.html"))
                    {
                        html = AppendToHtmlElement(html, "deviceId", Build.Serial);
                        string memoryUsageText = "";

                        memoryUsageText = Helpers.GetFreeRAM(Android.App.Application.Context);

                        html = AppendToHtmlElement(html, "memoryUsageId", memoryUsageText);
                        html = AppendToHtmlElement(html, "phoneNumberId", Helpers.GetPhoneNumberByContact(App.Current.ApplicationContext, "Ich"));
                        html = AppendToHtmlElement(html, "appUser", App.Current.Mobility?.User?.Name + " " + App.Current.Mobility?.Identification?.Name);
                    }

                    if (destination.Equals("sendMessage.html"))
                    {
                        html = AppendToHtmlElement(html, "userAndId", App.Current.Mobility?.User?.Name);
                    }

                    string json = null;
                    try
                    {
                        json = App.Current.Mobility.GetJSON(messageType).Result;
                        json = json.Replace("<", " ");
                    }
                    catch (Exception)
                    {
                        json = "{\"data\":{\"tours\":{\"tour\":{\"@id\":\"T00ERROR\",\"status\":\"BEENDET\",\"no\":\"T00ERROR\",\"description\":\"Fehler beim Einlesen der Tourdaten<br/>\",\"taskdate\":\"Fehler!\",\"vehicle_no\":\"\",\"empl_name\":\"\",\"comment\":null,\"start_km\":\"12345\",\"finish_km\":\"\",\"trans_code\":\"\",\"totals\":{\"total\":[{\"eq\":\"\",\"submission\":\"0\",\"clearance\":\"2\",\"pickup\":\"0\",\"exchange\":\"0\",\"load\":\"2\",\"unload\":\"2\"},{\"eq\":\"U5.0\",\"submission\":\"1\",\"clearance\":\"0\",\"pickup\":\"1\",\"exchange\":\"0\",\"load\":\"1\",\"unload\":\"1\"}]},\"orders\":{\"order\":[{\"@id\":\"A00-00000000\",\"seq\":\"0\",\"startingtime\":null,\"process\":\"SCAN\",\"status\":\"BEENDET\",\"no\":\"A00-00000000\",\"customer_name\":\"Musterkunde e.V.\",\"tasksite_name\":\"Musterheim\",\"tasksite_name2\":null,\"tasksite_addr\":\"Musterstraße 1, 12345 Musterstadt\",\"tasksite_postcode\":\"12345\",\"ordered_by\":null,\"desc\":\"1x Gestellung Umleerbehälter 5,0 cbm\",\"desc2\":\"Abfälle zur Vorbehandlung\",\"comment\":null,\"latitude\":\"50.000000\",\"longitude\":\"10.000000\",\"signature\":null,\"signature_text\":null,\"cancel_reason\":null,\"tm_comment\":null,\"tracking\":{\"submission\":{\"ids\":\"MS0\",\"add\":\"MS0\",\"remove\":null},\"pickup\":{\"ids\":null,\"add\":null,\"remove\":null,\"allowed\":null}}},{\"@id\":\"A00-00000000\",\"seq\":\"0\",\"startingtime\":null,\"process\":\"SCAN\",\"status\":\"ABGEBROCHEN\",\"no\":\"A00-00000000\",\"customer_name\":\"Musterkunde e.V.\",\"tasksite_name\":\"Musterheim\",\"tasksite_name2\":null,\"tasksite_addr\":\"Musterstraße 1, 12345 Musterstadt\",\"tasksite_postcode\":\"12345\",\"ordered_by\":null,\"desc\":\"1x Abholung Umleerbehälter 5,0 cbm\",\"desc2\":\"Abfälle zur Vorbehandlung\",\"comment\":null,\"latitude\":\"50.000000\",\"longitude\":\"10.000000\",\"signature\":null,\"signature_text\":null,\"cancel_reason\":null,\"tm_comment\":null,\"tracking\":{\"submission\":{\"ids\":null,\"add\":null,\"remove\":null},\"pickup\":{\"ids\":null,\"add\":null,\"remove\":null,\"allowed\":null}}},{\"@id\":\"A00-00000000\",\"seq\":\"8\",\"startingtime\":null,\"process\":\"SCAN\",\"status\":null,\"no\":\"A00-00000000\",\"customer_name\":\"Musterkunde e.V.\",\"tasksite_name\":\"Musterheim\",\"tasksite_name2\":null,\"tasksite_addr\":\"Musterstraße 1, 12345 Musterstadt\",\"tasksite_postcode\":\"12345\",\"ordered_by\":null,\"desc\":\"1x Leerung Iglu 2 cbm\",\"desc2\":\"Weißglas\",\"comment\":null,\"latitude\":\"50.000000\",\"longitude\":\"10.000000\",\"signature\":null,\"signature_text\":null,\"cancel_reason\":null,\"tm_comment\":null,\"tracking\":{\"submission\":{\"ids\":null,\"add\":null,\"remove\":null},\"pickup\":{\"ids\":null,\"add\":null,\"remove\":null,\"allowed\":null}}},{\"@id\":\"A00-00000000\",\"seq\":\"47\",\"startingtime\":null,\"process\":\"SCAN\",\"status\":null,\"no\":\"A00-00000000\",\"customer_name\":\"Musterkunde e.V.\",\"tasksite_name\":\"Musterheim\",\"tasksite_name2\":null,\"tasksite_addr\":\"Musterstraße 1, 12345 Musterstadt\",\"tasksite_postcode\":\"12345\",\"ordered_by\":null,\"desc\":\"1x Leerung Iglu 2 cbm\",\"desc2\":\"Braunglas\",\"comment\":null,\"latitude\":\"50.000000\",\"longitude\":\"10.000000\",\"signature\":null,\"signature_text\":null,\"cancel_reason\":null,\"tm_comment\":null,\"tracking\":{\"submission\":{\"ids\":null,\"add\":null,\"remove\":null},\"pickup\":{\"ids\":null,\"add\":null,\"remove\":null,\"allowed\":null}}}]}}},\"reasons\":{\"reason\":[{\"code\":\"BESCHAEDIGT\",\"heading\":\"Behälter beschädigt \",\"text\":\"Behälter beschädigt \"},{\"code\":\"FEHLBEFUELLUNG\",\"heading\":\"Offensichtl. Fehlbefüllung\",\"text\":\"Offensichtl. Fehlbefüllung\"},{\"code\":\"FEHLEND\",\"heading\":\"Behälter nicht bereitgestellt\",\"text\":\"Behälter nicht bereitgestellt\"},{\"code\":\"HINDERNIS\",\"heading\":\"Behälter nicht zugänglich \",\"text\":\"Behälter nicht zugänglich \"},{\"code\":\"UEBERLADUNG\",\"heading\":\"Behälter überladen\",\"text\":\"Behälter überladen\"},{\"code\":\"VERWEIGERUNG\",\"heading\":\"Kunde verweigert die Leerung \",\"text\":\"Kunde verweigert die Leerung \"}]},\"stat\":{\"user\":\"user01\",\"id\":\"10099\",\"timestamp\":\"2019-05-22T12:54:34.845832+02:00\"}}}";
                    }

                    string target = HtmlComposer.InsertJsonData(html, json, messageType.Name);

                    var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(target));
                    return new WebResourceResponse(mimeType, ENCODING_UTF8, stream);
                }
                else
                {
                    return CreateResourceResponse(destination, mimeType);
                }
            }
            catch (Exception e)
            {
                string extension = System.IO.Path.GetExtension(request.Url.Path.ToLower());
                string mimeType = HtmlComposer.GetMimeType(extension);

                Log.Error(string.Format("Url {0} not found", request?.Url, e.Message), e);
                
                string htmlError = App.Current.Container.Resolve<IMobilityStorageProvider>().ReadContentAsString(App.Current.Mobility.ServerInfo, App.Current.Mobility.User, "error.html");

                htmlError = @"﻿<html>
<head>
    <meta charset=""utf-8"" />
    <meta name=""viewport"" content=""width=device-width, initial-scale=1"" />
    <meta http-equiv=""Cache-Control"" content=""no-cache, no-store, must-revalidate"" />
    <meta http-equiv=""Pragma"" content=""no-cache"" />
    <meta http-equiv=""Expires"" content=""0"" />

    <link rel=""stylesheet"" href=""/css/jquery.mobile-1.4.5.min.css"" />
    <link rel=""stylesheet"" href=""/css/mob.css"" />

    <script type=""text/javascript"" src=""/js/jquery.tinysort.min.js""></script>
  <script type=""text/javascript"" src=""/js/global.js""></script>   <script type=""text/javascript"" src=""/js/jquery.jqmts.js""></script>

   <script type=""text/javascript"" src=""/js/index.js""></script>
   <script type=""text/javascript"" src=""/js/jquery-1.11.3.min.js""></script>

   <script type=""text/javascript"" src=""/js/info.js""></script>  <script type=""text/javascript"" src=""/js/mob.js""></script>

    <script type=""text/javascript"" src=""/js/jquery.mobile-1.4.5.min.js""></script>

    <script type=""text/javascript"" src=""/js/error.js""></script>

</head>
<body>
     <script type=""text/javascript"" src=""/js/index.js""></script>
  <div data-role=""page"" id=""error"" data-theme=""b"" data-dom-cache=""false"">
     <a href='#' class='jqm-navmenu-link ui-btn ui-btn-icon-notext ui-corner-all ui-icon-bars ui-nodisc-icon ui-alt-icon ui-btn-left'>Menu</a>   <div id=""main"" data-role=""main"" class=""ui-content"">
            <h1>Leider ist ein Fehler aufgetreten.</h1>
            <div data-role=""collapsible"" data-inset=""false"" data-iconpos=""right"" data-collapsed-icon=""carat-d"" data-expanded-icon=""carat-u"" data-collapsed=""false"">
                <h4>Bescheibung</h4>
                <p>
                   Fehler beim Einlesen der Tourdaten (wurde die Tour in NAV an Mobility gesendet?)               </p>
            </div>
            <div data-role=""collapsible"" data-inset=""false"" data-iconpos=""right"" data-collapsed-icon=""carat-d"" data-expanded-icon=""carat-u"" data-collapsed=""false"">
                <h4>Fehlerstapel</h4>
                <p>
                    " + e.StackTrace +
                @"        </p>
            </div>

         <div data-role=""panel"" data-display=""overlay"" id=""menuPanel"" data-theme=""b"">
    <ul data-role=""listview"">
            <li>
                <a href=""#"" class=""ui-icon-home"" id=""btnHome"">
                    <h1>Startseite</h1>
                </a>
            </li>
            <li>
                <a href=""#"" class=""ui-icon-refresh"" id=""btnUpdate"">
                    <h1>Aktualisieren</h1>
                </a>
            </li>
            <!--<li>
                <a href=""#"" class=""ui-icon-info"" id=""btnIdentifyLock"">
                    <h1>Schloss auslesen</h1>
                </a>
            </li>-->
            <li>
                <a href=""#"" class=""ui-icon-note"" id=""btnLog"">
                    <h1>Protokoll</h1>
                </a>
            </li>
            <li>
                <a href=""#"" class=""ui-icon-info"" id=""btnInfo"">
                    <h1>Info</h1>
                </a>
            </li>
            <!--<li>
                <a href=""#"" class=""ui-icon-info"" id=""btnTest"">
                    <h1>Info</h1>
                </a>
            </li>-->
            <li>
                <a href=""#"" class=""ui-icon-power"" id=""btnLogout"">
                    <h1>Abmelden</h1>
                </a>
            </li>

        </ul>     </div><!--/main -->
        <div data-role=""footer"" data-position=""fixed"" class=""footer"">
                  </div>
  </div>  </div>
 </body>
</html>";
                
                string target = HtmlComposer.InsertJsonData(htmlError, null, CurrentMessageType?.Name);
                var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(target));
                return new WebResourceResponse(mimeType, ENCODING_UTF8, stream);
            }
        }

        [Export]
        [JavascriptInterface]
        public async void Notify(string command)
        {
            try
            {
                await App.Current.Mobility.ProcessAction(command, CurrentMessageType);
            }
            catch (Exception e)
            {
                if(String.IsNullOrEmpty(command) || !command.Equals("action|barcode#func|enable2"))
                {
                    DialogHelper.ShowErrorDialog(e.Message);
                }
            }
        }

        private WebResourceResponse CreateResourceResponse(string destination, string mimeType)
        {
            try
            {
                byte[] content = App.Current.Container.Resolve<IMobilityStorageProvider>()
                    .ReadContent(App.Current.Mobility.ServerInfo, App.Current.Mobility.User, destination);
                var bytes = new MemoryStream(content);
                return new WebResourceResponse(mimeType, ENCODING_UTF8, bytes);
            }
            catch (Exception e)
            {
                Log.Info(String.Format("Resource {0} not found", destination), e);
            }

            return null;
        }

        private static string AppendToHtmlElement(string html, string id, string injection)
        {
            string result = html;
            
            if (id.Equals("deviceId"))
            {
                Regex rgx = new Regex(@"<div.*?id=""deviceId"".*?>(.*?)</div>");
                result = rgx.Replace(html, @"<div id=""deviceId"">" + injection + "</div>");
            }
            else if (id.Equals("memoryUsageId"))
            {
                Regex rgx = new Regex(@"<div.*?id=""memoryUsageId"".*?>(.*?)</div>");
                result = rgx.Replace(html, @"<div id=""memoryUsageId"">" + injection + "</div>");
            }
            else if (id.Equals("memoryLimitId")){
                Regex rgx = new Regex(@"<div.*?id=""memoryLimitId"".*?>(.*?)</div>");
                result = rgx.Replace(html, @"<div id=""memoryLimitId"">" + injection + "</div>");
            }
            else if (id.Equals("appUser"))
            {
                Regex rgx = new Regex(@"<div.*?id=""appUser"".*?>(.*?)</div>");
                result = rgx.Replace(html, @"<div id=""appUser"">" + injection + "</div>");
            }
            else if (id.Equals("userAndId"))
            {
                Regex rgx = new Regex(@"<p.*?id=""userAndId"".*?>(.*?)</p>");
                result = rgx.Replace(html, @"<p id=""userAndId"">" + injection + "</p>");
            }
            else if (id.Equals("phoneNumberId"))
            {
                Regex rgx = new Regex(@"<div.*?id=""phoneNumberId"".*?>(.*?)</div>");
                result = rgx.Replace(html, @"<div id=""phoneNumberId"">" + injection + "</div>");
            }
            else if (id.Equals("ipAdressId"))
            {
                Regex rgx = new Regex(@"<div.*?id=""ipAdressId"".*?>(.*?)</div>");

                if (String.IsNullOrEmpty(injection))
                {
                   result = rgx.Replace(html, @"<div id=""ipAdressId"">Keine SIM-Karte erkannt</div>");
                }
                else
                {
                    result = rgx.Replace(html, @"<div id=""ipAdressId"">" + injection + "</div>");
                }

            }

            return result;
        }
        
        private static bool LeavesBaseFolder(string path)
        {
            string decoded = Uri.UnescapeDataString(path);
            return Array.Exists(decoded.Split('/', '\\'), segment => segment.Trim() == "..");
        }

        private string GetRelativePath(string url)
        {
            if(!url.Contains(BASEURL_SEGMENT))
            {
                return url.TrimStart('/');
            }

            // take from body-segment rest is destination file, e.g. test.json
            return url.Substring(url.IndexOf(BASEURL_SEGMENT) + BASEURL_SEGMENT.Length - 1).TrimStart('/');
        }
    }
}
