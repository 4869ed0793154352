using UnityEngine;
using UnityEngine.UI;

public class ShopItemName : MonoBehaviour
{
  public string myName;
  private int nowCar;
  public GameObject progressBar;

  void Start()
  {

  }

  public void UpdateStats()
  {
    // Builds "name (level/max)" for an upgrade of the current car (-1).
    int level = ShopManagerScript.instance.GetLevel(-1, myName);
    int maxLevel = ShopManagerScript.instance.GetMaxLevel(-1, myName);
    // Except for two levels the stored level is zero-based, so one is added; with two levels
    // (not bought, bought) the max drops by one.
    if (maxLevel != 2)
    {
      level++;
    }
    else
    {
      maxLevel--;
    }
    string dick = myName + " (" + level.ToString() + "/" + maxLevel.ToString() + ")";
    GetComponent<Text>().text = dick;
    if (progressBar)
    {
      Vector3 size = progressBar.transform.localScale;
      size.x = (float)level / (float)maxLevel;
      progressBar.transform.localScale = size;
    }
  }
}
