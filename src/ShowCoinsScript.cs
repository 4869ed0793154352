/*
 * Shows coins, gems and rank each frame. The displayed coin total counts toward the saved value
 * rather than jumping to it, and shop stats are refreshed once each time the count settles.
 */
using UnityEngine;
using UnityEngine.UI;


// This script is used to load and show the PlayerPrefs for Coins and Gems and Ranks

public class ShowCoinsScript : MonoBehaviour
{
	public Text softText;
	public Text premiumText;
	public Text rankText;

	private float coinsPerSecond = 100;
	private float lastCoinsCount = 0;
	private bool madeIt = false;

	// Use this for initialization
	void Start ()
	{
		lastCoinsCount = PlayerPrefs.GetInt("Coins", 50);
	}
	
	// Update is called once per frame
	void Update ()
	{
		int newCoinsCount = PlayerPrefs.GetInt("Coins", 50);
		// Speed multiplier taken from the gap, never smaller than 1 in size: a gap of 500 gives 5,
		// so 500 coins per second, easing to 100 per second once the gap is under 100.
		float divided = (newCoinsCount - lastCoinsCount) / coinsPerSecond;
		if (divided < 1 && divided > 0) divided = 1;
		if (divided > -1 && divided < 0) divided = -1;
		if(newCoinsCount > lastCoinsCount)
		{
			lastCoinsCount += Time.deltaTime * coinsPerSecond * divided;
			// Clamping lands the value exactly on the target, so the equality check below can
			// succeed.
			if (lastCoinsCount > newCoinsCount) lastCoinsCount = newCoinsCount;
			madeIt = false;
		}
		else if (newCoinsCount < lastCoinsCount)
		{
			lastCoinsCount += Time.deltaTime * coinsPerSecond * divided;
			if (lastCoinsCount < newCoinsCount) lastCoinsCount = newCoinsCount;
			madeIt = false;
		}

		if(newCoinsCount == lastCoinsCount && !madeIt)
		{
			lastCoinsCount = newCoinsCount;
			// madeIt limits UpdateStats to one call per settle; because Start already matches the
			// saved value, it also fires on the first frame.
			madeIt = true;
			ShopManagerScript.instance.UpdateStats();
		}

		if (softText) softText.text = MakeNiceNumber((int)lastCoinsCount);
		if (premiumText) premiumText.text = MakeNiceNumber(PlayerPrefs.GetInt("Gems"));
		if (rankText) rankText.text = PlayerPrefs.GetInt("Level").ToString();
    }

	private string MakeNiceNumber(int n)
	{
		return GameManagerScript.instance.MakeNiceNumber(n);
	}

	public void BuyCoinsClicked()
    {
	}
}
