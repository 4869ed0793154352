/*
 * Writes the next gate number (ScoreScript's bonus gate count plus one) into a TextMesh and
 * removes the parent of a label the car has already passed.
 */
using UnityEngine;

public class BrankaInfoScript : MonoBehaviour
{
    private TextMesh myText;

    // Use this for initialization
    void Start()
	{
        if (transform.position.x > DriveScript.instance.transform.position.x)
        {
            Destroy(transform.parent.gameObject);
        }
        myText = GetComponent<TextMesh>();
        UpdateInfo();
    }

    public void UpdateInfo()
    {
		var count = ScoreScript.instance.bonusGateCount + 1;
        // Leaves the text unchanged if it is less than 5 units ahead of the car or already passed,
        // unless the count is 1.
        if (transform.position.x > DriveScript.instance.transform.position.x - 5 && count != 1) return;
        if (myText)
        {
            myText.text = count.ToString();
        }
        else Debug.Log("Nemám svůj text!");
    }
}
