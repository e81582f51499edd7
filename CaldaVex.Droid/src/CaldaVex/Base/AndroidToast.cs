/*
 * Shows styled toasts for IToast and is registered as a Xamarin.Forms dependency. Each public
 * method picks a background color, always with white text, and passes it to ShowMessage.
 * ShowMessage inflates the custom_toast layout, colors its text and card, and shows it at the
 * bottom of the screen.
 */
using AndroidX.CardView.Widget;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Application = Android.App.Application;
using CaldaVex.Base;
using CaldaVex.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidToast))]
namespace CaldaVex.Base
{
    public class AndroidToast : IToast
    {
        #region Constants
        #endregion

        #region Events
        #endregion

        #region Public Properties
        #endregion

        #region Private Properties
        /// <summary>
        /// Static, so it is shared by all instances and a new toast cancels the one still on screen
        /// instead of queuing behind it.
        /// </summary>
        private static Toast _instance;
        #endregion

        #region Construction and Destruction
        public void ShowToastError(string message, ToastLength toastLength = ToastLength.Short)
        {
            ShowMessage(message, "#9f333c", "#ffffff", toastLength);
        }

        public void ShowToastMessage(string message, ToastLength toastLength = ToastLength.Short)
        {
            ShowMessage(message, "#000000", "#ffffff", toastLength);
        }

        public void ShowToastSuccess(string message, ToastLength toastLength = ToastLength.Short)
        {
            ShowMessage(message, "#70B771", "#ffffff", toastLength);
        }

        public void ShowToastWarning(string message, ToastLength toastLength = ToastLength.Short)
        {
            ShowMessage(message, "#faaa1d", "#ffffff", toastLength);
        }

        private void ShowMessage(string message,string backgroundHexColor = null, string textHexColor= null, ToastLength toastLength = ToastLength.Short)
        {
            // Maps the app's ToastLength to Android's; any value other than Short becomes Long.
            var length = toastLength == ToastLength.Short ? global::Android.Widget.ToastLength.Short : global::Android.Widget.ToastLength.Long;

            _instance?.Cancel();

            var layout = (LayoutInflater)Application.Context.GetSystemService(global::Android.Content.Context.LayoutInflaterService);
            // Inflated without a parent. If the text or cardview view is not found, the
            // null-conditional calls skip setting it.
            var layoutView = layout.Inflate(Resource.Layout.custom_toast, null);
            var textView = (TextView)layoutView.FindViewById(Resource.Id.text);
            textView?.SetText(message, TextView.BufferType.Normal);
            if (!string.IsNullOrEmpty(textHexColor))
                textView?.SetTextColor(Color.ParseColor(textHexColor));

            ((CardView)layoutView.FindViewById(Resource.Id.cardview))?.SetCardBackgroundColor(Color.ParseColor(backgroundHexColor));
            // MakeText creates the toast with the message and length; its default view is then
            // replaced by the inflated layout.
            _instance = Toast.MakeText(Application.Context, message, length);
            _instance.View = layoutView;
            _instance.SetGravity(GravityFlags.Bottom, 0, 0);
            _instance.Duration = length;
            _instance.Show();
        }
        #endregion

        #region Public Methods
        #endregion

        #region Private Methods
        #endregion
    }
}
