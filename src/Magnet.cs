/*
 * Holds per-level power-up tables. UpdateSelf loads the saved shop level that GetDuration indexes,
 * and unlocking needs the saved rank to reach rankUnlocks[0].
 */
using System;
using UnityEngine;

[Serializable]
public class Magnet
{
	public string DisplayName;
	public string Description;
	public int Level;
	public int[] rankUnlocks;
	public int[] priceSoft;
	public int[] pricePremium;
	public float[] durationSec;
	public float[] distanceLines;

	public Magnet()
	{
	}

	public void UpdateSelf()
	{
		Level = PlayerPrefs.GetInt("ShopPwrLevelMagnet");
	}

	public float GetDuration()
	{
		return durationSec[Level];
	}

	public bool IsUnlocked()
	{
		return PlayerPrefs.GetInt("Level") >= rankUnlocks[0];
	}

	public float GetMagnetDistance()
	{
		return 3.5f;
	}
}
