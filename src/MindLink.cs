/*
 * Builds a line-of-sight graph between all links in the scene, marks which links are reachable
 * from patient zero, and moves control between links along the shortest reachable path. Each link
 * re-checks its edges on a random frame countdown with a 2D linecast, and both ends' neighbour
 * lists are edited together so edges stay symmetric. Patient zero's LateUpdate clears every
 * reachability flag and refloods it from itself each frame. Reachable links draw their edges and
 * open their doors. Clicking a reachable, inactive link deactivates the active link at the far end
 * of the path and activates the clicked one after a delay.
 */
using UnityEngine;
using System.Collections.Generic;


public class MindLink : MonoBehaviour {

	public List<MindLink> _network;
	private LineRenderer lr;
	private Vector2 initialPos;
	private float t = 0f;

	/// <summary>
	/// Each instance's Awake replaces this list, so links add themselves in Start, after the Awake
	/// calls, to avoid being dropped.
	/// </summary>
	public static List<MindLink> allLinks;
	public static MindLink patientZero;
	public bool hasChecked;
	public bool active;
	public Vector2 startPos;
	/// <summary>
	/// Frames until the next edge rebuild: Update rebuilds at 1, LateUpdate then counts down and
	/// redraws a new value, usually 1 to 7.
	/// </summary>
	public int check = 1;
	public bool amPatientZero = false;
	public bool connectedToZero = false;
	public bool terminal = false;
	public GameObject breakCon;
	public int iDontGiveAShitLevel = 100;
	private int numConnected = 0;
	public GameObject controlObj;

	/// <summary>
	/// Every layer except 9 and 10 blocks a linecast.
	/// </summary>
	private int layermask = ~((1 << 9) + (1 << 10));

	public GameObject mindTransfer;

	NPCBehavior npc;

	void Awake() {
		allLinks = new List<MindLink> ();
		if (amPatientZero)
			patientZero = this;
		npc = GetComponent<NPCBehavior> ();
	}


	// Use this for initialization
	void Start () {
		allLinks.Add (this);
		hasChecked = false;
		lr = GetComponent<LineRenderer> ();
		_network = new List<MindLink> ();
		initialPos = transform.position;
		t = 0f;
	}
	
	// Update is called once per frame
	void Update () {

		if (check == 1) {
			formConnections();
		}
		// An edge alone is not enough: the link must also be reachable from patient zero to count
		// as networked.
		if (_network.Count > 0 && connectedToZero)
			npc.connectToNetwork ();
		else
			npc.disconnectFromNetwork ();

			
			if (terminal && active) {
				bool termWorked = true;
				for (int i = 0; i < allLinks.Count; i ++) {
					// The terminal succeeds only when every link is either reachable or drives a
					// door.
					if (!allLinks[i].connectedToZero && allLinks[i].controlObj == null) {
						termWorked = false;
					}
				}
				if (termWorked && !CameraControl.exploded)
					npc.terminalComplete ();
				else
					npc.terminalIncomplete ();
			}

			

			// t grows by half of deltaTime, so the move takes two seconds; Lerp clamps at 1, which
			// lands exactly on startPos and ends the check.
			if ((Vector2)transform.position != startPos && amPatientZero) {
				transform.position = Vector2.Lerp (initialPos, startPos, t);
				t += Time.deltaTime / 2f;
			}

			if (controlObj != null) {
				if (connectedToZero)
					controlObj.GetComponent<MindDoor>().open();
				else
					controlObj.GetComponent<MindDoor>().close();
			}
	}

	void LateUpdate() {
		if (amPatientZero)
			spreadZero ();
		hasChecked = false;
		check --;
		if (check == 0)
			check = 1 + (int)Mathf.Floor(Random.value * 7);
		if (connectedToZero) {
			handleLines ();
		} else {
			// Clearing the positions hides the edges of unreachable links.
			GetComponent<LineRenderer>().positionCount = 0;
		}
	}


	void OnMouseDown() {
		attemptControl();
	}

	public void attemptControl() {
		if (!active && connectedToZero) {

			numConnected = countConnected();
			// Yields an empty list when no active link is reachable.
			List<MindLink> path = pathSearch(this, new List<MindLink>(), new List<MindLink>());
			if (path.Count > 0) {
				// The delay grows with the square root of the node count: 4 nodes give sqrt(4) *
				// 0.5 = 1 second.
				joinSkynet(path, Mathf.Sqrt(path.Count)*.5f);
				// The path ends at the link that was active, which gives up control.
				deactivate(path[path.Count-1]);
				CameraControl.instance.setFollowObject (this.gameObject);
				npc.connecting(Mathf.Sqrt(path.Count)*.5f);
			} else {
				npc.noConnection();
			}
		} else if (!active) {
			npc.noConnection();
		}
	}

	public bool onNetwork() {
		return connectedToZero;
	}

	void formConnections() {
		foreach(MindLink m in allLinks) {
			if (this != m) {
				RaycastHit2D hit = Physics2D.Linecast(transform.position, m.transform.position, layermask);
				if (hit.collider == null) {
					if (!_network.Contains(m)) {
						_network.Add(m);
						m._network.Add(this);
					}
				} else {
					if (_network.Contains (m) && m.connectedToZero) {

						GameObject g = Instantiate(breakCon);
						// Seven markers are spawned at eighths of the broken edge, from 1/8 to
						// 7/8, but only when the lost neighbour was reachable.
						g.transform.position = transform.position + ((m.transform.position - transform.position)/2);
						g = Instantiate(breakCon);
						g.transform.position = transform.position + ((m.transform.position - transform.position)*3/4);

						g = Instantiate(breakCon);
						g.transform.position = transform.position + ((m.transform.position - transform.position)/4);
						g = Instantiate(breakCon);
						g.transform.position = transform.position + ((m.transform.position - transform.position)*5/8);
						g = Instantiate(breakCon);
						g.transform.position = transform.position + ((m.transform.position - transform.position)*3/8);
						g = Instantiate(breakCon);
						g.transform.position = transform.position + ((m.transform.position - transform.position)*1/8);
						g = Instantiate(breakCon);
						g.transform.position = transform.position + ((m.transform.position - transform.position)*7/8);



					}
					// Both ends drop the edge so neither list keeps a one-sided neighbour.
					_network.Remove(m);
					m._network.Remove(this);
				}
			}
		}
		hasChecked = true;
	}

	void handleLines() {
		lr.positionCount = 0;
		for (int i = 0; i < _network.Count; i ++) {
			// Each neighbour adds a pair of points, from this link to it, so the line returns
			// through this link between spokes.
			lr.positionCount ++;
			lr.SetPosition (lr.positionCount-1, transform.position);
			lr.positionCount ++;
			lr.SetPosition (lr.positionCount-1, _network[i].transform.position);
		}
	}

	void joinSkynet(List<MindLink> m, float t) {
		Invoke ("becomeActive", t);
		GameObject g = Instantiate (mindTransfer);
		MindTransfer mt = g.GetComponent<MindTransfer> ();
		List<Vector2> l = new List<Vector2>();
		// Reversed so the effect travels from the active link back to the clicked one.
		for (int i = m.Count-1; i > -1; i--) {
			l.Add(m[i].transform.position);
		}
		mt.poses = l;
		mt.transferTime = t;
	}
	void becomeActive() {
		active = true;
		// Only plain links get player movement; terminals, patient zero and door controllers just
		// become active.
		if (!terminal && !amPatientZero && controlObj == null) {
			GetComponent<PlayerController>().control = true;
		}
	}

	void deactivate(MindLink m) {
		m.active = false;
		if (m.GetComponent<PlayerController> () != null)
			m.GetComponent<PlayerController> ().control = false;
	}


	/// <summary>
	/// Depth-first search over simple paths: path is shared and backtracked with Remove, and each
	/// hit on an active link returns a copy. The shortest hit by summed distance wins; once the
	/// counted edge ends reach the threshold field, the first hit is returned and the comparison is
	/// skipped.
	/// </summary>
	List<MindLink> pathSearch(MindLink cur, List<MindLink> path, List<MindLink> best) {
			path.Add (cur);
			if (cur.active) {
				List<MindLink> ret = copy (path);
				path.Remove(cur);
				return ret;
			} else {
				for (int i = 0; i < cur._network.Count; i ++) {
					MindLink m = cur._network[i];
					if (!path.Contains(m)) {
						List<MindLink> newPath = pathSearch (m, path, best);
						if (newPath.Count > 0) {
							if (numConnected >= iDontGiveAShitLevel)
								return newPath;
							if (best.Count == 0)
								best = copy(newPath);
							else if (calcPathLength(newPath) < calcPathLength(best))
								best = copy(newPath);
						}
					}
				}
				path.Remove(cur);
				return best;
			}
	}

	/// <summary>
	/// Paths with fewer than two links have length 0.
	/// </summary>
	float calcPathLength(List<MindLink> path) {
		float ret = 0;
		for (int i = 1; i < path.Count; i ++) {
			ret += Vector2.Distance(path[i-1].transform.position, path[i].transform.position);
		}
		return ret;
	}

	List<MindLink> copy(List<MindLink> l) {
		List<MindLink> ret = new List<MindLink> ();
		for (int i = 0; i < l.Count; i ++) {
			ret.Add(l[i]);
		}
		return ret;
	}

	void spreadZero() {
		for (int i = 0; i < allLinks.Count; i ++) {
			allLinks[i].connectedToZero = false;
		}
		// The shared visited list stops revisits on cycles, so each reachable link is flagged
		// once.
		virus (patientZero, new List<MindLink>());

	}

	void virus(MindLink cur, List<MindLink> visited) { // dfs
		cur.connectedToZero = true;
		visited.Add (cur);
		for (int i = 0; i < cur._network.Count; i ++) {
			if (!visited.Contains(cur._network[i]))
				virus(cur._network[i], visited);
		}
	}


	int countConnected() {
		int numConnected = 0;
		for (int i = 0; i < allLinks.Count; i ++) {
			// Every edge is counted from both ends: two reachable links joined to each other add
			// 2.
			if (allLinks[i].connectedToZero && allLinks[i]._network.Count > 0) {
				 numConnected += allLinks[i]._network.Count;
			}
		}
		return numConnected;
	}


}
