/*
 * Decides once, at start, whether this construction area appears; if it does, it moves the area
 * onto a random line other than the sibling green line's and gives it a random length along x.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConstructionAreaScript : MonoBehaviour {

	[Range(0, 1)]
	public float areaChance;

	[Space]

	public float minLength;
	public float maxLength;
	public float lengthDivider;

	// Use this for initialization
	void Start () {
		if (SceneManager.GetActiveScene().name.Contains("tutorial")) {
			areaChance = 0;
		}
		float tryingToSpawn = Random.Range(0f, 1f);
		// The area stays only if the roll does not exceed areaChance times the manager's
		// multiplier; for example, 0.3 × 1 hides it on about 70% of starts.
		if (tryingToSpawn > areaChance * GameManagerScript.instance.tutChanceMultiplier) {
			this.gameObject.SetActive(false);
			return;
		}

		int greenLineIndex = -1;
		if (this.transform.parent.GetComponentInChildren<GreenLineScript>()) {
			greenLineIndex = this.transform.parent.GetComponentInChildren<GreenLineScript>().myLine;
		}
		Vector3 vec = this.transform.position;
		int nowLine = Random.Range(0, 4);
		// Line indices 0 to 3 are drawn, and the roll repeats while it hits the green line; -1
		// means there is no green line, so any roll passes.
		while (nowLine == greenLineIndex) {
			nowLine = Random.Range(0, 4);
		}
		vec.z = GameManagerScript.instance.GetLineZ(nowLine);
		this.transform.position = vec;
		Vector3 vecLength = this.transform.localScale;
		vecLength.x = Random.Range(minLength, maxLength) / lengthDivider;
		this.transform.localScale = vecLength;
	}
}
