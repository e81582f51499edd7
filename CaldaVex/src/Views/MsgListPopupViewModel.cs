/*
 * Holds a typed list of messages that a popup binds to, and the string and colored-row popups
 * build on it.
 */
using CaldaVex.Base;
using System.Collections.Generic;

namespace CaldaVex.Views
{
    public class MsgListPopupViewModel<T> : ViewModelBase
    {
        public List<T> ListMessages
        {
            get => GetBindableProperty(() => ListMessages, new List<T>());
            set => SetBindableProperty(() => ListMessages, value);
        }

        public MsgListPopupViewModel(List<T> list)
        {
            ListMessages = list;
        }
    }
    /// <summary>
    /// One popup row: the display text and its background color.
    /// </summary>
    public class RowColorLogic
    {
        public string Value { get; set; }
        public Xamarin.Forms.Color BackgroundColor { get; set; }
    }
}
