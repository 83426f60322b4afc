/// <summary>
/// Serializable friend entry holding only an id, filled from the Facebook friends list.
/// </summary>
[System.Serializable]
public class InvitableFriend
{
	public string id;
}
