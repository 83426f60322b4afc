/*
 * Serializable record of one challenge: reward, words, target and its type, id, and status flags.
 */
using System;

[Serializable]
public class Challenge
{
    public int Ruby;
    public string Word;
    public string Words;
    public double Target;
    public byte TargetType;
    public int ChallengeId;
    public bool IsCompleted;
    public byte CType;
    public bool Validated;
}
