using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the pointer beside a menu button while the mouse is over it.
/// </summary>
public class SelectionPointer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public GameObject pointer;

	public void OnPointerEnter (PointerEventData eventData) {
		pointer.SetActive (true);
	}

	public void OnPointerExit (PointerEventData eventData) {
		pointer.SetActive (false);
	}
}
