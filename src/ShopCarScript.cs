/*
 * Slides a shop car entry horizontally into its slot relative to the car ShopManagerScript
 * currently shows, enlarging that car and shrinking the rest. UI entries ease their anchored
 * position and scale, while non-UI entries move their transform and pass the resulting speed to
 * their wheel spinners. UpdateStats reads the unlock flag from PlayerPrefs, swaps the sprite and
 * toggles the locked text and vykricnikImg.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCarScript : MonoBehaviour
{
  public int myId;
  private float offset;
  private Vector3 lastPos;
  private float multiplier = 470;
  public static int nowSelected = 0;
  public int selected;
  int selectedLast;

  public Sprite myLockedSprite, myUnlockedSprite;

  private WheelSpinScript[] myWheels;
  private Vector3 defSize = new Vector3(1, 1, 1);
  private float bigSizeMultiplier = 2.08f;

  public GameObject lockedText;
  public GameObject vykricnikImg;

  void Start()
  {
    myWheels = GetComponentsInChildren<WheelSpinScript>(true);
    UpdateStats();
  }

  void Update()
  {
    // Each id step away from nowCar is 470 units; e.g. myId 2 with nowCar 1 targets 470 + offset.
    float dick = (myId - ShopManagerScript.instance.nowCar) * multiplier + offset;
    RectTransform rect = GetComponent<RectTransform>();
    if (rect)
    {
      Vector2 pos = rect.anchoredPosition;
      // The factor deltaTime * 8 covers about 13% of the remaining gap per frame at 60 fps, so the
      // move eases out.
      pos.x = Mathf.Lerp(pos.x, dick, Time.deltaTime * 8);
      rect.anchoredPosition = pos;
      float sizeDif = 1;
      if (ShopManagerScript.instance.nowCar == myId)
      {
        sizeDif = bigSizeMultiplier;
      }
      // Vector2.Lerp drops z to 0 when assigned back to a Vector3, so the next lines restore z to
      // 1.
      rect.localScale = Vector2.Lerp(rect.localScale, defSize * sizeDif, 8 * Time.deltaTime);
      Vector3 rectSCale = rect.localScale;
      rectSCale.z = 1;
      rect.localScale = rectSCale;
    }
    else
    {
      Vector3 tmpPos = transform.position;
      tmpPos.x = Mathf.Lerp(tmpPos.x, dick, Time.deltaTime * 8);
      transform.position = tmpPos;
      float dif = lastPos.x - tmpPos.x;
      // Speed is the distance moved since the last frame divided by frame time, which makes the
      // wheels spin with the slide.
      float speed = dif / Time.deltaTime;
      WheelSpinScript[] tyre = myWheels;
      foreach (WheelSpinScript w in tyre)
      {
        w.mySpeed = speed;
      }
      lastPos = tmpPos;
    }

    // nowSelected is static and shared by all entries, and it changes only when this entry's
    // selected value changes.
    if (selected != selectedLast)
    {
      nowSelected = selected;
      selectedLast = selected;
    }
  }

  public void UpdateStats(bool firstSetup)
  {
    // GetInt returns 0 for a missing key, so cars start locked, except id 0.
    bool unlocked = PlayerPrefs.GetInt("ShopCarUnlocked" + myId.ToString()) == 1;
    if (myId == 0)
    {
      unlocked = true;
    }
    lockedText.SetActive(!unlocked);
    if (unlocked)
    {
      GetComponent<Image>().sprite = myUnlockedSprite;
      vykricnikImg.SetActive(false);
    }
    else
    {
      GetComponent<Image>().sprite = myLockedSprite;
      // Coins default to 50 when no balance has been stored yet.
      if (ShopManagerScript.instance.cars[myId].carCost <= PlayerPrefs.GetInt("Coins", 50))
      {
        vykricnikImg.SetActive(true);
      }
      else
      {
        vykricnikImg.SetActive(false);
      }
    }
    if (firstSetup == true)
    {
      float dick = (myId - ShopManagerScript.instance.nowCar) * multiplier + offset;
      RectTransform rect = GetComponent<RectTransform>();
      if (rect)
      {
        Vector2 pos = rect.anchoredPosition;
        // A lerp with t = 1 returns the target, so on first setup the entry snaps into place.
        pos.x = Mathf.Lerp(pos.x, dick, 1);
        rect.anchoredPosition = pos;
      }
    }
  }

  public void UpdateStats()
  {
    UpdateStats(false);
  }
}
