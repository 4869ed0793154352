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
