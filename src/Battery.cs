/*
 * Holds one power-up's per-level tables. UpdateSelf loads the saved shop level, which GetDuration
 * then uses as the array index.
 */
using System;
using UnityEngine;

[Serializable]
public class Battery
{
	public string DisplayName;
	public string Description;
	public int Level;
	public int[] rankUnlocks;
	public int[] priceSoft;
	public int[] pricePremium;
	public float[] durationSec;

	public Battery()
	{
	}

	public void UpdateSelf()
	{
		Level = PlayerPrefs.GetInt("ShopPwrLevelBattery");
	}

	public float GetDuration()
	{
		return durationSec[Level];
	}

	public bool IsUnlocked()
	{
		return PlayerPrefs.GetInt("Level") >= rankUnlocks[0];
	}
}
