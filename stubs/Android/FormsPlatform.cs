// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init/Forms.Context (platform services, device
// info, system styles, the Application.Properties store, [ExportRenderer] into Forms' Registrar),
// FormsAppCompatActivity (LoadApplication, start/sleep/resume, MainPage appearing) and WebViewRenderer.
// UI work runs inline under Forms.UiLock (re-entrant): the device holds it to read or drive the screen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using DeviceStandIn;
using Xamarin.Forms.Internals;
using AWebView = Android.Webkit.WebView;
using FormsApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static readonly object UiLock = new object();
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        /// <summary>Alert dialogs a page asked for (Page.DisplayAlert), oldest first, until answered.</summary>
        public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();

        /// <summary>Answers the oldest alert, as a tap on its accept or cancel button.</summary>
        public static void AnswerAlert(bool accept)
        {
            AlertArguments alert;
            lock (Alerts) { alert = Alerts[0]; Alerts.RemoveAt(0); }
            alert.SetResult(accept);
        }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity ?? throw new ArgumentNullException(nameof(activity));
            if (IsInitialized) return;
            // Always a phone here; Xamarin.Forms picks phone or tablet from the screen's smallest
            // width.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = new Platform.Android.PhoneInfo();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResources>();
            DependencyService.Register<IDeserializer, Platform.Android.PropertyStore>();
            Registrar.Registered.Register(typeof(WebView), typeof(Platform.Android.WebViewRenderer));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            // Alerts are only queued here for AnswerAlert to settle, where Xamarin.Forms would
            // show an Android dialog for each one.
            MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (page, alert) => { lock (Alerts) Alerts.Add(alert); });
            ResourceIdManager.UpdateIdValues();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        private FormsApplication _app;
        private Page _shown;
        private bool _sleeping;

        // Makes the app current, starts it (OnStart) and shows its MainPage (Appearing), following later MainPage changes.
        protected void LoadApplication(FormsApplication application)
        {
            if (!Forms.IsInitialized) throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
            _app = application ?? throw new ArgumentNullException(nameof(application));
            FormsApplication.SetCurrentApplication(application);
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(FormsApplication.MainPage)) ShowMainPage(); };
            lock (Forms.UiLock) { application.SendStart(); ShowMainPage(); }
        }

        private void ShowMainPage()
        {
            lock (Forms.UiLock)
            {
                if (_app.MainPage == _shown) return;
                _shown?.SendDisappearing();
                _shown = _app.MainPage;
                // A page on screen is rendered, so its alerts reach the platform (Forms holds them until then).
                if (_shown != null) IsPlatformEnabled.SetValue(_shown, true);
                _shown?.SendAppearing();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (_app == null || _sleeping) return;
            _sleeping = true;
            _app.SendSleep();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_sleeping) return;
            _sleeping = false;
            _app.SendResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _shown?.SendDisappearing();
            _shown = null;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    // Renderers of elements on screen, of the types registered with [ExportRenderer].
    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var r) ? r : null;

        internal static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
        {
            if (renderer == null) Renderers.Remove(element); else Renderers.AddOrUpdate(element, renderer);
        }

        // Makes the registered renderer (ctor(Context)) and attaches it; null when none.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            // With no registered renderer this gives null, where Xamarin.Forms falls back to a
            // default renderer.
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return null;
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
            lock (Forms.UiLock) renderer.SetElement(element);
            return renderer;
        }

        public static IVisualElementRenderer GetOrCreateRenderer(VisualElement element) => GetRenderer(element) ?? CreateRendererWithContext(element, Forms.Context);
    }

    public class WebViewRenderer : IVisualElementRenderer
    {
        public WebViewRenderer(Context context) { Context = context ?? throw new ArgumentNullException(nameof(context)); }
        protected Context Context { get; }
        public WebView Element { get; private set; }
        public AWebView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        // Attaches to a WebView (null detaches), then follows its property changes.
        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) { old.PropertyChanged -= OnPropertyChanged; Platform.SetRenderer(old, null); }
            Element = element == null ? null : element as WebView ?? throw new ArgumentException("Not a WebView: " + element.GetType().Name);
            if (Element != null) { Element.PropertyChanged += OnPropertyChanged; Platform.SetRenderer(Element, this); }
            OnElementChanged(new ElementChangedEventArgs<WebView>(old, Element));
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        // Makes the native view and loads the source.
        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement == null) return;
            Control ??= new AWebView(Context);
            Load();
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Load();
        }

        private void Load()
        {
            // HTML goes through LoadData without the source's BaseUrl, which Xamarin.Forms passes
            // to LoadDataWithBaseURL.
            if (Element.Source is UrlWebViewSource u && u.Url != null) Control.LoadUrl(u.Url);
            else if (Element.Source is HtmlWebViewSource h && h.Html != null) Control.LoadData(h.Html, "text/html", "UTF-8");
        }
    }

    internal sealed class PhoneInfo : DeviceInfo
    {
        /// <summary>
        /// A fixed 1080 by 2340 screen at 2.625 scale, so ScaledScreenSize comes to about 411 by
        /// 891; Xamarin.Forms reads these values from the display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);
        public override double ScalingFactor => 2.625; // 420 dpi
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        // Device.Styles as Label styles at the Material text sizes.
        public IResourceDictionary GetSystemResources()
        {
            var d = new ResourceDictionary();
            foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, 20), (Device.Styles.SubtitleStyleKey, 16), (Device.Styles.BodyStyleKey, 14),
                (Device.Styles.CaptionStyleKey, 12), (Device.Styles.ListItemTextStyleKey, 16), (Device.Styles.ListItemDetailTextStyleKey, 14) })
                d[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)size } } };
            return d;
        }
    }

    // Application.Properties in DATA/PropertyStore.forms.
    internal sealed class PropertyStore : IDeserializer
    {
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private static string FilePath => Path.Combine(DeviceState.Current.DataDir, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (Serializer)
            {
                if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(null);
                using var stream = File.OpenRead(FilePath);
                return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (Serializer)
            {
                using var stream = File.Create(FilePath);
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            return Task.CompletedTask;
        }
    }

    internal sealed class TimerTicker : Ticker
    {
        private Timer _timer;
        protected override void EnableTimer() => _timer ??= new Timer(_ => { lock (Forms.UiLock) SendSignals(); }, null, 16, 16);
        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    // The app's private file store, a folder in the data folder.
    internal sealed class AppStore : IIsolatedStorageFile
    {
        private readonly string _root;
        public AppStore(string root) { _root = root; Directory.CreateDirectory(root); }
        private string Full(string path) => Path.Combine(_root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTime(Full(path)));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    internal sealed class PlatformServices : IPlatformServices
    {
        private static readonly HashSet<Timer> Timers = new HashSet<Timer>();
        /// <summary>
        /// Never reports an invoke as required. BeginInvokeOnMainThread below runs the action at
        /// once on the caller's thread under the UI lock; Xamarin.Forms posts it to the main looper
        /// and returns.
        /// </summary>
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always light, whatever the system's dark-mode setting, unlike Xamarin.Forms.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) { lock (Forms.UiLock) action(); }
        public Ticker CreateTicker() => new TimerTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default; // the stand-in has no colour resources

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16, NamedSize.Caption => 12,
            NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, _ => 14,
        };

        // Only image renderers fetch images, and there are none here; UriImageSource keeps its cache in the app store.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("No image loading on the stand-in");
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore(Path.Combine(DeviceState.Current.DataDir, "isolated"));
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException("No native views to measure");

        public void OpenUriAction(Uri uri)
        {
            // Only records the address in the phone's opened list; Xamarin.Forms starts a view
            // intent for it.
            lock (DeviceState.Current.OpenedUrls) DeviceState.Current.OpenedUrls.Add(uri.OriginalString);
        }

        // Calls back after each interval, under the UI lock, while it returns true.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // Each callback runs on a thread-pool thread holding the UI lock, not on the main
            // thread as in Xamarin.Forms, and the next interval counts from the end of the
            // callback.
            Timer timer = null;
            timer = new Timer(_ =>
            {
                bool again;
                lock (Forms.UiLock) again = callback();
                if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else lock (Timers) { Timers.Remove(timer); timer.Dispose(); }
            });
            lock (Timers) Timers.Add(timer); // keeps it from being collected
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            DeviceState.Current.QuitRequested = true;
            Activity.Current?.Finish();
        }
    }
}
