using UnityEngine;

public class StartingSignScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Shows 0 m when no checkpoint has been saved.
        GetComponent<TextMesh>().text = PlayerPrefs.GetFloat("OverallMetersCheckpoint").ToString() + " m";
    }
}
