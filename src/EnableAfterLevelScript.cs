/*
 * Hides its GameObject whenever the saved "Level" preference is below minLevel, checking both at
 * start and on each enable.
 */
using UnityEngine;

public class EnableAfterLevelScript : MonoBehaviour
{
    public int minLevel;

	// Use this for initialization
	void Start () {
		if(PlayerPrefs.GetInt("Level")<minLevel){
            gameObject.SetActive(false);
        }
	}
	void OnEnable(){
        if(PlayerPrefs.GetInt("Level")<minLevel){
        gameObject.SetActive(false);
        }
    }
}
