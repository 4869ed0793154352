/*
 * Fills DriveScript's energy linearly from zero to maxEnergy over chargingTime seconds after level
 * load, then sets it to the full value once and tells the slider's animator to steady.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyTextScript : MonoBehaviour {
	public GameObject energySlider;
	public float chargingTime;


	bool hasSetEngToMax;
	float maxEnergy;
    // Use this for initialization
    void Start () {
		
		maxEnergy = DriveScript.instance.maxEnergy;
	}

    // Update is called once per frame
    void Update () {
		if (Time.timeSinceLevelLoad <= chargingTime)
		{
			// Halfway through chargingTime this gives half of maxEnergy.
			DriveScript.instance.myEnergy = (Time.timeSinceLevelLoad / chargingTime) * maxEnergy;
		}else if (!hasSetEngToMax)
		{
			DriveScript.instance.myEnergy = maxEnergy;
			hasSetEngToMax = true;
			if (energySlider)
			{
				energySlider.GetComponent<Animator>().SetBool("goSteady", true);
			}
		}
	}
}
