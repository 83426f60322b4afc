// Stand-in for the ad SDK's full-screen ad: nothing shows; it counts the requests.
namespace GoogleMobileAds.Api
{
    public static class InterstitialAd
    {
        public static int Shown { get; private set; }

        public static void Show ()
        {
            Shown++;
        }
    }
}
