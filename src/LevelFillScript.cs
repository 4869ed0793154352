using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelStats {
    public float LevelDistance;
    public float ScoreMultiplier;
    public float PlayerMaxSpeed;
    public float PerfectTotalTime;
    public float EnemyCountMultiplier;
    public float EnemySpeedMultiplier;
    /// <summary>
    /// Inspector slider keeps this a fraction from 0 to 1.
    /// </summary>
    [Range(0, 1f)]
    public float UndestroyableEnemyPercent;
}

[System.Serializable]
public class Level {
    public string Name;
    public int Meters;
    public List<Reward> Rewards;
    public List<Unlock> Unlocks;
}

[System.Serializable]
public class Reward {
    public string Name;
    public float Amount;
}

[System.Serializable]
public class Unlock {
    public string Text;
}

/// <summary>
/// Holds the stats of every level and fills the HUD bar with the run's metres; reaching the level's
/// distance completes the level and opens the end-of-run menu in its "won" form.
/// </summary>
public class LevelFillScript : MonoBehaviour {
    public static LevelFillScript instance;

    public List<LevelStats> levels;
    [HideInInspector]
    public int nowLevel;
    public UnityEngine.UI.Image fillImage;

    void Awake() {
        instance = this;
        nowLevel = PlayerPrefs.GetInt("Level");
    }

    /// <summary>
    /// Stats of the saved level; past the end of the list the last entry is used.
    /// </summary>
    public LevelStats NowLevel() {
        return levels[nowLevel < levels.Count ? nowLevel : levels.Count - 1];
    }

    void Update() {
        DriveScript ds = DriveScript.instance;
        if (!ds || !ds.startedDriving || ds.gameOver) return;
        float meters = -ds.transform.position.x;
        if (fillImage) fillImage.fillAmount = meters / NowLevel().LevelDistance;
        if (meters >= NowLevel().LevelDistance) {
            ds.LevelComplete();
            PlayerPrefs.SetString("WinMenuShowOption", "won");
            TapToPlayScript.instance.EnableWinMenu(true);
        }
    }
}
