using UnityEngine;

public class GenerateCoinsScript : MonoBehaviour
{
    public GameObject coinPrefab; //prefab, који ће бити спавнован

    [Range(0, 100)]
    public float chancePerSecond; //бодови среће по секунди, ако сретно пашће, спавнуће се coinPrefab

    public float offset;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame succeeds with chancePerSecond * deltaTime in 100, so chancePerSecond is the
        // percent chance of a coin a second, and a chance of 0 spawns none.
        if (Random.Range(0f, 100f) < (chancePerSecond * Time.deltaTime))
            SpawnCoin();
    }


    void SpawnCoin()
    {
        // x lies 200 units behind this object, snapped to a multiple of 10 toward zero; z is the
        // centre of a random lane.
        Vector3 pos = new Vector3((int)((transform.position.x - 200) / 10) * 10, 0, GameManagerScript.instance.GetLineZ(Random.Range(0, GameManagerScript.instance.lineCount)));
        pos.y = GameManagerScript.instance.GetPointOnRoad(pos).y + offset;
        Instantiate(coinPrefab, pos, coinPrefab.transform.rotation);
    }
}
