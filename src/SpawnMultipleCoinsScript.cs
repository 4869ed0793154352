/*
 * Lays a row of coins along the road from this object, each one set on the road surface and tilted
 * to match the terrain.
 */
using UnityEngine;

public class SpawnMultipleCoinsScript : MonoBehaviour
{
    public GameObject coinPrefab;
    public int min, max;
    public float coinsOffsetX;
    public float coinsOffsetY;
    // Start is called before the first frame update
    void Start()
    {
        int coinsCount = UnityEngine.Random.Range(min,max + 1);
        
        // The count can reach max, but the loop starts at 1, so a roll of 4 places 3 coins, at 1,
        // 2 and 3 offsets.
        for (int i = 1; i < coinsCount; i++)
        {
            Vector3 coinPos = transform.position + new Vector3(i * coinsOffsetX,0,0);
            
            coinPos.y = GameManagerScript.instance.GetPointOnRoad(coinPos).y + coinsOffsetY;

            GameObject coin = Instantiate(coinPrefab, coinPos, Quaternion.identity);
            coin.transform.eulerAngles = new Vector3(GameManagerScript.instance.GetAngleOfTerrainAtPoint(coinPos), 0, 0) + new Vector3(0f, -90f, 0f);
         }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
