using UnityEngine;

/// <summary>
/// Powerup blinks during its last 2 seconds, each blink 20% quicker than the one before.
/// </summary>
public class CarPowerupScript : MonoBehaviour
{
    [HideInInspector]
    public float myDuration;
    private float myDisablingTime;
    private float disablingTime = 0.5f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        myDuration -= Time.deltaTime;

        if (myDuration < 2)
        {
            myDisablingTime -= Time.deltaTime;
            if (myDisablingTime < 0)
            {
                MeshRenderer mesh = GetComponent<MeshRenderer>();
                mesh.enabled = !mesh.enabled;
                // First child is shown and hidden together with the mesh.
                transform.GetChild(0).gameObject.SetActive(mesh.enabled);
                disablingTime *= 0.8f;
                myDisablingTime = disablingTime;
            }
        }
        else
        {
            // Shown again or picked again: the blink starts over.
            disablingTime = 0.5f;
            myDisablingTime = 0;
        }
    }
}
