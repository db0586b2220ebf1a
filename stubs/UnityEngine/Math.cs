// Stand-in for Unity's value types and helpers (Vector2, Vector3, Color, Mathf, Random, Debug), not Unity itself.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }

		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y); } }

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		// Equal within 1e-5, as in Unity.
		public static bool operator == (Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }
		public override bool Equals (object o) { return o is Vector2 v && this == v; }
		public override int GetHashCode () { return x.GetHashCode () ^ y.GetHashCode (); }
		public override string ToString () { return string.Format ("({0:0.0}, {1:0.0})", x, y); }

		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0f); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }

		public static float Distance (Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static Vector2 Lerp (Vector2 a, Vector2 b, float t) { return a + (b - a) * Mathf.Clamp01 (t); }

		public static Vector2 MoveTowards (Vector2 from, Vector2 to, float maxStep) {
			Vector2 d = to - from;
			return d.magnitude <= maxStep ? to : from + d * (maxStep / d.magnitude);
		}
	}

	/// <summary>
	/// Unlike Unity's Vector3, this one has no ==, magnitude or Distance.
	/// </summary>
	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public static float Floor (float f) { return (float)Math.Floor (f); }
		public static float Sqrt (float f) { return (float)Math.Sqrt (f); }
		public static float Abs (float f) { return Math.Abs (f); }
		public static int Max (int a, int b) { return Math.Max (a, b); }
		public static float Clamp01 (float f) { return Math.Clamp (f, 0f, 1f); }
	}

	public static class Random {
		static readonly System.Random random = new System.Random ();
		/// <summary>
		/// Unlike Unity, where 1 itself can be returned, this never returns 1.
		/// </summary>
		public static float value { get { return (float)random.NextDouble (); } }
	}

	public static class Debug {
		public static void LogError (object message) { Console.Error.WriteLine (message); }
	}
}
