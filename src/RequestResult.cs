/// <summary>
/// Outcome of a play request: none, target offline, or refused.
/// </summary>
public enum RequestResult
{
    None,
    Offline,
    Refused
}
