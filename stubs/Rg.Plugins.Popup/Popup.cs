// Stand-in for Rg.Plugins.Popup: Popup.Init, PopupPage, PopupNavigation (IPopupNavigation) and the
// INavigation extension the app calls. The stack is real: push/pop/remove change it and raise the
// pages' Appearing/Disappearing through Forms' own IPageController path.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>The activity (Android Context) handed to Init; null until then.</summary>
        public static object Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(object context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            IsInitialized = true;
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown over the app's current page, on the popup stack.</summary>
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>The pages on the stack, bottom to top (a snapshot).</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly Lazy<IPopupNavigation> _instance = new Lazy<IPopupNavigation>(() => new PopupNavigationImpl());
        public static IPopupNavigation Instance => _instance.Value;
    }

    /// <summary>
    /// The popup stack. Changes are made under a lock, so any thread may call it; the pages'
    /// Appearing/Disappearing run afterwards on the calling thread. <paramref name="animate"/>
    /// has nothing to animate on this device and is accepted only.
    /// </summary>
    sealed class PopupNavigationImpl : IPopupNavigation
    {
        readonly object _lock = new object();
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_lock) return _stack.ToArray(); }
        }

        // Failures come back as a faulted task, as from an async method, so a caller that does
        // not await (a Clicked handler) is not thrown into.
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                return Task.FromException(new ArgumentNullException(nameof(page)));
            lock (_lock)
            {
                if (_stack.Contains(page))
                    return Task.FromException(new InvalidOperationException("The page is already on the popup stack."));
                _stack.Add(page);
            }
            // Parented to the application, so dynamic resources and inherited values resolve
            // as they do for the app's own pages.
            if (Application.Current != null && page.Parent == null)
                page.Parent = Application.Current;
            ((IPageController)page).SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_lock)
            {
                if (_stack.Count == 0)
                    return Task.FromException(new InvalidOperationException("The popup stack is empty."));
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            Removed(page);
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                return Task.FromException(new ArgumentNullException(nameof(page)));
            lock (_lock)
            {
                if (!_stack.Remove(page))
                    return Task.FromException(new InvalidOperationException("The page is not on the popup stack."));
            }
            Removed(page);
            return Task.CompletedTask;
        }

        static void Removed(PopupPage page)
        {
            ((IPageController)page).SendDisappearing();
            if (page.Parent != null && page.Parent == Application.Current)
                page.Parent = null;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>Pops the top popup (whatever page's Navigation it is called on).</summary>
        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
            => PopupNavigation.Instance.PopAsync(animate);
    }
}
