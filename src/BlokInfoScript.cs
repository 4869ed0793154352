using UnityEngine;

/// <summary>
/// Size and kind of a road block.
/// </summary>
public class BlokInfoScript : MonoBehaviour
{
    public float length;
    public bool twoSidedRoad;
}
