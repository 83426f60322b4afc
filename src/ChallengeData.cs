/*
 * Serializable wrapper that holds a set of challenges as one array.
 */
using System;

[Serializable]
public class ChallengeData
{
    public Challenge[] challs;
}
