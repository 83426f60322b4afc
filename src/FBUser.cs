/// <summary>
/// Serializable pair of a Facebook user id and name.
/// </summary>
[System.Serializable]
public class FBUser
{
	public string id;
	public string name;
}
