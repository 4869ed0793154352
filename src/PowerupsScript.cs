using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The power-ups running on the car, each until its time is up, with their models: the car's
/// children named as the power-ups.
/// </summary>
public class PowerupsScript : MonoBehaviour
{
    public static PowerupsScript instance;

    public List<string> pwrNames;
    private List<float> pwrEndTimes = new List<float>();
    private Transform car;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        car = GameObject.FindGameObjectWithTag("Car").transform;
    }

    void Update()
    {
        for (int i = pwrNames.Count - 1; i >= 0; i--)
        {
            if (Time.time >= pwrEndTimes[i])
            {
                car.Find(pwrNames[i]).gameObject.SetActive(false);
                pwrNames.RemoveAt(i);
                pwrEndTimes.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Runs the power-up for the given seconds and shows its model whole; picking it up again
    /// restarts its time.
    /// </summary>
    public void PickedUpPowerup(string name, float seconds)
    {
        CarPowerupScript model = car.Find(name).GetComponent<CarPowerupScript>();
        model.gameObject.SetActive(true);
        model.GetComponent<MeshRenderer>().enabled = true;
        model.transform.GetChild(0).gameObject.SetActive(true);
        model.myDuration = seconds;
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
