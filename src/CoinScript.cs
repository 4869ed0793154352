/*
 * Bobs a coin's local height between plus and minus floatMaxY at a constant speed and spins it
 * around its y axis.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour
{
    public float rotSpeed;
    public float floatSpeed;
    public float floatMaxY;
    private float targetY;

    // Use this for initialization
    void Start()
    {
        targetY = floatMaxY;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = transform.localPosition;
        pos.y += (targetY > pos.y ? floatSpeed : -floatSpeed) * Time.deltaTime;
        // Within a fifth of floatMaxY of the target, the target flips sign. With floatMaxY 1,
        // rising past 0.8 sends it toward -1.
        if (Mathf.Abs(pos.y - targetY) < floatMaxY / 5f)
        {
            targetY = (targetY / Mathf.Abs(targetY)) * -floatMaxY;
        }

        transform.localPosition = pos;

        Vector3 rot = transform.localEulerAngles;
        rot.y += Time.deltaTime * rotSpeed;
        transform.localEulerAngles = rot;
    }
}
