/// <summary>
/// Dialog kinds; each value's number indexes DialogController.baseDialogs, so the order matters.
/// </summary>
public enum DialogType
{
    Shop,
    InviteRequest,
    InvitePlay,
    RequestStatus,
    DailyChallenge
}
