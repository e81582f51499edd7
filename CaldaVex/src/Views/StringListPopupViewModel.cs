/*
 * Binds a list of plain strings to the shared popup list base.
 */
using System.Collections.Generic;

namespace CaldaVex.Views
{
    public class StringListPopupViewModel : MsgListPopupViewModel<string>
    {
        public StringListPopupViewModel(List<string> list) : base(list)
        {

        }
    }
}
