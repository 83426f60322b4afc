using UnityEngine;

/// <summary>
/// The player's progress in the levels, as stored in the preferences.
/// </summary>
public static class Prefs
{
	public static int unlockedWorld { get { return PlayerPrefs.GetInt ("unlocked_world"); } }

	public static int unlockedSubWorld { get { return PlayerPrefs.GetInt ("unlocked_sub_world"); } }

	public static int unlockedLevel { get { return PlayerPrefs.GetInt ("unlocked_level"); } }
}
