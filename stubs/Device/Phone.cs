// Stand-in for the phone's screen and touch: prints what the app shows (popup on top, else the
// current page) as numbered text and drives it by number. Also the camera, GPS, permission
// dialogs, the Firebase push channel and the notification shade, through DeviceState.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using FormsApp = Xamarin.Forms.Application;

namespace DeviceStandIn
{
    public class Phone
    {
        public const string Help = "commands: menu | go N | tap N | type N TEXT | check N | pick N I | swipe N left|right | back | scan TEXT | gps LAT LON | gps off | permit NAME granted|denied | push key=value ... | notifications | open N | opened | screen | quit";

        private readonly List<object> _targets = new List<object>();
        private readonly HashSet<object> _openSwipes = new HashSet<object>();
        private readonly Dictionary<object, SwipeDirection> _swipeSides = new Dictionary<object, SwipeDirection>();
        private List<object> _menu = new List<object>();
        // The list that Add numbers into: the screen's elements, or the menu's.
        private List<object> _numbering;

        private class Row
        {
            public ListView List;
            public int Index;
            public Cell Cell;
        }

        public Phone(string dataDir, IDictionary<string, string> prefs = null, (double, double)? gps = null)
        {
            // Another phone's app in this process is closed first, so it saves against its own state.
            Android.App.Activity.Current?.Finish();
            DeviceState.Current = new DeviceState(dataDir) { Gps = gps };
            // The phone's home is its data folder, so the app's documents (the SQLite file) live there.
            Directory.CreateDirectory(Path.Combine(DeviceState.Current.DataDir, "Documents"));
            Environment.SetEnvironmentVariable("HOME", DeviceState.Current.DataDir);
            foreach (var kv in prefs ?? new Dictionary<string, string>())
                Xamarin.Essentials.Preferences.Set(kv.Key, kv.Value);
        }

        public bool IsClosed => DeviceState.Current.QuitRequested;

        /// <summary>The installed app: the assembly of its head, which holds the MainLauncher activity.</summary>
        public const string AppAssembly = "BelriTor.Android";

        /// <summary>Launches the app's MainLauncher activity and waits until its first page shows.</summary>
        public void Start()
        {
            var culture = CultureInfo.GetCultureInfo(DeviceState.Current.Locale);
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            Assembly.Load(AppAssembly);
            Android.App.Activity.Launch();
            Settle(() => MainPage != null);
        }

        private static Page MainPage => FormsApp.Current?.MainPage;

        /// <summary>Runs one command and returns the screen after it (or the command's answer).</summary>
        public string Do(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return Screen();
            var rest = parts.Length > 1 ? parts[1] : "";
            if (parts[0] != "screen")
                DeviceState.Current.CurrentToast = null;
            try
            {
                switch (parts[0])
                {
                    case "screen": break;
                    case "menu": return Menu();
                    case "go": Ui(() => Go(Number(rest))); break;
                    case "tap": Ui(() => Tap(Target(rest))); break;
                    case "type":
                        var typed = rest.Split(' ', 2);
                        Ui(() => Type(Target(typed[0]), typed.Length > 1 ? typed[1] : ""));
                        break;
                    case "check": Ui(() => Check(Target(rest))); break;
                    case "pick":
                        var picked = rest.Split(' ');
                        Ui(() => ((Picker)Target(picked[0])).SelectedIndex = int.Parse(picked[1]));
                        break;
                    case "swipe":
                        var swiped = rest.Split(' ');
                        Ui(() => Swipe(Target(swiped[0]), swiped[1] == "left" ? SwipeDirection.Left : SwipeDirection.Right));
                        break;
                    case "back": Ui(Back); break;
                    case "scan": DeviceState.Current.NextScan = rest; return "camera sees: " + rest;
                    case "gps":
                        var ll = rest.Split(' ');
                        DeviceState.Current.Gps = rest == "off" ? ((double, double)?)null
                            : (double.Parse(ll[0], CultureInfo.InvariantCulture), double.Parse(ll[1], CultureInfo.InvariantCulture));
                        return "gps: " + rest;
                    case "permit":
                        var permit = rest.Split(' ');
                        DeviceState.Current.Permissions[permit[0]] = permit[1] == "granted";
                        return $"permission {permit[0]}: {permit[1]}";
                    case "push":
                        var data = Regex.Matches(rest, @"(\w[\w-]*)=(.*?)(?=\s+\w[\w-]*=|$)").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
                        Firebase.Messaging.FirebaseMessagingService.Deliver(data);
                        break;
                    case "notifications": return Notifications();
                    case "open":
                        DeviceState.PostedNotification notification;
                        lock (DeviceState.Current.Notifications) notification = DeviceState.Current.Notifications[Number(rest) - 1];
                        notification.Open();
                        break;
                    case "opened": return "opened:\n" + string.Join("\n", DeviceState.Current.OpenedUrls);
                    default: return Help;
                }
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                return "error: " + ex.Message;
            }

            Settle(() => true);
            return Screen();
        }

        /// <summary>Waits until no loading popup shows and the screen has not changed for 0.6 s (at most 20 s).</summary>
        public void Settle(Func<bool> until)
        {
            var deadline = DateTime.Now.AddSeconds(20);
            string last = null;
            var unchanged = 0;
            while (DateTime.Now < deadline)
            {
                Thread.Sleep(150);
                var loading = PopupNavigation.Instance.PopupStack.Any(p => p.GetType().Name == "LoadingViewPopup");
                var now = Screen();
                unchanged = now == last ? unchanged + 1 : 0;
                if (!loading && until() && unchanged >= 4)
                    return;
                last = now;
            }
        }

        /// <summary>Polls the screen until it contains the text; false after the timeout.</summary>
        public bool WaitFor(string text, int seconds = 20)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < deadline)
            {
                if (Screen().Contains(text)) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        private static void Ui(Action action)
        {
            lock (Xamarin.Forms.Forms.UiLock) action();
        }

        private static int Number(string text) => int.Parse(text.Trim());

        private object Target(string text)
        {
            var n = Number(text);
            if (n < 1 || n > _targets.Count) throw new ArgumentException($"no element {n} on screen");
            return _targets[n - 1];
        }

        // ---- reading the screen ----

        public string Screen()
        {
            lock (Xamarin.Forms.Forms.UiLock)
            {
                _targets.Clear();
                _numbering = _targets;
                var sb = new StringBuilder();
                if (DeviceState.Current.QuitRequested)
                    return "(the app has quit)";

                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                var page = popup ?? CurrentPage(MainPage);
                Xamarin.Forms.Internals.AlertArguments alert;
                lock (Xamarin.Forms.Forms.Alerts) alert = Xamarin.Forms.Forms.Alerts.FirstOrDefault();
                if (alert != null)
                {
                    sb.AppendLine($"== (alert) {alert.Title} ==").AppendLine("  " + alert.Message);
                    if (alert.Accept != null) sb.AppendLine($"  {Add(true)} (button) {alert.Accept}");
                    sb.AppendLine($"  {Add(false)} (button) {alert.Cancel}");
                }
                else if (page == null)
                    sb.AppendLine("(starting...)");
                else
                    RenderPage(sb, page, popup != null);

                var toast = DeviceState.Current.CurrentToast;
                if (toast != null)
                    sb.AppendLine($"-- toast: {toast.Text} (background {toast.BackgroundColor}, text {toast.TextColor})");
                int count;
                lock (DeviceState.Current.Notifications) count = DeviceState.Current.Notifications.Count;
                if (count > 0)
                    sb.AppendLine($"-- {count} notification(s)");
                return sb.ToString().TrimEnd();
            }
        }

        private static Page CurrentPage(Page page)
        {
            if (page == null) return null;
            if (page.Navigation.ModalStack.Count > 0) return page.Navigation.ModalStack.Last();
            return page is Shell shell ? shell.CurrentPage : page;
        }

        private void RenderPage(StringBuilder sb, Page page, bool isPopup)
        {
            sb.AppendLine(isPopup ? "== (popup) ==" : $"== {page.Title} ==");
            foreach (var item in page.ToolbarItems)
                sb.AppendLine($"{Add(item)} (toolbar) {item.Text ?? Source(item.IconImageSource)}");

            if (page is TabbedPage tabs)
            {
                foreach (var child in tabs.Children)
                    sb.AppendLine($"{Add(child)} (tab) {child.Title}{(child == tabs.CurrentPage ? " *" : "")}");
                page = tabs.CurrentPage;
                foreach (var item in page?.ToolbarItems ?? new List<ToolbarItem>())
                    sb.AppendLine($"{Add(item)} (toolbar) {item.Text ?? Source(item.IconImageSource)}");
            }

            if (page is ContentPage content)
                Render(sb, content.Content, 1);
        }

        private string Add(object target)
        {
            _numbering.Add(target);
            return $"[{_numbering.Count}]";
        }

        private static string Source(ImageSource source) => source is FileImageSource file ? file.File : source?.ToString() ?? "";

        private static string Indent(int depth) => new string(' ', depth * 2);

        private void Render(StringBuilder sb, Element element, int depth)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;

            var pad = Indent(depth);
            switch (element)
            {
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString();
                    if (string.IsNullOrEmpty(text)) return;
                    sb.AppendLine(label.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? $"{pad}{Add(label)} {text}" : pad + text);
                    return;
                case Button button:
                    sb.AppendLine($"{pad}{Add(button)} (button) {button.Text ?? Source(button.ImageSource)}{(button.IsEnabled ? "" : " (disabled)")}");
                    return;
                case ImageButton imageButton:
                    sb.AppendLine($"{pad}{Add(imageButton)} (image button) {Source(imageButton.Source)}{(imageButton.BackgroundColor == Color.Red ? " (red)" : "")}");
                    return;
                case Entry entry:
                    sb.AppendLine($"{pad}{Add(entry)} (entry) {(string.IsNullOrEmpty(entry.Text) ? "<" + entry.Placeholder + ">" : entry.Text)}");
                    return;
                case Editor editor:
                    sb.AppendLine($"{pad}{Add(editor)} (editor) {editor.Text}");
                    return;
                case Picker picker:
                    var items = picker.ItemsSource?.Cast<object>().Select(x => x?.ToString()).ToList() ?? picker.Items.ToList();
                    sb.AppendLine($"{pad}{Add(picker)} (picker) {picker.SelectedItem ?? (picker.SelectedIndex >= 0 ? items[picker.SelectedIndex] : "-")} of [{string.Join(" | ", items.Select((x, i) => $"{i}: {x}"))}]");
                    return;
                case DatePicker datePicker:
                    sb.AppendLine($"{pad}{Add(datePicker)} (date) {datePicker.Date:yyyy-MM-dd}");
                    return;
                case CheckBox checkBox:
                    sb.AppendLine($"{pad}{Add(checkBox)} (check box) [{(checkBox.IsChecked ? "x" : " ")}]");
                    return;
                case Switch toggle:
                    sb.AppendLine($"{pad}{Add(toggle)} (switch) [{(toggle.IsToggled ? "on" : "off")}]");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) sb.AppendLine(pad + "(busy...)");
                    return;
                case WebView webView:
                    RenderWebView(sb, webView, pad);
                    return;
                case ListView list:
                    RenderList(sb, list, depth);
                    return;
                case CarouselView carousel:
                    RenderCarousel(sb, carousel, depth);
                    return;
                case ItemsView items2:
                    RenderItems(sb, items2, depth);
                    return;
                case SwipeView swipe:
                    RenderSwipe(sb, swipe, depth);
                    return;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView barcode:
                    if (barcode.Matrix != null)
                        sb.AppendLine($"{pad}(QR code {barcode.BarcodeValue}, {barcode.Matrix.Width}x{barcode.Matrix.Height})");
                    return;
                case Image image:
                    sb.AppendLine($"{pad}(image) {Source(image.Source)}");
                    return;
                case Xamarin.Forms.Maps.Map map:
                    RenderMap(sb, map, pad);
                    return;
                case ContentView contentView:
                    Render(sb, contentView.Content, depth);
                    return;
                case ScrollView scroll:
                    Render(sb, scroll.Content, depth);
                    return;
                case Layout layout:
                    if (layout.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                        sb.AppendLine($"{pad}{Add(layout)} (tap area)");
                    foreach (var child in ((IElementController)layout).LogicalChildren)
                        Render(sb, child, depth);
                    return;
            }
        }

        private void RenderWebView(StringBuilder sb, WebView webView, string pad)
        {
            var url = (webView.Source as UrlWebViewSource)?.Url;
            sb.AppendLine($"{pad}(web view) {url}");
            if (Xamarin.Forms.Platform.Android.Platform.GetOrCreateRenderer(webView) is Xamarin.Forms.Platform.Android.WebViewRenderer renderer && renderer.Control != null)
            {
                sb.AppendLine($"{pad}  showing: {renderer.Control.Url ?? renderer.Control.Data}");
                if (renderer.Control.Error != null)
                    sb.AppendLine($"{pad}  error: {renderer.Control.Error}");
            }
        }

        private void RenderList(StringBuilder sb, ListView list, int depth)
        {
            if (list.Header is View header) Render(sb, header, depth);
            else if (list.Header != null) sb.AppendLine(Indent(depth) + list.Header);

            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var row = Add(new Row { List = list, Index = i, Cell = cell });
                if (cell is TextCell textCell)
                    sb.AppendLine($"{Indent(depth)}{row} {textCell.Text} {textCell.Detail}".TrimEnd());
                else if (cell is ViewCell viewCell)
                {
                    var background = viewCell.View?.BackgroundColor ?? Color.Default;
                    sb.AppendLine($"{Indent(depth)}{row} (row){(background == Color.Default || background == Color.Transparent ? "" : " (background " + background.ToHex() + ")")}");
                    Render(sb, viewCell.View, depth + 1);
                }
            }
        }

        private void RenderItems(StringBuilder sb, ItemsView items, int depth)
        {
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                if (items.EmptyView is View empty) Render(sb, empty, depth);
                else if (items.EmptyView != null) sb.AppendLine(Indent(depth) + items.EmptyView);
                return;
            }
            foreach (var item in source)
                Render(sb, ItemView(items, item), depth);
        }

        private void RenderCarousel(StringBuilder sb, CarouselView carousel, int depth)
        {
            var source = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                RenderItems(sb, carousel, depth);
                return;
            }
            sb.AppendLine($"{Indent(depth)}{Add(carousel)} (carousel {carousel.Position + 1} of {source.Count})");
            Render(sb, ItemView(carousel, source[Math.Min(Math.Max(carousel.Position, 0), source.Count - 1)]), depth + 1);
        }

        private readonly Dictionary<(ItemsView, object), View> _itemViews = new Dictionary<(ItemsView, object), View>();

        // One view per item, made from the item template as the platform's adapter would.
        private View ItemView(ItemsView items, object item)
        {
            if (_itemViews.TryGetValue((items, item), out var view)) return view;
            var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
            view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = items;
            _itemViews[(items, item)] = view;
            return view;
        }

        private void RenderSwipe(StringBuilder sb, SwipeView swipe, int depth)
        {
            var key = swipe.BindingContext ?? swipe;
            sb.AppendLine($"{Indent(depth)}{Add(swipe)} (swipe row)");
            Render(sb, swipe.Content, depth + 1);
            if (!_openSwipes.Contains(key)) return;
            var side = _swipeSides[key] == SwipeDirection.Right ? swipe.LeftItems : swipe.RightItems;
            foreach (var swipeItem in side)
            {
                if (swipeItem is SwipeItemView itemView)
                {
                    if (itemView.Content.BindingContext == null) itemView.Content.BindingContext = swipe.BindingContext;
                    Render(sb, itemView.Content, depth + 1);
                }
                else if (swipeItem is SwipeItem plain)
                    sb.AppendLine($"{Indent(depth + 1)}{Add(plain)} (swipe item) {plain.Text}");
            }
        }

        private static void RenderMap(StringBuilder sb, Xamarin.Forms.Maps.Map map, string pad)
        {
            var center = map.VisibleRegion?.Center;
            var pins = map.Pins.Select(p => p.Label + " at " + p.Position);
            sb.AppendLine($"{pad}(map) centre {(center == null ? "-" : FormattableString.Invariant($"{center.Value.Latitude},{center.Value.Longitude}"))}; pins: {string.Join("; ", pins)}");
        }

        private string Notifications()
        {
            lock (DeviceState.Current.Notifications)
                return "notifications:\n" + string.Join("\n", DeviceState.Current.Notifications.Select((n, i) => $"[{i + 1}] {n.Title}: {n.Text}"));
        }

        // ---- touching the screen ----

        private string Menu()
        {
            lock (Xamarin.Forms.Forms.UiLock)
            {
                _menu.Clear();
                _numbering = _menu;
                var sb = new StringBuilder("== menu ==\n");
                if (MainPage is Shell shell)
                {
                    RenderFlyoutTemplate(sb, shell, shell.FlyoutHeaderTemplate);
                    foreach (var item in shell.Items.Where(x => x.IsVisible && x.FlyoutItemIsVisible))
                    {
                        var menuItem = MenuItemOf(item);
                        sb.AppendLine($"{Add((object)menuItem ?? item)} {menuItem?.Text ?? item.Title}{(item == shell.CurrentItem ? " *" : "")}");
                    }
                    RenderFlyoutTemplate(sb, shell, shell.FlyoutFooterTemplate);
                }
                return sb.ToString().TrimEnd();
            }
        }

        // The flyout's header or footer, made from the shell's template as the platform's flyout does.
        private void RenderFlyoutTemplate(StringBuilder sb, Shell shell, DataTemplate template)
        {
            if (template?.CreateContent() is View view)
            {
                view.BindingContext = shell.BindingContext;
                Render(sb, view, 0);
            }
        }

        private static MenuItem MenuItemOf(ShellItem item) => item.GetType().GetProperty("MenuItem")?.GetValue(item) as MenuItem;

        private void Go(int n)
        {
            if (_menu.Count == 0) Menu();
            var target = _menu[n - 1];
            if (target is MenuItem menuItem)
                ((IMenuItemController)menuItem).Activate();
            else if (target is ShellItem shellItem)
                ((Shell)MainPage).CurrentItem = shellItem;
            else
                Tap(target);
        }

        private void Tap(object target)
        {
            switch (target)
            {
                case bool accept: Xamarin.Forms.Forms.AnswerAlert(accept); break;
                case Button button: ((IButtonController)button).SendClicked(); break;
                case ImageButton imageButton: ((IButtonController)imageButton).SendClicked(); break;
                case MenuItem menuItem: ((IMenuItemController)menuItem).Activate(); break;
                case Row row: row.List.NotifyRowTapped(row.Index, row.Cell); break;
                case Page tab:
                    var tabs = (TabbedPage)tab.Parent;
                    ((IPageController)tabs.CurrentPage)?.SendDisappearing();
                    tabs.CurrentPage = tab;
                    ((IPageController)tab).SendAppearing();
                    break;
                case View view:
                    // One recognised gesture per recognizer, however many taps it needs.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(tap, new object[] { view });
                    break;
                default: throw new ArgumentException("that element cannot be tapped");
            }
        }

        private static void Type(object target, string text)
        {
            switch (target)
            {
                case Entry entry:
                    // The whole text lands in one assignment, so TextChanged fires once rather
                    // than per keystroke. Completed then follows, as if the return key were
                    // pressed.
                    entry.Text = text;
                    ((IEntryController)entry).SendCompleted();
                    break;
                case Editor editor: editor.Text = text; break;
                case DatePicker datePicker: datePicker.Date = DateTime.Parse(text, CultureInfo.InvariantCulture); break;
                default: throw new ArgumentException("that element takes no text");
            }
        }

        private static void Check(object target)
        {
            switch (target)
            {
                case CheckBox checkBox: checkBox.IsChecked = !checkBox.IsChecked; break;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
                default: throw new ArgumentException("that element cannot be checked");
            }
        }

        private void Swipe(object target, SwipeDirection direction)
        {
            var view = (View)target;
            if (view is SwipeView swipe)
            {
                var key = swipe.BindingContext ?? swipe;
                // Only the open side is recorded, for rendering; the SwipeView's own swipe events
                // are not raised as they would be on a real swipe.
                if (_openSwipes.Remove(key) && _swipeSides[key] != direction) return;
                _openSwipes.Add(key);
                _swipeSides[key] = direction;
                return;
            }
            foreach (var gesture in view.GestureRecognizers.OfType<SwipeGestureRecognizer>())
                gesture.SendSwiped(view, direction);
            if (view is CarouselView carousel)
            {
                var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                // The position is clamped at the first and last item; the carousel's Loop setting
                // is not consulted.
                if (count > 0)
                    carousel.Position = Math.Min(Math.Max(carousel.Position + (direction == SwipeDirection.Left ? 1 : -1), 0), count - 1);
            }
        }

        private static void Back()
        {
            // The page's OnBackButtonPressed is never asked, and with nothing to pop this does
            // nothing. Xamarin.Forms on Android asks the page first and otherwise lets the
            // activity close.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return;
            }
            var page = MainPage;
            if (page == null) return;
            if (page.Navigation.ModalStack.Count > 0)
                page.Navigation.PopModalAsync();
            else if (page is Shell shell && shell.Navigation.NavigationStack.Count > 1)
                shell.Navigation.PopAsync();
        }
    }
}
