using UnityEngine;

/// <summary>
/// A door driven by a node's controlObj: open lets links and walkers through, close blocks them again.
/// </summary>
public class MindDoor : MonoBehaviour {

	public void open () {
		setShut (false);
	}

	public void close () {
		setShut (true);
	}

	void setShut (bool shut) {
		GetComponent<BoxCollider2D> ().enabled = shut;
		GetComponent<SpriteRenderer> ().enabled = shut;
	}
}
