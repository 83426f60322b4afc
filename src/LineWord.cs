/*
 * Lays out one answer word as a centred row of square cells cloned from the shared cell prefab.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of cells, one per letter of answer, whose letters stay hidden until ShowAnswer.
/// </summary>
public class LineWord : MonoBehaviour
{
	public string answer;
	public float cellSize;
	List<Cell> cells = new List<Cell> ();

	public void SetLineWidth ()
	{
		((RectTransform)transform).sizeDelta = new Vector2 (answer.Length * cellSize, cellSize);
	}

	public void Build ()
	{
		for (int i = 0; i < answer.Length; i++) {
			Cell cell = Instantiate (MonoUtils.instance.cell, transform);
			cell.gameObject.SetActive (true);
			cell.letterText.text = answer [i].ToString ();
			RectTransform rect = (RectTransform)cell.transform;
			rect.sizeDelta = new Vector2 (cellSize, cellSize);
			// This centres the row on x = 0: for a 4-letter answer and a cellSize of 50, the
			// offsets are (i − 1.5) × 50, which gives −75, −25, 25 and 75.
			rect.anchoredPosition = new Vector2 ((i - (answer.Length - 1) / 2f) * cellSize, 0);
			cells.Add (cell);
		}
	}

	public void ShowAnswer (bool isAnimation)
	{
		foreach (Cell cell in cells) {
			cell.ShowText ();
		}
	}
}
