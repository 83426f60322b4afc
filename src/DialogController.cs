/*
 * A scene singleton that instantiates a dialog prefab by using the DialogType's number as an index
 * into baseDialogs, and keeps the newest one as current. Every Show method goes through Create,
 * which may close the current dialog first; the method then sets data specific to the dialog type
 * before calling Show. Dialogs report back through OnDialogClosed so that current is cleared when
 * they close.
 */
using UnityEngine;

/// <summary>
/// Shows one dialog at a time from the prefabs, indexed by DialogType; a dialog belongs to the scene it is shown in.
/// </summary>
public class DialogController : MonoBehaviour
{
	public static DialogController instance;
	public Dialog[] baseDialogs;
	Dialog current;

	void Awake ()
	{
		instance = this;
	}

	/// <summary>
	/// The cast to T throws InvalidCastException if the prefab at that index is not a T, so
	/// baseDialogs must follow the DialogType order.
	/// </summary>
	T Create<T> (DialogType type, DialogShow option) where T : Dialog
	{
		if (current != null && option == DialogShow.REPLACE_CURRENT) {
			current.Close ();
		}
		current = Instantiate (baseDialogs [(int)type]);
		return (T)current;
	}

	public void OnDialogClosed (Dialog dialog)
	{
		// The field is cleared only when the tracked dialog closes, so a dialog that closes after
		// it was replaced leaves the newer dialog tracked.
		if (current == dialog) {
			current = null;
		}
	}

	public void ShowDialog (DialogType type, DialogShow option = DialogShow.REPLACE_CURRENT)
	{
		Create<Dialog> (type, option).Show ();
	}

	public void ShowInviteRequestDialog (string id, string name, Sprite avatar, DialogShow option)
	{
		InviteRequestDialog dialog = Create<InviteRequestDialog> (DialogType.InviteRequest, option);
		dialog.SetData (id, name, avatar);
		dialog.Show ();
	}

	public void ShowInvitePlayDialog (string playerId, int bet, string msg, DialogShow option)
	{
		InvitePlayDialog dialog = Create<InvitePlayDialog> (DialogType.InvitePlay, option);
		dialog.SetData (playerId, bet, msg);
		dialog.Show ();
	}

	public void ShowStatusRequestDialog (string msg, DialogShow option)
	{
		RequestStatusDialog dialog = Create<RequestStatusDialog> (DialogType.RequestStatus, option);
		dialog.SetData (msg);
		dialog.Show ();
	}

	public void ShowDailyChallengeDialog ()
	{
		Create<DailyChallengeDialog> (DialogType.DailyChallenge, DialogShow.REPLACE_CURRENT).Show ();
	}
}
