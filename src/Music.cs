/*
 * A singleton background-music player that picks its clip from musicClips by the Type's number, so
 * the array order must match Main, Menu.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
	public enum Type { Main, Menu }

	public static Music instance;
	public AudioSource audioSource;
	public AudioClip[] musicClips;

	void Awake ()
	{
		instance = this;
	}

	/// <summary>
	/// Plays the clip last chosen again.
	/// </summary>
	public void Play ()
	{
		audioSource.Play ();
	}

	public void Play (Type type)
	{
		audioSource.clip = musicClips [(int)type];
		audioSource.Play ();
	}

	public void Stop ()
	{
		audioSource.Stop ();
	}
}
