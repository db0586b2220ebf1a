/*
 * Moves a marker through a list of points, giving each leg an equal share of the transfer time,
 * then hides its sprite and destroys itself three intervals later. Its sound gets louder as the
 * leg timer nears half a second.
 */
using UnityEngine;
using System.Collections.Generic;

public class MindTransfer : MonoBehaviour {

	public List<Vector2> poses;
	public float transferTime;
	private float t;
	private int curIndex;
	private float timeInterval;

	// Use this for initialization
	void Start () {
		transform.position = poses [0];
		t = 0f;
		curIndex = 0;
		// For example, 2 seconds over 5 points gives 0.5 seconds per leg.
		timeInterval = transferTime / (poses.Count - 1);
	}

	// Update is called once per frame
	void Update () {
		if (curIndex >= poses.Count - 1) {
			GetComponentInChildren<SpriteRenderer>().enabled = false;
			t += Time.deltaTime;
			if (t > timeInterval * 3)
				Destroy (gameObject);
		} else {
			transform.position = Vector2.Lerp (poses [curIndex], poses [curIndex + 1], t / timeInterval);
			t += Time.deltaTime;
			if (t >= timeInterval) {
				curIndex ++;
				t = 0;
			}
	
		}

		// Volume is 1 - 2(t - 0.5)^2: 0.5 at t = 0 and 1 at t = 0.5.
		GetComponentInChildren<AudioSource> ().volume = 1 - Mathf.Abs (t - 0.5f) * (2 * Mathf.Abs (t - 0.5f));
	}
}
