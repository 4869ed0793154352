/*
 * Sets the parent Animator's "open" flag on any trigger entry, and clears it only when an exiting
 * collider's parent is tagged EnemyCar.
 */
using UnityEngine;

public class OpenGreenLineSignScript : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        GetComponentInParent<Animator>().SetBool("open", true);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.transform.parent.CompareTag("EnemyCar"))
        {
            GetComponentInParent<Animator>().SetBool("open", false);
        }
    }
}
