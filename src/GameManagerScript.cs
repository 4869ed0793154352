/*
 * Keeps scene-wide game state reachable through a static instance and offers lookup helpers that
 * other scripts call. Awake, Start and Update set the shared instance and refill the cached array
 * of objects tagged "Road", which GetClosestRoad reads. Start schedules a repeating enemy count
 * that is pushed into every SpawnEnemiesOnRoadScript, and it may show a pending short ad. The
 * other methods find the nearest tagged object by scanning the scene, raycast downward to name the
 * ground or find a road, format numbers for display and turn a lane index into a world z position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManagerScript : MonoBehaviour
{
    /// <summary>
    /// Description:
    /// This class holds and manages global variables and resources
    /// </summary>

    public static GameManagerScript instance = null;

    /// <summary>
    /// Number of lanes and the width of one lane, both read by GetLineZ.
    /// </summary>
    public int lineCount;
    public float lineSize;

    /// <summary>
    /// Refreshed by CountEnemies every two seconds, not every frame.
    /// </summary>
    public int enemiesCount;

    public bool gameOver;

    /// <summary>
    /// Rebuilt in Awake, Start and every Update, so GetClosestRoad sees roads that were added or
    /// removed.
    /// </summary>
    private GameObject[] allRoads;

    public float tutChanceMultiplier = 1;

    void Awake()
    {
        //singleton
        if (instance == null)
            instance = this;

        // Shrinks the more often the tutorial was shown, and a missing key reads as 0.
        // TutShownTimes 0 gives 25 and then 0.04, 3 gives 10 and then 0.1, and 5 or more gives a
        // value of 0 or less that is forced to 1, so the result stays in (0, 1].
        tutChanceMultiplier = 5 * (5 - PlayerPrefs.GetInt("TutShownTimes"));
        if (tutChanceMultiplier <= 0) tutChanceMultiplier = 1;
        tutChanceMultiplier = 1 / tutChanceMultiplier;

        allRoads = GameObject.FindGameObjectsWithTag("Road");
    }

    public int GetAndroidAPI()
    {

        // Get the Android API Level using AndroidJNI class
        try
        {
            // Reads the static SDK_INT field of android.os.Build.VERSION through JNI.
            System.IntPtr versionclass = AndroidJNI.FindClass("android.os.Build$VERSION");
            System.IntPtr sdkIntFieldID = AndroidJNI.GetStaticFieldID(versionclass, "SDK_INT", "I");
            int sdkLevel = AndroidJNI.GetStaticIntField(versionclass, sdkIntFieldID);

            return sdkLevel;
        }
        catch
        {
            // Any exception from the JNI calls makes the method report level 24.
            return 24;
        }
    }

    void Start()
    {
        // The first count runs at once, then again every 2 seconds.
        InvokeRepeating("CountEnemies", 0, 2);

        StartAppsFlyer();

        Debug.Log("Show short ad: " + PlayerPrefs.GetInt("showShortAd") + "\nNo ads: " + PlayerPrefs.GetInt("noads"));

        // Shows the ad only if showShortAd was saved as 1 and noads is not 1; both keys default to
        // 0.
        if (PlayerPrefs.GetInt("showShortAd", 0) == 1 && PlayerPrefs.GetInt("noads", 0) != 1)
        {
            // The flag is cleared before the ad call, so a later Start does not show the same ad
            // again.
            PlayerPrefs.SetInt("showShortAd", 0);
            PlayerPrefs.SetInt("levelsWithoutAd", 0);
            Debug.Log("Showing short ad!!");
            SingletonScript.instance.ShowShortAd();
        }

        allRoads = GameObject.FindGameObjectsWithTag("Road");
    }

    private void StartAppsFlyer()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }

    private void StartAppLovin()
    {
        
    }

    void Update()
    {
        // Restores the singleton whenever the static field is found empty.
        if (instance == null)
            instance = this;

        allRoads = GameObject.FindGameObjectsWithTag("Road");
    }

    public void GameOver()
    {
        // Sets the flag first, then asks the shop and leaderboard scripts to update.
        gameOver = true;
        ShopManagerScript.instance.UpdateStats();
        LeaderboardsScript.instance.UpdateSmashedCars();
    }

    public string MakeNiceNumber(int n)
    {
        // The int cast truncates instead of rounding: 1,234,567 becomes 12.34567, then 12, then
        // "1.2M", and 12,345 becomes "12.3K". ToString uses the current culture's decimal
        // separator.
        if (n >= 1000000)
        {
            float f = ((float)n / 1000000f);
            f = ((int)(f * 10)) / 10f;
            return f.ToString() + "M";
        }
        else if (n >= 10000)
        {
            float f = ((float)n / 1000f);
            f = ((int)(f * 10)) / 10f;
            return f.ToString() + "K";
        }
        else
        {
            // Values below 10,000 get a space before the last three digits, so 9876 becomes "9
            // 876" and 999 stays "999".
            string s = n.ToString();
            if (s.Length > 3)
            {
                s = s.Insert(s.Length - 3, " ");
            }
            if (s.Length > 7)
            {
                s = s.Insert(s.Length - 7, " ");
            }
            return s;
        }
    }

    void CountEnemies()
    {
        enemiesCount = GameObject.FindGameObjectsWithTag("EnemyCar").Length;

        foreach (SpawnEnemiesOnRoadScript spawner in FindObjectsOfType(typeof(SpawnEnemiesOnRoadScript)))
        {
            spawner.enemiesCount = enemiesCount;
        }
    }

    public string GetGroundType(Vector3 point)
    {
        //get ground type
        int layer = 1 << 9;
        // Layers 9 and 13 are combined and then inverted, so the ray skips those two layers and
        // reports the first other collider below.
        layer |= 1 << 13;
        layer = ~layer;
        RaycastHit hit;
        // Starting 999 units above the point lets the downward ray reach ground even when the
        // point lies under it; "unknown" means nothing was hit.
        if (Physics.Raycast(point + new Vector3(0, 999, 0), -Vector3.up, out hit, Mathf.Infinity, layer))
        {
            return hit.transform.tag;
        }
        return "unknown";
    }

    public GameObject GetClosestRoad(Vector3 fromPoint)
    {
        // Falls back to a fresh tag search when the cache is empty. A road only replaces the
        // current one if it is strictly closer, so ties keep the earlier road.
        GameObject closestRoad = allRoads.Length > 0 ? allRoads[0] : GameObject.FindGameObjectWithTag("Road");
        float distance = Vector3.Distance(closestRoad.transform.position, fromPoint);

        GameObject[] roads = allRoads.Length > 0 ? allRoads : GameObject.FindGameObjectsWithTag("Road");
        foreach (GameObject road in roads)
        {
            float newDistance = Vector3.Distance(road.transform.position, fromPoint);
            if (newDistance < distance)
            {
                closestRoad = road;
                distance = newDistance;
            }
        }

        return closestRoad;
    }

    public float GetAngleOfTerrainAtPoint(Vector3 point)
    {
        float angle = 0;
        return angle;
    }

    public GameObject GetRoadAtPosition(Vector3 point)
    {
        // 2048 is bit 11, so only colliders on layer 11 are hit.
        int mask = 2048;
        RaycastHit hit;
        if (Physics.Raycast(point + new Vector3(0, 999, 0), -Vector3.up, out hit, Mathf.Infinity, mask))
        {
            point.y = hit.point.y;
        }
        else
        {
            return null;
        }

        GameObject closestRoad = hit.transform.gameObject;

        // The hit collider may belong to a child object; its root is returned if the root has the
        // Road tag, otherwise null.
        if (closestRoad.transform.CompareTag("Road"))
        {
            
            return closestRoad;
        }
        
        if (closestRoad.transform.root.CompareTag("Road"))
        {
            
            return closestRoad.transform.root.gameObject;
        }

        return null;
    }

    public GameObject GetClosestEnemy(Vector3 fromPoint)
    {
        // Returns null early when no object tagged EnemyCar exists.
        GameObject closestEnemy = GameObject.FindGameObjectWithTag("EnemyCar");
        if (!closestEnemy)
        {
            return null;
        }

        float distance = Vector3.Distance(closestEnemy.transform.position, fromPoint);

        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("EnemyCar"))
        {
            float newDistance = Vector3.Distance(enemy.transform.position, fromPoint);
            if (newDistance < distance)
            {
                closestEnemy = enemy;
                distance = newDistance;
            }
        }

        return closestEnemy;
    }

    public float GetClosestEnemyDistance(Vector3 fromPoint)
    {
        GameObject closestEnemy = GameObject.FindGameObjectWithTag("EnemyCar");
        if (!closestEnemy)
        {
            // float.MaxValue stands for no enemy, so range checks against it fail.
            return float.MaxValue;
        }

        float distance = Vector3.Distance(closestEnemy.transform.position, fromPoint);

        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("EnemyCar"))
        {
            float newDistance = Vector3.Distance(enemy.transform.position, fromPoint);
            if (newDistance < distance)
            {
                closestEnemy = enemy;
                distance = newDistance;
            }
        }

        return distance;
    }

    public GameObject GetClosestCar(Vector3 fromPoint)
    {
        // Cars with all three tags are merged into one list and scanned together.
        List<GameObject> allCars = new List<GameObject>();

        allCars.AddRange(GameObject.FindGameObjectsWithTag("EnemyCar"));
        allCars.AddRange(GameObject.FindGameObjectsWithTag("CrossroadCar"));
        allCars.AddRange(GameObject.FindGameObjectsWithTag("OpposingCar"));

        if (allCars.Count == 0)
        {
            return null;
        }

        GameObject closestCar = allCars[0];

        float distance = Vector3.Distance(closestCar.transform.position, fromPoint);

        foreach (GameObject car in allCars)
        {
            float newDistance = Vector3.Distance(car.transform.position, fromPoint);
            if (newDistance < distance)
            {
                closestCar = car;
                distance = newDistance;
            }
        }

        return closestCar;
    }

    public GameObject GetClosestCrossroadCar(Vector3 fromPoint)
    {
        GameObject closestCar = GameObject.FindGameObjectWithTag("CrossroadCar");
        if (!closestCar)
        {
            return null;
        }

        float distance = Vector3.Distance(closestCar.transform.position, fromPoint);

        foreach (GameObject car in GameObject.FindGameObjectsWithTag("CrossroadCar"))
        {
            float newDistance = Vector3.Distance(car.transform.position, fromPoint);
            if (newDistance < distance)
            {
                closestCar = car;
                distance = newDistance;
            }
        }

        return closestCar;
    }

    public Vector3 GetPointOnRoad(Vector3 fromPoint)
    {
        // Keeps x and z and drops the height, so the road surface is taken to be at y 0.
        Vector3 point = new Vector3(fromPoint.x, 0, fromPoint.z);
        return point;
    }

    public float GetLineZ(int line)
    {
        // Lanes out of range are clamped to the first or last one, and lanes are centred on 0.
        // With lineCount 4 and lineSize 2, lane 0 gives (0 - 2 + 0.5) * 2 = -3 and lane 3 gives 3.
        if (line >= lineCount)
            line = lineCount - 1;
        if (line < 0)
            line = 0;
        float lanePos = line - (lineCount / 2f) + 0.5f;
        float preciseLane = lanePos * lineSize;
        return preciseLane;
    }
}
