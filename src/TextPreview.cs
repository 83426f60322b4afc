using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the word being picked on the pan, then its verdict as a colour, and fades out.
/// </summary>
public class TextPreview : MonoBehaviour
{
	public Text text;
	public Color validColor = new Color (0.2f, 0.8f, 0.2f);
	public Color wrongColor = Color.red;
	public Color existColor = Color.yellow;
	public Color answerColor = new Color (0.3f, 0.6f, 1f);
	string word = string.Empty;

	public string GetText ()
	{
		return word;
	}

	public void SetText (string value)
	{
		// Stopping coroutines cancels a fade in progress, so an earlier fade cannot blank the new
		// word.
		StopAllCoroutines ();
		word = value;
		text.text = value;
		text.color = Color.white;
	}

	public void SetValidColor ()
	{
		text.color = validColor;
	}

	public void SetWrongColor ()
	{
		text.color = wrongColor;
	}

	public void SetExistColor ()
	{
		text.color = existColor;
	}

	public void SetAnswerColor ()
	{
		text.color = answerColor;
	}

	/// <summary>
	/// Only the displayed text changes; word keeps the picked letters for GetText.
	/// </summary>
	public void SetWrongText (string message)
	{
		text.text = message;
		text.color = wrongColor;
	}

	public void FadeOut ()
	{
		StartCoroutine (Fade ());
	}

	IEnumerator Fade ()
	{
		yield return new WaitForSeconds (0.5f);
		// After a 0.5 s hold, alpha drops by 0.2 every 0.05 s from 1 toward 0, and then the word
		// is cleared; the colour stays transparent until SetText resets it to opaque white.
		for (float a = 1; a > 0; a -= 0.2f) {
			text.color = new Color (text.color.r, text.color.g, text.color.b, a);
			yield return new WaitForSeconds (0.05f);
		}
		word = string.Empty;
		text.text = string.Empty;
	}
}
