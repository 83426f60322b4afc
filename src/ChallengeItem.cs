/*
 * Starts a daily challenge by setting challenge mode and loading the DailyChallenge scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChallengeItem : MonoBehaviour
{
    public void PlayClick()
    {
        GameState.gameMode = GameMode.Challenge;
        SceneManager.LoadScene("DailyChallenge");
    }
}
