/*
 * Reads and writes one integer balance under a single PlayerPrefs key, and a missing key counts as
 * 0.
 */
using UnityEngine;

/// <summary>
/// The player's rubies, kept in the preferences.
/// </summary>
public static class CurrencyController
{
	const string KEY = "ruby_balance";

	public static int GetBalance ()
	{
		return PlayerPrefs.GetInt (KEY, 0);
	}

	public static void SetBalance (int value)
	{
		PlayerPrefs.SetInt (KEY, value);
	}

	public static void CreditBalance (int value)
	{
		SetBalance (GetBalance () + value);
	}

	public static void DebitBalance (int value)
	{
		SetBalance (GetBalance () - value);
	}

	/// <summary>
	/// Tells whether the key was ever stored, which is not the same as a non-zero balance: after
	/// SetBalance(0) this returns true.
	/// </summary>
	public static bool HasRuby ()
	{
		return PlayerPrefs.HasKey (KEY);
	}
}
