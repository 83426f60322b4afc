/*
 * One-time repair at Start: if the saved unlock position matches either listed
 * world/subworld/level combination, stored level progress is deleted.
 */
using UnityEngine;

public class FixIssues : MonoBehaviour
{
    void Start ()
    {
        FixIssue011 ();
    }

    void FixIssue011 ()
    {
        bool fixed011 = PlayerPrefs.GetInt ("issue_011_fixed") == 1;

        if (!fixed011) {
            int[] worlds = {0, 0};
            int[] subworlds = {2, 2};
            int[] levels = {9, 15};

            // The three arrays are read in parallel, so index i forms one combination across them.
            for (int i = 0; i < worlds.Length; i++) {
                if (Prefs.unlockedWorld == worlds [i] &&
                    Prefs.unlockedSubWorld == subworlds [i] &&
                    Prefs.unlockedLevel == levels [i]) {
                    PlayerPrefs.DeleteKey ("level_progress");
                }
            }
            // The flag is set even when nothing matched, so the check runs only once.
            PlayerPrefs.SetInt ("issue_011_fixed", 1);
        }
        
    }

}
