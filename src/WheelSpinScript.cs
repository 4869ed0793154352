using UnityEngine;

/// <summary>
/// Turns its wheel by mySpeed (m/s) each frame.
/// </summary>
public class WheelSpinScript : MonoBehaviour
{
    public float mySpeed;
    public float wheelRadius = 0.35f;

    void Update()
    {
        Vector3 rot = transform.localEulerAngles;
        rot.x += mySpeed / wheelRadius * Mathf.Rad2Deg * Time.deltaTime;
        transform.localEulerAngles = rot;
    }
}
