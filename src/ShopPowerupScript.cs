using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Power-up data of the shop: unlocks by rank and durations by shop level.
/// </summary>
public class ShopPowerupScript : MonoBehaviour
{
    public static ShopPowerupScript instance;

    public Battery Battery;
    public Magnet Magnet;
    public Shield Shield;
    public GreenLights GreenLights;
    public GreenLine GreenLine;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Ids of the unlocked pickups, as PowerupScript indexes them: 0 energy, 1 magnet, 2 shield,
    /// 3 green lights.
    /// </summary>
    public List<int> GetUnlockedPwrs()
    {
        List<int> unlocked = new List<int>();
        Battery.UpdateSelf();
        if (Battery.IsUnlocked()) unlocked.Add(0);
        Magnet.UpdateSelf();
        if (Magnet.IsUnlocked()) unlocked.Add(1);
        Shield.UpdateSelf();
        if (Shield.IsUnlocked()) unlocked.Add(2);
        GreenLights.UpdateSelf();
        if (GreenLights.IsUnlocked()) unlocked.Add(3);
        return unlocked;
    }

    public float GetPwrDuration(string name)
    {
        switch (name)
        {
            case "energy": Battery.UpdateSelf(); return Battery.GetDuration();
            case "magnet": Magnet.UpdateSelf(); return Magnet.GetDuration();
            case "shield": Shield.UpdateSelf(); return Shield.GetDuration();
            case "greenLights": GreenLights.UpdateSelf(); return GreenLights.GetDuration();
        }
        return 0f;
    }
}
