/// <summary>
/// Kinds of bonus; as a plain enum their values run 0 to 2 in declaration order.
/// </summary>
public enum BonusType
{
    SwapWord,
    WordCompound,
    WordMatch
}
