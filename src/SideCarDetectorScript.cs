using UnityEngine;

/// <summary>
/// Trigger detector whose OnTriggerStay is empty, so carsInMe stays empty.
/// </summary>
public class SideCarDetectorScript : MonoBehaviour {

	private string carsInMe = string.Empty;

	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	void OnTriggerStay(Collider other)
	{
	}
}
