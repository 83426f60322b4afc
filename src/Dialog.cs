using UnityEngine;

/// <summary>
/// A dialog made from its prefab by DialogController; closing it destroys it.
/// </summary>
public class Dialog : MonoBehaviour
{
	public virtual void Show ()
	{
		gameObject.SetActive (true);
	}

	public virtual void Close ()
	{
		DialogController.instance.OnDialogClosed (this);
		Destroy (gameObject);
	}
}
