using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scenes; a finished level returns to the Menu with the missions list open.
/// </summary>
public class LoadManager : MonoBehaviour {

	public static LoadManager instance;
	private bool openMissions;

	void Awake () {
		if (keepFirst (ref instance, this))
			SceneManager.sceneLoaded += sceneLoaded;
	}

	/// <summary>
	/// The first copy of a singleton lives across scenes; later copies destroy themselves.
	/// </summary>
	public static bool keepFirst<T> (ref T instance, T self) where T : MonoBehaviour {
		if (instance != null) {
			Destroy (self.gameObject);
			return false;
		}
		instance = self;
		DontDestroyOnLoad (self.gameObject);
		return true;
	}

	public void changeScene (string scene, bool missions = false) {
		openMissions = missions;
		SceneManager.LoadScene (scene);
	}

	void sceneLoaded (Scene scene, LoadSceneMode mode) {
		if (openMissions)
			FindObjectOfType<MissionsManager> (true).gameObject.SetActive (true);
		openMissions = false;
	}

	public static string getCurrentScene () {
		return SceneManager.GetActiveScene ().name;
	}
}
