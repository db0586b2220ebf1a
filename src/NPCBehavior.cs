/*
 * Moves an NPC along a patrol of waypoints, sending it toward a coffee machine whenever it has no
 * coffee, and makes it stand still while it is hacked or its MindLink is active. startBehavior
 * loops forever over the legs of the path, and each leg runs move. move steps toward a target,
 * picks a facing and walk-cycle sprite, and falls back to a second target when a linecast is
 * blocked. Public calls start short coroutines that flash status text on a child Text. textType
 * and textOn track which message is showing, so a new message can stop the one before it.
 * Completing a terminal stops the camera timer, shows a decryption sequence and changes scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NPCBehavior : MonoBehaviour
{
    /// <summary>
    /// Waypoints visited in order. delayAtPosition is indexed in parallel with them, so a length
    /// mismatch is logged in Start but not corrected.
    /// </summary>
    public Vector2[] positions;
    public float[] delayAtPosition;
    public bool returnAlongPath;
    public float movementSpeed;
	/// <summary>
	/// While true, both the patrol and move sit in wait loops. A patient-zero NPC starts hacked,
	/// and disconnectFromNetwork never clears it for that NPC.
	/// </summary>
	private bool isHacked;
    private Coroutine running;
    private SpriteRenderer srenderer;
    /// <summary>
    /// Facing index 0 to 3 from calculateFace, used to index each Faces entry and the covfefe
    /// sprites.
    /// </summary>
    private int facing;
    public Faces[] faces;
    public bool hasCovfefe;
    public Sprite[] covfefe;
    public Faces[] afterShock;
    /// <summary>
    /// Number of walk frames, taken from faces.Length. afterShock is indexed with the same
    /// walkcycle, so it needs at least that many entries.
    /// </summary>
    private int walkcycleLen;
    private int walkcycle;
    /// <summary>
    /// Number of move steps shown per walk frame before walkcycle advances.
    /// </summary>
    public int walkcycleCycleLen;
    private int walkcycleCycle;
    private bool isTerminal;
    private bool lvlCmplt;
    private SpriteOutline outline;
    private Text displayText;
    private Coroutine textOn;
    /// <summary>
    /// Names the message coroutine currently in textOn, or "" when none is running. Callers check
    /// it before calling StopCoroutine(textOn).
    /// </summary>
    private String textType;
    public Color goodText;
    public Color badText;
    public GameObject covfefeMug;
    public GameObject victorySFX;
    /// <summary>
    /// Linecasts in move ignore layers 9 and 11 and test every other layer.
    /// </summary>
    private int layermask = ~(1 << 9 | 1 << 11);
	private void Awake ()
	{
		isHacked = false;
		srenderer = GetComponent<SpriteRenderer>();
        facing = 2;
        walkcycleLen = faces.Length;
        walkcycle = 0;
        walkcycleCycle = 0;
        outline = GetComponent<SpriteOutline>();
        displayText = GetComponentInChildren<Text>();
        textType = "";
        lvlCmplt = false;
    }

    private void Start()
    {
        outline.enabled = false;
	    if (positions.Length != delayAtPosition.Length)
	        Debug.LogError("Positions/Delay Array Length Mismatch");
        // StartCoroutine runs startBehavior up to its first wait right away. That happens before
        // patient zero's isHacked is set below, so its first delay starts anyway.
        running = StartCoroutine(startBehavior());
        displayText.enabled = false;
        if (GetComponent<MindLink>().amPatientZero)
        {
            isHacked = true;
        }

        isTerminal = GetComponent<MindLink>().terminal;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Replaces any message still showing with a one-second "KEY INCOMPLETE" in badText.
    /// </summary>
    public void terminalIncomplete()
    {
        if(textType != "")
            StopCoroutine(textOn); //in case current text is lingering
        textOn = StartCoroutine(incompleteKey());
    }

    private System.Collections.IEnumerator incompleteKey()
    {
        textType = "incomplete";
        displayText.color = badText;
        displayText.text = "KEY INCOMPLETE";
        displayText.enabled = true;
        yield return new WaitForSeconds(1f);
        displayText.enabled = false;
        textType = "";
    }

    /// <summary>
    /// lvlCmplt makes the completion sequence run only once, however often this is called.
    /// </summary>
    public void terminalComplete()
    {
        //focus on self, stop critical timer, victory sound effect, level completed
        if (lvlCmplt == false)
        {
            Camera.main.GetComponent<CameraControl>().stopTimer = true;
            lvlCmplt = true;
            StopCoroutine(textOn);
            StartCoroutine(levelComplete());
        }
    }

    /// <summary>
    /// Timeline: 1 s, then four 0.4 s steps of dots, then 2 s, so 4.6 s pass before the scene
    /// changes. Level11 leads to Victory. Any other level records its build index as complete and
    /// returns to Menu.
    /// </summary>
    private System.Collections.IEnumerator levelComplete()
    {
        // Deactivating MindLink here keeps this NPC from being remotely driven during the
        // sequence.
        GetComponent<MindLink>().active = false;
        CameraControl.instance.focusOn(gameObject);
        Instantiate(victorySFX);
        displayText.color = goodText;
        yield return new WaitForSeconds(1f);
        displayText.text = "DECRYPTING DATA";
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.text = "DECRYPTING DATA .";
        yield return new WaitForSeconds(0.4f);
        displayText.text = "DECRYPTING DATA . .";
        yield return new WaitForSeconds(0.4f);
        displayText.text = "DECRYPTING DATA . . .";
        yield return new WaitForSeconds(0.4f);
        displayText.text = "DECRYPTION COMPLETE";
        yield return new WaitForSeconds(2f);
        if (LoadManager.getCurrentScene() == "Level11")
        {
            LoadManager.instance.changeScene("Victory");
        }
        else
        {
            PrefManager.instance.levelComplete(SceneManager.GetActiveScene().buildIndex);

            LoadManager.instance.changeScene("Menu", true);

            yield break;
        }

    }

    public void connectToNetwork()
    {
        if (!isHacked)
        {
            // A message that is already a connect message is not stopped before the new one
            // starts.
            if (textType != "connect" && textType != "")
                StopCoroutine(textOn); //in case current text is lingering
            textOn = StartCoroutine(nodeConnected());
            isHacked = true;
            outline.enabled = true; //turn outline on
            GetComponent<AudioSource>().Play();

            // Connecting takes the NPC's coffee away. Its face switches to the covfefe sprite and
            // a mug is spawned one unit below it. With hasCovfefe false, the next leg of the
            // patrol heads for the coffee machine.
            if (hasCovfefe)
            {
                srenderer.sprite = covfefe[facing]; //set face to covfefe
                GameObject mug = Instantiate(covfefeMug);
                mug.transform.position = (Vector2)transform.position + new Vector2(0, -1);
                hasCovfefe = false;
            }
        }
    }

    public void disconnectFromNetwork()
    {
        // Patient zero can never be disconnected, so it stays hacked and outlined.
        if (!GetComponent<MindLink>().amPatientZero)
        {
            if (isHacked)
            {
                if (textType != "disconnect" && textType != "")
                    StopCoroutine(textOn); //in case current text is lingering
                textOn = StartCoroutine(nodeDisconnected());
                isHacked = false;
                outline.enabled = false; //turn outline off
            }
        }
    }

    /// <summary>
    /// Three flashes of 0.4 s on and 0.1 s off, 1.5 s in all, then textType is cleared so later
    /// calls know nothing is showing.
    /// </summary>
    private System.Collections.IEnumerator nodeConnected()
    {
        textType = "connect";
        displayText.color = goodText;
        if (isTerminal)
            displayText.text = "TERMINAL CONNECTED";
        else
            displayText.text = "NODE CONNECTED";
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        textType = "";
    }

    private System.Collections.IEnumerator nodeDisconnected()
    {
        textType = "disconnect";
        displayText.color = badText;
        if (isTerminal)
            displayText.text = "TERMINAL DISCONNECTED";
        else
            displayText.text = "NODE DISCONNECTED";
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        // After the disconnect flashes, a non-terminal NPC whose MindLink is still active gets
        // three more flashes saying remote control is on, another 1.5 s.
        if (!isTerminal && GetComponent<MindLink>().active)
        {
            displayText.color = goodText;
            displayText.text = "REMOTE CONTROL ENABLED";
            displayText.enabled = true;
            yield return new WaitForSeconds(0.4f);
            displayText.enabled = false;
            yield return new WaitForSeconds(0.1f);
            displayText.enabled = true;
            yield return new WaitForSeconds(0.4f);
            displayText.enabled = false;
            yield return new WaitForSeconds(0.1f);
            displayText.enabled = true;
            yield return new WaitForSeconds(0.4f);
            displayText.enabled = false;
            yield return new WaitForSeconds(0.1f);
        }
        textType = "";
    }

    public void noConnection()
    {
        if(textType != "")
            StopCoroutine(textOn); //in case current text is lingering
        textOn = StartCoroutine(outOfRange());
    }

    private System.Collections.IEnumerator outOfRange()
    {
        textType = "noConnect";
        displayText.color = badText;
        displayText.text = "NO CONNECTION";
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        displayText.enabled = true;
        yield return new WaitForSeconds(0.4f);
        displayText.enabled = false;
        yield return new WaitForSeconds(0.1f);
        textType = "";
    }

    /// <summary>
    /// The caller chooses how long the "accessing" text stays up.
    /// </summary>
    public void connecting(float time)
    {
        if(textType != "")
            StopCoroutine(textOn); //in case current text is lingering
        textOn = StartCoroutine(accessBodyControls(time));
    }

    private System.Collections.IEnumerator accessBodyControls(float time)
    {
        textType = "accessing";
        displayText.color = goodText;
        if (isTerminal)
            displayText.text = "ACCESSING TERMINAL";
        else
            displayText.text = "ACCESSING BODY\nCONTROL SYSTEM";
        displayText.enabled = true;
        yield return new WaitForSeconds(time);
        displayText.enabled = false;
        textType = "";
    }

    /// <summary>
    /// Stops only the patrol coroutine kept in running. resumeBehavior is what restarts it.
    /// </summary>
    public void emergencyStop()
    {
        if (running != null)
            StopCoroutine(running);
    }

    public void resumeBehavior()
    {
        StartCoroutine(resume());
    }

    /// <summary>
    /// Walks back to positions[0], used as both target and fallback, then restarts the patrol from
    /// its first leg. This needs at least one waypoint.
    /// </summary>
    private System.Collections.IEnumerator resume()
    {
        yield return StartCoroutine(move(positions[0], positions[0]));
        running = StartCoroutine(startBehavior());
        yield return null;

    }

    /// <summary>
    /// Runs until the NPC stands exactly on position or on backup. Exact equality is reached
    /// because MoveTowards returns the target itself once it is within one step. Each pass waits
    /// while hacked or MindLink-active. If both linecasts hit something, the NPC holds still and
    /// tries again after 0.01 s.
    /// </summary>
    private System.Collections.IEnumerator move(Vector2 position, Vector2 backup)
    {
        while ((Vector2) transform.position != position && (Vector2) transform.position != backup)
        {
            while (isHacked || GetComponent<MindLink>().active)
                yield return null;
            RaycastHit2D hit = Physics2D.Linecast(transform.position, position, layermask);
            if (hit.collider == null)
            {
                facing = calculateFace(transform.position, position);
                if (!hasCovfefe)
                    srenderer.sprite = afterShock[walkcycle].faces[facing];
                else
                    srenderer.sprite = faces[walkcycle].faces[facing];
                // With walkcycleCycleLen 3, walkcycle advances on every third step and wraps to 0
                // after the last frame.
                walkcycleCycle++;
                if (walkcycleCycle >= walkcycleCycleLen)
                {
                    walkcycleCycle = 0;
                    walkcycle += 1;
                }
                if (walkcycle >= walkcycleLen)
                    walkcycle = 0;

                // The step is movementSpeed times the last frame's deltaTime, not the 0.01 s wait.
                transform.position = Vector2.MoveTowards(transform.position, position,
                    movementSpeed * Time.deltaTime);
                // Coming within 0.25 units of the coffee machine gives the NPC coffee. This is
                // only checked on steps toward the main target, not on fallback steps.
                if (hasCovfefe == false && Vector2.Distance(transform.position, CoffeeMachine.instance.transform.position) < 0.25f)
                    hasCovfefe = true;
            }
            else //if the linecast does hit something, then move backwards
            {
                hit = Physics2D.Linecast(transform.position, backup, layermask);
                if (hit.collider == null)
                {
                    facing = calculateFace(transform.position, backup);
                    if (!hasCovfefe)
                        srenderer.sprite = afterShock[walkcycle].faces[facing];
                    else
                        srenderer.sprite = faces[walkcycle].faces[facing];
                    walkcycleCycle++;
                    
                    if (walkcycleCycle >= walkcycleCycleLen)
                    {
                        walkcycleCycle = 0;
                        walkcycle += 1;
                    }
                    if (walkcycle >= walkcycleLen)
                        walkcycle = 0;
                    transform.position = Vector2.MoveTowards(transform.position, backup,
                        movementSpeed * Time.deltaTime);
                }
            }
            yield return new WaitForSeconds(0.01f);
        }
        yield return null;
    }

    /// <summary>
    /// For each leg i to i+1, it waits while hacked, then waits delayAtPosition[i], then moves.
    /// Without coffee, the target is the coffee machine and the next waypoint is the fallback, so
    /// the leg ends at whichever is reached first. Example with 3 points and returnAlongPath: legs
    /// 0→1 and 1→2, then 2→1 and 1→0 after delays [2] and [1].
    /// </summary>
    private System.Collections.IEnumerator startBehavior()
    {
        while (true)
        {
            for (int i = 0; i < positions.Length-1; ++i)
            {
                while (isHacked)
                    yield return null;
                yield return new WaitForSeconds(delayAtPosition[i]);

                //if he has no covfefe, set move target to coffee machine, otherwise continue with rest of path
	            if (!hasCovfefe)
	            {
                    yield return StartCoroutine(move(CoffeeMachine.instance.transform.position, positions[i+1]));
	            }
                else
	                yield return StartCoroutine(move(positions[i + 1], positions[i + 1]));
            }

            while (isHacked)
                yield return null;


            // The return trip walks the waypoints in reverse, waiting delayAtPosition[i] before
            // leaving point i.
            if (returnAlongPath && positions.Length > 1)
            {
                for(int i = positions.Length-1; i > 0; --i)
                {
                    while (isHacked)
                        yield return null;
                    yield return new WaitForSeconds(delayAtPosition[i]);

                    //if he has no covfefe, set move target to coffee machine
                    if (!hasCovfefe)
                    {
                        yield return StartCoroutine(move(CoffeeMachine.instance.transform.position, positions[i-1]));
                    }
                    else
	                    yield return StartCoroutine(move(positions[i - 1], positions[i - 1]));
                }
            }
            else if (positions.Length != 0)
	        {
                // Without returnAlongPath, or with one point, the NPC waits at the last point, then goes
                // straight back to positions[0] to loop.
                yield return new WaitForSeconds(delayAtPosition[positions.Length-1]);
                // As in the forward legs, an NPC without coffee heads for the machine, with
                // positions[0] as the fallback.
                if (!hasCovfefe)
                {
                    yield return StartCoroutine(move(CoffeeMachine.instance.transform.position, positions[0]));
                }
                else
	                yield return StartCoroutine(move(positions[0], positions[0]));
	        }
            else //if there's no positions set, wait a second before starting over
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }

    /// <summary>
    /// Maps the direction from one point to another to a facing: 0 when upward movement dominates,
    /// 2 downward, 1 right, 3 left. Exact diagonals and a zero vector fall to the vertical faces.
    /// Example: (1,1) gives 0, (1,-1) gives 2, and (-2,1) fails both tests in the x&lt;0 branch and
    /// gives 3.
    /// </summary>
    private int calculateFace(Vector2 from, Vector2 to)
    {
        float x = to.x - from.x;
        float y = to.y - from.y;

        if (x >= 0f){
            if (y >= x){return 0;}
            else if (-y >= x){return 2;}
            else{return 1;}}
        else{
            if (y <= x){return 2;}
            else if (y >= -x){return 0;}
            else{return 3;}}
    }
}
