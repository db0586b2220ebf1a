// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines), not Unity itself.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		static bool alive (Object o) { return !(o is null) && !o.destroyed && !(o is Component c && c.gameObject.destroyed); }
		// As in Unity, a destroyed object, or a component of one, compares equal to null.
		public static bool operator == (Object a, Object b) { return ReferenceEquals (a, b) || !alive (a) && !alive (b); }
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return o is Object b && this == b; }
		public override int GetHashCode () { return base.GetHashCode (); }

		public static GameObject Instantiate (GameObject original) {
			GameObject copy = original.copy (null);
			Engine.wake (copy.tree ().ToList ());
			return copy;
		}

		/// <summary>
		/// A component passed in fails the cast and throws, unlike Unity, which removes just that
		/// component.
		/// </summary>
		public static void Destroy (Object o) { Engine.destroys.Add ((GameObject)o); }
		/// <summary>
		/// A component fails the cast here, whereas Unity keeps that component's object.
		/// </summary>
		public static void DontDestroyOnLoad (Object o) { ((GameObject)o).kept = true; }

		public static T[] FindObjectsOfType<T> (bool includeInactive = false) where T : Component {
			return Engine.objects.Where (o => includeInactive || o.activeInHierarchy).SelectMany (o => o.components).OfType<T> ().ToArray ();
		}

		public static T FindObjectOfType<T> (bool includeInactive = false) where T : Component {
			return FindObjectsOfType<T> (includeInactive).FirstOrDefault ();
		}
	}

	public class GameObject : Object {
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();
		internal bool kept;
		bool active = true;

		public GameObject (string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add (this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value) {
			if (active == value)
				return;
			List<GameObject> was = tree ().Where (o => o.activeInHierarchy).ToList ();
			active = value;
			if (Engine.building)
				return;
			if (value)
				Engine.wake (tree ().ToList ());
			else
				foreach (GameObject o in was)
					o.sleep ();
		}

		internal void sleep () {
			foreach (Component c in components) {
				if (c is Behaviour b && b.live) {
					b.live = false;
					Engine.call (b, "OnDisable");
				}
			}
			foreach (Coroutine c in Engine.coroutines.Where (c => c.owner.gameObject == this))
				c.done = true;
		}

		public T AddComponent<T> () where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add (c);
			if (!Engine.building && Engine.objects.Contains (this))
				Engine.wake (new List<GameObject> { this });
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }
		public T GetComponentInChildren<T> () {
			return tree ().Where (o => o == this || o.activeInHierarchy).SelectMany (o => o.components).OfType<T> ().FirstOrDefault ();
		}

		/// <summary>
		/// A message that no component handles passes silently, unlike Unity's default, which logs
		/// an error.
		/// </summary>
		public void SendMessage (string method) {
			foreach (Component c in components.ToList ())
				Engine.call (c, method);
		}

		internal IEnumerable<GameObject> tree () {
			yield return this;
			foreach (Transform child in transform.children.ToList ())
				foreach (GameObject o in child.gameObject.tree ())
					yield return o;
		}

		internal GameObject copy (Transform parent) {
			GameObject go = new GameObject (name + (parent == null ? "(Clone)" : "")) { layer = layer, active = active };
			go.transform.parent = parent;
			go.transform.localPosition = transform.localPosition;
			foreach (Component c in components) {
				Component k = c.copy ();
				k.gameObject = go;
				go.components.Add (k);
			}
			foreach (Transform child in transform.children)
				child.gameObject.copy (go.transform);
			return go;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool awoken;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public T GetComponentInChildren<T> () { return gameObject.GetComponentInChildren<T> (); }

		internal virtual Component copy () {
			// The copy is shallow, so a field that points at an object inside the copied tree
			// still points at the original. Unity redirects such references to the copies.
			Component c = (Component)MemberwiseClone ();
			c.awoken = false;
			return c;
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		Transform up;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 position {
			// World position is only the sum of the local offsets. Parent rotation and scale are
			// ignored, unlike Unity.
			get { return up == null ? localPosition : up.position + localPosition; }
			set { localPosition = up == null ? value : value - up.position; }
		}

		public Transform parent {
			get { return up; }
			set {
				Vector3 p = position;
				up?.children.Remove (this);
				up = value;
				up?.children.Add (this);
				position = p;
			}
		}

		public void Translate (Vector3 by) { position = position + by; }
	}

	public class Behaviour : Component {
		bool on = true;
		internal bool live, started;

		public bool enabled {
			get { return on; }
			set {
				on = value;
				if (awoken && gameObject.activeInHierarchy && live != value) {
					live = value;
					Engine.call (this, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled { get { return on && gameObject.activeInHierarchy && !gameObject.destroyed; } }

		internal override Component copy () {
			Behaviour b = (Behaviour)base.copy ();
			b.live = b.started = false;
			return b;
		}
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine (IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add (c);
			Engine.step (c);
			return c;
		}

		public void StopCoroutine (Coroutine c) {
			if (c != null)
				c.done = true;
		}

		public void StopAllCoroutines () {
			foreach (Coroutine c in Engine.coroutines.Where (c => c.owner == this))
				c.done = true;
		}

		public void Invoke (string method, float time) { Engine.invokes.Add ((this, method, Engine.now + time)); }
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal double resumeAt;
		internal int frame;
		internal bool done;
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
}
