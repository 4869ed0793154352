using UnityEngine;

/// <summary>
/// Menu car drives along x by moveX per frame until it reaches maxX, on a random lane.
/// </summary>
public class CarMainMenuScript : MonoBehaviour
{
    public float maxX, moveX;
    public int lineCount;
    // Use this for initialization
    void Start()
    {
        // Random.Range with ints excludes lineCount, so lanes run 0 to lineCount-1.
        GetComponent<EnemyCarScript>().line = Random.Range(0, lineCount);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = transform.position;
        if(transform.position.x<maxX)
            pos.x += moveX;
        transform.position = pos;
    }
}
