/*
 * Pays rank rewards: it measures the run by the player car's distance along −x, moves the saved
 * "Level" up through every rank now reached, and adds each rank's Coins and Gems rewards to
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ranks: each needs a number of metres in one run and pays its rewards once reached.
/// </summary>
public class LevelManagerScript : MonoBehaviour
{
    public static LevelManagerScript instance;

    public List<Level> levels;

    void Awake()
    {
        instance = this;
    }

    public bool HasScoreForLevel(int level)
    {
        // Out-of-range indexes return false, which ends the level-up loop after the last rank.
        if (level < 0 || level >= levels.Count) return false;
        return -DriveScript.instance.transform.position.x >= levels[level].Meters;
    }

    public void CheckForNewLevelAndLevelUp()
    {
        // Loops so one call can pass several ranks. For example, from rank 0 at 620 m, it awards
        // ranks 1 (150 m) and 2 (600 m), then stops at 3 (1350 m).
        while (HasScoreForLevel(PlayerPrefs.GetInt("Level") + 1))
        {
            int level = PlayerPrefs.GetInt("Level") + 1;
            PlayerPrefs.SetInt("Level", level);
            foreach (Reward reward in levels[level].Rewards)
            {
                if (reward.Name == "Coins")
                    PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 50) + (int)reward.Amount);
                else if (reward.Name == "Gems")
                    PlayerPrefs.SetInt("Gems", PlayerPrefs.GetInt("Gems") + (int)reward.Amount);
            }
        }
    }
}
