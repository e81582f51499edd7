using CaldaVex.CallaTix;
using CaldaVex.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CaldaVex.Misc
{
    /// <summary>
    /// Shows an int's description from the enum type the mapping chooses for the target type.
    /// </summary>
    public partial class IntEnumConverter : ODConverterAbs
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives null; the boxed value must be an int.
            return value is null ? null : ((Enum)Enum.ToObject(CallaTix.InventoryLocationQueries.MenuItemLocationMap.GetMappingType((int)value, targetType), (int)value)).GetEnumDescription();
            
        }

    }
}
