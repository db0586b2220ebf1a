/*
 * Any key press resets saved progress and loads the Menu scene.
 */
using UnityEngine;

public class Victory : MonoBehaviour {

	void returnToMenu() {
		PrefManager.instance.resetProgress();
		LoadManager.instance.changeScene("Menu");
	}

	void Update() {
		if(Input.anyKeyDown) returnToMenu();
	}
}
