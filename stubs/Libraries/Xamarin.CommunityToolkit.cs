// Stand-in for Xamarin.CommunityToolkit: only XCT.Init(), which the app calls from both of its
// assemblies so that the toolkit is loaded before any page is built.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}
