using UnityEngine;

public class PlayerController : MonoBehaviour {

	public bool control;
	public float speed;

	// Update is called once per frame
	void Update () {
		if (control)
			transform.Translate (new Vector2 (Input.GetAxis ("Horizontal"), Input.GetAxis ("Vertical")) * speed * Time.deltaTime);
	}
}
