/*
 * Drives the shop tutorial as a string stage machine saved under ShopTutStage: buyInsane, then
 * pressPlay, then buyRecup, then pressPlay again, then tutorialDone. Buy accepts only the item the
 * current stage asks for, and CheckForNewStage moves a purchase stage on to pressPlay. PlayGame
 * then picks the next scene from the stage and the bought flags. The arrow and the next scene are
 * steered by writing TutArrowStage and SceneToLoad into PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTutorialScript : MonoBehaviour
{
	private string stage;
	private bool boughtInsane = false;
	private bool boughtRecup = false;

	public Image insaneImg;
	public Image recupImg;
	public TutArrowScript arrowScript;
	public Button btnPlay;

	// Use this for initialization
	void Start()
	{
		stage = PlayerPrefs.GetString("ShopTutStage", "buyInsane");
		Debug.Log(stage);

		// Cleared first, so a stage that matches none of the branches below shows no arrow.
		PlayerPrefs.SetString("TutArrowStage", "nothing");

		if (stage == "buyInsane") { PlayerPrefs.SetString("TutArrowStage", "insane"); PlayerPrefs.SetString("SceneToLoad", "shopCars"); }

		// The saved purchase flag also counts here, so a player who already bought the first item
		// is pointed at the second even while the stage reads pressPlay.
		if (stage == "buyRecup" || PlayerPrefs.GetInt("BoughtInsaneMode") == 1)
		{
			if (PlayerPrefs.GetInt("BoughtRecuperation") == 0)
			{
				boughtInsane = true; PlayerPrefs.SetString("TutArrowStage", "recup"); PlayerPrefs.SetString("SceneToLoad", "shopCars");
			}

		}

		if (PlayerPrefs.GetInt("BoughtRecuperation") == 1)
		{
			boughtInsane = true;
			boughtRecup = true;
			PlayerPrefs.SetString("SceneToLoad", "menu");
		}

		UpdateButtons();
	}



	void UpdateButtons()
	{
	}

	// Update is called once per frame
	void Update()
	{
		UpdateButtons();
	}

	public void Buy(string name)
	{
		bool buy = false;
		if (name == "InsaneMode" && stage == "buyInsane") { buy = true; }
		else if (name == "Recuperation" && stage == "buyRecup") { buy = true; }

		if (buy)
		{
			if (name == "InsaneMode") { PlayerPrefs.SetInt("BoughtInsaneMode", 1); boughtInsane = true; }
			else if (name == "Recuperation") { PlayerPrefs.SetInt("BoughtRecuperation", 1); boughtRecup = true; }
		}
		CheckForNewStage();
		UpdateButtons();
    }

	public void PlayGame()
    {
		Debug.Log("BoughtRecup: " + boughtRecup + "\nBoughtInsane: " + boughtInsane);
		// On the first pressPlay only the first item is bought, so the stage moves to buyRecup
		// before the next tutorial scene loads.
		if (stage == "pressPlay" && boughtInsane == true && boughtRecup == false)
        {
			stage = "buyRecup";
			PlayerPrefs.SetString("ShopTutStage", stage);
			PlayerPrefs.SetString("SceneToLoad", "tutorial2");
			Camera.main.GetComponent<MainMenuScript>().LoadLevel("tutorial2");
			Debug.Log("Loading tutorial2...");
			return;
		}
		else if (stage == "pressPlay" && boughtRecup == true)
		{
			stage = "tutorialDone";
			PlayerPrefs.SetString("ShopTutStage", stage);
			PlayerPrefs.SetInt("tutorialPlayed", 1);
			PlayerPrefs.SetString("SceneToLoad", "tutorial3");
			Camera.main.GetComponent<MainMenuScript>().LoadLevel("tutorial3");
			Debug.Log("Loading tutorial3...");
			return;
		}
		else if (stage == "tutorialDone" || (boughtRecup == true && boughtInsane == true))
		{
			// Reached after the tutorial finishes, or when both flags are set and the stage is not
			// pressPlay.
			Camera.main.GetComponent<MainMenuScript>().LoadLevel("default");
			Debug.Log("Loading default...");
			return;
		}
	}

	void CheckForNewStage()
    {
		if (stage == "buyInsane" && boughtInsane == true)
        {
			stage = "pressPlay";
			PlayerPrefs.SetString("TutArrowStage", "play");
		}
		else if (stage == "buyRecup" && boughtRecup == true)
        {
			stage = "pressPlay";
			PlayerPrefs.SetString("TutArrowStage", "play");
		}
		
		// Saved on every call, even when the stage did not change.
		PlayerPrefs.SetString("ShopTutStage", stage);
	}
}
