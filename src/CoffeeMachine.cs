using UnityEngine;

/// <summary>
/// NPCs without coffee walk to this machine to refill.
/// </summary>
public class CoffeeMachine : MonoBehaviour {

	public static CoffeeMachine instance;

	void Awake () {
		instance = this;
	}
}
