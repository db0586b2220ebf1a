// Stand-in for Unity's UI, event system and scene management, not Unity itself.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
	public class UnityEvent {
		event Action calls;
		public void AddListener (Action call) { calls += call; }
		public void Invoke () { calls?.Invoke (); }
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData { }
	public interface IPointerEnterHandler { void OnPointerEnter (PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit (PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick (PointerEventData eventData); }
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
		public Color color;
	}

	public class Button : Behaviour, IPointerClickHandler {
		public readonly UnityEvent onClick = new UnityEvent ();
		/// <summary>
		/// Invokes onClick on every click even while the component is disabled, unlike Unity's
		/// Button, which ignores clicks unless it is active, interactable and clicked with the left
		/// button.
		/// </summary>
		public void OnPointerClick (PointerEventData eventData) { onClick.Invoke (); }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
		public int buildIndex;
	}

	public enum LoadSceneMode { Single }

	public static class SceneManager {
		/// <summary>The host's build list: scene names in build order, each with the code that makes its objects.</summary>
		public static readonly List<(string name, Action make)> build = new List<(string, Action)> ();
		internal static int pending = -1;
		internal static Scene active;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene () { return active; }
		public static void LoadScene (int buildIndex) { pending = buildIndex; }
		public static void LoadScene (string name) { pending = build.FindIndex (s => s.name == name); }

		internal static void loaded (Scene scene) { sceneLoaded?.Invoke (scene, LoadSceneMode.Single); }

		internal static void reset () {
			build.Clear ();
			pending = -1;
			active = new Scene ();
			sceneLoaded = null;
		}
	}
}
