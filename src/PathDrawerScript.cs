/*
 * Draws two trail lines under a car's right and left wheels for a limited time. While drawPath is
 * set, each frame appends both wheels' road points plus offset and rewrites the full point list
 * into each LineRenderer. StartDrawing clears the trails and schedules DisableDrawing after
 * drawTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathDrawerScript : MonoBehaviour {
	public bool drawPath;
	public float drawTime;

	bool lastDraw;

	List<Vector3> positionsR;
	List<Vector3> positionsL;

	public GameObject pathDrawerR;
	public GameObject pathDrawerL;

	public GameObject wheelR;
	public GameObject wheelL;

	LineRenderer lrR;
	LineRenderer lrL;

	GameManagerScript gm;

	public Vector3 offset;
	
	void Start () {
		positionsR = new List<Vector3>();
		positionsL = new List<Vector3>();
		lrR = pathDrawerR.GetComponent<LineRenderer>();
		lrL = pathDrawerL.GetComponent<LineRenderer>();
		gm = GameManagerScript.instance;
	}
	void Update () {
		if(drawPath) {
			// The lists keep every point from the current run, so each frame copies a growing
			// array; ResetDrawers is the only place they shrink.
			positionsR.Add(gm.GetPointOnRoad(wheelR.transform.position) + offset);
			positionsL.Add(gm.GetPointOnRoad(wheelL.transform.position) + offset);
			lrR.positionCount = positionsR.Count;
			lrR.SetPositions(positionsR.ToArray());
			lrL.positionCount = positionsL.Count;
			lrL.SetPositions(positionsL.ToArray());
		}
		lastDraw = drawPath;
	}
	public void StartDrawing() {
		// Cancelling first keeps an earlier scheduled DisableDrawing from ending a restarted trail
		// early.
		CancelInvoke();
		drawPath = true;
		ResetDrawers();
		Invoke("DisableDrawing", drawTime);
	}
	void DisableDrawing() {
		drawPath = false;
		// Ending the trail also clears DriveScript.onOil on the same object.
		GetComponent<DriveScript>().onOil = false;
	}

	public void ResetDrawers() {
		positionsR.Clear();
		positionsL.Clear();
		lrR.positionCount = 0;
		lrL.positionCount = 0;
	}
}
