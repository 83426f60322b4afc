using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The letters in a circle: tapping letters spells a word in the preview, and releasing sends it to the
/// game mode's controller.
/// </summary>
public class Pan : MonoBehaviour
{
	public static Pan instance;
	public TextPreview textPreview;
	public float radius = 150;
	public Color selectedColor = Color.yellow;
	List<GameObject> letters = new List<GameObject> ();
	List<int> selected = new List<int> ();

	void Awake ()
	{
		instance = this;
	}

	public void Load (string word)
	{
		foreach (GameObject go in letters) {
			Destroy (go);
		}
		letters.Clear ();
		selected.Clear ();
		for (int i = 0; i < word.Length; i++) {
			GameObject go = Instantiate (MonoUtils.instance.letter, transform);
			go.SetActive (true);
			go.GetComponentInChildren<Text> ().text = word [i].ToString ();
			// Each listener keeps its own letter index.
			int index = i;
			go.GetComponent<Button> ().onClick.AddListener (() => OnLetterDown (index));
			// Letters go round the circle clockwise from the top.
			float angle = (90 - 360f * i / word.Length) * Mathf.Deg2Rad;
			((RectTransform)go.transform).anchoredPosition = new Vector2 (Mathf.Cos (angle), Mathf.Sin (angle)) * radius;
			letters.Add (go);
		}
	}

	/// <summary>
	/// Deals the letters out again to random places on the circle.
	/// </summary>
	public void Shuffle ()
	{
		for (int i = 0; i < letters.Count; i++) {
			Text a = letters [i].GetComponentInChildren<Text> ();
			Text b = letters [Random.Range (0, letters.Count)].GetComponentInChildren<Text> ();
			string tmp = a.text;
			a.text = b.text;
			b.text = tmp;
		}
	}

	public void OnLetterDown (int index)
	{
		if (selected.Contains (index)) {
			return;
		}
		selected.Add (index);
		letters [index].GetComponent<Image> ().color = selectedColor;
		string word = string.Empty;
		foreach (int i in selected) {
			word += letters [i].GetComponentInChildren<Text> ().text;
		}
		textPreview.SetText (word);
	}

	public void OnPointerUp ()
	{
		if (selected.Count == 0) {
			return;
		}
		foreach (int i in selected) {
			letters [i].GetComponent<Image> ().color = Color.white;
		}
		selected.Clear ();
		if (GameState.gameMode == GameMode.Challenge) {
			DailyChallengeController.Instance.CheckAnswer (textPreview);
		} else if (GameState.gameMode == GameMode.Online) {
			MultiplayerController.Instance.CheckAnswer (textPreview);
		}
	}
}
