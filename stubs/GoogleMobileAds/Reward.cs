// Stand-in for the ad SDK's reward of a rewarded video.
namespace GoogleMobileAds.Api
{
    public class Reward : System.EventArgs
    {
        public string Type;
        public double Amount;
    }
}
