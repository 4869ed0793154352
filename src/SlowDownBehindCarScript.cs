/*
 * Slows the player's car when something on layer 9 is ahead, and shows a swipe hint while it does.
 * Each frame a ray sets DriveScript's outsideSpeedMultiplier from the distance to the hit. When
 * the ray finds nothing again, the multiplier returns to 1 and the hint is hidden.
 */
using UnityEngine;

public class SlowDownBehindCarScript : MonoBehaviour
{
    public float slowDownDistance;
    private bool slowingDown = false;
    public Animator tutPanelAnim;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;
        // The mask 1 << 9 limits the ray to layer 9, and the ray is cast from 1 unit above the
        // car.
        int layer_mask = 1 << 9;

        if (Physics.Raycast(transform.position + transform.up * 1, transform.forward, out hit, slowDownDistance, layer_mask))
        {
            float dist = Vector3.Distance(hit.transform.position, this.transform.position);
            // Rises linearly from 0 at 5 units to 1 at slowDownDistance; for example,
            // slowDownDistance 15 and a hit 10 away give 0.5. The distance is measured to the hit
            // object's origin, not to the hit point.
            float multiplier = (dist - 5) / (slowDownDistance - 5);

            if (multiplier > 1)
                multiplier = 1;
            if (multiplier < 0)
                multiplier = 0;

            DriveScript.instance.outsideSpeedMultiplier = multiplier;

            Debug.Log(multiplier);

            if (!slowingDown)
            {
                tutPanelAnim.SetBool("swipeSides", true);
            }

            slowingDown = true;
        }
        else
        {
            if (slowingDown)
            {
                slowingDown = false;
                tutPanelAnim.SetBool("swipeSides", false);
                
                Debug.Log("Nic tu není!");
                DriveScript.instance.outsideSpeedMultiplier = 1;
                // The check range is reset to 7 after the first clear stretch.
                slowDownDistance = 7;
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position + transform.up * 1.0f, transform.position + transform.forward * slowDownDistance + transform.up * 1.0f);
    }
}
