using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Small scenes for the tests, made with the example host's own builders and run through its frames.
/// </summary>
static class Play {

	public static StringWriter log;

	/// <summary>A new run whose only scene, Level1, holds the level's stage and what the test makes.</summary>
	public static void level (Action make, float timer = 90) {
		Game.output = log = new StringWriter ();
		Game.boot (new (string, Action)[] { ("Level1", () => { Game.stage (timer); make (); }) });
	}

	/// <summary>The whole game from its Menu.</summary>
	public static void game () {
		Game.output = log = new StringWriter ();
		Game.boot (Game.scenes ());
	}

	public static MindLink zero (float x, float y) {
		MindLink z = Game.node ("Zero", x, y);
		z.amPatientZero = z.active = true;
		z.startPos = new Vector2 (x, y);
		return z;
	}

	public static void said (string text) { Assert.Contains (text, log.ToString ()); }
	public static void at (float x, float y, Component c) { Assert.True (Vector2.Distance (c.transform.position, new Vector2 (x, y)) < 0.1f, c.gameObject.name + " at " + (Vector2)c.transform.position); }
}
