// Stand-in for the ad SDK's rewarded video: every video plays to its end and pays its reward.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd ();

        public event EventHandler<Reward> OnAdRewarded;

        public void Show ()
        {
            OnAdRewarded?.Invoke (this, new Reward { Type = "ruby", Amount = 1 });
        }
    }
}
