using UnityEngine;

/// <summary>
/// A charging line: the car charges while its speed is between min and max km/h. The band and the
/// charge power come from the green line power-up at its shop level.
/// </summary>
public class GreenLineScript : MonoBehaviour
{
    public int myLine;
    public float min;
    public float max;
    public float chargePower;

    void Start()
    {
        GreenLine greenLine = ShopPowerupScript.instance.GreenLine;
        greenLine.UpdateSelf();
        min = greenLine.startingSpeed[greenLine.Level];
        max = greenLine.endingSpeed[greenLine.Level];
        chargePower = greenLine.GetChargePower();
    }
}
