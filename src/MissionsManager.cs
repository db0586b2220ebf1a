/*
 * Shows level buttons up to the saved progress, keeps one info panel open at a time and loads a
 * level by index.
 */
using UnityEngine;

public class MissionsManager : MonoBehaviour {

	public GameObject[] buttons;
	public GameObject[] info;

	GameObject currInfo;

	public void activateInfo(int idx) {
		if (currInfo != null)
			currInfo.SetActive(false);
		currInfo = info [idx];
		currInfo.SetActive (true);
	}

	void OnEnable() {
		foreach(GameObject go in buttons)
		{
			go.SetActive(false);
		}
		// Progress 3 shows the first three buttons.
		for (int i = 0; i < PrefManager.progress; i ++) {
			buttons[i].SetActive(true);
		}
	}

	public void buttonCall(int idx) {
		// Index 3 loads the scene "Level3".
		LoadManager.instance.changeScene ("Level" + idx);
	}
}
