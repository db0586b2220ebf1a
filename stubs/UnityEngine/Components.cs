// Stand-in for Unity's built-in components (renderers, audio, camera, 2D physics), not Unity itself: nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Sprite : Object { }

	public class SpriteRenderer : Behaviour {
		public Sprite sprite;
	}

	public class LineRenderer : Behaviour {
		readonly List<Vector3> points = new List<Vector3> ();

		public int positionCount {
			get { return points.Count; }
			set {
				while (points.Count > value)
					points.RemoveAt (points.Count - 1);
				while (points.Count < value)
					points.Add (new Vector3 ());
			}
		}

		public void SetPosition (int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition (int index) { return points[index]; }
	}

	public class AudioSource : Behaviour {
		public float volume = 1f;
		/// <summary>How often Play was called: the host's ear.</summary>
		public int plays;
		public void Play () { plays++; }
	}

	public class Camera : Behaviour {
		public static Camera main { get { return Object.FindObjectOfType<Camera> (); } }
	}

	public class Collider2D : Behaviour { }

	/// <summary>An axis-aligned box of the given size, centred on its object.</summary>
	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2 (1f, 1f);
	}

	public struct RaycastHit2D {
		public Collider2D collider;
	}

	public static class Physics2D {
		/// <summary>The nearest enabled box on an active object, with its layer in the mask, that the segment crosses.</summary>
		public static RaycastHit2D Linecast (Vector2 start, Vector2 end, int layerMask) {
			RaycastHit2D hit = new RaycastHit2D ();
			float nearest = float.MaxValue;
			foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D> ()) {
				float t = entry (start, end, box);
				if (box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0 && t < nearest) {
					nearest = t;
					hit.collider = box;
				}
			}
			return hit;
		}

		// Slab test: the fraction of the segment where it enters the box, or MaxValue when it misses.
		static float entry (Vector2 start, Vector2 end, BoxCollider2D box) {
			Vector2 centre = box.transform.position;
			float[] s = { start.x, start.y }, d = { end.x - start.x, end.y - start.y };
			float[] lo = { centre.x - box.size.x / 2, centre.y - box.size.y / 2 }, hi = { centre.x + box.size.x / 2, centre.y + box.size.y / 2 };
			float tmin = 0f, tmax = 1f;
			for (int i = 0; i < 2; i++) {
				if (Math.Abs (d[i]) < 1e-9f) {
					if (s[i] < lo[i] || s[i] > hi[i])
						return float.MaxValue;
					continue;
				}
				float a = (lo[i] - s[i]) / d[i], b = (hi[i] - s[i]) / d[i];
				tmin = Math.Max (tmin, Math.Min (a, b));
				tmax = Math.Min (tmax, Math.Max (a, b));
			}
			return tmin <= tmax ? tmin : float.MaxValue;
		}
	}
}
