/*
 * Runs the options menu: it slides a set of option buttons in and out, and stores sound and
 * vibration choices in PlayerPrefs. Start drops empty slots from the button array and records each
 * button's resting x before parking it at x = -500. Update then eases every button toward its
 * resting x or -500, depending on optEnabled. The toggle methods invert the stored PlayerPrefs
 * value and swap the on/off indicator objects. LoadSettings re-applies the stored values whenever
 * the menu opens. The remaining public methods open links, start purchases or restores, show
 * leaderboards, and open the language or social panels.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class OptionsScript : MonoBehaviour {
	public GameObject[] allOptButtons;
	/// <summary>
	/// Each entry holds the resting x of the matching entry in buttonsRects, captured in Start
	/// before the button is moved off to -500.
	/// </summary>
	float[] defXPos;
	RectTransform[] buttonsRects;

	public GameObject soundOn;
	public GameObject soundOff;

	public GameObject vibrationOn;
	public GameObject vibrationOff;

	bool optEnabled;

	public GameObject languageSelectionObject;

	public Color selectedLanguageColor;
	public Color notSelectedLanguageColor;

	public GameObject socialSitesObject;
	
	void Start () {
		// Compacts allOptButtons so no null entries remain, keeping the original order; for
		// example [A, null, B] counts 2 and becomes [A, B]. The inner while loop skips nulls, and
		// it cannot run past the end because cnt counts exactly the non-null entries.
		int cnt = 0;
		foreach (GameObject g in allOptButtons) {
			if(g != null) cnt++;
		}
		int a = 0;
		GameObject[] newbt = new GameObject[cnt];
		for (int i = 0; i < cnt; i++) {
			while(allOptButtons[a] == null) { a++; }
			newbt[i] = allOptButtons[a];
			a++;
		}
		allOptButtons = newbt;

		// Both arrays are sized after compaction, so index i lines up with allOptButtons[i] in
		// every later loop.
		defXPos = new float[allOptButtons.Length];
		buttonsRects = new RectTransform[allOptButtons.Length];
		for(int i = 0; i < allOptButtons.Length; i++) {
			buttonsRects[i] = allOptButtons[i].GetComponent<RectTransform>();
			defXPos[i] = buttonsRects[i].localPosition.x;
			Vector3 vec = buttonsRects[i].localPosition;
			buttonsRects[i].transform.localPosition = new Vector3(-500, vec.y, vec.z);
		}
		LoadSettings();
	}
	void Update() {
		// This is checked every frame, so the button hides as soon as the "noads" preference
		// becomes 1, including mid-session.
		if(PlayerPrefs.GetInt("noads") == 1) {
			noAdsButton.SetActive(false);
		}
		for(int i = 0; i < buttonsRects.Length; i++) {
			Vector3 pos = buttonsRects[i].localPosition;
			// The lerp factor grows with the distance of y from -3000. With y = 0 it is 5 *
			// deltaTime * 6, about 0.5 at 60 fps, so buttons higher up move faster.
			buttonsRects[i].localPosition = Vector3.Lerp(pos, new Vector3(optEnabled ? defXPos[i] : -500, pos.y, pos.z), 5 * Time.deltaTime * (Mathf.Abs(pos.y + 3000) / 500f));
		}
	}
	
	public void ToggleOptionsButtons() {
		optEnabled = !optEnabled;
		
		if(optEnabled) {
			LoadSettings();
		}
	}
	
	public void ToggleSound() {
		// A missing key counts as enabled because the default is 1. The stored value is inverted,
		// pauses or resumes all audio through AudioListener.pause, and is written back as 1 or 0.
		bool soundOnMy = PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
		soundOnMy = !soundOnMy;
		AudioListener.pause = !soundOnMy;
		soundOn.SetActive(soundOnMy);
		soundOff.SetActive(!soundOnMy);
		PlayerPrefs.SetInt("SoundEnabled", soundOnMy ? 1 : 0);
		Debug.Log(soundOnMy);
	}
	public void ToggleVibration() {
		bool vibrationOnMy = PlayerPrefs.GetInt("VibrationEnabled", 1) == 1;
		vibrationOnMy = !vibrationOnMy;
		vibrationOn.SetActive(vibrationOnMy);
		vibrationOff.SetActive(!vibrationOnMy);
		PlayerPrefs.SetInt("VibrationEnabled", vibrationOnMy ? 1 : 0);
		Debug.Log(vibrationOnMy);
	}

	public void RateApp() {
		Application.OpenURL("market://details?id=com.gardaVan.electricHighway");
	}
	
	/// <summary>
	/// Applies the stored values without changing them; Start calls it and so does each opening of
	/// the menu, so the indicators follow PlayerPrefs.
	/// </summary>
	void LoadSettings() {
		bool soundOnMy = PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
		AudioListener.pause = !soundOnMy;
		soundOn.SetActive(soundOnMy);
		soundOff.SetActive(!soundOnMy);
		
		bool vibrationOnMy = PlayerPrefs.GetInt("VibrationEnabled", 1) == 1;
		vibrationOn.SetActive(vibrationOnMy);
		vibrationOff.SetActive(!vibrationOnMy);
	}

	public GameObject noAdsButton;
	public void NoAds() {
		Purchaser.instance.BuyProductID("noads");
	}
	public void GDPR() {
		Application.OpenURL(Constants.PrivacyURL);
	}
	public void RestorePurchases() {
		// In the Windows editor this wipes every PlayerPrefs key and reloads the "default" level,
		// and no store restore happens.
		if (UnityEngine.Application.platform == RuntimePlatform.WindowsEditor) {
			PlayerPrefs.DeleteAll();
			LevelChangerScript.instance.LoadLevel("default");
			return;
		}
		Purchaser.instance.RestorePurchases();
	}

	public void ShowLeaderboards() {
		LeaderboardsScript.instance.ShowLeaderboards();
	}

	public void ChangeLanguageOpen(bool open) {
		if(open) {
			UpdateLanguageButtons();
		}
		languageSelectionObject.SetActive(open);
	}

	public void UpdateLanguageButtons() {
		// Only SetLanguage children that also have an Image are recoloured. The one whose
		// _Language equals the current I2 language gets selectedLanguageColor.
		foreach(SetLanguage set in languageSelectionObject.GetComponentsInChildren<SetLanguage>()) {
			Image setImg = set.GetComponent<Image>();
			if(setImg) {
				if(set._Language == LocalizationManager.CurrentLanguage) {
					setImg.color = selectedLanguageColor;
				} else {
					setImg.color = notSelectedLanguageColor;
				}
			}
		}
	}

	public void SocialSitesOpen(bool open) {
		socialSitesObject.SetActive(open);
	}
	public void OpenUrl(string site) {
		// Only the keys "twitter", "instagram" and "discord" map to a URL. Any other key leaves
		// toGo empty, so nothing is opened.
		string toGo = string.Empty;
		if(site == "twitter") {
			toGo = Constants.TwitterURL;
		} else if(site == "instagram") {
			toGo = Constants.InstagramURL;
		} else if(site == "discord") {
			toGo = Constants.DiscordURL;
		}
		if(toGo != string.Empty) {
 			Application.OpenURL(toGo);		
		}
	}
}
