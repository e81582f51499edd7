/*
 * Binds a list of colored rows to the shared popup list base.
 */
using System.Collections.Generic;

namespace CaldaVex.Views
{
    public class RowColorPopupViewModel : MsgListPopupViewModel<RowColorLogic>
    {
        public RowColorPopupViewModel(List<RowColorLogic> list) : base(list)
        {

        }
    }
}
