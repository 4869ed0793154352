/*
 * Holds per-level duration and power tables, indexed by the shop level that UpdateSelf loads from
 * PlayerPrefs.
 */
using System;
using UnityEngine;

[Serializable]
public class Shield
{
	public string DisplayName;
	public string Description;
	public int Level;
	public int[] rankUnlocks;
	public int[] priceSoft;
	public int[] pricePremium;
	//Levels
	public float[] durationSec;
	public float[] shieldPower;

	public Shield()
	{
	}

	public void UpdateSelf()
	{
		Level = PlayerPrefs.GetInt("ShopPwrLevelShield");
	}

	public float GetDuration()
	{
		return durationSec[Level];
	}

	public bool IsUnlocked()
	{
		return PlayerPrefs.GetInt("Level") >= rankUnlocks[0];
	}

	public float GetShieldPower()
	{
		// shieldPower is stored as a percentage, so 40 becomes 0.4.
		return shieldPower[Level] / 100;
	}
}
