/*
 * Holds per-level speed, charge and length tables. UpdateSelf loads the saved level used as the
 * index, and unlocking has no rank requirement.
 */
using System;
using UnityEngine;

[Serializable]
public class GreenLine
{
	public string DisplayName;
	public string Description;
	public int Level;
	public int[] rankUnlocks;
	public int[] priceSoft;
	public int[] pricePremium;
	//Levels
	public float[] startingSpeed;
	public float[] endingSpeed;
	public float[] chargePower;      //Bonus percent
	public float[] length;

	private GreenLine()
	{

	}

	public void UpdateSelf()
	{
		Level = PlayerPrefs.GetInt("ShopPwrLevelGreenLine");
	}

	public bool IsUnlocked()
	{
		return true;
	}

	public float GetChargePower()
	{
		// Turns a stored percentage into a fraction, so 25 gives 0.25.
		return chargePower[Level] / 100;
	}
}
