/*
 * The constructor fills the store's details and blocks from the given LocationInfo, and the other
 * stores from the registered ILocationData. The commands read LocationInfo only when they run.
 * Each command blocks reentrance, so a double tap starts one navigation, launch or dial.
 */
using System.Collections.Generic;
using System.Linq;
using CaldaVex.Base;
using CaldaVex.CallaTix;
using CaldaVex.Location;
using CaldaVex.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaldaVex.ViewModels
{
    /// <summary>
    /// One store's page: its details and blocks, shortcuts to the other stores, and the buttons
    /// that open directions, the website, the phone and the store's social pages.
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        public LocationInfo LocationInfo
        {
            get => GetBindableProperty(() => LocationInfo);
            set => SetBindableProperty(() => LocationInfo, value);
        }

        public List<LocationBlock> Blocks
        {
            get => GetBindableProperty(() => Blocks, new List<LocationBlock>());
            set => SetBindableProperty(() => Blocks, value);
        }

        public List<LocationInfo> OtherLocations
        {
            get => GetBindableProperty(() => OtherLocations, new List<LocationInfo>());
            set => SetBindableProperty(() => OtherLocations, value);
        }

        /// <summary>
        /// The lambda passed here is kept only on the first read of the property; later reads
        /// return the cached command.
        /// </summary>
        public IAsyncCommand NavigateToLocation => SetCommandReentranceBlockAsync(() => NavigateToLocation, () => LocationCore.Inst.TryNavigateToLocationAsync(LocationInfo));

        public IAsyncCommand OpenWebCommand => SetCommandReentranceBlockAsync(() => OpenWebCommand, () => Launcher.OpenAsync(LocationInfo.Website));

        /// <summary>
        /// PhoneDialer.Open is synchronous. The async lambda only adapts it to Func&lt;Task&gt;, so
        /// its exceptions surface through the returned task.
        /// </summary>
        public IAsyncCommand DialLocationPhone => SetCommandReentranceBlockAsync(() => DialLocationPhone, async () => PhoneDialer.Open(LocationInfo.Phone));

        public IAsyncCommand LoadInstagram => SetCommandReentranceBlockAsync(() => LoadInstagram, () => Launcher.OpenAsync(LocationInfo.InstagramUrl));

        public IAsyncCommand LoadLeafly => SetCommandReentranceBlockAsync(() => LoadLeafly, () => Launcher.OpenAsync(LocationInfo.LeaflyUrl));

        public IAsyncCommand LoadDutchie => SetCommandReentranceBlockAsync(() => LoadDutchie, () => Launcher.OpenAsync(LocationInfo.DutchieUrl));

        /// <summary>
        /// When Shell.Current is not an AppShell, the ?. skips the call and the command finishes
        /// without doing anything.
        /// </summary>
        public IAsyncCommand<LocationInfo> OpenStoreLocation => SetCommandReentranceBlockAsync(() => OpenStoreLocation, async (LocationInfo store) => (Shell.Current as AppShell)?.OpenLocation(store));

        public AboutViewModel(LocationInfo info)
        {
            LocationInfo = info;
            Blocks = info.LocationBlocks;
            // Stores are told apart by GUID, so the store on this page is left out of the
            // shortcuts. ILocationData must be registered before this view model is built.
            OtherLocations = Injection.Resolve<ILocationData>().GetLocationList().Where(x => x.GUID != info.GUID).ToList();
        }
    }
}
