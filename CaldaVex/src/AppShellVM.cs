/*
 * A view model with no commands, fields or setup of its own, so it behaves like ViewModelBase.
 */
using CaldaVex.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Threading.Tasks;

namespace CaldaVex
{
    public class AppShellVM : ViewModelBase
    { 
        #region COMMANDS

        #endregion

        #region METHODS

        /// <summary>
        /// The override only forwards to the base hook, so any appearing work in ViewModelBase
        /// still runs.
        /// </summary>
        public override Task OnAppearing()
        {
            return base.OnAppearing();
        }

        #endregion

        #region CONSTRUCTOR

        public AppShellVM()
        {
        }

        #endregion
    }
}
