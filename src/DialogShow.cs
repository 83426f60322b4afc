/// <summary>
/// How a new dialog treats an open one; DialogController closes the open dialog for
/// REPLACE_CURRENT.
/// </summary>
public enum DialogShow
{
    REPLACE_CURRENT
}
