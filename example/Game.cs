// The host part that Unity's player would play: the build list with each scene made in code (in place of
// the scene files, with blank placeholder sprites), the frames, and the player's typed input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game without Unity's player. Main builds the scene list, boots the first scene and then
/// feeds typed commands into frames. Each frame's on-screen text goes to output.
/// </summary>
public static class Game {

	/// <summary>
	/// One frame lasts this many seconds, so run turns a wait into whole frames. For example, "wait
	/// 1" runs 50 frames.
	/// </summary>
	public const float frame = 0.02f;
	/// <summary>
	/// Every line the host prints goes here, both the on-screen texts and the replies to commands.
	/// </summary>
	public static TextWriter output = Console.Out;

	/// <summary>
	/// These are the prefabs that stage makes for the current scene. node hands them to each
	/// character, so stage has to run before any node in the same scene.
	/// </summary>
	static GameObject breakCon, mindTransfer, mug, victorySFX;
	/// <summary>
	/// For each Text, the string that was last printed for it. An entry is removed once the text
	/// has been gone for a while, so the same text can be printed again.
	/// </summary>
	static readonly Dictionary<Text, string> said = new Dictionary<Text, string> ();
	/// <summary>
	/// For each Text, its current cleaned string and the time it first showed that string.
	/// </summary>
	static readonly Dictionary<Text, (string, float)> seen = new Dictionary<Text, (string, float)> ();

	static void Main () {
		boot (scenes ());
		play (Console.In);
	}

	/// <summary>
	/// The build index follows this order. Menu is 0, Level1 to Level11 are 1 to 11, and Victory is
	/// 12. All eleven levels are built by the same level method.
	/// </summary>
	public static IEnumerable<(string, Action)> scenes () {
		yield return ("Menu", menu);
		for (int i = 1; i <= 11; i++)
			yield return ("Level" + i, level);
		yield return ("Victory", victory);
	}

	/// <summary>
	/// A new run of the player with this build list, starting at its first scene.
	/// </summary>
	public static void boot (IEnumerable<(string, Action)> build) {
		// Everything from an earlier run is cleared first, along with both text maps, so a second
		// boot starts from nothing.
		Engine.Reset ();
		said.Clear ();
		seen.Clear ();
		SceneManager.build.AddRange (build);
		SceneManager.sceneLoaded += (scene, mode) => output.WriteLine ("== " + scene.name + " ==");
		// Engine.Frame loads a pending scene at the end of a frame, so one frame is run right
		// after asking for scene 0.
		SceneManager.LoadScene (0);
		run (frame);
	}

	/// <summary>
	/// Typed commands, one a line, as the player's input: wait SECONDS, click NAME, hover NAME, key, move X Y SECONDS, show.
	/// </summary>
	public static void play (TextReader input) {
		string line;
		while ((line = input.ReadLine ()) != null) {
			// Words are split on single spaces. The first word is the command and the rest is a
			// name or a number.
			string[] w = line.Trim ().Split (' ');
			// Joining the remaining words lets names that contain spaces work, such as "click
			// Mission 3".
			string rest = string.Join (" ", w.Skip (1));
			// Engine.Find only matches active objects, so a hidden object reads as missing. The
			// lookup runs for every command, but only click and hover use it.
			GameObject target = Engine.Find (rest);
			if ((w[0] == "click" || w[0] == "hover") && target == null) {
				output.WriteLine ("nothing called " + rest);
			} else if (w[0] == "wait") {
				run (float.Parse (rest));
			} else if (w[0] == "click") {
				Engine.Click (target);
				// One frame after the click lets the handlers' effects run and lets any text they
				// show get reported.
				run (frame);
			} else if (w[0] == "hover") {
				Engine.Hover (target);
				run (frame);
			} else if (w[0] == "key") {
				// Both flags stay true for exactly one frame, because Engine.Frame clears them at
				// its end.
				Input.anyKeyDown = Input.mouseDown = true;
				run (frame);
			} else if (w[0] == "move") {
				// "move X Y SECONDS" holds both axes for that long, then clears every axis. A line
				// with fewer than four words throws.
				Input.axes["Horizontal"] = float.Parse (w[1]);
				Input.axes["Vertical"] = float.Parse (w[2]);
				run (float.Parse (w[3]));
				Input.axes.Clear ();
			} else if (w[0] == "show") {
				show ();
			} else if (w[0] != "") {
				output.WriteLine ("unknown command: " + line);
			}
		}
	}

	public static void run (float seconds) {
		// The count of frames is rounded, so 0.5 seconds gives 25 frames. Half a frame or less
		// gives none: 0.01 seconds is 0.5 frames, which rounds to 0.
		for (int i = 0; i < Math.Round (seconds / frame); i++) {
			Engine.Frame (frame);
			report ();
		}
	}

	// Prints each text that comes on screen and stays there a moment (no typing, no cursor, no spinner),
	// and prints it again only after it was gone for longer than a blink.
	static void report () {
		// Inactive Texts are included on purpose, so a text that disappears is recorded as empty
		// and its absence can be timed.
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text> (true)) {
			// A text on an inactive or disabled object counts as empty. Trailing cursor and
			// spinner characters are trimmed, so they do not count as a change.
			string s = t.isActiveAndEnabled ? t.text.Replace ('\n', ' ').TrimEnd ('_', '/', '-', '\\', '|') : "";
			// Any change restarts the clock. A text that is still typing changes every few frames
			// and so never reaches the 0.1 second mark.
			if (!seen.TryGetValue (t, out (string text, float since) now) || now.text != s)
				seen[t] = now = (s, Time.time);
			// A gap longer than 0.15 seconds forgets the text, so the same words coming back are
			// printed again. A shorter blink leaves said untouched.
			if (s == "" && Time.time - now.since > 0.15f)
				said.Remove (t);
			else if (s != "" && Time.time - now.since >= 0.1f && (!said.TryGetValue (t, out string old) || old != s)) {
				said[t] = s;
				output.WriteLine (t.gameObject.name + ": " + s);
			}
		}
	}

	static void show () {
		// Active objects are listed in the order the engine holds them, which is creation order
		// within the scene.
		foreach (GameObject o in Engine.objects.Where (o => o.activeInHierarchy)) {
			string line = o.name + " " + (Vector2)o.transform.position;
			SpriteRenderer r = o.GetComponent<SpriteRenderer> ();
			if (r != null && r.enabled)
				line += " sprite " + r.sprite.name;
			LineRenderer lines = o.GetComponent<LineRenderer> ();
			// Each odd point of the line renderer is named after the MindLink standing at that
			// spot. If no link stands there, First throws.
			for (int i = 1; lines != null && i < lines.positionCount; i += 2)
				line += ", linked to " + UnityEngine.Object.FindObjectsOfType<MindLink> ().First (m => (Vector2)m.transform.position == (Vector2)lines.GetPosition (i)).gameObject.name;
			Text t = o.GetComponent<Text> ();
			if (t != null && t.enabled && t.text != "")
				line += " text " + t.text.Replace ('\n', ' ');
			if (o.GetComponent<MindDoor> () != null)
				line += o.GetComponent<BoxCollider2D> ().enabled ? ", shut" : ", open";
			if (o.GetComponent<MindLink> ()?.active == true)
				line += ", in control";
			if (o.GetComponent<PlayerController> ()?.control == true)
				line += ", moved by the player";
			output.WriteLine (line);
		}
	}

	public static GameObject obj (string name, float x, float y, GameObject parent = null) {
		GameObject o = new GameObject (name);
		// The parent is set before the position, so x and y are always world coordinates, even
		// under a parent. For example, a pointer at (-2, 5) under a button at (0, 5) ends up with
		// a local position of (-2, 0).
		o.transform.parent = parent?.transform;
		o.transform.position = new Vector2 (x, y);
		return o;
	}

	public static GameObject shape (string name, float x, float y, string look, GameObject parent = null) {
		GameObject o = obj (name, x, y, parent);
		o.AddComponent<SpriteRenderer> ().sprite = sprite (look);
		return o;
	}

	static Sprite sprite (string name) {
		return new Sprite { name = name };
	}

	static TypingText typing (GameObject o, string text) {
		o.AddComponent<Text> ().text = text;
		TypingText typed = o.AddComponent<TypingText> ();
		// The delay equals one frame.
		typed.delay = 0.02f;
		return typed;
	}

	static Button button (string name, string label, float y, GameObject parent) {
		GameObject o = obj (name, 0, y, parent);
		typing (o, label);
		GameObject pointer = shape (name + " pointer", -2, y, "pointer", o);
		// The pointer starts hidden. SelectionPointer shows it while the button is hovered.
		pointer.SetActive (false);
		o.AddComponent<SelectionPointer> ().pointer = pointer;
		return o.AddComponent<Button> ();
	}

	static void menu () {
		// PrefManager and LoadManager keep their first copies across scenes. When the Menu is
		// built again later, the new copies destroy themselves.
		GameObject prefs = obj ("PrefManager", 0, 0);
		prefs.AddComponent<PrefManager> ();
		prefs.AddComponent<AudioSource> ();
		obj ("LoadManager", 0, 0).AddComponent<LoadManager> ();

		GameObject title = obj ("Title", 0, 0);
		GameObject missions = obj ("Missions", 0, 0);
		// The missions list starts hidden until Start is clicked, or until LoadManager opens it
		// after a level.
		missions.SetActive (false);
		MissionsManager list = missions.AddComponent<MissionsManager> ();
		TextController listText = missions.AddComponent<TextController> ();
		listText.suppressBlink = true;
		list.buttons = new GameObject[11];
		list.info = new GameObject[11];
		listText.texts = new TypingText[11];
		for (int i = 0; i < 11; i++) {
			// The loop index is copied so that each button's listener keeps its own mission
			// number.
			int mission = i;
			Button b = button ("Mission " + (i + 1), "MISSION " + (i + 1), 5 - i, missions);
			// mission is the 0-based slot in info, and mission + 1 is that level's build index in
			// scenes.
			b.onClick.AddListener (() => { list.activateInfo (mission); list.buttonCall (mission + 1); });
			list.buttons[i] = b.gameObject;
			listText.texts[i] = b.GetComponent<TypingText> ();
			list.info[i] = obj ("Info " + (i + 1), 6, 0, missions);
			list.info[i].AddComponent<Text> ().text = "LEVEL " + (i + 1) + ": TAKE THE TERMINAL";
			list.info[i].SetActive (false);
		}

		TextController titleText = title.AddComponent<TextController> ();
		Button start = button ("Start", "START", 0, title);
		start.onClick.AddListener (() => { missions.SetActive (true); title.SetActive (false); });
		titleText.texts = new[] { typing (obj ("Heading", 0, 3, title), "PATIENT ZERO"), start.GetComponent<TypingText> () };
	}

	static void victory () {
		GameObject o = obj ("Victory", 0, 0);
		o.AddComponent<Victory> ();
		o.AddComponent<Text> ().text = "ALL SYSTEMS TAKEN. PRESS ANY KEY";
	}

	/// <summary>
	/// Every level: patient zero left of a wall, the switch for the door and the terminal behind it.
	/// </summary>
	static void level () {
		// stage has to come first so the characters below receive this scene's prefabs.
		stage (90);
		MindLink zero = node ("Zero", -9, 0);
		zero.amPatientZero = zero.active = true;
		zero.startPos = new Vector2 (-7, 0);
		// The Guard walks back and forth between (-4, -1) and (-4, -2).
		node ("Guard", -4, -1, new Vector2 (-4, -1), new Vector2 (-4, -2)).GetComponent<NPCBehavior> ().returnAlongPath = true;
		node ("Clerk", 5, -5, new Vector2 (5, -5), new Vector2 (3, -5));
		// The door stands between the wall and the terminal, at x 6, and is 1 wide and 6 tall. It
		// is opened and closed through the Switch's controlObj.
		node ("Switch", 3, 5).controlObj = wall ("Door", 6, 0, 1, 6).AddComponent<MindDoor> ().gameObject;
		MindLink terminal = node ("Terminal", 8, 0);
		terminal.terminal = true;
		MindTerminal screen = terminal.gameObject.AddComponent<MindTerminal> ();
		screen.engaged = sprite ("terminal engaged");
		screen.disengaged = sprite ("terminal locked");
		// The wall at x 0 spans y -4 to 4. It separates patient zero from every other node. The
		// drone patrols above it at y 7, between x -3 and 3.
		wall ("Wall", 0, 0, 1, 8);
		Moving drone = shape ("Drone", 0, 7, "drone").AddComponent<Moving> ();
		drone.minX = -3;
		drone.maxX = 3;
		drone.moveSpeed = 1;
	}

	/// <summary>
	/// What every level holds beside its nodes: the camera with its timer, the coffee machine and the prefabs.
	/// </summary>
	public static void stage (float timer) {
		GameObject cam = obj ("Camera", 0, 0);
		// obj always places objects at z 0, so the camera's z of -10 is set afterwards.
		cam.transform.position = new Vector3 (0, 0, -10);
		cam.AddComponent<Camera> ();
		CameraControl control = cam.AddComponent<CameraControl> ();
		control.timer = timer;
		control.followSpeed = 2;
		shape ("CoffeeMachine", 6, -6, "coffee machine").AddComponent<CoffeeMachine> ();
		// Each prefab is taken out of the scene as soon as it is made, and only Instantiate copies
		// ever appear in play.
		breakCon = Engine.Prefab (shape ("Break", 0, 0, "spark"));
		mug = Engine.Prefab (shape ("Mug", 0, 0, "mug"));
		victorySFX = Engine.Prefab (obj ("VictorySFX", 0, 0));
		victorySFX.AddComponent<AudioSource> ();
		mindTransfer = obj ("MindTransfer", 0, 0);
		mindTransfer.AddComponent<MindTransfer> ();
		shape ("Transfer", 0, 0, "transfer", mindTransfer).AddComponent<AudioSource> ();
		// The Transform child is built before Prefab is called, so it leaves the scene together
		// with its parent.
		Engine.Prefab (mindTransfer);
	}

	public static GameObject wall (string name, float x, float y, float width, float height) {
		GameObject o = shape (name, x, y, name);
		o.AddComponent<BoxCollider2D> ().size = new Vector2 (width, height);
		return o;
	}

	/// <summary>
	/// A character: a node of the network that walks its waypoints, with status text, outline and link lines.
	/// </summary>
	public static MindLink node (string name, float x, float y, params Vector2[] waypoints) {
		GameObject o = shape (name, x, y, name);
		o.layer = 9;
		o.AddComponent<BoxCollider2D> ();
		o.AddComponent<AudioSource> ();
		o.AddComponent<LineRenderer> ();
		// The speech Text sits one unit above the character as a child, so it moves with the
		// character.
		obj (name + " says", x, y + 1, o).AddComponent<Text> ();
		o.AddComponent<SpriteOutline> ().outline = shape (name + " outline", x, y, "outline", o).GetComponent<SpriteRenderer> ();
		NPCBehavior npc = o.AddComponent<NPCBehavior> ();
		npc.positions = waypoints;
		// The character pauses one second at each waypoint. With no waypoints, all the path arrays
		// are empty.
		npc.delayAtPosition = waypoints.Select (p => 1f).ToArray ();
		npc.movementSpeed = 2;
		npc.walkcycleCycleLen = 5;
		npc.faces = frames (name + " walking");
		npc.afterShock = frames (name + " shocked");
		npc.covfefe = frames (name + " with coffee")[0].faces;
		// Only characters that walk a path start with coffee.
		npc.hasCovfefe = waypoints.Length > 0;
		npc.goodText = new Color (0, 1, 0);
		npc.badText = new Color (1, 0, 0);
		npc.covfefeMug = mug;
		npc.victorySFX = victorySFX;
		// The controller stays idle until its control flag is set.
		o.AddComponent<PlayerController> ().speed = 3;
		MindLink link = o.AddComponent<MindLink> ();
		link.breakCon = breakCon;
		link.mindTransfer = mindTransfer;
		return link;
	}

	static Faces[] frames (string look) {
		// Two walk frames, each with four sprites in the order Faces expects: up, right, down,
		// left. For example, "Guard walking left 1".
		return new[] { 0, 1 }.Select (f => new Faces { faces = new[] { "up", "right", "down", "left" }.Select (d => sprite (look + " " + d + " " + f)).ToArray () }).ToArray ();
	}
}
