using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD bar of the bonus: shows nitro running down, and keeps the bonus value.
/// </summary>
public class BonusFillScript : MonoBehaviour
{
    public static BonusFillScript instance;

    public Image fillImage;
    public float bonusValue;
    private float nitroTime;
    private float nitroLeft;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (nitroTime > 0 && nitroLeft > 0)
        {
            nitroLeft -= Time.deltaTime;
            fillImage.fillAmount = Mathf.Clamp01(nitroLeft / nitroTime);
        }
    }

    /// <summary>
    /// Fills the bar and runs it down over the seconds given; 0 keeps it full.
    /// </summary>
    public void NewNitro(float seconds)
    {
        nitroTime = seconds;
        nitroLeft = seconds;
        fillImage.fillAmount = 1f;
    }

    public void EndNitro()
    {
        nitroTime = 0;
        nitroLeft = 0;
        fillImage.fillAmount = 0f;
    }

    public void AddValue(float value)
    {
        bonusValue += value;
    }
}
