/*
 * A singleton toast that shows a message and hides its panel after a delay; a new message cancels
 * the pending hide, so the latest message gets its full time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
	public static Toast instance;
	public GameObject panel;
	public Text messageText;

	void Awake ()
	{
		instance = this;
		panel.SetActive (false);
	}

	public void ShowMessage (string msg, float time = 1.5f)
	{
		messageText.text = msg;
		panel.SetActive (true);
		StopAllCoroutines ();
		StartCoroutine (Hide (time));
	}

	IEnumerator Hide (float time)
	{
		yield return new WaitForSeconds (time);
		panel.SetActive (false);
	}
}
