/// <summary>
/// Avatar states; as a plain enum their values run 0, 1, 2 in declaration order.
/// </summary>
public enum AvatarState
{
    Idle,
    Eating,
    Funy
}
