// Android host stand-in: views inflated from the app's layout files, widgets, and the WebView.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum WindowFeatures { NoTitle = 1 }

    public class View : Java.Lang.Object
    {
        public View() { }
        public View(Context context) { Context = context; }
        public Context Context { get; set; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Java.Lang.Object WindowToken { get; } = new Java.Lang.Object();
        public List<View> Children { get; } = new List<View>();
        public event EventHandler Click;

        public bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public T FindViewById<T>(int id) where T : View
        {
            // Views without an id have Id 0 here, so searching for 0 returns the first of them.
            // Android uses -1 for no id, and FindViewById(-1) gives null. A match of the wrong
            // type gives null here and stops the search, where Xamarin's cast throws.
            if (Id == id) return this as T;
            foreach (var child in Children)
            {
                var found = child.FindViewById<T>(id);
                if (found != null) return found;
            }
            return null;
        }

        public View Find(string idName) => FindViewById<View>(Host.ResourceId("Id", idName));

        protected virtual string Show() => null;

        public void Describe(List<string> lines, string indent)
        {
            if (Visibility != ViewStates.Visible) return;
            string text = Show();
            string name = Id != 0 ? Host.ResourceName("Id", Id) : null;
            if (name != null || text != null) lines.Add($"{indent}{name ?? GetType().Name}: {text}");
            foreach (var child in Children) child.Describe(lines, indent);
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root)
        {
            string name = Host.ResourceName("Layout", resource) ?? throw new ArgumentException("no layout " + resource);
            var view = Build(XElement.Load(Path.Combine(Host.AppDirectory, "Resources", "layout", name + ".xml")));
            // The inflated view is returned even when root is given. Android returns root in that
            // case.
            root?.Children.Add(view);
            return view;
        }

        View Build(XElement element)
        {
            var type = typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t)) ?? typeof(ViewGroup);
            var view = (View)Activator.CreateInstance(type, context);
            string Attr(string a) => (string)element.Attribute(Host.AndroidNs + a);
            var id = Attr("id");
            if (id != null) view.Id = Host.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            if (Attr("visibility") is string v) view.Visibility = Enum.Parse<ViewStates>(v, true);
            if (view is Android.Widget.TextView tv)
            {
                tv.Text = Attr("text");
                tv.Hint = Attr("hint");
                tv.Password = Attr("inputType")?.Contains("Password") == true;
            }
            foreach (var child in element.Elements()) view.Children.Add(Build(child));
            return view;
        }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public float ScreenBrightness { get; set; } = -1f;
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Host.Print("toast", text);
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public string Hint { get; set; }
        public bool Password { get; set; }
        public Android.Graphics.Color TextColor { get; private set; }
        public void SetTextColor(Android.Graphics.Color color) { TextColor = color; }
        protected override string Show() => Password ? new string('*', Text?.Length ?? 0) : TextColor.Argb == 0 ? Text : $"{Text} ({TextColor})";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        protected override string Show() => $"[{Text}]";
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { Drawable = drawable; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        protected override string Show() => "(working)";
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public static class ArrayAdapterText
    {
        public static string Of(IListAdapter adapter, int position)
        {
            var lines = new List<string>();
            adapter.GetView(position, null, null)?.Describe(lines, "");
            return string.Join(" ", lines.Select(l => l.Substring(l.IndexOf(": ") + 2)));
        }
    }

    public class ArrayAdapter<T> : Java.Lang.Object, IListAdapter
    {
        readonly IList<T> items;
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { items = objects; }
        public int Count => items.Count;
        public T GetItem(int position) => items[position];
        /// <summary>
        /// The layout named by textViewResourceId is ignored here, and each row is a bare TextView.
        /// Android inflates that layout for every row.
        /// </summary>
        public virtual View GetView(int position, View convertView, ViewGroup parent) => new TextView(null) { Text = items[position]?.ToString() };
    }
}

namespace Android.Webkit
{
    using Android.Views;

    public enum CacheModes { Default = -1, NoCache = 2 }

    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowContentAccess { get; set; }
        public CacheModes CacheMode { get; set; }
        public bool DomStorageEnabled { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback { void OnReceiveValue(Java.Lang.Object value); }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        string Method { get; }
    }

    public class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url) { Url = Android.Net.Uri.Parse(url); }
        public Android.Net.Uri Url { get; }
        public string Method => "GET";
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, Stream data) { MimeType = mimeType; Encoding = encoding; Data = data; }
        public string MimeType { get; }
        public string Encoding { get; }
        public Stream Data { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        readonly string message;
        public ConsoleMessage(string message) { this.message = message; }
        public string Message() => message;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
    }

    public class WebView : View
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient Client { get; private set; }
        public WebChromeClient ChromeClient { get; private set; }
        public Dictionary<string, object> Interfaces { get; } = new Dictionary<string, object>();
        public string Title { get; private set; } = "";
        public string Url { get; private set; }
        public string Html { get; private set; }
        public List<string> Loaded { get; } = new List<string>();
        public List<string> Scripts { get; } = new List<string>();
        readonly List<string> history = new List<string>();

        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
        public void SetWebViewClient(WebViewClient client) { Client = client; }
        public void SetWebChromeClient(WebChromeClient client) { ChromeClient = client; }
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) { Interfaces[name] = obj; }
        public void SaveState(Android.OS.Bundle outState) => outState?.Put("url", Url);
        public bool CanGoBack() => history.Count > 1;

        public void GoBack()
        {
            if (!CanGoBack()) return;
            history.RemoveAt(history.Count - 1);
            string url = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
            LoadUrl(url);
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            // The script is only recorded and printed. It never runs, and resultCallback is never
            // called, whereas Android runs it and passes the result to the callback.
            lock (Scripts) Scripts.Add(script);
            Host.Print("js", script.Trim().Replace("\r", "").Replace("\n", " "));
        }

        public void LoadUrl(string url)
        {
            Host.Print("load", url);
            Task.Run(() =>
            {
                string html = Fetch(url);
                var resources = Regex.Matches(html ?? "", "(?:src|href)\\s*=\\s*[\"']([^\"'#]+)[\"']", RegexOptions.IgnoreCase)
                    .Select(m => m.Groups[1].Value).Where(r => !r.Contains(':') || r.StartsWith("http")).Distinct().ToList();
                foreach (var r in resources) Fetch(new Uri(new Uri(url), r).ToString());
                Host.Post(() =>
                {
                    Html = html;
                    Url = url;
                    var title = Regex.Match(html ?? "", "<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    Title = title.Success ? title.Groups[1].Value.Trim() : url;
                    history.Add(url);
                    Host.Print("page", $"{Title} ({url})");
                    Client?.OnPageFinished(this, url);
                });
            });
        }

        string Fetch(string url)
        {
            var response = Client?.ShouldInterceptRequest(this, new WebResourceRequest(url));
            lock (Loaded) Loaded.Add(url);
            if (response?.Data == null) return null;
            using (var reader = new StreamReader(response.Data, System.Text.Encoding.GetEncoding(response.Encoding ?? "UTF-8")))
                return reader.ReadToEnd();
        }

        public object CallInterface(string name, string method, params object[] args)
        {
            var target = Interfaces[name];
            var m = target.GetType().GetMethods().First(x => x.Name == method && x.GetCustomAttributes().Any(a => a is Java.Interop.ExportAttribute));
            return m.Invoke(target, args);
        }

        protected override string Show() => Url == null ? "(blank)" : $"{Title} ({Url})";
    }
}
