// Stand-in for Android.Graphics.Color, Android.Views, Android.Widget (TextView, Toast),
// AndroidX.CardView, Android.Webkit and AndroidX.Core.App.NotificationCompat. Layouts come from
// Resources/layout/NAME.xml and android_asset files from Assets/ beside the app; a shown Toast goes to DeviceState.Toasts/CurrentToast.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DeviceStandIn;

namespace Android.Graphics
{
    public readonly struct Color
    {
        public Color(int argb) { Argb = argb; }
        public int Argb { get; }
        public static Color Green => new Color(unchecked((int)0xFF00FF00));

        // #RRGGBB, #AARRGGBB, black or white; anything else throws.
        public static Color ParseColor(string s)
        {
            if (s?.Length is 7 or 9 && s[0] == '#' && uint.TryParse(s.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                return new Color(unchecked((int)(s.Length == 7 ? 0xFF000000 | v : v)));
            // Android's parseColor also accepts other names, such as red, blue or gray, which
            // throw here.
            return s == "black" ? new Color(unchecked((int)0xFF000000)) : s == "white" ? new Color(-1) : throw new ArgumentException("Unknown color: " + s);
        }

        public static implicit operator int(Color c) => c.Argb;
        internal string ToHex() => (uint)Argb >> 24 == 0xFF ? "#" + (Argb & 0xFFFFFF).ToString("x6") : "#" + ((uint)Argb).ToString("x8");
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }
        public string IdName { get; internal set; } // the name after @+id/
        public Color? Background { get; internal set; }
        public List<View> Children { get; } = new List<View>(); // a ViewGroup's

        internal IEnumerable<View> Walk() => Children.SelectMany(c => c.Walk()).Prepend(this);

        // Matches by id value, or by the id's name in any Resource.Id class.
        public View FindViewById(int id)
        {
            var names = AppAssemblies.ResourceFields("Id").Where(f => f.Value == id).Select(f => f.Name).ToHashSet();
            return Walk().FirstOrDefault(v => (id != 0 && v.Id == id) || names.Contains(v.IdName ?? ""));
        }
    }

    public class ViewGroup : View { public ViewGroup(Context context) : base(context) { } }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android", App = "http://schemas.android.com/apk/res-auto";
        private Context _context;
        public static LayoutInflater From(Context context) => new LayoutInflater { _context = context };

        // Finds the layout's name in the app's Resource.Layout and builds the views of Resources/layout/NAME.xml; with a root, attaches them to it and returns the root.
        public View Inflate(int resource, ViewGroup root)
        {
            var hit = AppAssemblies.ResourceFields("Layout").FirstOrDefault(f => f.Value == resource);
            if (hit.Name == null) throw new FileNotFoundException($"Resource ID #0x{resource:x} is in no Resource.Layout");
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", hit.Name + ".xml");
            var ids = AppAssemblies.ResourceFields("Id").Where(f => f.Class.DeclaringType == hit.Class.DeclaringType).ToDictionary(f => f.Name, f => f.Value);
            var view = Build(XDocument.Load(path).Root, ids);
            root?.Children.Add(view);
            return root ?? view;
        }

        private View Build(XElement e, Dictionary<string, int> ids)
        {
            var tag = e.Name.LocalName.Substring(e.Name.LocalName.LastIndexOf('.') + 1);
            // An unknown tag becomes a plain View or ViewGroup here, where Android's inflater
            // throws for a class it cannot find.
            View v = tag switch
            {
                "TextView" => new TextView(_context),
                "CardView" => new AndroidX.CardView.Widget.CardView(_context),
                "WebView" => new Android.Webkit.WebView(_context),
                _ => e.HasElements || tag.EndsWith("Layout") ? new ViewGroup(_context) : new View(_context),
            };
            if ((string)e.Attribute(A + "id") is string id)
                v.Id = ids.GetValueOrDefault(v.IdName = id.Substring(id.IndexOf('/') + 1));
            // Only literal # colours are read; a @color reference gives null here, where Android
            // resolves it.
            Color? Col(XName n) => ((string)e.Attribute(n))?.StartsWith("#") == true ? Color.ParseColor((string)e.Attribute(n)) : null;
            v.Background = Col(A + "background") ?? Col(App + "cardBackgroundColor");
            if (v is TextView tv)
            {
                // A @string reference leaves the text null, rather than being resolved from the
                // resources as Android does.
                tv.Text = ((string)e.Attribute(A + "text"))?.StartsWith("@") == false ? (string)e.Attribute(A + "text") : null;
                tv.TextColor = Col(A + "textColor");
            }
            v.Children.AddRange(e.Elements().Select(c => Build(c, ids)));
            return v;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public enum BufferType { Normal, Spannable, Editable }
        public string Text { get; set; }
        public Color? TextColor { get; internal set; }
        public void SetText(string text, BufferType type) => Text = text;
        public void SetTextColor(Color color) => TextColor = color;
    }

    public class Toast : Java.Lang.Object
    {
        private string _text;
        private DeviceState.ShownToast _shown;
        public View View { get; set; }
        public ToastLength Duration { get; set; }
        public GravityFlags Gravity { get; private set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text, Duration = duration };
        /// <summary>
        /// The offsets are dropped and only the gravity is kept, unlike Android, which places the
        /// toast by them.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) => Gravity = gravity;

        // Puts on screen the view's first text, its colour and the first background colour (a toast without a view shows MakeText's text).
        public void Show()
        {
            var tv = View?.Walk().OfType<TextView>().FirstOrDefault();
            _shown = new DeviceState.ShownToast
            {
                Text = View == null ? _text : tv?.Text,
                TextColor = tv?.TextColor?.ToHex(),
                BackgroundColor = View?.Walk().FirstOrDefault(v => v.Background != null)?.Background?.ToHex(),
            };
            var s = DeviceState.Current;
            // The toast stays current until it is cancelled or replaced, whatever its Duration,
            // where Android hides it after the short or long delay.
            lock (s.Toasts) { s.Toasts.Add(_shown); s.CurrentToast = _shown; }
        }

        public void Cancel()
        {
            var s = DeviceState.Current;
            lock (s.Toasts) if (_shown != null && s.CurrentToast == _shown) s.CurrentToast = null;
        }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : ViewGroup
    {
        public CardView(Context context) : base(context) { }
        public void SetCardBackgroundColor(int color) => Background = new Color(color);
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public enum PluginState { On, OnDemand, Off }
        private PluginState _plugins = PluginState.Off;
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool AllowContentAccess { get; set; } = true;
        public bool AllowFileAccess { get; set; } // off by default since API 30
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public void SetPluginState(PluginState state) => _plugins = state;
        public PluginState GetPluginState() => _plugins;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false; // the view loads it
    }

    // Records what it shows: Url (the last address, "data:MIME" after LoadData), Data, and Error when a file page is refused.
    public class WebView : View
    {
        private WebViewClient _client;
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Data { get; private set; }
        public string Error { get; private set; }

        public void SetWebViewClient(WebViewClient client) => _client = client;

        public void LoadUrl(string url)
        {
            const string assets = "file:///android_asset/";
            var refused = url.StartsWith("file:") && !url.StartsWith(assets) && !Settings.AllowFileAccess;
            // An asset is a file of the app's Assets folder, beside the app.
            var missing = url.StartsWith(assets) && !File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(assets.Length).Split('?')[0]));
            (Url, Data, Error) = (url, null, refused ? "net::ERR_ACCESS_DENIED" : missing ? "net::ERR_FILE_NOT_FOUND" : null);
        }

        public void LoadData(string data, string mimeType, string encoding) => (Url, Data, Error) = ("data:" + (mimeType ?? "text/html"), data, null);

        // A link tapped in the page: the client may take it, else the view loads it.
        public void FollowLink(string url)
        {
            if (_client?.ShouldOverrideUrlLoading(this, url) != true) LoadUrl(url);
        }
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _n = new Notification();
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetShowWhen(bool show) { _n.ShowWhen = show; return this; }
            public Builder SetVibrate(long[] pattern) { _n.Vibrate = pattern; return this; }
            public Builder SetLights(int argb, int onMs, int offMs) { (_n.LightArgb, _n.LightOnMs, _n.LightOffMs) = (argb, onMs, offMs); return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }

            public Notification Build()
            {
                var n = _n.Copy();
                n.When = DateTime.Now;
                return n;
            }
        }
    }
}
