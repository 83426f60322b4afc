/*
 * A grid cell whose letter can be revealed by activating the text object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cell : MonoBehaviour
{
	public Text letterText;

	public void ShowText ()
	{
		letterText.gameObject.SetActive (true);
	}
}
