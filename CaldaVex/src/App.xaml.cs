using System;
using CaldaVex.Base;
using CaldaVex.Core;
using CaldaVex.Extensions;
using CaldaVex.Location;
using CaldaVex.Models;
using CaldaVex.PushNotifications;
using CaldaVex.Views;
using WelleZa;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// True between OnSleep and OnResume (or the next start), so background loops can pause.
        /// </summary>
        public static bool IsSleep { get; private set; }

        public App()
        {
            InitializeComponent();

            ExceptionCore.SubmitUnhandledException = (ex, doNavigateUserToErrorPage) =>
            {
                Console.WriteLine(ex.GetExceptionText());
                if (doNavigateUserToErrorPage)
                    Device.BeginInvokeOnMainThread(() => MainPage = new ExceptionPage(ex));
            };

            // A pushed discount is kept in the wallet's database.
            PushManager.RegisterHandlerAndHandleQueue(push =>
            {
                if (push is PushQueueItem item)
                {
                    TaskEx.FireAndForget(() => new LocalDatabase().Save(new Discount
                    {
                        Title = item.Title,
                        Description = item.Description,
                        Guid = item.Guid,
                        Value = item.Value,
                        DateTimeProcessed = item.DateTimeProcessed,
                        DateTimeExpired = item.DateTimeExpired
                    }));
                }
            });
        }

        /// <summary>
        /// The stores are fetched before the shell builds its menu from them; a user outside
        /// Oregon, or whose position is unknown, gets the invalid location page instead.
        /// </summary>
        protected override async void OnStart()
        {
            IsSleep = false;
            await BelriTorData.FillLocations();

            var isInOregon = await LocationCore.Inst.IsUserInOregon(OregonLocations.ListZipCodes);
            Device.BeginInvokeOnMainThread(() => MainPage = isInOregon ? new AppShell() : new AppShellInvalidLocation());
        }

        protected override void OnSleep()
        {
            IsSleep = true;
        }

        protected override void OnResume()
        {
            IsSleep = false;
        }
    }
}
