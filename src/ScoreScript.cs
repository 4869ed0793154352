/*
 * Accumulates the run's score as a float, with each award multiplied by the perfect multiplier and
 * the current level's ScoreMultiplier. It also counts consecutive bonus gates and tells
 * DriveScript to start nitro on a gate hit.
 */
using UnityEngine;

/// <summary>
/// The run's score: points for gates, near misses, smashed cars, full speed, perfect stops and
/// charges, scaled by the perfect multiplier and the level's score multiplier.
/// </summary>
public class ScoreScript : MonoBehaviour
{
    public static ScoreScript instance;

    [HideInInspector]
    public int bonusGateCount;
    [HideInInspector]
    public int displayScore;
    [HideInInspector]
    public float myPerfectMultiplier = 1f;
    float score;

    [Header("Points")]
    public float bonusGatePoints = 100f;
    public float nearMissPoints = 50f;
    public float carDestroyedPoints = 100f;
    public float fullSpeedPoints = 50f;
    public float perfectStopPoints = 200f;
    public float perfectChargePoints = 200f;
    public float dangerousRidePoints = 150f;
    [Tooltip("Added to the perfect multiplier by a perfect stop or charge.")]
    public float perfectMultiplierAdd = 0.5f;
    [Tooltip("Nitro amount a bonus gate gives (times DriveScript.nitroTime seconds).")]
    public float gateNitroAmount = 0.5f;

    void Awake()
    {
        instance = this;
    }

    public void AddScore(string reason, float points)
    {
        Debug.Log(reason + ": " + points);
        // For example, 100 points with a perfect multiplier of 1.5 in a level with ScoreMultiplier
        // 2 adds 300.
        score += points * myPerfectMultiplier * LevelFillScript.instance.NowLevel().ScoreMultiplier;
        // The float total keeps fractions, while the shown score is truncated toward zero.
        displayScore = (int)score;
    }

    public void BonusGateHit(Vector3 at)
    {
        bonusGateCount++;
        AddScore("Bonus gate", bonusGatePoints);
        // Gates give nitro only when DriveScript allows instant pedal.
        if (DriveScript.instance.allowInstantPedal)
        {
            DriveScript.instance.StartNitro(gateNitroAmount);
        }
        UpdateGateNumbers();
    }

    public void BonusGateMiss(Vector3 at)
    {
        // A missed gate resets the streak to zero.
        bonusGateCount = 0;
        UpdateGateNumbers();
    }

    void UpdateGateNumbers()
    {
        // Refreshes the number on every gate in the scene.
        foreach (BrankaInfoScript info in FindObjectsOfType<BrankaInfoScript>())
        {
            info.UpdateInfo();
        }
    }

    public void CheckForNearMiss()
    {
        AddScore("Near miss", nearMissPoints);
    }

    public void CarDestroyed(Vector3 at)
    {
        AddScore("Car destroyed", carDestroyedPoints);
    }

    public void CheckForFullSpeed()
    {
        if (!DriveScript.instance.fullSpeedValid) return;
        // Clears the flag before scoring, so the award comes only once until DriveScript sets it
        // again.
        DriveScript.instance.fullSpeedValid = false;
        AddScore("Full speed", fullSpeedPoints);
    }

    public void PerfectStop()
    {
        AddScore("Perfect stop", perfectStopPoints);
        // The bonus is scored before the multiplier rises, so a first perfect stop uses 1 and
        // later awards use 1.5.
        myPerfectMultiplier += perfectMultiplierAdd;
    }

    public void CheckForPerfectCharge()
    {
        if (!DriveScript.instance.validPerfectCharge) return;
        AddScore("Perfect charge", perfectChargePoints);
        myPerfectMultiplier += perfectMultiplierAdd;
    }

    public void CheckForDangerousRide()
    {
        if (DriveScript.instance.crossroadRedOnStart)
        {
            AddScore("Dangerous ride", dangerousRidePoints);
        }
    }
}
