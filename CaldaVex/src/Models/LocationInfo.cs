/*
 * Describes a store location: contact and address strings, coordinates, link URLs, and logo image
 * names chosen from its name. Defaults are empty strings and zero coordinates, so the derived
 * address strings and Position work right after construction. GUID, AppDisplayName and the URL
 * properties start null, apart from Website when it is passed to the constructor. ToString returns
 * Name, so anything that displays the object through ToString shows the name.
 */
using CaldaVex.CallaTix;
using CaldaVex.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CaldaVex.Models
{
    public class LocationInfo
    {
        public string Name { get; set; } = "";
        public string Email { get; set; } = "";
        public string Phone { get; set; } = "";
        public string StreetAddress { get; set; } = "";
        public string City { get; set; } = "";
        public string State { get; set; } = "";
        public string Zip { get; set; } = "";
        public double Latitude { get; set; } = 0.0;
        public double Longitude { get; set; } = 0.0;
        public string Tag { get; set; } = "";
        /// <summary>
        /// Starts as an empty list, so it can be iterated without a null check unless it is
        /// replaced with null.
        /// </summary>
        public List<LocationBlock> LocationBlocks { get; set; } = new List<LocationBlock>();

        public long InventoryLocationNum { get; set; }
        public string AppDisplayName { get; set; }
        public string Website { get; set; }
        public string GUID { get; set; }
        public string LeaflyUrl { get; set; }
        public string InstagramUrl { get; set; }
        public string FacebookUrl { get; set; }
        public string DutchieUrl { get; set; }
        /// <summary>
        /// Maps the lowercased Name to a bundled image name, and unknown names fall back to the
        /// mcminnville image. The three logo properties list the same six names, so a new location
        /// has to be added to all three.
        /// </summary>
        public string LogoFileName{
            get{
                // ToLower uses the current culture. A null Name throws here, but the initializer
                // and the constructor both set Name to "" unless null is passed in.
                switch (Name.ToLower())
                {
                    case "mcminnville":
                        return "mcminnville_logo.png";
                        
                    case "astoria":
                        return "astoria_logo.png";
                        
                    case "greeley":
                        return "greely_logo.png";
                        
                    case "lincoln city":
                        return "lincoln_city_logo.png";
                        
                    case "veneta":
                        return "veneta_logo_white.png";
                        
                    case "multnomah":
                        return "multinomah_racoon_white.png";                        
                }
                return "mcminnville_logo.png";
            }
        }

        /// <summary>
        /// Dark variant, with the same names and fallback as LogoFileName.
        /// </summary>
        public string DarkLogoFileName
        {
            get
            {
                switch (Name.ToLower())
                {
                    case "mcminnville":
                        return "mcminnville_dark_logo.png";

                    case "astoria":
                        return "astoria_dark_logo.png";

                    case "greeley":
                        return "greely_dark_logo.png";

                    case "lincoln city":
                        return "lincoln_city_dark_logo.png";

                    case "veneta":
                        return "veneta_logo_dark.png";

                    case "multnomah":
                        return "multinomah_racoon_black.png";
                }
                return "mcminnville_dark_logo.png";
            }
        }

        /// <summary>
        /// Green variant, with the same names and fallback as LogoFileName.
        /// </summary>
        public string AltLogoFileName
        {
            get
            {
                switch (Name.ToLower())
                {
                    case "mcminnville":
                        return "mcminnville_green_logo.png";

                    case "astoria":
                        return "astoria_green_logo.png";

                    case "greeley":
                        return "greely_green_logo.png";

                    case "lincoln city":
                        return "lincoln_city_green_logo.png";

                    case "veneta":
                        return "veneta_logo_green.png";

                    case "multnomah":
                        return "multinomah_racoon_green.png";
                }
                return "mcminnville_green_logo.png";
            }
        }

        /// <summary>
        /// Built fresh from Latitude and Longitude on each read; the defaults give 0,0.
        /// </summary>
        public Position Position
        {
            get { return new Position(Latitude, Longitude); }
        }

        public string CityStateZip {
            // For example, City "Veneta", State "OR" and Zip "12345" give "Veneta, OR 12345";
            // empty parts still leave the comma and spaces in place.
            get { return City + ", " + State + " " + Zip; }
        }
        public string FullAddress {
            // The same as CityStateZip, with StreetAddress and a comma in front.
            get { return StreetAddress + ", " + City + ", " + State + " " + Zip; }
        }

        /// <summary>
        /// False when Phone is null or empty, as decided by the IsNullOrEmpty extension.
        /// </summary>
        public bool HasPhone => !Phone.IsNullOrEmpty();

        /// <summary>
        /// The parameter order puts state before streetAddress, so positional callers must follow
        /// it. InventoryLocationNum, AppDisplayName, GUID and the URL properties other than Website
        /// are not set here.
        /// </summary>
        public LocationInfo(string name = "", string email = "", string phone = "", string state = "", string streetAddress = "", string city = "", string zip = "",  double latitude = 0.0, double longitude=0.0, string tag = "", string webSite = "")
        {
            Name = name;
            Email = email;
            Phone = phone;
            State = state;
            StreetAddress = streetAddress;
            City = city;
            Zip = zip;
            Latitude = latitude;
            Longitude = longitude;
            Tag = tag;
            Website = webSite;
        }
        public override string ToString() => Name;

    }

}
