/*
 * Holds per-level tables for this power-up. UpdateSelf reads the saved shop level, and GetDuration
 * and HasCarSiren index their arrays with it, so call it first.
 */
using System;
using UnityEngine;

[Serializable]
public class GreenLights
{
	public string DisplayName;
	public string Description;
	public int Level;
	public int[] rankUnlocks;
	public int[] priceSoft;
	public int[] pricePremium;
	public float[] durationSec;
	public bool[] carSiren;

	public GreenLights()
	{
	}

	public void UpdateSelf()
	{
		Level = PlayerPrefs.GetInt("ShopPwrLevelGreenLights");
	}

	public float GetDuration()
	{
		return durationSec[Level];
	}

	public bool IsUnlocked()
	{
		return PlayerPrefs.GetInt("Level") >= rankUnlocks[0];
	}

	public bool HasCarSiren()
	{
		return carSiren[Level];
	}
}
