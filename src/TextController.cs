/*
 * On enable, runs a sequence that blanks every active TypingText, optionally blinks a cursor on
 * the first one, types each text in turn and then enables their buttons. A left click before the
 * sequence finishes stops it and shows every text in full at once. The done flag blocks a second
 * skip and is reset on each enable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TextController : MonoBehaviour {
	public TypingText[] texts;
	public bool suppressBlink;
	private Coroutine running;
	private bool done;
	public bool disableAnimSkip;

	void Update() {
		if(Input.GetMouseButtonDown(0) && !done && !disableAnimSkip) {
			done = true;
			// StopAllCoroutines also stops the typeText coroutines, because they were started on
			// this component rather than on the TypingText.
			StopCoroutine(running);
			StopAllCoroutines();
			foreach(TypingText text in texts) {
				if(text.isActiveAndEnabled) text.skipAnim();
			}
		}
	}

	IEnumerator sequenceTexts() {
		yield return new WaitForSeconds(0.05f);

		foreach(TypingText text in texts) {
			if(text.isActiveAndEnabled) text.blankText();
		}

		yield return new WaitForSeconds(0.1f);
		if (!suppressBlink && texts.Length > 0) yield return StartCoroutine(texts[0].startup());

		foreach(TypingText text in texts) {
			if(text.isActiveAndEnabled) yield return StartCoroutine(text.typeText());
		}

		foreach(TypingText text in texts) {
			if(text.isActiveAndEnabled) text.enableButts();
		}

		done = true;
	}

	void OnEnable() {
		done = false;
		running = StartCoroutine(sequenceTexts());
	}
}
