/*
 * Builds small levels through Play.level, advances simulated time with Game.run, and checks
 * component state and the Play log. Each test makes its objects inside the scene-building action
 * so they exist in Level1 when it loads, then reads them back through captured locals. The tests
 * cover link forming and breaking by line of sight, moving into another body, doors and terminals
 * driven by connected nodes, and NPC patrols. Timings are cumulative: each Game.run continues from
 * where the previous one stopped.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class NetworkTests {

	[Fact]
	public void nodesInSightOfPatientZeroLinkAndShowIt () {
		MindLink a = null, b = null;
		// A is 3 units and B about 4.24 units from patient zero, with nothing between them, so
		// both are expected to link within one second.
		Play.level (() => { Play.zero (0, 0); a = Game.node ("A", 3, 0); b = Game.node ("B", 3, 3); });
		Game.run (1);
		Assert.True (a.connectedToZero && b.connectedToZero);
		Play.said ("A says: NODE CONNECTED");
		Assert.True (a.GetComponent<SpriteOutline> ().outline.enabled);
		LineRenderer lines = a.GetComponent<LineRenderer> ();
		// The assertions fix the line at four points, with A's own position as point 2.
		Assert.Equal (4, lines.positionCount);
		Assert.Equal ((Vector2)a.transform.position, (Vector2)lines.GetPosition (2));
	}

	[Theory]
	[InlineData (0, false)]
	[InlineData (9, true)]
	[InlineData (10, true)]
	public void aWallBlocksALinkUnlessItIsOnLayer9Or10 (int layer, bool linked) {
		MindLink a = null;
		// The 1x1 wall at (2,0) sits exactly between zero at (0,0) and A at (4,0). Per the
		// InlineData, it blocks on layer 0 but lets the link through on layers 9 and 10.
		Play.level (() => { Play.zero (0, 0); a = Game.node ("A", 4, 0); Game.wall ("Wall", 2, 0, 1, 1).layer = layer; });
		Game.run (1);
		Assert.Equal (linked, a.connectedToZero);
	}

	[Fact]
	public void aLiveLinkThatSnapsSpawnsBreakEffectsAndShowsTheDisconnect () {
		MindLink a = null;
		GameObject wall = null;
		// The wall starts inactive so the link forms first. Turning it on later breaks a live
		// link, which is the case that spawns break effects; a link that never formed would not.
		Play.level (() => { Play.zero (0, 0); a = Game.node ("A", 4, 0); wall = Game.wall ("Wall", 2, 0, 1, 1); wall.SetActive (false); });
		Game.run (1);
		wall.SetActive (true);
		Game.run (1);
		Assert.False (a.connectedToZero);
		// Seven objects named "Break(Clone)" are expected after the single snapped link.
		Assert.Equal (7, Engine.objects.Count (o => o.name == "Break(Clone)"));
		Assert.False (a.GetComponent<SpriteOutline> ().outline.enabled);
		Play.said ("A says: NODE DISCONNECTED");
	}
}

public class BodyTests {

	[Fact]
	public void clickingAConnectedNodeTakesItsBodyAlongTheShortestPath () {
		MindLink zero = null, a = null, c = null;
		Play.level (() => {
			zero = Play.zero (0, 0);
			a = Game.node ("A", 2, 1);
			Game.node ("B", 2, -3);
			c = Game.node ("C", 4, 0);
			// The half-size wall blocks the straight line from zero to C, so the route must go
			// through A or B. Through A: √5 + √5 ≈ 4.47. Through B: √13 + √13 ≈ 7.21. So A is
			// chosen.
			Game.wall ("Wall", 2, 0, 0.5f, 0.5f);
		});
		Game.run (1);
		Engine.Click (c.gameObject);
		MindTransfer transfer = UnityEngine.Object.FindObjectOfType<MindTransfer> ();
		// The transfer records the route as positions, starting at zero and ending at the clicked
		// node.
		Assert.Equal (new[] { zero, a, c }.Select (m => (Vector2)m.transform.position), transfer.poses);
		Assert.False (zero.active);
		Game.run (Game.frame);
		// One frame into the transfer, its audio volume is expected to be between 0.5 and 0.6.
		Assert.InRange (transfer.GetComponentInChildren<AudioSource> ().volume, 0.5f, 0.6f);
		Game.run (1);
		Play.said ("C says: ACCESSING BODY CONTROL SYSTEM");
		Assert.True (c.active && c.GetComponent<PlayerController> ().control);
		// Holding Horizontal at 1 for one second moves C from x=4 to about x=7. The axes are
		// cleared afterwards so the next runs see no input.
		Input.axes["Horizontal"] = 1;
		Game.run (1);
		Input.axes.Clear ();
		Play.at (7, 0, c);
		Game.run (3);
		// After three more seconds the camera has caught up with C on x and y, while keeping its z
		// at -10.
		Play.at (7, 0, Camera.main);
		Assert.Equal (-10, Camera.main.transform.position.z);
	}

	[Fact]
	public void clickingANodeOutOfTheNetworkShowsNoConnection () {
		MindLink zero = null, d = null;
		// The wall blocks the only line to D, so D never joins the network. Clicking it must leave
		// zero active and create no MindTransfer.
		Play.level (() => { zero = Play.zero (0, 0); d = Game.node ("D", 4, 0); Game.wall ("Wall", 2, 0, 1, 1); });
		Game.run (1);
		Engine.Click (d.gameObject);
		Game.run (0.5f);
		Play.said ("D says: NO CONNECTION");
		Assert.True (zero.active);
		Assert.Null (UnityEngine.Object.FindObjectOfType<MindTransfer> ());
	}

	[Fact]
	public void patientZeroSlidesToItsStartPosition () {
		MindLink zero = null;
		// Zero starts at x=-2 and slides toward startPos at x=0. It is expected halfway at one
		// second and arrived by 2.5 seconds.
		Play.level (() => { zero = Play.zero (-2, 0); zero.startPos = new Vector2 (0, 0); });
		Game.run (1);
		Play.at (-1, 0, zero);
		Game.run (1.5f);
		Play.at (0, 0, zero);
	}
}

public class DoorAndTerminalTests {

	[Fact]
	public void aDoorOpensWhileItsNodeIsConnectedAndClosesWhenTheLinkBreaks () {
		GameObject door = null, wall = null;
		Play.level (() => {
			Play.zero (0, 0);
			door = Game.wall ("Door", 0, 6, 1, 1);
			door.AddComponent<MindDoor> ();
			// The door at (0,6) is not on the Switch's line. Only the wall toggled at (2,0)
			// decides whether the Switch is connected, and so whether the door is open.
			Game.node ("Switch", 4, 0).controlObj = door;
			wall = Game.wall ("Wall", 2, 0, 1, 1);
			wall.SetActive (false);
		});
		Game.run (1);
		Assert.False (door.GetComponent<BoxCollider2D> ().enabled || door.GetComponent<SpriteRenderer> ().enabled);
		wall.SetActive (true);
		Game.run (1);
		Assert.True (door.GetComponent<BoxCollider2D> ().enabled && door.GetComponent<SpriteRenderer> ().enabled);
	}

	[Fact]
	public void theTerminalDecryptsOnlyWhenEveryNodeIsConnected () {
		MindLink t = null;
		GameObject toTerminal = null, toX = null;
		Play.level (() => {
			Play.zero (0, 0);
			t = Game.node ("T", 4, 0);
			t.terminal = true;
			MindTerminal screen = t.gameObject.AddComponent<MindTerminal> ();
			screen.engaged = new Sprite { name = "engaged" };
			screen.disengaged = new Sprite { name = "locked" };
			Game.node ("X", 0, 4);
			toTerminal = Game.wall ("W1", 2, 0, 1, 1);
			// W1 blocks only zero to T. W2, 10 units wide at y=2, blocks zero to X at (0,4).
			// Disabling W1 alone connects T but not X, which gives KEY INCOMPLETE. Disabling W2
			// then lets decryption run.
			toX = Game.wall ("W2", 0, 2, 10, 1);
		});
		Game.run (1);
		Assert.Equal ("locked", t.GetComponent<SpriteRenderer> ().sprite.name);
		toTerminal.SetActive (false);
		Game.run (1);
		Assert.Equal ("engaged", t.GetComponent<SpriteRenderer> ().sprite.name);
		Engine.Click (t.gameObject);
		Game.run (1.5f);
		Play.said ("T says: KEY INCOMPLETE");
		Assert.DoesNotContain ("DECRYPTING", Play.log.ToString ());
		toX.SetActive (false);
		Game.run (3.5f);
		Play.said ("T says: DECRYPTING DATA . . .");
		Play.said ("T says: DECRYPTION COMPLETE");
	}

	[Fact]
	public void onceTheTimerRunsOutTheTerminalRefusesToComplete () {
		MindLink t = null;
		// The level timer is 0.5 seconds, so it has already run out before the terminal is clicked
		// at one second, even though every node is connected.
		Play.level (() => { Play.zero (0, 0); t = Game.node ("T", 4, 0); t.terminal = true; }, 0.5f);
		Game.run (1);
		Engine.Click (t.gameObject);
		Game.run (2);
		Play.said ("T says: KEY INCOMPLETE");
		Assert.DoesNotContain ("DECRYPTING", Play.log.ToString ());
	}
}

public class PatrolTests {

	// An NPC on its own, out of patient zero's sight.
	static NPCBehavior walker (params Vector2[] waypoints) {
		NPCBehavior npc = null;
		Play.level (() => {
			Play.zero (0, 10);
			// The 40-unit wall at y=5 lies between zero at y=10 and any waypoint used below y=5.
			Game.wall ("Wall", 0, 5, 40, 1);
			npc = Game.node ("W", waypoints[0].x, waypoints[0].y, waypoints).GetComponent<NPCBehavior> ();
		});
		return npc;
	}

	[Theory]
	[InlineData (true, 2, 0)]
	[InlineData (false, 0, 0)]
	public void anNpcWalksItsWaypointsWaitingAtEach (bool returnAlongPath, float x, float y) {
		NPCBehavior npc = walker (new Vector2 (0, 0), new Vector2 (2, 0), new Vector2 (2, 2));
		npc.returnAlongPath = returnAlongPath;
		Game.run (0.9f);
		Play.at (0, 0, npc);
		Game.run (1.6f);
		Play.at (2, 0, npc);
		Game.run (2f);
		Play.at (2, 2, npc);
		Game.run (2.5f);
		Play.at (x, y, npc);
	}

	[Fact]
	public void anNpcWithOneWaypointThatReturnsAlongItsPathKeepsTheFramesRunning () {
		NPCBehavior npc = walker (new Vector2 (0, 0));
		npc.returnAlongPath = true;
		// The frames run on a task with a 10-second wait, so a hang with a single waypoint fails
		// the test instead of blocking the run.
		Assert.True (Task.Run (() => Game.run (3)).Wait (10000), "the frames hang");
		Play.at (0, 0, npc);
	}

	[Fact]
	public void anNpcWithoutCoffeeRefillsAtTheMachine () {
		NPCBehavior npc = walker (new Vector2 (4, -6), new Vector2 (4, -2));
		// The NPC starts without coffee. By 2.5 seconds it is expected at (6,-6) with coffee
		// again.
		npc.hasCovfefe = false;
		Game.run (2.5f);
		Play.at (6, -6, npc);
		Assert.True (npc.hasCovfefe);
	}

	[Fact]
	public void aHackedNpcStandsStillDropsItsMugAndGoesForCoffeeOnceReleased () {
		NPCBehavior npc = null;
		GameObject wall = null;
		Play.level (() => {
			Play.zero (0, 0);
			// The wall starts inactive, so the NPC at (4,0) links to zero in the first frames.
			// While linked it stays at its first waypoint, and its mug is expected at (4,-1).
			npc = Game.node ("W", 4, 0, new Vector2 (4, 0), new Vector2 (4, 3)).GetComponent<NPCBehavior> ();
			wall = Game.wall ("Wall", 2, 0, 1, 20);
			wall.SetActive (false);
		});
		Game.run (2.5f);
		Play.at (4, 0, npc);
		Play.at (4, -1, Engine.Find ("Mug(Clone)").transform);
		Assert.False (npc.hasCovfefe);
		Assert.Equal ("W with coffee down 0", npc.GetComponent<SpriteRenderer> ().sprite.name);
		wall.SetActive (true);
		Game.run (3);
		// Once the wall cuts the link, the NPC moves below y=-2 and shows a shocked sprite.
		Assert.True (npc.transform.position.y < -2);
		Assert.StartsWith ("W shocked", npc.GetComponent<SpriteRenderer> ().sprite.name);
	}

	[Fact]
	public void anEmergencyStopEndsThePatrolAfterTheCurrentWalkAndResumeStartsItAgain () {
		NPCBehavior npc = walker (new Vector2 (0, 0), new Vector2 (4, 0));
		Game.run (1.5f);
		// The stop comes 1.5 seconds into the walk toward (4,0). The NPC still finishes that walk
		// and then stays there until resumeBehavior sends it back toward (0,0).
		npc.emergencyStop ();
		Game.run (3);
		Play.at (4, 0, npc);
		npc.resumeBehavior ();
		Game.run (2.2f);
		Play.at (0, 0, npc);
	}

	[Fact]
	public void aMovingObjectTurnsPastItsBounds () {
		Moving m = null;
		Play.level (() => {
			m = Game.shape ("Drone", 0, 0, "drone").AddComponent<Moving> ();
			m.minX = -1;
			m.maxX = 1;
			m.moveSpeed = 2;
		});
		float min = 0, max = 0;
		// The position is sampled every frame for 200 frames. The bounds allow up to 0.1 of
		// overshoot past minX and maxX before the object turns.
		for (int i = 0; i < 200; i++) {
			Game.run (Game.frame);
			min = Math.Min (min, m.transform.position.x);
			max = Math.Max (max, m.transform.position.x);
		}
		Assert.InRange (min, -1.1f, -1f);
		Assert.InRange (max, 1f, 1.1f);
	}
}
