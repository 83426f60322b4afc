/*
 * A button handler that shows the shared Google Mobile Ads rewarded video.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class RewardedButton : MonoBehaviour
{
	public void OnClick ()
	{
		RewardBasedVideoAd.Instance.Show ();
	}
}
