/*
 * At start, aligns an object to the road beneath its x position: it tilts the chosen axes by the
 * terrain angle and lifts it to the road height plus offsetY.
 */
using UnityEngine;

public class PlaceOnRoadScript : MonoBehaviour {
	public bool setOnX;
	public bool setOnY;
	public bool setOnZ;
	public bool negate;

	public float offsetY;
	public Vector3 defRot;

	void Start () {
		// For example, with ang = 10, negate set and only setOnZ set, rot becomes (0, 0, -10), and
		// defRot is then added on top.
		float rn = negate ? -1 : 1;
		Vector3 rot = Vector3.zero;
		float ang = GameManagerScript.instance.GetAngleOfTerrainAtPoint(new Vector3(transform.position.x, 0, 0));
		if(setOnX) {
			rot.x += ang * rn;
		}
		if(setOnY) {
			rot.y += ang * rn;
		}
		if(setOnZ) {
			rot.z += ang * rn;
		}
		transform.localEulerAngles = rot + defRot;
		float pos = GameManagerScript.instance.GetPointOnRoad(new Vector3(transform.position.x, 0, 0)).y;
		Vector3 vec = transform.position;
		vec.y = pos + offsetY;
		transform.position = vec;
	}
}
