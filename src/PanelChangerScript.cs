/*
 * Switches between named UI panels by setting the "active" animator bool false on the current
 * panel and true on the chosen one.
 */
using UnityEngine;

public class PanelChangerScript : MonoBehaviour {
	public GameObject[] panelObjects;
	public string[] names;
	public GameObject activePanel;

	void Start() {
		activePanel.GetComponent<Animator>().SetBool("active", true);
	}
	void Update () {
	
	}

	public void ChangePanel(string name) {
		int panelIndex = -1;
		for(int i = 0; i < panelObjects.Length; i++) {
			// names runs parallel to panelObjects and must have at least as many entries. The
			// first match wins, and an unknown name only logs a message.
			if(names[i] == name) {
				panelIndex = i;
				break;
			}
		}
		if(panelIndex == -1) {
			Debug.Log("Panel with name " + name + " doesn't exist.");
			return;
		}
		// Choosing the panel that is already active sets its bool false and then true, so it ends
		// up active.
		activePanel.GetComponent<Animator>().SetBool("active", false);
		panelObjects[panelIndex].GetComponent<Animator>().SetBool("active", true);
		activePanel = panelObjects[panelIndex];
	}
}
