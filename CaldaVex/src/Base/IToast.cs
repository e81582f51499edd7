/*
 * Defines toast messages at four severity levels (error, plain message, success and warning), each
 * with a short or long display time.
 */
using System.Runtime.CompilerServices;

namespace CaldaVex.Base
{
    /// <summary>
    /// Display duration choice; every IToast method uses Short when no length is passed.
    /// </summary>
    public enum ToastLength
    {
        Short,
        Long
    }

    public interface IToast : IInjectionDevice
    {
	    void ShowToastError(string message, ToastLength toastLength = ToastLength.Short);
	    void ShowToastMessage(string message, ToastLength toastLength = ToastLength.Short);
	    void ShowToastSuccess(string message, ToastLength toastLength = ToastLength.Short);
	    void ShowToastWarning(string message, ToastLength toastLength = ToastLength.Short);
    }
}
