/*
 * Static wrappers over Unity PlayerPrefs that add booleans, stored as the ints 1 and 0.
 */
using UnityEngine;

public static class CPlayerPrefs
{
	public static bool HasKey (string key)
	{
		return PlayerPrefs.HasKey (key);
	}

	public static string GetString (string key, string defaultValue = "")
	{
		return PlayerPrefs.GetString (key, defaultValue);
	}

	public static void SetString (string key, string value)
	{
		PlayerPrefs.SetString (key, value);
	}

	public static bool GetBool (string key, bool defaultValue = false)
	{
		// Only a stored 1 reads as true, so any other stored int reads as false; a missing key
		// falls back to the default through the same 1/0 mapping.
		return PlayerPrefs.GetInt (key, defaultValue ? 1 : 0) == 1;
	}

	public static void SetBool (string key, bool value)
	{
		PlayerPrefs.SetInt (key, value ? 1 : 0);
	}
}
