using UnityEngine;

/// <summary>
/// While enabled, shows the outline renderer on the body's current sprite; disabled, hides it.
/// </summary>
public class SpriteOutline : MonoBehaviour {

	public SpriteRenderer outline;
	private SpriteRenderer body;

	void Awake () {
		body = GetComponent<SpriteRenderer> ();
	}

	void OnEnable () {
		outline.enabled = true;
	}

	void OnDisable () {
		outline.enabled = false;
	}

	void LateUpdate () {
		outline.sprite = body.sprite;
	}
}
