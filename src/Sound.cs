/*
 * A singleton effect player using PlayOneShot, so effects can overlap; clips are picked by enum
 * number from buttonClips and otherClips, whose order must match the enums.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
	public enum Button { Default }
	public enum Others { Match, NewWord, Win, Lose, ItemAppear }

	public static Sound instance;
	public AudioSource audioSource;
	public AudioClip[] buttonClips;
	public AudioClip[] otherClips;

	void Awake ()
	{
		instance = this;
	}

	public void PlayButton (Button type = Button.Default)
	{
		audioSource.PlayOneShot (buttonClips [(int)type]);
	}

	public void Play (Others type)
	{
		audioSource.PlayOneShot (otherClips [(int)type]);
	}
}
