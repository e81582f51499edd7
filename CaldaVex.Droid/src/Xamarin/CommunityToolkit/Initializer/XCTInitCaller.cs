/*
 * Calls the Xamarin Community Toolkit's Init helper through one instance method.
 */
using Android.App;
using Android.Runtime;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit() => global::Xamarin.CommunityToolkit.Helpers.XCT.Init();
    }
}
