/*
 * Shows a UI Text by typing its stored string one character at a time, with a trailing underscore
 * cursor and a sound from a shared AudioSource. It can end in a spinning cursor loop. The Button
 * and SelectionPointer are off while the text is blank and come back on when it is skipped or the
 * sequencer finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TypingText : MonoBehaviour {
	private Text text;
	private string original;
	public float delay;
	private Button butt;
	private SelectionPointer sel;
	public bool loop;
	private AudioSource audio;

	void Awake() {
		// Uses a Text on this object first and falls back to one on a child.
		if(GetComponent<Text>() == null) text = GetComponentInChildren<Text>();
		else text = GetComponent<Text>();
		original = text.text;
		butt = GetComponent<Button>();
		sel = GetComponent<SelectionPointer>();
		audio = PrefManager.instance.GetComponent<AudioSource>();
	}

	public void setText(string txt) {
		// Only the stored string changes here; the display updates on the next typeText or
		// skipAnim.
		original = txt;
	}

	public void blankText() {
		text.text = "";
		if(butt != null) butt.enabled = false;
		if(sel != null) sel.enabled = false;
	}

	public void skipAnim() {
		text.text = original;
		enableButts();
	}

	public void enableButts() {
		if(butt != null) butt.enabled = true;
		if(sel != null) sel.enabled = true;
	}

	public IEnumerator startup() {
		yield return new WaitForSeconds(0.1f);

		for(int i = 0; i < 3; i++) {
			text.text = "_";
			yield return new WaitForSeconds(0.2f);
			text.text = "";
			yield return new WaitForSeconds(0.1f);
		}
	}

	public IEnumerator typeText() {
		text.text = "_";
		// For "Hi" the display goes "_", "H_", "Hi_" and then "Hi". An empty string skips the
		// loop.
		for(int i = 1; i <= original.Length; i++) {
			text.text = original.Substring(0, i) + "_";
		    audio.Play();
			yield return new WaitForSeconds(delay);
		}

		text.text = original;
		if (loop) StartCoroutine(loopText());
	}

	public IEnumerator loopText() {
		// Cycles through four cursor shapes, 2 seconds per turn, until the object is deactivated
		// or destroyed.
		while(true) {
			text.text = original + "/";
			yield return new WaitForSeconds(0.5f);
			text.text = original + "-";
			yield return new WaitForSeconds(0.5f);
			text.text = original + "\\";
			yield return new WaitForSeconds(0.5f);
			text.text = original + "|";
			yield return new WaitForSeconds(0.5f);
		}
	}
}
