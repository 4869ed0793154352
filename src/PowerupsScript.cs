using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The power-ups running on the car, each until its time is up.
/// </summary>
public class PowerupsScript : MonoBehaviour
{
    public static PowerupsScript instance;

    public List<string> pwrNames;
    private List<float> pwrEndTimes = new List<float>();

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        for (int i = pwrNames.Count - 1; i >= 0; i--)
        {
            if (Time.time >= pwrEndTimes[i])
            {
                pwrNames.RemoveAt(i);
                pwrEndTimes.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Runs the power-up for the given seconds; picking it up again restarts its time.
    /// </summary>
    public void PickedUpPowerup(string name, float seconds)
    {
        int i = pwrNames.IndexOf(name);
        if (i >= 0)
        {
            pwrEndTimes[i] = Time.time + seconds;
            return;
        }
        pwrNames.Add(name);
        pwrEndTimes.Add(Time.time + seconds);
    }
}
