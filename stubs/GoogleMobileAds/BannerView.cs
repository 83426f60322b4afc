// Stand-in for the ad SDK's banner: nothing shows; it records whether it was hidden.
namespace GoogleMobileAds.Api
{
    public static class BannerView
    {
        public static bool Hidden { get; private set; }

        public static void Hide ()
        {
            Hidden = true;
        }
    }
}
