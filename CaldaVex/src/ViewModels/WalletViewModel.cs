/*
 * Discounts is reloaded from the database on every appearance and after each delete or redeem.
 * Through its BindablePropertyLink, setting it also raises IsDiscountsEmpty. Both delete and
 * redeem remove the row, but redeem first asks the user to confirm.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CaldaVex.Base;
using CaldaVex.Core;
using CaldaVex.Managers;
using CaldaVex.Models;

namespace CaldaVex.ViewModels
{
    /// <summary>
    /// The discounts saved on this device, read from the local database.
    /// </summary>
    public class WalletViewModel : ViewModelBase
    {
        private readonly ISql _sql = new LocalDatabase();

        [BindablePropertyLink(nameof(IsDiscountsEmpty))]
        public List<Discount> Discounts
        {
            get => GetBindableProperty(() => Discounts, new List<Discount>());
            set => SetBindableProperty(() => Discounts, value);
        }

        /// <summary>
        /// This is computed on each read, and bindings refresh it because setting Discounts raises
        /// it.
        /// </summary>
        public bool IsDiscountsEmpty => Discounts.Count == 0;

        public IAsyncCommand RefreshData => SetCommandReentranceBlockAsync(() => RefreshData, LoadDiscounts);

        public IAsyncCommand<Discount> DeleteCommand => SetCommandReentranceBlockAsync(() => DeleteCommand, async (Discount discount) =>
        {
            await _sql.TryDelete(discount);
            await LoadDiscounts();
        });

        /// <summary>
        /// A redeemed discount is used up, so it leaves the wallet once the user confirms.
        /// </summary>
        public IAsyncCommand<Discount> RedeemCommand => SetCommandReentranceBlockAsync(() => RedeemCommand, async (Discount discount) =>
        {
            var isConfirmed = false;
            // The callback only sets a local flag. The discount is removed only if that callback
            // has run by the time ConfirmAction's task completes.
            await ViewManager.Inst.ConfirmAction($"Redeem {discount.Title}?", () => isConfirmed = true);
            if (!isConfirmed)
                return;

            await _sql.TryDelete(discount);
            await LoadDiscounts();
        });

        public override async Task OnAppearing()
        {
            await LoadDiscounts();
        }

        private async Task LoadDiscounts()
        {
            // A null result becomes an empty list, because a null Discounts would make
            // IsDiscountsEmpty throw.
            Discounts = (await _sql.TryGet<Discount>())?.ToList() ?? new List<Discount>();
            // IsBusy is cleared after every load, including the load run by RefreshData.
            IsBusy = false;
        }
    }
}
