using System;
using GoogleMobileAds.Api;

/// <summary>
/// Pays a finished rewarded video: the custom handler when one is set, else the custom amount in rubies.
/// </summary>
public class RewardedVideoCallBack
{
	public static RewardedVideoCallBack Instance { get; } = new RewardedVideoCallBack ();
	int amount;
	EventHandler<Reward> handler;

	RewardedVideoCallBack ()
	{
		RewardBasedVideoAd.Instance.OnAdRewarded += OnRewarded;
	}

	public void SetCustomReward (int amount, EventHandler<Reward> handler)
	{
		this.amount = amount;
		this.handler = handler;
	}

	void OnRewarded (object sender, Reward reward)
	{
		if (handler != null) {
			handler (sender, reward);
		} else {
			CurrencyController.CreditBalance (amount);
		}
	}
}
