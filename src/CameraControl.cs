using UnityEngine;

/// <summary>
/// The level's camera: glides after the body under control and runs the critical timer; when the
/// timer runs out the level has exploded and the terminal can no longer complete.
/// </summary>
public class CameraControl : MonoBehaviour {

	public static CameraControl instance;
	public static bool exploded;

	public float timer;
	public float followSpeed;
	public bool stopTimer;

	private GameObject followObj;

	void Awake () {
		instance = this;
		exploded = false;
	}

	// Update is called once per frame
	void Update () {
		if (!stopTimer && !exploded) {
			timer -= Time.deltaTime;
			if (timer <= 0)
				exploded = true;
		}
		if (followObj != null)
			moveTo (Vector2.Lerp (transform.position, followObj.transform.position, followSpeed * Time.deltaTime));
	}

	public void setFollowObject (GameObject obj) {
		followObj = obj;
	}

	public void focusOn (GameObject obj) {
		followObj = null;
		moveTo (obj.transform.position);
	}

	// The camera keeps its own z.
	void moveTo (Vector2 pos) {
		transform.position = new Vector3 (pos.x, pos.y, transform.position.z);
	}
}
