using UnityEngine;

/// <summary>
/// Keeps the number of missions unlocked across scenes and runs; its object holds the typing sound.
/// </summary>
public class PrefManager : MonoBehaviour {

	public static PrefManager instance;
	public static int progress;

	void Awake () {
		if (LoadManager.keepFirst (ref instance, this)) {
			progress = PlayerPrefs.GetInt ("progress", 1);
		}
	}

	/// <summary>
	/// The Menu is build index 0 and LevelN is N, so finishing LevelN unlocks mission N + 1.
	/// </summary>
	public void levelComplete (int buildIndex) {
		save (Mathf.Max (progress, buildIndex + 1));
	}

	public void resetProgress () {
		save (1);
	}

	void save (int missions) {
		progress = missions;
		PlayerPrefs.SetInt ("progress", progress);
	}
}
