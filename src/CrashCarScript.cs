/*
 * Each physics step, this pushes the car forward at a set speed, eases it down onto the road,
 * fixes its z position, and keeps only its x-axis rotation.
 */
using UnityEngine;

public class CrashCarScript : MonoBehaviour
{
    public float speed;

    private Rigidbody rb;

    [HideInInspector]
    public float defZ;
    public Vector3 defRot;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        float terrainAngle = GameManagerScript.instance.GetAngleOfTerrainAtPoint(this.transform.position);

        var v = rb.velocity;
        v = transform.forward * speed;
        rb.velocity = v;

        var pos = transform.position;
        var y = GameManagerScript.instance.GetPointOnRoad(transform.position).y;
        // It only pulls the car down; below the road surface its height is left alone.
        if (pos.y > y)
        {
            pos.y = Mathf.Lerp(pos.y, y, 20 * Time.deltaTime);
        }

        pos.z = defZ;
        transform.position = pos;

        var euler = transform.rotation.eulerAngles - defRot;
        // After this, y and z equal those of defRot.
        euler.y = 0;
        euler.z = 0;

        transform.eulerAngles = euler + defRot;
    }
}
