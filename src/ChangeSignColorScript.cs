/*
 * Fades a sign's material colour between fontColor and fogColor by its distance to the object
 * tagged "Car".
 */
using UnityEngine;

public class ChangeSignColorScript : MonoBehaviour
{
    public Color checkpointColor;
    public Color fontColor, fogColor;
    public float distance, showingDistance;
    public GameObject checkpointObject;
    private GameObject car;
    private Material mat;
    public int myMetres;

    // Use this for initialization
    void Start()
    {
        car = GameObject.FindGameObjectWithTag("Car");
        mat = GetComponent<MeshRenderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        if (!car) return;
        float dist = Vector3.Distance(transform.position, car.transform.position);
        if (dist < distance)
        {
            // The factor reduces to (dist - distance + showingDistance) / showingDistance. With
            // distance 50 and showingDistance 20, dist 40 gives 0.5, and Color.Lerp clamps
            // anything past 0..1.
            mat.color = Color.Lerp(fontColor, fogColor, (dist - (distance - showingDistance)) / (distance - (distance - showingDistance)));

        }
    }
}
