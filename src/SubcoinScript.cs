using UnityEngine;

public class SubcoinScript : MonoBehaviour
{
    private float scalePercent = 0.0f;
    public float timeToBig = 0.5f;
    // Start is called before the first frame update
    void Start()
    {
        // Growth starts from the current x scale, so a prefab already at scale 1 or more snaps to
        // 1 on its first frame.
        scalePercent = transform.localScale.x;
    }

    // Update is called once per frame
    void Update()
    {
        // Goes from 0 to full size in timeToBig seconds; 0.5 gives double speed per second.
        scalePercent += Time.deltaTime / timeToBig;

        if (scalePercent >= 1.0f)
        {
            scalePercent = 1.0f;
            transform.localScale = Vector3.one * scalePercent;
            // Stops updating once full size is reached, so there is no more work each frame.
            this.enabled = false;
        }
        else
        {
            transform.localScale = Vector3.one * scalePercent;
        }
    }
}
