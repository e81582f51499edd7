/*
 * Raffle entry linked by id to a raffle, a location and a device. Only Raffle and Location go
 * through ExtendedBindableObject's GetBindableProperty and SetBindableProperty. The other
 * properties are plain auto-properties and raise no change events of their own.
 */
using CaldaVex.Base;
using System;

namespace CaldaVex.Models
{
    public class RaffleEntry :Base.ExtendedBindableObject
    {
        public long RaffleEntryNum { get; set; }
        public long RaffleId { get; set; }
        public long LocationId { get; set; }
        public string DeviceId { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public bool IsWinner { get; set; }
        public string ContactName { get; set; }
        public DateTime DateEdited { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Every read builds a new Raffle to pass as the default argument, even when a value is
        /// already held.
        /// </summary>
        public Raffle Raffle { get { return GetBindableProperty(() => Raffle, new Raffle()); } set { SetBindableProperty(() => Raffle, value); } }
        public Location Location { get { return GetBindableProperty(() => Location, new Location()); } set { SetBindableProperty(() => Location, value); } }
    }
}
