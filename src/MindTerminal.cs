using UnityEngine;

public class MindTerminal : MonoBehaviour {

	public Sprite engaged;
	public Sprite disengaged;

	private SpriteRenderer spr;
	/// <summary>
	/// The MindLink on the same object supplies the network state shown by the sprite.
	/// </summary>
	private MindLink link;

	// Use this for initialization
	void Start () {
		spr = GetComponent<SpriteRenderer> ();
		link = GetComponent<MindLink> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (link.connectedToZero)
			spr.sprite = engaged;
		else 
			spr.sprite = disengaged;
	}
}
