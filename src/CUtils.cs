using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public static class CUtils
{
	public static void LoadScene (string sceneName, bool useScreenFader = false)
	{
		SceneManager.LoadScene (sceneName);
	}

	public static void CloseBannerAd ()
	{
		BannerView.Hide ();
	}

	public static void ShowInterstitialAd ()
	{
		InterstitialAd.Show ();
	}

	/// <summary>
	/// Seconds since SetActionTime was last called for the action; an action never done counts from 1970.
	/// </summary>
	public static double GetActionDeltaTime (string action)
	{
		return Now () - double.Parse (PlayerPrefs.GetString ("action_" + action, "0"), CultureInfo.InvariantCulture);
	}

	public static void SetActionTime (string action)
	{
		PlayerPrefs.SetString ("action_" + action, Now ().ToString (CultureInfo.InvariantCulture));
	}

	static double Now ()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds () / 1000.0;
	}

	/// <summary>
	/// The midpoint of a and b moved sideways by offset times their distance, so a path through it bends.
	/// </summary>
	public static Vector3 GetMiddlePoint (Vector3 a, Vector3 b, float offset)
	{
		Vector3 d = b - a;
		return (a + b) / 2 + new Vector3 (-d.y, d.x, 0) * offset;
	}

	public static void SetColorAlpha (this Image image, float alpha)
	{
		Color c = image.color;
		c.a = alpha;
		image.color = c;
	}

	public static void SetLocalZ (this Transform transform, float z)
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3 (p.x, p.y, z);
	}
}
