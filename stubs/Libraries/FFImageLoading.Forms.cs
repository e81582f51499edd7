// Stand-in for FFImageLoading.Forms (CachedImage, FFImageLoading.Cache.CacheType and
// CachedImageRenderer.Init): a Xamarin.Forms view holding the image source and its display and
// cache settings; the text-mode device shows the source instead of painting pixels.
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Forms
{
    using FFImageLoading.Cache;

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(ImageSource), typeof(CachedImage));

        public static readonly BindableProperty AspectProperty = BindableProperty.Create(
            nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty CacheTypeProperty = BindableProperty.Create(
            nameof(CacheType), typeof(CacheType?), typeof(CachedImage));

        public static readonly BindableProperty FadeAnimationForCachedImagesProperty = BindableProperty.Create(
            nameof(FadeAnimationForCachedImages), typeof(bool?), typeof(CachedImage));

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }

        /// <summary>Where loaded images are cached; null = the loader's default.</summary>
        public CacheType? CacheType { get => (CacheType?)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }

        /// <summary>Whether images coming from the cache fade in too; null = the loader's default.</summary>
        public bool? FadeAnimationForCachedImages { get => (bool?)GetValue(FadeAnimationForCachedImagesProperty); set => SetValue(FadeAnimationForCachedImagesProperty, value); }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>Whether the fast renderer was asked for; null = the library default.</summary>
        public static bool? FastRendererEnabled { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            FastRendererEnabled = enableFastRenderer;
            IsInitialized = true;
        }
    }
}
