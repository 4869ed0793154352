/*
 * Tints a gate's meshes by its state and reports to ScoreScript whether the car went through it or
 * passed it. Awake sets the target colour, Start copies each renderer's material into a list, and
 * Update checks for a miss and then fades those materials toward the target. Both OnTriggerEnter
 * and the miss check set playerPicked, and the trigger also clears pickable, so whichever fires
 * first decides the gate's outcome.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusGateScript : MonoBehaviour 
{
	private bool playerPicked;
	private Transform carTransform;
	private Transform myTransform;
	public MeshRenderer[] myMeshes;
	private List<Material> myMeshesMaterials;
	public Color notPickedColor;
	public Color pickedColor;
	public Color missedColor;
	private Color myColor;
	private bool colorNeedsChange;
	public bool pickable = true;
	public bool spawnCoinsOnPicked;
	public GameObject subCoin;

	private void Awake()
	{
		SetStartColors();
	}

	private void Start()
	{
		myMeshesMaterials = new List<Material>();
		foreach (var mesh in myMeshes) myMeshesMaterials.Add(mesh.material);
		// myTransform is set in Awake, so this removes any gate placed at a positive x.
		if (myTransform) if (myTransform.position.x > 0) Destroy(gameObject);
	}

	public void SetStartColors()
	{
		myTransform = transform;
		myColor = notPickedColor;
		colorNeedsChange = true;
	}

	private void Update()
	{
		if (!carTransform) carTransform = DriveScript.instance.gameObject.transform;
		if (carTransform == null) return;
		if (!playerPicked)
		{
			// The car counts as past the gate once its x drops below the gate's x.
			if (carTransform.position.x < myTransform.position.x)
			{
				ScoreScript.instance.BonusGateMiss(myTransform.position - Vector3.forward * 1.75f);
				pickable = false;
				playerPicked = true;
				myColor = missedColor;
				colorNeedsChange = true;
			}
		}
		if (colorNeedsChange) ChangeColor();
	}

	private void ChangeColor()
	{
		// This stays true only if every material already equals the target, which ends the fading.
		var colorNeedsChanged = true;
		foreach (var mat in myMeshesMaterials)
		{
			var myColor = mat.GetColor("_Emission");
			// The blend factor is deltaTime times 20, so a frame of 0.05 s or longer reaches the
			// target in one step.
			myColor = Color.Lerp(myColor, this.myColor, Time.deltaTime * 20);
			mat.SetColor("_Emission", myColor);
			mat.SetColor("_Color", myColor);
			if (myColor != this.myColor) colorNeedsChanged = false;
		}
		if (colorNeedsChanged) colorNeedsChange = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (pickable)
		{
			if (other.gameObject.layer == 9)
			{
				if (other.CompareTag("CarTrigger"))
				{
					ScoreScript.instance.BonusGateHit(myTransform.position - Vector3.forward * 1.75f);
					pickable = false;
					playerPicked = true;
					myColor = pickedColor;
					colorNeedsChange = true;
					if (spawnCoinsOnPicked) SpawnCoins();
				}
			}
		}
	}

	public void SpawnCoins()
	{
		var length = 30f;
		var count = 5;
		// Step is 30 / 4 = 7.5, so the coins sit at x offsets 7.5, 0, -7.5, -15 and -22.5 from the
		// parent.
		var step = length / (count - 1);
		var start = new Vector3(15, 1, 0) + transform.parent.transform.position;
		for (var i = 0; i < count; i++)
		{
			var pos = start;
			pos.x -= step * (i + 1);
			Instantiate(subCoin, pos, Quaternion.identity);
		}
	}
}
