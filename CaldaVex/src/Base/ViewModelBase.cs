/*
 * Base screen model that pages bind to. It keeps title, help, busy and error state as bindable
 * properties, turns page lifecycle events into overridable hooks, and shows alerts and a loading
 * popup. Alerts go through delegates that the page must supply through the SetDisplay methods
 * before any DisplayAlert call. AppearingCommand runs OnAppearing on every appearance and also
 * runs OnPagePushed alongside it the first time. RunWithLoading and ResultWithLoading wrap work in
 * the shared ViewManager loading popup, which stays open for a minimum time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CaldaVex.Services;
using CaldaVex.Commands;
using Xamarin.Forms;
using System.Threading;
using Newtonsoft.Json;
using Microsoft.Azure.NotificationHubs;
using Xamarin.Essentials;

namespace CaldaVex.Base
{
    public abstract class ViewModelBase : ExtendedBindableObject
    {
        public virtual string Title
        {
            get { return GetBindableProperty(() => Title, string.Empty); }
            set { SetBindableProperty(() => Title, value); }
        }
        public string Help
        {
            get { return GetBindableProperty(() => Help, string.Empty); }
            set { SetBindableProperty(() => Help, value); }
        }
        public string Details
        {
            get { return GetBindableProperty(() => Details, string.Empty); }
            set { SetBindableProperty(() => Details, value); }
        }
        public virtual bool IsPortrait { get { return GetBindableProperty(() => IsPortrait, true); } set { SetBindableProperty(() => IsPortrait, value); } }
        public virtual bool IsLandscape { get { return GetBindableProperty(() => IsLandscape, true); } set { SetBindableProperty(() => IsLandscape, value); } }
        /// <summary>
        /// Computed from Device.Idiom on each read and never raises a change notification, so
        /// bindings see it only when they refresh.
        /// </summary>
        public bool IsRunningOnTablet
        {
            get { return Device.Idiom == TargetIdiom.Tablet; }
        }
        public virtual bool IsBusy { get { return GetBindableProperty(() => IsBusy, false); } set { SetBindableProperty(() => IsBusy, value); } }
        /// <summary>
        /// Changing the returned list in place raises no change notification by itself, so callers
        /// such as SetError must raise it.
        /// </summary>
        public List<string> Errors
        {
            get { return GetBindableProperty(() => Errors, new List<string>()); }
            set { SetBindableProperty(() => Errors, value); }
        }

        /// <summary>
        /// Page-supplied delegates for action sheets and alerts; each is null until its Set method
        /// runs, and the DisplayAlert overloads throw ApplicationException while their delegate is
        /// null.
        /// </summary>
        protected Func<string, string, string, string[], Task<string>> _displayActionSheetAction = null;
        protected Func<string, string, string, Task> _displayAlertFunc = null;
        protected Func<string, string, string, string, Task<bool>> _displayAlertAcceptFunc = null;

        /// <summary>
        /// Replaces all errors with this one message, then notifies explicitly because Clear and
        /// Add bypass the property setter.
        /// </summary>
        public void SetError(string error)
        {
            Errors.Clear(); Errors.Add(error);
            RaisePropertyChanged(() => Errors);
        }

        /// <summary>
        /// Set to true by the first AppearingCommand run, which is how later runs skip
        /// OnPagePushed.
        /// </summary>
        public bool HasAppeared { get; protected set; } = false;

        public void SetDisplayActionSheetAction(Func<string, string, string, string[], Task<string>> displayActionSheet)
        {
            _displayActionSheetAction = displayActionSheet;
        }

        public void SetDisplayAlertFunc(Func<string, string, string, Task> displayAlertFunc)
        {
            _displayAlertFunc = displayAlertFunc;
        }

        public void SetDisplayAlertAcceptFunc(Func<string, string, string, string, Task<bool>> displayAlertFunc)
        {
            _displayAlertAcceptFunc = displayAlertFunc;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            if (_displayAlertFunc == null)
                throw new ApplicationException("Tried to call DisplayAlert without setting the action.");

            return _displayAlertFunc(title, message, cancel);
        }

        protected Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            if (_displayAlertAcceptFunc == null)
                throw new ApplicationException("Tried to call DisplayAlert (with accept) without setting the action.");

            return _displayAlertAcceptFunc(title, message, accept, cancel);
        }

        protected Task<bool> DisplayYesNo(string title, string message)
        {
            return DisplayAlert(title, message, "Yes", "No");
        }

        public Task<bool> DisplayOkCancel(string title, string message)
        {
            return DisplayAlert(title, message, "OK", "Cancel");
        }

        protected Task<bool> DisplayContinueCancel(string title, string message)
        {
            return DisplayAlert(title, message, "Continue", "Cancel");
        }

        protected Task<bool> DisplaySubmitCancel(string title, string message)
        {
            return DisplayAlert(title, message, "Submit", "Cancel");
        }

        /// <summary>
        /// Checks the permission, requests it only when it is not granted and doRequest is true,
        /// and alerts the user when the final result is still not granted. Any exception from
        /// resolving, checking or requesting is swallowed and leaves isGranted false. Example:
        /// status Denied with doRequest false returns false and, with doPromptNotGranted true,
        /// shows the Close alert naming typeof(T).
        /// </summary>
        public async Task<bool> PermissionIsGranted<T>(bool doRequest = true, bool doPromptNotGranted = true) where T : Xamarin.Essentials.Permissions.BasePermission, new()
        {
            var isGranted = false;

            await ExceptionCore.SwallowAnyException(async () =>
            {
                var permissions = Injection.Resolve<IPermissions>();

                var status = await permissions.CheckStatusAsync<T>();


                switch (status)
                {
                    case Xamarin.Essentials.PermissionStatus.Granted:
                        isGranted = true;

                        break;
                    case Xamarin.Essentials.PermissionStatus.Unknown:
                    case Xamarin.Essentials.PermissionStatus.Denied:
                    case Xamarin.Essentials.PermissionStatus.Disabled:
                    case Xamarin.Essentials.PermissionStatus.Restricted:
                        if (doRequest)
                        {
                            status = await permissions.RequestAsync<T>();

                            isGranted = (status == Xamarin.Essentials.PermissionStatus.Granted);
                        }

                        break;
                }
            });

            // This prompt needs the alert delegate to be set; otherwise DisplayAlert throws here,
            // outside the swallowed block.
            if (!isGranted & doPromptNotGranted)
                await DisplayAlert("Attention", "The " + typeof(T).Name + " permission is not granted for use. Please grant this permission and try again.", "Close");

            return isGranted;
        }


        /// <summary>
        /// RaisePropertyChangedAll refreshes every binding before the hooks run. On the first
        /// appearance OnAppearing and OnPagePushed start together and are awaited together, so
        /// neither may rely on the other finishing first.
        /// </summary>
        public IAsyncCommand AppearingCommand => SetCommandReentranceAllowAsync(() => AppearingCommand, async () =>
        {
            RaisePropertyChangedAll();

            if (!HasAppeared)
            {
                HasAppeared = true;

                await Task.WhenAll(OnAppearing(), InvokeOnPagePushed());
            }

            else
                await OnAppearing();


        });

        private AsyncLock _lockLoadingPage = new AsyncLock(1, 1);

        public virtual async Task OnAppearing()
        {
        }

        public IAsyncCommand LayoutChangedCommand => SetCommandReentranceAllowAsync(() => LayoutChangedCommand, async () =>
        {
        });

        private async Task InvokeOnPagePushed()
        {
            await OnPagePushed();
        }

        public virtual async Task OnPagePushed()
        {
        }

        public IAsyncCommand DisappearingCommand => SetCommandReentranceAllowAsync(() => DisappearingCommand, async () =>
        {
            await OnDisappearing();
        });
        public virtual async Task OnDisappearing()
        {
        }

        /// <summary>
        /// Public entry point for callers that pop the page; it forwards to the overridable
        /// OnPagePopped hook.
        /// </summary>
        public async Task InvokePagePopped()
        {
            await OnPagePopped();
        }
        public virtual async Task OnPagePopped()
        {
        }

        public virtual async Task OnTabPressed()
        {
        }

        /// <summary>
        /// Serializes the whole view model with Json.NET as indented text, so by default every
        /// public property is included.
        /// </summary>
        public virtual string Serialize()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public virtual async Task HandleSignals()
        {

        }

        protected CancellationTokenSource _cancellationTokenVM = new CancellationTokenSource();

        /// <summary>
        /// Static, so changing it sets the minimum popup time for every view model. With 750, a
        /// popup shown for a 200 ms task stays open about 550 ms longer.
        /// </summary>
        public static int TimeMinimumLengthLoadingMS = 750;
        private DateTime _timeLoadingCanDisappear = new DateTime();

        /// <summary>
        /// Shows the loading popup while the task runs, for at least TimeMinimumLengthLoadingMS;
        /// one loading run at a time per screen model.
        /// </summary>
        protected Task RunWithLoading(Task task)
        {
            // The deadline is set before ShowLoading, so the time spent showing the popup counts
            // toward the minimum. The finally block hides the popup even when the task faults, and
            // the exception then continues out of the lambda. Example: a task that finishes after
            // 1000 ms leaves remaining negative, so HideLoading runs at once.
            return _lockLoadingPage.LockAsync(async () =>
            {
                _timeLoadingCanDisappear = DateTime.Now.AddMilliseconds(TimeMinimumLengthLoadingMS);
                await Managers.ViewManager.Inst.ShowLoading();
                try
                {
                    await task;
                }
                finally
                {
                    var remaining = _timeLoadingCanDisappear - DateTime.Now;
                    if (remaining > TimeSpan.Zero)
                        await Task.Delay(remaining);
                    await Managers.ViewManager.Inst.HideLoading();
                }
            });
        }

        /// <summary>
        /// Awaits the task inside the loading run, then awaits it again only to read its result,
        /// which is ready by then.
        /// </summary>
        protected async Task<T> ResultWithLoading<T>(Task<T> task)
        {
            await RunWithLoading(task);
            return await task;
        }
    }
}
