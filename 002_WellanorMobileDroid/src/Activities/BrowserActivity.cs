using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Telecom;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Java.Util;
using Newtonsoft.Json;
using Plugin.TextToSpeech;
using Wellanor.Mobile.UI.Action;
using Unity;
using static Android.Manifest;
using static Java.Net.Proxy;

namespace Wellanor.Mobile.Droid.Activities
{
    /// <summary>
    /// SingleTop reuses an instance already at the top instead of stacking a new one, and the
    /// listed configuration changes are handled without recreating the activity.
    /// </summary>
    [Activity(Label = "wellanor movatix", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenSize)]
    public class BrowserActivity : BaseActivity
    {
        /// <summary>
        /// Set to true just before each recognizer launch and never reset in this class.
        /// </summary>
        private bool isRecording = false;
        /// <summary>
        /// When true, the next recognized phrase is appended to the comments field instead of being
        /// matched as a command; it is set by the "bemerkung" command and cleared once that text is
        /// used.
        /// </summary>
        private bool isBemerkung = false;
        private WebView cachedView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The orientation has to be set before base.OnCreate. An empty or missing configured
            // orientation locks the screen to portrait, and any non-empty value lets the sensor
            // choose.
            if (string.IsNullOrEmpty(this.App.Mobility?.Configuration?.Orientation))
            {
                this.RequestedOrientation = ScreenOrientation.Portrait;
            }
            else
            {
                this.RequestedOrientation = ScreenOrientation.Sensor;
            }

            base.OnCreate(savedInstanceState);
            // The layout must be set before UpdateStatusBar and the View property, since both look
            // views up with FindViewById.
            SetContentView(Resource.Layout.browser);
            UpdateStatusBar();

            View.Settings.JavaScriptEnabled = true;
            View.Settings.AllowUniversalAccessFromFileURLs = false;
            View.Settings.AllowFileAccessFromFileURLs = false;
            View.Settings.AllowContentAccess = true;
            View.Settings.CacheMode = CacheModes.NoCache;
            View.Settings.DomStorageEnabled = true;
            View.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;

            // The client is kept in ViewClient so other code can reach the WebViewClient that
            // serves this view.
            ViewClient = new Web.DroidWebViewClient(View);
            View.SetWebViewClient(ViewClient);
            View.SetWebChromeClient(new Web.DroidWebChromeClient());

            // These handlers are added on every OnCreate and removed in OnDestroy, so only the
            // living activity is subscribed.
            Droid.App.Current.Mobility.OnDataReceived += Data_OnDataReceived;
            Droid.App.Current.Mobility.FreetextReceived += Instance_FreetextReceived;
            Droid.App.Current.Mobility.SpeechRecognition += SpeechRecognition;
            Droid.App.Current.Mobility.OperationStarted += Instance_OperationStarted;
            Droid.App.Current.Mobility.OperationCompleted += Instance_OperationCompleted;
            // Only a fresh start loads the start page. When the activity is recreated with saved
            // state, no URL is loaded here.
            if (savedInstanceState == null)
            {
                View.LoadUrl($"http://mobility/{Droid.App.Current.Mobility.Configuration.StartPage}");
            }
            Droid.Utils.Helpers.GetFreeRAM(this);
        }

        /// <summary>
        /// Mobility events can be raised off the UI thread, so the progress bar is changed through
        /// RunOnUiThread; this handler hides it and Instance_OperationStarted shows it.
        /// </summary>
        private void Instance_OperationCompleted(object sender, UI.OperationCompletedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                FindViewById<ProgressBar>(Resource.Id.operationProgress).Visibility = Android.Views.ViewStates.Invisible;
            });
        }

        private void Instance_OperationStarted(object sender, System.EventArgs e)
        {
            RunOnUiThread(() =>
            {
                FindViewById<ProgressBar>(Resource.Id.operationProgress).Visibility = Android.Views.ViewStates.Visible;
            });
        }

        /// <summary>
        /// Looked up once and cached. It returns null if read before SetContentView, and that null
        /// is not cached, so a later read looks the view up again.
        /// </summary>
        public WebView View
        {
            get
            {
                if (cachedView == null)
                {
                    cachedView = FindViewById<WebView>(Resource.Id.web_view);
                }
                return cachedView;
            }
        }

        public Web.DroidWebViewClient ViewClient { get; private set; }

        protected override void OnDestroy()
        {
            Droid.App.Current.Mobility.OnDataReceived -= Data_OnDataReceived;
            Droid.App.Current.Mobility.FreetextReceived -= Instance_FreetextReceived;
            Droid.App.Current.Mobility.SpeechRecognition -= SpeechRecognition;
            Droid.App.Current.Mobility.OperationStarted -= Instance_OperationStarted;
            Droid.App.Current.Mobility.OperationCompleted -= Instance_OperationCompleted;
            base.OnDestroy();
        }

        protected override void OnPause()
        {
            try
            {
                base.OnPause();
                // Paired with the subscription in OnResume so that a paused activity gets no
                // status-bar updates.
                Droid.App.Current.Mobility.PropertyChanged -= Instance_PropertyChanged;
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Long).Show();
            }
        }

        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                Droid.App.Current.Mobility.PropertyChanged += Instance_PropertyChanged;
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Shows each free-text message from Mobility as a notification, with the text as its body.
        /// </summary>
        private void Instance_FreetextReceived(object sender, string e)
        {
            try
            {
                RunOnUiThread(() =>
                {
                    Droid.Utils.NotificationHelper.ShowFreetextNotification("Neue Nachricht", e, this, false);
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Does nothing when no activity is current or no microphone is available, so no recognizer
        /// is started.
        /// </summary>
        private void SpeechRecognition(object sender, UI.Medias.SpeechRecognitionEventArgs e)
        {
            RunOnUiThread(() =>
            {
                var activity = Droid.App.Current.CurrentActivity;
                if (activity == null || !Utils.SpeechRecognitionHelpers.CheckIfMicrophoneAvaible())
                {
                    return;
                }
                isRecording = true;
                if (isRecording)
                {
                    var browserIntent = new Intent(Android.Speech.RecognizerIntent.ActionRecognizeSpeech);
                    browserIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguageModel, Android.Speech.RecognizerIntent.LanguageModelFreeForm);
                    browserIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraPrompt, "Bitte sprechen");
                    // Recognition ends after 1500 ms of silence, needs at least 15000 ms of input,
                    // returns at most one result and uses the device's default locale as its
                    // language tag.
                    browserIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
                    browserIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
                    browserIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
                    browserIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraMaxResults, 1);
                    browserIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguage, Locale.Default.ToLanguageTag());
                    // Request code 10 is the one OnActivityResult checks for; other codes skip the
                    // command handling.
                    StartActivityForResult(browserIntent, 10);
                }
            });
        }

        /// <summary>
        /// Only a successful result for code 10 is handled. A null data intent or a null result
        /// list throws inside the try and is swallowed, so nothing happens. Only the first result
        /// is used.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result result, Intent data)
        {
            if (requestCode == 10 && result == Result.Ok)
            {
                try
                {
                    //spokenText richtiges Format aus List holen
                    IList<string> spokenText = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                    if (spokenText.Count != 0)
                    {
                        var textInput = spokenText[0];
                        if (!string.IsNullOrEmpty(textInput))
                        {
                            if (isBemerkung)
                            {
                                isBemerkung = false;
                                Droid.App.Current.CurrentActivity.RunOnUiThread(() =>
                                {
                                    // The text is serialized as a JSON string literal, so quotes
                                    // or backslashes in the spoken phrase cannot break the script.
                                    View.EvaluateJavascript($"$('#comments').append({JsonConvert.SerializeObject(textInput)});", null);
                                });
                            }
                            else
                            {
                                // The whole phrase must match a keyword exactly after lowercasing.
                                // For example, "Info" becomes "info" and redirects to the info
                                // page, while "info bitte" falls through to default and does
                                // nothing.
                                switch (textInput.ToLower())
                                {
                                    case "startseite":
                                    case "hauptmenü":
                                        App.Container.Resolve<IActionHandler>().OnRedirectAction(Droid.App.Current.Mobility.Configuration.StartPage);
                                        break;
                                    case "information":
                                    case "info":
                                        App.Container.Resolve<IActionHandler>().OnRedirectAction(Droid.App.Current.Mobility.Configuration.InfoPage);
                                        break;
                                    case "protokoll":
                                    case "log":
                                        App.Container.Resolve<IActionHandler>().OnRedirectAction(Droid.App.Current.Mobility.Configuration.LogPage);
                                        break;
                                    case "support":
                                        var uri = Android.Net.Uri.Parse("tel:0123456789");
                                        // ActionDial only opens the dialer with the number filled
                                        // in; the user still has to start the call.
                                        var intent = new Intent(Intent.ActionDial, uri);
                                        StartActivity(intent);
                                        break;
                                    case "spreche":
                                    case "sag etwas":
                                    case "sag was":
                                        CrossTextToSpeech.Current.Speak("Hallo Alex");
                                        break;
                                    // Opens the comments popup and sets isBemerkung so that the
                                    // next recognized phrase is appended to the comments, then
                                    // clicks the page's start button.
                                    case "bemerkung":
                                        Droid.App.Current.CurrentActivity.RunOnUiThread(() =>
                                        {
                                            View.EvaluateJavascript("$('#popupComments').popup('open');", null);
                                        });
                                        isBemerkung = true;

                                        Droid.App.Current.CurrentActivity.RunOnUiThread(() =>
                                        {
                                            View.EvaluateJavascript("$('#startSowanaBtn').click();", null);
                                        });

                                        break;
                                    default:
                                        break;
                                }
                            }

                        }
                    }
                }
                catch (Exception) { }
            }

            // Called after the command handling so that BaseActivity can pass the result to any
            // callback stored by its StartActivity overload.
            base.OnActivityResult(requestCode, result, data);
        }

        private void Data_OnDataReceived(object sender, UI.Data.DataReceivedEventArgs e)
        {
            // Data received manually is ignored; only other kinds lead to the page call, the
            // notification and the sound.
            if (e.DataReceivedBy == UI.Data.DataReceivedType.Manuell)
            {
                return;
            }

            RunOnUiThread(() =>
            {
                try
                {
                    View.EvaluateJavascript("SetMessageReceived()", null);
                    
                    try
                    {
                        // A failing notification is swallowed here so that the sound below still
                        // plays.
                        Droid.Utils.NotificationHelper.ShowFreetextNotification("Hinweis", "Neue Daten erhalten", this, true);
                    }
                    catch (Exception)
                    {

                    }

                    // The name is compared case-insensitively with "hofliste" to choose Ring over
                    // Beep. A null Configuration makes the expression null and leads to Beep, but
                    // a null Name throws and is swallowed by the outer catch, so no sound plays.
                    if (this.App.Mobility?.Configuration?.Name.ToLower() == "hofliste")
                    {
                        Droid.Utils.Feedback.Ring();
                    }
                    else
                    {
                        Droid.Utils.Feedback.Beep();
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Stores the WebView's back/forward state in the bundle.
            View.SaveState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to NoOfMessages or LastOperationSuccessful refresh the status bar;
            // other properties are ignored.
            if (e.PropertyName.Equals(nameof(Droid.App.Current.Mobility.NoOfMessages)) || e.PropertyName.Equals(nameof(Droid.App.Current.Mobility.LastOperationSuccessful)))
            {
                RunOnUiThread(() =>
                {
                    UpdateStatusBar();
                });
            }
        }

        private void UpdateStatusBar()
        {
            // Builds the service line as configuration name, configuration version, a slash and
            // the installed package's VersionName. For example, name "Tour", version "2.1" and
            // package version "5.0" give "Tour 2.1/5.0".
            FindViewById<TextView>(Resource.Id.info_service).Text = $"{this.App.Mobility?.Configuration?.Name} {this.App.Mobility?.Configuration?.Version?.Version}/{this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName}";
            FindViewById<TextView>(Resource.Id.info_login).Text = $"{this.App.Mobility?.User?.Name}/{this.App.Mobility?.Identification?.Name}";
            FindViewById<TextView>(Resource.Id.info_server).Text = $"{this.App.Mobility?.ServerInfo?.Description} {this.App.Mobility?.ServerInfo?.Version}";

            // With no Mobility context the status counts as successful, so the message count is
            // shown in green; red only follows an explicit false.
            if (this.App.Mobility?.LastOperationSuccessful ?? true)
            {
                FindViewById<TextView>(Resource.Id.info_noofmessages).SetTextColor(Android.Graphics.Color.Green);
            }
            else
            {
                FindViewById<TextView>(Resource.Id.info_noofmessages).SetTextColor(Android.Graphics.Color.Red);
            }
            // The text is set to null when Mobility is null.
            FindViewById<TextView>(Resource.Id.info_noofmessages).Text = this.App.Mobility?.NoOfMessages.ToString();
        }

        public override void OnBackPressed()
        {
            WebView webview = FindViewById<WebView>(Resource.Id.web_view);

            // On pages titled "Tourliste" or "Zahlzeiten" the back key does nothing. Elsewhere it
            // only steps back in the WebView history. Because base is never called, the back key
            // never closes this activity.
            if ("Tourliste".Equals(webview.Title) || "Zahlzeiten".Equals(webview.Title))
            {
                return;
            }

            if (webview.CanGoBack())
                webview.GoBack();
        }
    }
}
