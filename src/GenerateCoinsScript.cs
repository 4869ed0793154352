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
        // Random.Range(0, 100) returns an int in 0..99, so each frame succeeds with about
        // (floor(chancePerSecond * deltaTime) + 1) in 100 chance, even when the chance is 0.
        if (Random.Range(0, 100) <= (chancePerSecond * Time.deltaTime))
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
