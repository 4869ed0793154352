using UnityEngine;

/// <summary>
/// Car shop: the cars, their upgrades (battery, max speed, recuperation, insane mode) with levels
/// saved per car, browsing, buying, and the stats of the selected car that DriveScript loads.
/// </summary>
public class ShopManagerScript : MonoBehaviour
{
    public static ShopManagerScript instance;

    public Car[] cars;
    [HideInInspector]
    public Material[] carLastMaterials;
    [HideInInspector]
    public int nowCar;
    [HideInInspector]
    public bool shopOpen;
    [Tooltip("Max speed in km/h at upgrade level 0; each level adds the car's speedBoost.")]
    public float baseMaxSpeed = 70f;

    void Awake()
    {
        instance = this;
        carLastMaterials = new Material[cars.Length];
        for (int i = 0; i < cars.Length; i++)
        {
            carLastMaterials[i] = cars[i].material;
        }
        nowCar = PlayerPrefs.GetInt("ShopCarSelected");
        // Every player owns the starting car; the upgrade buttons read this key.
        PlayerPrefs.SetInt("ShopCarUnlocked0", 1);
    }

    void Start()
    {
        UpdateStats();
    }

    /// <summary>
    /// Opens or closes the shop; closing it brings back the selected car.
    /// </summary>
    public void OpenShop(bool open)
    {
        shopOpen = open;
        if (!open)
        {
            nowCar = PlayerPrefs.GetInt("ShopCarSelected");
            PlayerCarModelScript.carSelected = nowCar;
        }
        UpdateStats();
    }

    Car GetCar(int carId)
    {
        return cars[carId == -1 ? nowCar : carId];
    }

    bool IsUnlocked(int carId)
    {
        return PlayerPrefs.GetInt("ShopCarUnlocked" + carId) == 1;
    }

    string LevelKey(int carId, string upgrade)
    {
        return "ShopCarLevel" + GetCar(carId).carId + upgrade;
    }

    public int GetLevel(int carId, string upgrade)
    {
        return PlayerPrefs.GetInt(LevelKey(carId, upgrade));
    }

    /// <summary>
    /// Pays the price from the saved coins, when they are enough.
    /// </summary>
    bool Pay(int price)
    {
        int coins = PlayerPrefs.GetInt("Coins", 50);
        if (price > coins) return false;
        PlayerPrefs.SetInt("Coins", coins - price);
        return true;
    }

    /// <summary>
    /// Number of levels; the one-level upgrades have two (not bought, bought).
    /// </summary>
    public int GetMaxLevel(int carId, string upgrade)
    {
        Car car = GetCar(carId);
        if (upgrade == "battery") return car.battery.Length;
        if (upgrade == "max speed") return car.maxSpeedCost.Length;
        return 2;
    }

    float ValueAt(Car car, string upgrade, int level)
    {
        if (upgrade == "battery") return car.battery[level];
        if (upgrade == "max speed") return baseMaxSpeed + car.speedBoost * level;
        if (level == 0) return -1;
        return upgrade == "recuperation" ? car.recuperation : car.insaneMode;
    }

    int PriceAt(Car car, string upgrade, int level)
    {
        if (upgrade == "battery") return car.batteryCost[level];
        if (upgrade == "max speed") return car.maxSpeedCost[level];
        return upgrade == "recuperation" ? car.recuperationCost : car.insaneModeCost;
    }

    /// <summary>
    /// Value at the saved level, -1 for a one-level upgrade not bought.
    /// </summary>
    public float GetValue(int carId, string upgrade)
    {
        return ValueAt(GetCar(carId), upgrade, GetLevel(carId, upgrade));
    }

    public float GetNextValue(string upgrade)
    {
        return ValueAt(GetCar(-1), upgrade, GetLevel(-1, upgrade) + 1);
    }

    public int GetNextPrice(string upgrade)
    {
        return PriceAt(GetCar(-1), upgrade, GetLevel(-1, upgrade) + 1);
    }

    /// <summary>
    /// Buys the next level of an upgrade of the car on show, when it is unlocked and affordable.
    /// </summary>
    public void BuyUpgrade(string upgrade)
    {
        int next = GetLevel(-1, upgrade) + 1;
        if (!IsUnlocked(nowCar) || next >= GetMaxLevel(-1, upgrade) || !Pay(GetNextPrice(upgrade))) return;
        PlayerPrefs.SetInt(LevelKey(-1, upgrade), next);
        UpdateStats();
    }

    /// <summary>
    /// Unlocks and selects the car on show, when affordable; an in-app car is not sold for coins.
    /// </summary>
    public void BuyCar()
    {
        if (IsUnlocked(nowCar) || GetCar(-1).iapCar || !Pay(GetCar(-1).carCost)) return;
        PlayerPrefs.SetInt("ShopCarUnlocked" + nowCar, 1);
        PlayerPrefs.SetInt("ShopCarSelected", nowCar);
        UpdateStats();
    }

    /// <summary>
    /// Shows the next or previous car; an unlocked one becomes the selected car.
    /// </summary>
    public void MoveCars(int step)
    {
        nowCar = Mathf.RoundToInt(Mathf.Clamp(nowCar + step, 0, cars.Length - 1));
        PlayerCarModelScript.carSelected = nowCar;
        if (IsUnlocked(nowCar))
        {
            PlayerPrefs.SetInt("ShopCarSelected", nowCar);
        }
        UpdateStats();
    }

    /// <summary>
    /// Saves the selected car's stats for DriveScript and refreshes the shop's cards and labels.
    /// </summary>
    public void UpdateStats()
    {
        int selected = PlayerPrefs.GetInt("ShopCarSelected");
        PlayerPrefs.SetFloat("CarStatsMaxSpeed", GetValue(selected, "max speed"));
        PlayerPrefs.SetFloat("CarStatsBattery", GetValue(selected, "battery"));
        PlayerPrefs.SetFloat("CarStatsRecuperation", GetValue(selected, "recuperation"));
        PlayerPrefs.SetFloat("CarStatsInsaneMode", GetValue(selected, "insane mode"));
        PlayerPrefs.SetFloat("CarStatsLineChangeSpeed", cars[selected].lineChangeSpeed);
        foreach (ShopCarScript card in FindObjectsOfType<ShopCarScript>())
        {
            card.UpdateStats();
        }
        foreach (ShopItemName itemName in FindObjectsOfType<ShopItemName>())
        {
            itemName.UpdateStats();
        }
        foreach (ShopItemValueScript itemValue in FindObjectsOfType<ShopItemValueScript>())
        {
            itemValue.UpdateStats();
        }
    }
}
