/*
 * Serializable holders for a Facebook user array and one user's score.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FBUsers {
    public FBUser[] data;
}

[System.Serializable]
public class FBUserScore {
    public int score;
    public FBUser user;
}
