/*
 * Drives the full game from its Menu through Play.game and through scripted input read by
 * Game.play, then checks UI texts, buttons, mission lists, scene changes and saved progress.
 * Scripts are line-based commands such as key, wait, click and hover, given inline or read from
 * level1.txt. Objects are found by name across Engine.objects, so every name used must exist in
 * the loaded scene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests {

	/// <summary>
	/// First throws if no object has the name, so a missing UI object fails the test at lookup.
	/// </summary>
	static GameObject find (string name) { return Engine.objects.First (o => o.name == name); }
	static string text (string name) { return find (name).GetComponent<Text> ().text; }
	/// <summary>
	/// A button counts as on only when both its Button and its SelectionPointer are enabled.
	/// </summary>
	static bool buttonOn (string name) { return find (name).GetComponent<Button> ().enabled && find (name).GetComponent<SelectionPointer> ().enabled; }

	[Fact]
	public void theMenuTypesItsTextsOutOneAfterAnotherWithASoundPerLetter () {
		Play.game ();
		Game.run (0.1f);
		Assert.Equal ("", text ("Heading"));
		Assert.False (buttonOn ("Start"));
		bool typing = false;
		for (int i = 0; i < 150; i++) {
			Game.run (Game.frame);
			// The heading must be caught mid-typing at least once, showing seven letters followed
			// by an underscore cursor.
			typing |= text ("Heading") == "PATIENT_";
			// The Start text stays empty until the heading is fully typed, so the texts type
			// strictly one after another.
			Assert.True (text ("Start") == "" || text ("Heading") == "PATIENT ZERO");
			Assert.True (text ("Start") == "START" || !buttonOn ("Start"));
		}
		Assert.True (typing);
		Assert.Equal ("START", text ("Start"));
		Assert.True (buttonOn ("Start"));
		// 17 equals the 12 characters of "PATIENT ZERO" (space included) plus the 5 of "START".
		Assert.Equal (17, PrefManager.instance.GetComponent<AudioSource> ().plays);
	}

	[Fact]
	public void aClickSkipsToTheFullTextsAndTurnsTheButtonOn () {
		Play.game ();
		Game.run (0.5f);
		Game.play (new StringReader ("key\nwait 1"));
		Assert.Equal ("PATIENT ZERO", text ("Heading"));
		Assert.Equal ("START", text ("Start"));
		Assert.True (buttonOn ("Start"));
	}

	[Fact]
	public void aLoopingTextSpinsAndShowingTheScreenAgainReplaysIt () {
		GameObject screen = null;
		Text busy = null;
		Play.level (() => {
			Game.obj ("PrefManager", 0, 0).AddComponent<AudioSource> ().gameObject.AddComponent<PrefManager> ();
			screen = Game.obj ("Screen", 0, 0);
			TextController sequence = screen.AddComponent<TextController> ();
			sequence.suppressBlink = true;
			busy = Game.obj ("Busy", 0, 0, screen).AddComponent<Text> ();
			busy.text = "WAIT";
			TypingText typing = busy.gameObject.AddComponent<TypingText> ();
			typing.delay = 0.02f;
			typing.loop = true;
			sequence.texts = new[] { typing };
		});
		Game.run (0.5f);
		string spin = busy.text;
		Game.run (0.5f);
		// The looping text shows WAIT followed by one spinner character: -, /, \ or |.
		Assert.Matches (@"^WAIT[-/\\|]$", spin);
		Assert.Matches (@"^WAIT[-/\\|]$", busy.text);
		Assert.NotEqual (spin, busy.text);
		// Turning the screen off and on clears the text, and it types again from empty.
		screen.SetActive (false);
		screen.SetActive (true);
		Game.run (0.1f);
		Assert.Equal ("", busy.text);
		Game.run (0.5f);
		Assert.StartsWith ("WAIT", busy.text);
	}

	[Fact]
	public void theMissionsListShowsTheUnlockedMissionsAndLoadsTheChosenLevel () {
		Play.game ();
		// Progress 3 unlocks missions 1 to 3, which the activeSelf checks below expect. Mission 11
		// also stays hidden.
		PrefManager.progress = 3;
		Game.play (new StringReader ("wait 2\nclick Start\nwait 0.1\nkey\nhover Mission 2"));
		Assert.Equal (new[] { true, true, true, false, false }, Enumerable.Range (1, 5).Select (i => find ("Mission " + i).activeSelf));
		Assert.False (find ("Mission 11").activeSelf);
		Assert.True (find ("Mission 2 pointer").activeSelf);
		Game.play (new StringReader ("hover Mission 3"));
		Assert.False (find ("Mission 2 pointer").activeSelf);
		MissionsManager list = find ("Missions").GetComponent<MissionsManager> ();
		// activateInfo counts from zero, so activateInfo(1) shows "Info 2". The earlier
		// activateInfo(4), which would show "Info 5", is expected to be hidden again.
		list.activateInfo (4);
		list.activateInfo (1);
		Assert.False (find ("Info 5").activeSelf);
		Assert.True (find ("Info 2").activeSelf);
		Game.play (new StringReader ("click Mission 2"));
		Assert.Equal ("Level2", SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void finishingLevel1RecordsItAndReturnsToTheMissionsList () {
		Play.game ();
		// level1.txt is the scripted playthrough from the menu to completing level 1.
		Game.play (File.OpenText ("level1.txt"));
		Play.said ("Terminal says: DECRYPTION COMPLETE");
		Assert.Equal ("Menu", SceneManager.GetActiveScene ().name);
		Assert.Equal (2, PlayerPrefs.GetInt ("progress"));
		Assert.True (find ("Missions").activeInHierarchy && find ("Mission 2").activeSelf);
	}

	[Fact]
	public void finishingLevel11GoesToVictoryWhereAnyKeyStartsOver () {
		Play.game ();
		PrefManager.progress = 11;
		// Swapping the "Mission 1" script line for "Mission 11" replays the same level steps but
		// from mission 11. That run ends in Victory instead of the menu, and progress stays at 11.
		Game.play (new StringReader (File.ReadAllText ("level1.txt").Replace ("Mission 1\n", "Mission 11\n")));
		Assert.Equal ("Victory", SceneManager.GetActiveScene ().name);
		Assert.Equal (11, PrefManager.progress);
		Game.play (new StringReader ("key"));
		Assert.Equal ("Menu", SceneManager.GetActiveScene ().name);
		// Starting over after Victory resets the saved progress to 1.
		Assert.Equal (1, PlayerPrefs.GetInt ("progress"));
	}
}
