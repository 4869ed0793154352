/*
 * Turns the first touch into left and right swipes that scroll the shop's cars while the shop is
 * open. Swipe tracks a press from start to release. Once the finger has moved more than 50 pixels,
 * the dominant axis picks a direction and the gesture is reset, so one press fires at most once.
 */
using UnityEngine;

public class SwipeScript : MonoBehaviour
{
        private Vector2 firstPressPos;
        private Vector2 secondPressPos;
        private Vector2 currentSwipe;
        private bool isSwiping;

        public DriveScript ds;
    // Start is called before the first frame update
    void Start()
    {
        ResetSwipes();
    }

    // Update is called once per frame
    void Update()
    {
        // Swipes are read only while the shop is open.
        if (ShopManagerScript.instance.shopOpen)
            Swipe();
    }

    public void Swipe()
        {
            if (Input.touches.Length > 0)
            {
                Touch t = Input.GetTouch(0);

                if(t.phase == TouchPhase.Began)
                {
                    firstPressPos = t.position;
                    Tap();
                    isSwiping = true;
                }
                else if(t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
                {
                    // The reset happens before the distance check, so the frame a finger lifts
                    // never fires a swipe.
                    if (isSwiping)
                        ResetSwipes();
                    TapRelease();
                }

                if (isSwiping)
                { 
                    secondPressPos = t.position;
                    currentSwipe = secondPressPos - firstPressPos;

                    // The threshold is in screen pixels. For example, a drag of (-80, 30) has a
                    // length of about 85 and a larger x, so it counts as a left swipe.
                    if (currentSwipe.magnitude > 50)
                    {
                    
                        float x = currentSwipe.x;
                        float y = currentSwipe.y;
                        
                        if (Mathf.Abs(x) > Mathf.Abs(y))
                        {   //left/right
                            if (x < 0)
                            {
                                SwipedLeft();
                            }
                            else
                            {
                               SwipedRight();
                            }
                        }
                        else
                        {   //up/down
                            if (y > 0)
                            {
                                SwipedUp();
                            }
                            else
                            {
                                SwipedDown();
                            }
                        }
                    
                        ResetSwipes();
                    }
                }
            }
        }

    private void ResetSwipes()
    {
        firstPressPos = secondPressPos = currentSwipe = Vector2.zero;
        isSwiping = false;
    }

    private void SwipedUp()
    {

    }

    private void SwipedDown()
    {

    }

    private void SwipedRight()
    {
        // Swipes are ignored until the tutorial has been played.
        if (PlayerPrefs.GetInt("tutorialPlayed", 0) == 0)
            return;
        
        ShopManagerScript[] shop = FindObjectsOfType(typeof(ShopManagerScript)) as ShopManagerScript[];

        if (shop.Length > 0)
        {
            // A right swipe moves the cars by -1 and a left swipe by +1; only the first shop found
            // is used.
            shop[0].MoveCars(-1);
        }
    }
    
    private void SwipedLeft()
    {
        if (PlayerPrefs.GetInt("tutorialPlayed", 0) == 0)
            return;
        
        ShopManagerScript[] shop = FindObjectsOfType(typeof(ShopManagerScript)) as ShopManagerScript[];

        if (shop.Length > 0)
        {
            shop[0].MoveCars(1);
        }
    }

    void Tap()
    {
        
    }

    void TapRelease()
    {
       
    }
}
