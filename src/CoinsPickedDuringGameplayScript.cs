/*
 * Shows the coins picked in a run and animates collecting them. The no-argument UpdateStats shows
 * the total in collectedCoinsText, sets the main text to 0 and plays an animation.
 * StartCollectingCoins then makes Update count the main text up to pickedYet over timeToCollect
 * seconds while the other text counts down. InstantCollectAndDisableText jumps straight to the
 * end. Whenever the stats are refreshed after a win, the double-coins button is shown, and
 * CoinsDoubled spawns a popup carrying the total.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsPickedDuringGameplayScript : MonoBehaviour
{
    public static CoinsPickedDuringGameplayScript instance = null;

    public Text myText;
    public int pickedYet;
    public string preString = "COINS PICKED";
    public GameObject doubleAdButton;
    public GameObject gateCoinsPopup;
    public Transform showCoinsTransform;
    public Text collectedCoinsText;
    private bool finishedCollectingCoins;
    public float timeToCollect = 0.5f;
    private bool startedCollectingCoins;
    private float collectingP;

    private void Awake()
    {
        // The first instance stays registered; later ones do not replace it.
        if (instance == null) instance = this;
        UpdateLanguage();

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(startedCollectingCoins)
        {
            collectingP += Time.deltaTime / timeToCollect;
            if(collectingP>=1)
            {
                collectingP = 1;
                startedCollectingCoins = false;
                finishedCollectingCoins = true;
            }
            // E.g. 40 coins and timeToCollect 0.5: after 0.25 s collectingP is 0.5, so both texts
            // show 20. The casts truncate.
            UpdateStats((int)(pickedYet * collectingP));
            collectedCoinsText.text = ((int)(pickedYet * (1 - collectingP))).ToString();

        }
    }

    public void UpdateLanguage()
    {
        preString = I2.Loc.LocalizationManager.GetTranslation("COINS PICKED", true, 0, true, false, null, null);
        
        // The text is rewritten only after collection finishes, since Update rewrites it every
        // frame while counting.
        if (collectingP >= 1)
            UpdateStats((int)(pickedYet * collectingP));
    }

    public void InstantCollectAndDisableText()
    {
        collectingP = 1;
        if(collectingP>=1)
        {
            collectingP = 1;
            startedCollectingCoins = false;
            finishedCollectingCoins = true;
        }
        UpdateStats((int)(pickedYet * collectingP));
        collectedCoinsText.text = ((int)(pickedYet * (1 - collectingP))).ToString();
        collectedCoinsText.gameObject.SetActive(false);
    }

    public void UpdateStats(int coinsPicked)
    {
        myText.text = preString + ": " + coinsPicked;

        if (DriveScript.instance.gameWon)
        {
            doubleAdButton.SetActive(true);
        }
    }

    private void OnEnable()
    {
        // On enable, the leftover counter hides when collection is done or nothing was picked. The
        // whole object hides again if driving has not started.
        if(finishedCollectingCoins || pickedYet==0)
        {
            collectedCoinsText.gameObject.SetActive(false);
        }

        if (!DriveScript.instance.startedDriving) gameObject.SetActive(false);
        if (!DriveScript.instance.gameWon)
        {
            doubleAdButton.SetActive(false);
        }
    }

    public void UpdateStats()
    {
        if (pickedYet <= 0)
        {
            collectedCoinsText.gameObject.SetActive(false);
        }
        else
        {
            collectedCoinsText.gameObject.SetActive(true);
        }
        
        UpdateStats(0);
        collectedCoinsText.text = pickedYet.ToString();
        GetComponent<Animator>().Play("gainedCoinsAnim");
    }

    public void StartCollectingCoins()
    {
        startedCollectingCoins = true;
    }

    public void CoinsDoubled()
    {
        GameObject go = Instantiate(gateCoinsPopup, transform);
        go.transform.SetParent(showCoinsTransform);
        // The popup receives the current total. Hiding the button afterwards stops doubling from
        // being offered again until a refresh after a win shows it.
        go.GetComponent<GateCoinPopScript>().myCoins = pickedYet;
        go.GetComponentInChildren<Text>().text = pickedYet.ToString();
        doubleAdButton.SetActive(false);
    }


    public void PickingAnimationStarted()
    {
    }
}
