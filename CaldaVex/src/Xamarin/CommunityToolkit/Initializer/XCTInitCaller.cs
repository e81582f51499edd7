/*
 * Exposes one instance method that calls the toolkit's static XCT.Init.
 */
namespace Xamarin.CommunityToolkit.Initializer
{
#pragma warning disable RCS1102 // Make class static.

    internal sealed class XCTInitCaller
#pragma warning restore RCS1102 // Make class static.
    {
        public void CallInit()
        {
            Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
