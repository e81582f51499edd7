/*
 * Builds the app's flyout menu from the location list plus a fixed set of pages, and handles a
 * QR-scan menu action that submits raffle entries. The constructor fills the menu once; each
 * location gets a flyout item whose route is its GUID, which OpenLocation later matches to switch
 * the current item. A scan goes from ScanCode_Clicked to TryGetScanResult for camera permission
 * and the scan, then through TryVerifyRaffleEntry and TryProcessRaffleScan for each raffle id.
 * Each posted entry carries the persisted user name, email and phone. ShowDeviceId shows the
 * device identifier as text and as a QR code in a popup.
 */
using CaldaVex.Base;
using CaldaVex.Behaviors;
using CaldaVex.Extensions;
using CaldaVex.Models;
using CaldaVex.Managers;
using CaldaVex.Permisions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.ObjectModel;
using CaldaVex.Views;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using ZXing.Net.Mobile.Forms;
using ZXing;
using CaldaVex.CallaTix;

namespace CaldaVex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppShell : Shell
	{
		public ObservableCollection<LocationInfo> Locations { get; set; }
		public AppShell()
		{
			InitializeComponent();
			BindingContext = new AppShellVM();
			// Runs after InitializeComponent so the XAML-defined shell content exists before menu
			// items are appended to it.
			RefreshLocationsFillMenu();
		}

		public void RefreshLocationsFillMenu()
		{
			// Takes a fresh snapshot of the location list, so locations appear first in the menu,
			// in list order, ahead of the fixed pages.
			Locations = new ObservableCollection<LocationInfo>(Injection.Resolve<ILocationData>().GetLocationList());

			Locations.ToList().ForEach(x =>
			{
				// The route is the bare GUID, which is the value OpenLocation compares against.
				_shellCore.Items.Add(new FlyoutItem { Title = x.AppDisplayName, Icon = x.DarkLogoFileName, Route = x.GUID });
				// The "Location:" prefix keeps the content route distinct from its parent item's
				// GUID route.
				_shellCore.Items.Last().Items.Add(new ShellContent { Route = "Location:" + x.GUID, Content = new AboutPage(x) });
			});

			// Each fixed entry adds a FlyoutItem and then fills Items.Last(), so each pair of
			// lines must stay adjacent and in this order.
			_shellCore.Items.Add(new FlyoutItem { Title = "Wallet", Icon = "wallet_icon.png" });
			_shellCore.Items.Last().Items.Add(new ShellContent { Route = "WalletPage", Content = new WalletPage() });

			_shellCore.Items.Add(new FlyoutItem { Title = "Vendors & Products", Icon = "inventory.png" });
			_shellCore.Items.Last().Items.Add(new ShellContent { Route = "VendorsList", Content = new VendorListPage() });

			_shellCore.Items.Add(new FlyoutItem { Title = "Raffle Entries", Icon = "receipt_icon.png" });
			_shellCore.Items.Last().Items.Add(new ShellContent { Route = "RaffleEntriesPage", Content = new RaffleEntriesPage() });

			// Visibility is read from IsVendor only when the menu is filled, so a later change
			// shows up only after another fill.
			_shellCore.Items.Add(new FlyoutItem { Title = "Vendor", Icon = "icon_vendor.png", IsVisible = PersistentProperties.IsVendor });
			_shellCore.Items.Last().Items.Add(new ShellContent { Route = "VendorPage", Content = new VendorPage(), IsVisible = PersistentProperties.IsVendor });
			// A MenuItem runs its Clicked handler instead of navigating to a page.
			var scanQr = new MenuItem() { Text = "Scan Code (10k Raffle)", IconImageSource = "qr_code_icon.png" };
			scanQr.Clicked += ScanCode_Clicked;
			_shellCore.Items.Add(scanQr);
			_shellCore.Items.Add(new FlyoutItem { Title = "Settings", Icon = "settings_icon.png" });
			_shellCore.Items.Last().Items.Add(new ShellContent { Route = "SettingsPage", Content = new SettingsPage() });
		}

		public async Task ShowDeviceId()
		{
			var deviceId = Injection.Resolve<IDeviceInfo>().GetUniqueIdentifier();
			var barcode = new ZXingBarcodeImageView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BarcodeFormat = BarcodeFormat.QR_CODE,
				BarcodeOptions = { Width = 500, Height = 500 },
				WidthRequest = 500,
				HeightRequest = 500,
				BarcodeValue = deviceId
			};
			var stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White
			};
			var button = new Button
			{
				Text = "Close",
				BackgroundColor = Color.Red
			};
			// PopAsync removes the topmost popup, which is the one pushed below, with animation.
			button.Clicked += (a, b) =>
			{
				PopupNavigation.Instance.PopAsync(true);
			};
			stackLayout.Children.Add(new Label()
			{
				Text = deviceId
			});
			stackLayout.Children.Add(barcode);
			stackLayout.Children.Add(button);
			await PopupNavigation.Instance.PushAsync(new PopupPage() { Content = stackLayout });
		}

		public void OpenLocation(LocationInfo store)
		{
			if (store == null)
				return;
			// A store whose GUID matches no item's route makes FirstOrDefault yield null, and that
			// is assigned.
			CurrentItem = Items.FirstOrDefault(x => x.Route == store.GUID);
		}

		private void ScanCode_Clicked(object sender, EventArgs e)
		{
			// Work runs detached from the click; exceptions raised inside the try become the error
			// toast.
			TaskEx.FireAndForget(async () =>
			{
				try
				{
					var result = await TryGetScanResult();
					if (result != null)
					{
						// For example, "RaffleId:12:34" splits into three parts. The action is
						// matched case-insensitively, and ids 12 and 34 are each submitted. Text
						// with no colon gives one part and is ignored.
						var values = result.Text.Split(':');
						if (values.Length > 1)
						{
							var action = values[0];
							switch (action.ToLower())
							{
								case "raffleid":

									// Check Username
									if (PersistentProperties.UserName.IsNullOrEmpty())
                                    {
										// Missing contact details are prompted in the order name,
										// email, phone before any entry is posted, so the entries
										// carry them.
										await ViewManager.Inst.GetUserEntry("Please enter your name.", async (nameValue) =>
										{
											PersistentProperties.UserName = nameValue;
										});
									}

									// Check Email
									if (PersistentProperties.UserEmail.IsNullOrEmpty())
									{
										await ViewManager.Inst.GetUserEntry("Please enter either your email.", async (contactValue) =>
										{
											PersistentProperties.UserEmail = contactValue;
										});
									}

									// Check Phone
									if (PersistentProperties.UserPhone.IsNullOrEmpty())
									{
										await ViewManager.Inst.GetUserEntry("Please enter either your phone number.", async (contactValue) =>
										{
											PersistentProperties.UserPhone = contactValue;
										});
									}

									// Counts entries the API accepted. If 12 succeeds and 34 does
									// not, the toast reads "You've entered 1 raffles!".
									var validCount = 0;
									for(int i = 1; i < values.Length; i++)
                                    {
										validCount += await TryVerifyRaffleEntry(values[i]) ? 1 : 0;
                                    }

									// Zero successes shows the once-a-day message whatever the
									// cause, including ids that failed to parse.
									if(validCount > 0)
										Injection.Resolve<IToast>().ShowToastSuccess($"You've entered {validCount} raffles!", ToastLength.Long);
									else
										Injection.Resolve<IToast>().ShowToastError($"You can only enter a raffle once a day...", ToastLength.Long);

									break;

								default:
									break;
							}
						}
					}
					
				}
				catch (Exception)
				{
					Injection.Resolve<IToast>().ShowToastError($"Error processing QR code...", ToastLength.Long);
				}
			});
		}
		
		private async Task<Result> TryGetScanResult()
		{
			var status = await PermissionCore.Inst.CheckStatusAsync<Permissions.Camera>();

			// When permission is not granted, the alert is shown before the system request is
			// made.
			if (status != PermissionStatus.Granted)
			{
				await DisplayAlert("Permission needed", "Camera permission is needed for this feature", "Ok");

				var request = await PermissionCore.Inst.RequestAsync<Permissions.Camera>();

				// A refusal returns null, which the caller treats as nothing to process.
				if (request != PermissionStatus.Granted)
					return null;
			}

			MobileBarcodeScanner scanner = new MobileBarcodeScanner();
			var scanResult = await scanner.Scan();

			// A null scan result gets a toast here and is still returned as null.
			if (scanResult == null)
				Injection.Resolve<IToast>().ShowToastError($"Error scanning QR code...", ToastLength.Short);

			return scanResult;
		}

		private async Task<bool> TryVerifyRaffleEntry(string value)
		{
			return await TryProcessRaffleScan(value);
		}

		private async Task<bool> TryProcessRaffleScan(string value)
		{
			RaffleEntry raffleResult = null;
			// A non-numeric id is not posted and counts as a failure.
			if(int.TryParse(value, out int raffleId))
            {
				var locations = Injection.Resolve<ILocationData>().GetLocationList();
				// Every entry is posted against the first location in the list.
				var location = locations[0];
				var deviceId = Injection.Resolve<IDeviceInfo>().GetUniqueIdentifier();

				raffleResult = await CaldaVexApi.PostRaffleEntry(location.GUID, new RaffleEntry { DeviceId = deviceId, RaffleId = raffleId, LocationId = location.InventoryLocationNum, ContactName = PersistentProperties.UserName, PhoneNumber = PersistentProperties.UserPhone, Email = PersistentProperties.UserEmail });
			}
			// Success means the API call returned a non-null entry.
			return raffleResult != null;
		}

		private void Button_Clicked(object sender, EventArgs e)
		{
			try
			{
				// Opens the raffle terms page through the platform launcher.
				Launcher.TryOpenAsync(@"https://www.raffle-terms.example/10k-giveaway");
			}
			catch (Exception ex)
			{
				Injection.Resolve<IToast>().ShowToastError($"Error: {ex.Message}", ToastLength.Short);
			}
		}
	}
}
