// Stand-in for the Unity engine's host part, not Unity itself: the frame loop, scene loading, time and input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	/// <summary>What Unity's player does around the scripts: the host builds scenes, runs frames and delivers clicks through it.</summary>
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		internal static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)> ();
		internal static readonly List<GameObject> destroys = new List<GameObject> ();
		internal static bool building;
		internal static double now;
		static int frameCount;
		static GameObject hovered;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();

		/// <summary>Ends every object, kept ones too, and empties the build list, time and prefs: a new run of the player.</summary>
		public static void Reset () {
			foreach (GameObject o in objects)
				o.destroyed = true;
			objects.Clear ();
			coroutines.Clear ();
			invokes.Clear ();
			destroys.Clear ();
			SceneManager.reset ();
			PlayerPrefs.prefs.Clear ();
			Input.axes.Clear ();
			now = 0;
			Time.time = 0;
		}

		/// <summary>Takes an object and its children out of the scene, to be copied by Instantiate.</summary>
		public static GameObject Prefab (GameObject o) {
			foreach (GameObject p in o.tree ())
				objects.Remove (p);
			return o;
		}

		public static GameObject Find (string name) { return objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy); }

		/// <summary>A mouse click on an object: pointer click to its UI handlers, then OnMouseDown to its scripts.</summary>
		public static void Click (GameObject o) {
			foreach (IPointerClickHandler h in handlers<IPointerClickHandler> (o))
				h.OnPointerClick (new PointerEventData ());
			// OnMouseDown goes to every script on the object, whether or not it has a collider,
			// unlike Unity, which needs a collider hit by the mouse.
			if (o.activeInHierarchy)
				o.SendMessage ("OnMouseDown");
		}

		public static void Hover (GameObject o) {
			if (hovered != null)
				foreach (IPointerExitHandler h in handlers<IPointerExitHandler> (hovered))
					h.OnPointerExit (new PointerEventData ());
			hovered = o;
			foreach (IPointerEnterHandler h in handlers<IPointerEnterHandler> (o))
				h.OnPointerEnter (new PointerEventData ());
		}

		static List<T> handlers<T> (GameObject o) {
			return o.components.Where (c => c is Behaviour b && b.isActiveAndEnabled).OfType<T> ().ToList ();
		}

		/// <summary>Runs one frame of the given length.</summary>
		public static void Frame (float seconds) {
			frameCount++;
			now += seconds;
			Time.time = (float)now;
			Time.deltaTime = seconds;
			foreach (MonoBehaviour b in behaviours ().Where (b => !b.started && b.isActiveAndEnabled)) {
				b.started = true;
				call (b, "Start");
			}
			foreach (MonoBehaviour b in behaviours ().Where (b => b.started && b.isActiveAndEnabled))
				call (b, "Update");
			foreach (Coroutine c in coroutines.ToList ())
				if (!c.done && c.frame != frameCount && ready (c))
					step (c);
			coroutines.RemoveAll (c => c.done);
			foreach (var i in invokes.Where (i => i.at <= now + 1e-6).ToList ()) {
				invokes.Remove (i);
				if (!i.owner.gameObject.destroyed)
					call (i.owner, i.method);
			}
			foreach (MonoBehaviour b in behaviours ().Where (b => b.started && b.isActiveAndEnabled))
				call (b, "LateUpdate");
			foreach (GameObject o in destroys.ToList ())
				end (o);
			destroys.Clear ();
			if (SceneManager.pending >= 0)
				load (SceneManager.pending);
			Input.mouseDown = Input.anyKeyDown = false;
		}

		static List<MonoBehaviour> behaviours () {
			return objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components).OfType<MonoBehaviour> ().Where (b => b.enabled).ToList ();
		}

		static void end (GameObject root) {
			root.transform.parent = null;
			foreach (GameObject o in root.tree ()) {
				o.sleep ();
				o.destroyed = true;
				objects.Remove (o);
			}
		}

		static void load (int index) {
			SceneManager.pending = -1;
			foreach (GameObject o in objects.Where (o => o.transform.parent == null && !o.kept).ToList ())
				end (o);
			int first = objects.Count;
			SceneManager.active = new Scene { name = SceneManager.build[index].name, buildIndex = index };
			building = true;
			SceneManager.build[index].make ();
			building = false;
			wake (objects.Skip (first).ToList ());
			SceneManager.loaded (SceneManager.active);
		}

		/// <summary>Awake, then OnEnable, for each component of each active object not yet woken, in order.</summary>
		internal static void wake (List<GameObject> list) {
			foreach (GameObject o in list) {
				foreach (Component c in o.components.ToList ()) {
					if (!o.activeInHierarchy || o.destroyed)
						break;
					if (!c.awoken) {
						c.awoken = true;
						call (c, "Awake");
					}
					if (c is Behaviour b && b.enabled && !b.live) {
						b.live = true;
						call (b, "OnEnable");
					}
				}
			}
		}

		static bool ready (Coroutine c) {
			if (c.wait is WaitForSeconds)
				return now + 1e-6 >= c.resumeAt;
			return !(c.wait is Coroutine k) || k.done;
		}

		internal static void step (Coroutine c) {
			c.frame = frameCount;
			if (!c.routine.MoveNext ()) {
				c.done = true;
				return;
			}
			c.wait = c.routine.Current;
			if (c.wait is WaitForSeconds w)
				c.resumeAt = now + w.seconds;
		}

		internal static void call (Component c, string name) {
			Type t = c.GetType ();
			if (!methods.TryGetValue ((t, name), out MethodInfo m))
				methods[(t, name)] = m = t.GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			// The return value is thrown away, so an IEnumerator Start or Awake never runs its
			// body, unlike Unity, which starts it as a coroutine.
			m?.Invoke (c, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public static class Time {
		public static float deltaTime;
		public static float time;
	}

	/// <summary>Input for the current frame, set by the host.</summary>
	public static class Input {
		public static bool mouseDown;
		public static bool anyKeyDown;
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();

		/// <summary>
		/// Only the left button is ever reported pressed. Any other button number gives false.
		/// </summary>
		public static bool GetMouseButtonDown (int button) { return button == 0 && mouseDown; }
		/// <summary>
		/// The host's value is returned as set, with no smoothing. An axis that was never set gives
		/// 0, unlike Unity, which throws for an axis that is not defined.
		/// </summary>
		public static float GetAxis (string name) { return axes.TryGetValue (name, out float v) ? v : 0f; }
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Prefs live only in memory, and Engine.Reset empties them. Unlike Unity, nothing is
		/// written to disk.
		/// </summary>
		internal static readonly Dictionary<string, int> prefs = new Dictionary<string, int> ();
		public static int GetInt (string key, int defaultValue = 0) { return prefs.TryGetValue (key, out int v) ? v : defaultValue; }
		public static void SetInt (string key, int value) { prefs[key] = value; }
	}
}
