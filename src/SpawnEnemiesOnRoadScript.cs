/*
 * Fills a road block with enemy cars. Start rolls how many cars this block gets from its range and
 * the current level's multiplier. SpawnAll then places them along the block once, either when the
 * player's car comes near or at once on a menu road. While the block lies behind the player,
 * Update can also add single cars near its origin when no enemy is close. Each car is instantiated
 * from a prefab list, told its lane and parent road, and started.
 */
using System.Collections.Generic;
using EZObjectPools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpawnEnemiesOnRoadScript : MonoBehaviour
{
    [Header("Basic")]
    public bool spawnEnemies;
    public GameObject[] enemies;
    public GameObject[] undestroyableEnemies;
    public GameObject[] opposingEnemies;
    public int minEnemiesCount;
    public int maxEnemiesCount;
    public bool spawnBehindPlayer;
    public float enemyCarDistance;
    public int maximumTotalEnemies;

    /// <summary>
    /// Static, so every block shares the value set by the last one to start; it comes from the
    /// current level.
    /// </summary>
    public static float enemyCountMultiplier;
    private float enemyCountMultiplierLast;
    public float myEnemyCountMultiplier;
    
    
    [Header("Advanced")]
    public List<EZObjectPool> objectPools;
    public bool isMenuRoad;

    private bool allEnemiesSpawned = false;
    public float myEnemiesCount, trafficDensityMultiplier = 1000;
    public int linesCount;
    private float roadLength;
    public float offsetY;
    [HideInInspector]
    public int enemiesCount = 0;
    private GameObject car;

    // Start is called before the first frame update
    void Start()
    {
        // Blocks whose origin is past x 50 spawn nothing.
        if (transform.position.x > 50.0f)
            spawnEnemies = false;
        else
            spawnEnemies = true;
        
        enemyCountMultiplier = LevelFillScript.instance.NowLevel().EnemyCountMultiplier;
        car = GameObject.FindGameObjectWithTag("Car");
        roadLength = GetComponent<BlokInfoScript>().length;
        // A float roll; for example, min 2, max 4 and multiplier 1.5 give a value in [3, 7.5), and
        // SpawnAll places one car per whole unit of it.
        myEnemiesCount = Random.Range(minEnemiesCount * enemyCountMultiplier, (maxEnemiesCount + 1) * enemyCountMultiplier);

        if (isMenuRoad)
        {
            SpawnAll();
        }
    }

    void Update()
    {
        if (spawnEnemies && !allEnemiesSpawned)
        {
            if (car)
            {
                // Spawning starts once the car is within 200 units past the block's origin on x;
                // allEnemiesSpawned then limits it to one pass.
                if (car.transform.position.x < transform.position.x + 200)
                {
                    SpawnAll();
                }
            }
        }

        if (spawnEnemies && car && spawnBehindPlayer && enemiesCount < maximumTotalEnemies * enemyCountMultiplier && !DriveScript.instance.gameWon)
        {
            // This branch needs the block's origin to be at least 30 units behind the car on x. A
            // car is added only if some enemy exists and the closest one is farther than
            // enemyCarDistance from the origin; with no enemy at all, nothing is added.
            if(transform.position.x > car.transform.position.x + 30)
            {
                GameObject closestEnemy = GameManagerScript.instance.GetClosestEnemy(transform.position);
                
                if (closestEnemy && Vector3.Distance(transform.position, closestEnemy.transform.position) > enemyCarDistance)
                {
                    SpawnOneCarBehindPlayer(transform.position.x - 5.0f);
                }
            }
        }
    }

    private void SpawnOneCarBehindPlayer(float x)
    {
        Vector3 position = transform.position;
        position.x = x;

        position = GameManagerScript.instance.GetPointOnRoad(position);
        position.y += offsetY;

        bool twoSided = gameObject.GetComponent<BlokInfoScript>().twoSidedRoad;
        int line;

        // The int Random.Range excludes its upper bound. On two-sided roads lanes 0 and 1 are
        // skipped here, because SpawnAll gives those lanes to oncoming traffic.
        if (twoSided)
        {
            line = Random.Range(2, linesCount);
        }
        else
        {
            line = Random.Range(0, linesCount);
        }
        
        position.z = GameManagerScript.instance.GetLineZ(line);

        SpawnCar(position, line, enemies[Random.Range(0, enemies.Length)]);
    }

    private void SpawnAll()
    {
        // i runs to the whole part of the float count. For example, roadLength 60 and count 4.7
        // give 4 cars spaced 12.77 apart, the first one 12.77 back from the origin.
        for (int i = 1; i <= myEnemiesCount; i++)
        {
            Vector3 position = this.transform.position;
          
            position.x = this.transform.position.x - roadLength / myEnemiesCount * i;
            position.y += 1.0f;
            position.z = 0;
            
            BlokInfoScript blokInfoScript = gameObject.GetComponent<BlokInfoScript>();
            bool twoSided = blokInfoScript.twoSidedRoad;

            // The height is snapped to the road surface under the point, plus offsetY.
            float y = GameManagerScript.instance.GetPointOnRoad(position).y + offsetY;
            position.y = y;
            
            int line = Random.Range(0, linesCount);
            position.z = GameManagerScript.instance.GetLineZ(line);

            // Re-rolls the lane until the car is at least 6 units from the player. After 100
            // rolls every lane is taken as too close, and this car is not spawned.
            int rolls = 0;
            while (Vector3.Distance(car.transform.position, position) < 6.0f && rolls++ < 100)
            {
                line = Random.Range(0, linesCount);
                position.z = GameManagerScript.instance.GetLineZ(line);
            }
            if (Vector3.Distance(car.transform.position, position) < 6.0f)
            {
                continue;
            }

            // Lanes 0 and 1 of a two-sided road get oncoming cars. Otherwise a roll above the
            // level's UndestroyableEnemyPercent picks a normal car, so a setting of 0.2 makes
            // about one car in five undestroyable.
            if (twoSided && line < 2)
            {
                SpawnCarOpposing(position, line, Random.Range(0, opposingEnemies.Length));
            } else if (Random.Range(0.0f, 1.0f) > LevelFillScript.instance.NowLevel().UndestroyableEnemyPercent)
            {
                SpawnCar(position, line, enemies[Random.Range(0, enemies.Length)]);
            } else
            {
                SpawnCar(position, line, undestroyableEnemies[Random.Range(0, undestroyableEnemies.Length)]);
            }
        }

        allEnemiesSpawned = true;
    }

    private void SpawnCar(Vector3 pos, int line, GameObject car)
    {
        GameObject gameObject = Instantiate(car, pos, Quaternion.identity);
            
        gameObject.GetComponent<EnemyCarScript>().line = line;
        gameObject.GetComponent<EnemyCarScript>().myParentRoad = this.gameObject;
        // Lane and parent road are set before MyStart so that it starts with them.
        gameObject.GetComponent<EnemyCarScript>().MyStart();
    }
    
    private void SpawnCarOpposing(Vector3 pos, int line, int carType)
    {
        GameObject gameObject = Instantiate(opposingEnemies[carType], pos, Quaternion.identity);
            
        gameObject.GetComponent<EnemyCarScript>().line = line;
        gameObject.GetComponent<EnemyCarScript>().myParentRoad = this.gameObject;
        // Both crossroad calls run right after setup, entered first and then left.
        gameObject.GetComponent<OpposingCarScript>().EnteredCrossroad();
        gameObject.GetComponent<OpposingCarScript>().LeftCrossroad();
    }
}
