/*
 * Slides a tutorial hand back and forth between minX and maxX with eased motion, and hides its
 * parent once the car is fast enough.
 */
using UnityEngine;

public class TapToPlayHandSlideScript : MonoBehaviour
{
    public float speed;
    public float minX;
    public float maxX;
    private float finalX;
    private float interpolationValue;
    private int mult = 1;
    public GameObject myParent;
    // Start is called before the first frame update
    void Start()
    {
        interpolationValue = 0;
        finalX = minX;
    }

    // Update is called once per frame
    void Update()
    {
        interpolationValue += Time.deltaTime * speed * mult;
        
        Vector3 position = GetComponent<RectTransform>().anchoredPosition;
        // interpolationValue ping-pongs between 0 and 1 through mult. The cosine eases it, so 0
        // maps to 0, 0.5 to 0.5 and 1 to 1, with slow motion at both ends.
        float cosInterpolation = (1 - Mathf.Cos(interpolationValue * Mathf.PI)) / 2;
        position.x = minX * (1 - cosInterpolation) + maxX * cosInterpolation;

        GetComponent<RectTransform>().anchoredPosition = position;

        if(interpolationValue <= 0)
        {
            mult = 1;
        }
        else if(interpolationValue >= 1)
        {
            mult = -1;
        }

        // Dividing by 3.6 turns km/h into m/s; for example, 36 km/h gives 10, so the hand hides
        // once nowSpeed reaches 17.
        if (DriveScript.instance.nowSpeed - DriveScript.instance.carNotOnLineKmhSpeed / 3.6f >= 7.0f)
        {
            EnableTutHand(false);
        }
    }

    public void EnableTutHand(bool enable)
    {
        myParent.SetActive(enable);
    }
}
