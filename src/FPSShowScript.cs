/*
 * Shows a frame rate on a Text component, either sampled once every updateTime seconds or averaged
 * over the last lastFpsCount frames.
 */
using UnityEngine;
using UnityEngine.UI;
public class FPSShowScript : MonoBehaviour {
    public bool timedCounting;
    Text text;
    public float updateTime;
    float nowTime;
    float[] lastFps;
    public int lastFpsCount;
    int lLastFpsCount;
    int myFps;
	// Use this for initialization
	void Start () {
        text = gameObject.GetComponent<Text>();
        lastFps = new float[lastFpsCount];
	}

    // Update is called once per frame
    void Update () {
        if(timedCounting){
            nowTime += Time.deltaTime;
            if (nowTime >= updateTime)
            {
                nowTime = 0;
                // Shows the rate of this single frame, not an average over the interval.
                myFps = (int)(1.0f / Time.deltaTime);
            }
        } else{
            if(lLastFpsCount != lastFpsCount){
                // Changing lastFpsCount at runtime starts a fresh, zeroed buffer.
                lastFps = new float[lastFpsCount];
            }
            lLastFpsCount = lastFpsCount;
            lastFps[Time.frameCount % lastFpsCount] = (1.0f / Time.deltaTime);
            float myFpsFloat = 0;
            foreach(float f in lastFps){
                myFpsFloat += f;
            }
            // Unfilled slots count as zero, so after two 60 FPS frames with lastFpsCount 4 this
            // shows 30.
            myFps = (int)(myFpsFloat/lastFpsCount);
        }
        text.text = myFps + " FPS";
	}
}
