/*
 * Passes purchase and restore requests to AppStore. A purchase reaches Owned only when its
 * callback reports paid, while restore calls Owned directly. Only "noads" is recorded, as a
 * PlayerPrefs flag.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through the app store; an owned "noads" turns the ads off.
/// </summary>
public class Purchaser : MonoBehaviour
{
    public static Purchaser instance;

    void Awake()
    {
        instance = this;
    }

    public void BuyProductID(string productId)
    {
        AppStore.Purchase(productId, OnPurchase);
    }

    public void RestorePurchases()
    {
        AppStore.Restore(Owned);
    }

    void OnPurchase(string productId, bool paid)
    {
        if (paid)
        {
            Owned(productId);
        }
        else
        {
            Debug.Log("Purchase failed: " + productId);
        }
    }

    void Owned(string productId)
    {
        // Any other product id is ignored.
        if (productId == "noads")
        {
            PlayerPrefs.SetInt("noads", 1);
        }
    }
}
