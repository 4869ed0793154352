/*
 * Plays a checkpoint celebration once the player car gets near. Activation disables camera
 * following, fires the first pair of cannon particles, and records each firework's offset from the
 * main camera. Update then fires one more pair per delay, and when pairs run out it starts the
 * fireworks. After that it keeps their x and y at the recorded offsets from the camera. The play
 * and firewEnabled flags step through these stages.
 */
using UnityEngine;

public class CheckpointScript : MonoBehaviour
{
    public GameObject checkpoint;
    public GameObject[] cannons;
    public GameObject[] fireworks;
    private Vector3[] firewOffsets;
    public float delay;
    private float nowTime;
    private int nowC;
    private bool play;
    private bool firewEnabled;
    /// <summary>
    /// This private field hides the inherited MonoBehaviour.enabled and only latches activation to
    /// once.
    /// </summary>
    private bool enabled;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(!enabled)
        {
            // Triggers once the car's x minus 25 falls below this checkpoint's x.
            if (DriveScript.instance.transform.position.x - 25 < transform.position.x)
            {
                // Camera following is switched off before the celebration, and nothing here turns
                // it back on.
                Camera.main.GetComponent<CameraMoveScript>().enabled = false;
                ActivateCheckpoint();
                enabled = true;
            }
        }


        if (play)
        {
            nowTime += Time.deltaTime;
            if (nowTime > delay)
            {
                nowC += 1;
                // Cannons go in pairs at indices 2*nowC and 2*nowC+1. With 6 cannons, pairs 0 to 2
                // fire; at nowC 3 the test 6 > 7 fails and the fireworks start.
                if (cannons.Length > nowC * 2 + 1)
                {
                    cannons[nowC * 2].GetComponentInChildren<ParticleSystem>().Play();
                    cannons[nowC * 2 + 1].GetComponentInChildren<ParticleSystem>().Play();
                }
                else
                {
                    foreach (GameObject firework in fireworks)
                    {
                        firework.GetComponent<ParticleSystem>().Play();
                        // Reparenting under the camera, plus the repositioning below, keeps the
                        // fireworks in view as the camera moves.
                        firework.transform.parent = Camera.main.transform;
                    }
                    play = false;
                    firewEnabled = true;

                    

                }
                nowTime = 0;
            }
        }

        if (firewEnabled)
        {
            bool ended = true;
            for (int i = 0; i < fireworks.Length; i++)
            {
                if (fireworks[i].GetComponentInChildren<ParticleSystem>().isPlaying)
                {
                    ended = false;
                }
                Vector3 pos = fireworks[i].transform.position;
                // The stored offsets are camera minus firework, so subtracting them restores the
                // original relative x and y while z is left alone.
                pos.x = Camera.main.transform.position.x - firewOffsets[i].x;
                pos.y = Camera.main.transform.position.y - firewOffsets[i].y;
                fireworks[i].transform.position = pos;
            }
        }
    }
    
    public void ActivateCheckpoint()
    {
        // Does nothing when the game ended without a win.
        if(DriveScript.instance.gameOver && !DriveScript.instance.gameWon) return;

        // For x above -5, e.g. 0, the checkpoint is only hidden and no celebration plays.
        if (-transform.position.x < 5)
        {
            checkpoint.SetActive(false);
            return;
        }

        play = true;
        nowTime = 0;
        firewOffsets = new Vector3[fireworks.Length];
        for(int i=0;i<fireworks.Length;i++)
        {
            firewOffsets[i] = Camera.main.transform.position - fireworks[i].transform.position;
        }

        checkpoint.SetActive(false);
        // Needs at least two cannons for this first pair.
        cannons[nowC * 2].GetComponentInChildren<ParticleSystem>().Play();
        cannons[nowC * 2 + 1].GetComponentInChildren<ParticleSystem>().Play();
    }
}
