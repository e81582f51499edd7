/*
 * Shows popup pages and lets callers await the user's answer. GetUserEntry and ConfirmAction push
 * a popup whose callbacks are wrapped so that each one releases a semaphore. The semaphore starts
 * at zero, so the returned task completes only after the OK or Cancel callback has run.
 * ShowLoading pushes a loading popup, and HideLoading removes every loading popup found on the
 * popup stack.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace CaldaVex.Managers
{
    class ViewManager
    {
        /// <summary>
        /// Each read builds a new instance; the only field is static, so all instances behave the
        /// same.
        /// </summary>
        public static ViewManager Inst
        {
            get
            {
                return new ViewManager();
            }
        }

        /// <summary>
        /// No cancel callback is passed, so the returned task ends only after the OK callback has
        /// handed the entered text to onOkClick.
        /// </summary>
        public async Task GetUserEntry(string titleMessage, Action<string> onOkClick)
        {
            SemaphoreSlim sema = new SemaphoreSlim(initialCount: 0, maxCount: 1);
            Action<string> onOkClickHelper = (string value) => {
                onOkClick?.Invoke(value);
                sema.Release();
            };

            await PopupNavigation.Instance.PushAsync(new Views.UserEntryPopupPage(titleMessage, onOkClickHelper, null, "Enter your response here"));
            await sema.WaitAsync();
        }

        public async Task ConfirmAction(string titleMessage, Action onOkClick, Action? onCancelClick = null)
        {
            SemaphoreSlim sema = new SemaphoreSlim(initialCount: 0, maxCount: 1);
            // The popup's text is discarded; only which button was chosen matters here.
            Action<string> onOkClickHelper = (string value) => {
                onOkClick?.Invoke();
                sema.Release();
            };
            Action onCancelClickHelper = () => {
                onCancelClick?.Invoke();
                sema.Release();
            };

            await PopupNavigation.Instance.PushAsync(new Views.UserEntryPopupPage(titleMessage, onOkClickHelper, onCancelClickHelper, null));
            await sema.WaitAsync();
        }

        public async Task ShowMsgListPopup<T>(List<T> list)
        {
            await PopupNavigation.Instance.PushAsync(new Views.MsgListPopupPage(list));

        }

        static Views.LoadingViewPopup? _loadingPage;
        public async Task ShowLoading()
        {
            _loadingPage = new Views.LoadingViewPopup();
            await PopupNavigation.Instance.PushAsync(_loadingPage);
            
        }

        public async Task HideLoading()
        {
            await Task.Run(async () =>
            {

                // Loading popups are collected into a separate list before any is removed, so the
                // stack is not changed while it is being enumerated.
                var pages = new List<Views.LoadingViewPopup>();
                foreach(var p in PopupNavigation.Instance.PopupStack)
                {
                    if(p is Views.LoadingViewPopup page)
                    {
                        pages.Add(page);
                    }
                }
                // Every removal is awaited, so this task finishes once the popups are gone.
                await Task.WhenAll(pages.Select(b => PopupNavigation.Instance.RemovePageAsync(b)));
            });
        }

    }
}
