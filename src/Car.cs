using System;
using UnityEngine;

#region << Car >>

[Serializable]
public class Car
{
  public string name;
  /// <summary>
  /// Car ID
  /// </summary>
  public int carId;         //CarID
  public Material material;

  [HideInInspector]
  public int rankUnlock;    //Rank unlock CAR
  public int carCost;       //costs to unlock car

  [Space]
  [HideInInspector]
  public int[] battery;     //max health: value
  [HideInInspector]
  public int[] batteryCost; //max health: price

  [Space]
  public int speedBoost;          //MAX_SPEED_BOOST: value
  [HideInInspector]
  public int[] maxSpeedCost;      //MAX_SPEED_BOOST: price

  [Space]
  [HideInInspector]
  public float recuperation;  //OVERSPEED RECUPERATION: value
  /// <summary>
  /// Single-level upgrade: one price, no per-level array.
  /// </summary>
  [HideInInspector]
  public int recuperationCost;//OVERSPEED RECUPERATION: price (cost)

  [Space]
  [HideInInspector]
  public float insaneMode;  //INSANE MODE: value
  [HideInInspector]
  public int insaneModeCost;//INSANE MODE: price (cost)

  [Space]
  [HideInInspector]
  public int lineChangeSpeed;

  public Sprite lockedSprite;
  public Sprite unlockedSprite;

  public bool iapCar;
  public float iapPrice;

  public bool extraCoinsPerLevel;
  /// <summary>
  /// Defaults to 1, leaving coin rewards unchanged.
  /// </summary>
  public float coinsMultiplier = 1;

  public bool unlimitedShield;
}

#endregion
