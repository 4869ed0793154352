/*
 * Eases a UI coin from its starting spot to its parent's origin, then adds its value to the saved
 * coin total and destroys itself.
 */
using UnityEngine;

public class GateCoinPopScript : MonoBehaviour
{
    public float flyTime = 1;

    private Vector3 startingPos = Vector3.zero;
    public RectTransform myRectTransform;
    private float p;

    public float myCoins;

    void Update()
    {
        // Zero doubles as the not-set-up mark, so the first frame records the start position.
        if (startingPos == Vector3.zero)
        {
            Setup();
        }
        float f = (1 - Mathf.Cos(p * Mathf.PI)) / 2;
        myRectTransform.localPosition = ((1 - f) * startingPos) + (f * Vector3.zero);
        p += Time.deltaTime / flyTime;

        if (Vector3.Distance(myRectTransform.localPosition, Vector3.zero) < 5 || p >= 1)
        {
            // Coins default to 50 when unsaved, and myCoins is truncated to an integer.
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins", 50) + (int)myCoins);
           
            Destroy(gameObject);

        }
    }

    public void Setup()
    {
        startingPos = myRectTransform.localPosition;
    }
}
