/*
 * Shows an upgrade's current value with its units, or "NOT ACTIVE" when the value is -1, and sets
 * up the upgrade button and level icons. At max level the button is disabled. Otherwise it shows
 * the next value and price, and it is enabled only for an unlocked car that the tutorial stage
 * does not restrict.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemValueScript : MonoBehaviour
{
  public string myUnits;
  public string myName;
  public Button myButton;
  public Text nextLevelText;
  public Text buttonCostText;
  public GameObject coinImage;
  public GameObject levelIconsActive;
  public GameObject levelIconsInactive;

  void Start()
  {

  }

  public void UpdateStats()
  {
    float dick = ShopManagerScript.instance.GetValue(-1, myName);
    string gay = dick + " " + myUnits;
    if (dick == -1)
    {
      gay = "NOT ACTIVE";
    }
    GetComponent<Text>().text = gay;
    if (myButton)
    {
      // Levels are zero-based: with max 5, level 4 is the last one, and 4 + 1 >= 5.
      if (ShopManagerScript.instance.GetLevel(-1, myName) + 1 >= ShopManagerScript.instance.GetMaxLevel(-1, myName))
      {
        nextLevelText.text = "MAX\nLEVEL";
        myButton.interactable = false;
        coinImage.SetActive(false);
        buttonCostText.gameObject.SetActive(false);
      }
      else
      {
        coinImage.SetActive(true);
        buttonCostText.gameObject.SetActive(true);
        nextLevelText.text = ShopManagerScript.instance.GetNextValue(myName) + " " + myUnits;
        buttonCostText.text = ShopManagerScript.instance.GetNextPrice(myName).ToString();
        myButton.interactable = PlayerPrefs.GetInt("ShopCarUnlocked" + ShopManagerScript.instance.nowCar) == 1;

        //TUTORIAL
        string currentStage = PlayerPrefs.GetString("TutArrowStage");
        // && binds tighter than ||, so during the "recup" or "insane" stage every other upgrade's
        // button is disabled.
        if (currentStage == "recup" && myName != "recuperation" || currentStage == "insane" && myName != "insane mode")
        {
          myButton.interactable = false;
        }
      }
    }
    if (levelIconsInactive)
    {
      // Slots shown run from 0 to max − 1, or to max − 2 for the two-state upgrades; e.g. max 5
      // shows children 0–4.
      int whichActive = ShopManagerScript.instance.GetMaxLevel(-1, myName) + (myName == "recuperation" || myName == "insane mode" ? -2 : -1);
      for (int i = 0; i < levelIconsInactive.transform.childCount; i++)
      {
        bool active = true;
        if (i > whichActive)
        {
          active = false;
        }
        levelIconsInactive.transform.GetChild(i).gameObject.SetActive(active);
      }
    }
    if (levelIconsActive)
    {
      // Filled icons run up to the current level, shifted down by one for recuperation and insane
      // mode; e.g. level 2 fills children 0–2.
      int whichActive = ShopManagerScript.instance.GetLevel(-1, myName) + (myName == "recuperation" || myName == "insane mode" ? -1 : 0);
      for (int i = 0; i < levelIconsActive.transform.childCount; i++)
      {
        bool active = true;
        if (i > whichActive)
        {
          active = false;
        }
        levelIconsActive.transform.GetChild(i).gameObject.SetActive(active);
      }
    }
  }
}
