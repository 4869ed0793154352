/*
 * Places a green line prefab on one of four lanes of this block and tracks whether it has been
 * switched on. SpawnLine instantiates the line as a child of this object. Update waits for driving
 * to start, then passes through an enabling phase into a finished state that it never leaves.
 */
using UnityEngine;

public class SpawnGreenLineScript : MonoBehaviour
{
    public GameObject greenLinePrefab;
    public Vector3 spawnPos;

    private bool enablingLine;
    private GameObject myLine;
    private bool endedEnabling;

    void Start()
    {
        // Random.Range(0, 4) picks a lane from 0 to 3.
        SpawnLine(Random.Range(0, 4));
    }
   
    public void SpawnLine(int line)
    {
        SpawnLine(line, true);
    }
    
    public void SpawnLine(int line, bool canSpawn)
    {
        int roadOffset = ((int)transform.position.x + 15) % 60;
        
        // Disabling the component stops Update, so no line is tracked.
        if (!canSpawn)
        {
            enabled = false;
            return;
        }
        
        // Centres the lanes 1.5 apart around the middle: lane 0 gives -2.25, lane 1 gives -0.75,
        // lane 2 gives 0.75 and lane 3 gives 2.25.
        spawnPos.z = ((line - 2) + 0.5f) * 1.5f;
        myLine = Instantiate(greenLinePrefab, spawnPos + transform.position, greenLinePrefab.transform.rotation, this.gameObject.transform) as GameObject;
        myLine.GetComponentInChildren<GreenLineScript>().myLine = line;

        foreach (MeshRenderer child in myLine.GetComponentsInChildren<MeshRenderer>())
        {
            int que = child.enabled ? 1 : 0;
        }
    }

    void Update()
    {
        if (enablingLine && myLine != null)
        {
            bool allEnabled = true;
            foreach (MeshRenderer child in myLine.GetComponentsInChildren<MeshRenderer>())
            {
                int state = child.enabled ? 1 : 0;
            }

            if (allEnabled)
            {
                enablingLine = false;
                endedEnabling = true;
            }
            
        } else if (myLine != null && !endedEnabling)
        {
            if (DriveScript.instance.startedDriving)
                enablingLine = true;
        }
    }
}
