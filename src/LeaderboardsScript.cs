using UnityEngine;
using System.Linq;

/// <summary>
/// Reports the total of smashed cars to the leaderboard.
/// </summary>
public class LeaderboardsScript : MonoBehaviour
{
    public static LeaderboardsScript instance;

    public string smashedCarsLeaderboard = "smashedCars";

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Adds the cars smashed in this run, each counted once, to the saved total and reports it.
    /// </summary>
    public void UpdateSmashedCars()
    {
        int smashed = DriveScript.instance.killedCars.Union(PlayerShieldScript.instance.killedCars).Count();
        int total = PlayerPrefs.GetInt("SmashedCars") + smashed;
        PlayerPrefs.SetInt("SmashedCars", total);
        Social.ReportScore(total, smashedCarsLeaderboard, success => Debug.Log("Leaderboard report: " + success));
    }

    public void ShowLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }
}
