/*
 * Shows a popup whose binding context is chosen by the runtime type of the list passed in, and
 * closes by popping the top popup with animation.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MsgListPopupPage : PopupPage
    {
        public MsgListPopupPage(object list)
        {
            InitializeComponent();

            // Only an exact List<string> or List<RowColorLogic> matches; any other object,
            // including null, leaves BindingContext as it was.
            if (list is List<string> strings)
                BindingContext = new StringListPopupViewModel(strings);
            if (list is List<RowColorLogic> rows)
                BindingContext = new RowColorPopupViewModel(rows);
        }
        void Close_Button_Clicked(object sender, EventArgs e)
        {
            // Passing true animates the close.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }

}
