/*
 * Each player object is driven by a single key, and Update branches on the lobby master's mode. In
 * Lobby, holding the key fills a leave slider, and two releases close together toggle ready. In
 * Race, wall rays and the key drive wall jumps, while grounded() sets running speed and ground
 * jumps. Trigger zones set the running direction, and checkpoint exits count laps up to maxLaps,
 * after which finishRace is reported. Freezing is a three-call sequence: FreezePlayer stores
 * state, unFreezePlayerP1 shows the result and holds the body kinematic, and unFreezePlayerP2
 * restores physics and starts a four-second speed reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScript : MonoBehaviour {
    /// <summary>
    /// Running direction, set by the LeftZone and RightZone triggers; its signed int value is the
    /// sign of the horizontal velocity and sets the head rotation.
    /// </summary>
    private Direction dir = Direction.Left;
    /// <summary>
    /// Side of a wall closer than wallDistance, recomputed every Race frame; None means neither ray
    /// found one close enough.
    /// </summary>
    private Direction walledDir = Direction.Left;
    private const float wallDistance = 7f;
    public KeyCode myKey;
    public Color myColor;
    public Sprite[] hats;
    public int myHat;
    public Image hatSprite;
    public Transform head, rightPoint, leftPoint;
    public bool isGrounded;
    public Animator anim;
    public Image bubble, eyes;
    public Text bubbleText;
    LobbyMasterScript lmScript;
    public FeetScript fScript;
    public GameObject lobbyPanel;
    public Rigidbody2D rig;
    public bool hasFinished = false;
    public int totalJumps = 0, totalClicks = 0;
    public bool hasFailed = false;
    public Vector2 lastVelocity;
    public Vector3 lastPos;
    public Transform minigame2BlockHolder;
    public GameObject minigame2BlockPrefab, minigame2Block;
    public bool isFinished = false;
    public GameObject spotlight;
    /// <summary>
    /// sliderValue moves one step per frame, so leaving takes sliderMax (100) frames of continuous
    /// holding.
    /// </summary>
    int sliderValue = 0, sliderMax = 100;
    public Slider sl;
    public Text readyText;
    public bool ready = false;
    /// <summary>
    /// True only during the 0.5 s window after a release; a second release inside that window
    /// toggles ready.
    /// </summary>
    bool hasPressed = false;
    public int currentLap;
    public int maxLaps = 3;
    /// <summary>
    /// Scales horizontal run and jump speed: 1.5 after a won minigame, 0.8 after a failed one, and
    /// back to 1 when speedBuff ends.
    /// </summary>
    public float speedMultiplier = 1f;
    public bool isFrozen;
    public Sprite winImage, failImage;
    public Image resultImage;

    void Start() {
        rig = gameObject.GetComponent<Rigidbody2D>();
        lmScript = GameObject.Find("LobbyMaster").GetComponent<LobbyMasterScript>();
        spotlight.GetComponent<Image>().color = new Color(myColor.r, myColor.g, myColor.b, .25f);
        // The int overload of Random.Range excludes the upper bound, so the result is a valid
        // index into hats.
        myHat = Random.Range(0, hats.Length);
        currentLap = 0;

        minigame2BlockHolder = lmScript.minigame2Panel;
        // Each player gets its own block under the lobby master's minigame2 panel, linked back to
        // this script; the block is not a child of the player, so Lobby destroys it separately.
        minigame2Block = Instantiate(minigame2BlockPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        minigame2Block.transform.SetParent(minigame2BlockHolder);
        minigame2Block.GetComponent<Minigame2BlockScript>().pScript = gameObject.GetComponent<PlayerScript>();
    }

    void Update() {
        // Counts presses in every mode, not only in races.
        if (Input.GetKeyDown(myKey))
            totalClicks++;
        if (lmScript.currentMode == LobbyMasterScript.Mode.Lobby) {
            lobbyPanel.SetActive(true);
            Lobby();
        } else if (lmScript.currentMode == LobbyMasterScript.Mode.Race) {
            lobbyPanel.SetActive(false);
            // Once finished, Race no longer runs, so finishRace is not reported again and no
            // further wall jumps happen.
            if (!hasFinished)
                Race();
        } else if (lmScript.currentMode == LobbyMasterScript.Mode.Finished) {
            Finished();
        } else if (lmScript.currentMode == LobbyMasterScript.Mode.Minigame1) {
        }

        // The spotlight shows only after this player has pressed during Finished mode.
        if (isFinished)
            spotlight.SetActive(true);
        else
            spotlight.SetActive(false);
        // The Mode enum's integer value selects the animator state.
        anim.SetInteger("Mode", (int)lmScript.currentMode);
        hatSprite.sprite = hats[myHat];
        bubble.color = myColor;
        eyes.color = myColor;
        bubbleText.text = keyString(myKey);
    }

    private enum Direction {
        Left = -1, Right = 1, None = 0
    }

    /// <summary>
    /// Every press calls updateWinners again, not only the first.
    /// </summary>
    void Finished() {
        if (Input.GetKeyDown(myKey)) {
            isFinished = true;
            lmScript.updateWinners();
        }
    }

    void Lobby() {
        // Holding adds one per frame and releasing subtracts one per frame; for example, 60 frames
        // held and then 20 released leaves 40.
        if (Input.GetKey(myKey))
            sliderValue++;
        else
            sliderValue--;

        sliderValue = Mathf.Clamp(sliderValue, 0, sliderMax);

        // A full slider unregisters the player from the lobby master's count, list and UI. The
        // key-release coroutine runs on the lobby master because coroutines on this object stop
        // when it is destroyed.
        if (sliderValue >= sliderMax) {
            lmScript.amountPlayers -= 1;
            lmScript.players.Remove(gameObject);
            lmScript.updatePlayers();
            lmScript.StartCoroutine(lmScript.removeKey(myKey));
            DestroyObject(minigame2Block);
            DestroyObject(gameObject);
        }

        // The first release only opens the double-press window, and a second release within 0.5 s
        // flips ready.
        if (Input.GetKeyUp(myKey)) {
            if (!hasPressed)
                StartCoroutine(doublePress(.5f));
            else {
                ready = !ready;
                lmScript.updatePlayers();
            }
        }

        if (!ready) {
            readyText.color = Color.red;
        } else {
            readyText.color = Color.green;
            // Being ready clears hasFinished, so Race can run again in the next race.
            hasFinished = false;
        }

        // The float cast avoids integer division; 50 of 100 gives 0.5 rather than 0.
        sl.value = (sliderValue / (float)sliderMax);
    }

    IEnumerator doublePress(float t) {
        hasPressed = true;
        yield return new WaitForSeconds(t);
        hasPressed = false;
    }

    void Race() {
        // The yaw is 90*(dir-1): Right gives 0°, Left gives -180° and None gives -90°.
        head.rotation = Quaternion.Euler(new Vector3(0, 90 * ((int)dir - 1), 0));
        RaycastHit2D rightHit = Physics2D.Raycast(rightPoint.position, Vector3.right, 5000f);
        RaycastHit2D leftHit = Physics2D.Raycast(leftPoint.position, Vector3.left, 5000f);
        // The right wall is checked first, so a wall close on both sides counts as Right. On a
        // press, a grounded player is pushed toward the wall side (+350 for Right), and an
        // airborne player is pushed away from it (-350).
        if (rightHit.distance < wallDistance) {
            anim.SetBool("Walled", true);
            walledDir = Direction.Right;
            if (Input.GetKeyDown(myKey)) {
                if (isGrounded) {
                    rig.velocity = new Vector2(350, 500);
                } else {
                    rig.velocity = new Vector2(-350, 500);
                }
            }
        } else if (leftHit.distance < wallDistance) {
            anim.SetBool("Walled", true);
            walledDir = Direction.Left;
            if (Input.GetKeyDown(myKey)) {
                if (isGrounded) {
                    rig.velocity = new Vector2(-350, 500);
                } else {
                    rig.velocity = new Vector2(350, 500);
                }
            }
        } else {
            walledDir = Direction.None;
            anim.SetBool("Walled", false);
        }
        // Checked every Race frame until hasFinished stops Race; with maxLaps 3, the third
        // checkpoint exit finishes the race.
        if (currentLap >= maxLaps) {
            hasFinished = true;
            lmScript.finishRace(gameObject);
        }
        anim.SetInteger("Dir", (int)dir);
        anim.SetInteger("WalledDir", (int)walledDir);
        bubble.color = myColor;
        eyes.color = myColor;
        bubbleText.text = keyString(myKey);
    }

    /// <summary>
    /// Acts only in Race while not finished and not frozen. Away from walls it sets the run speed
    /// on every call, for example Right at multiplier 1.5 gives 600. A press jumps at 450
    /// vertically.
    /// </summary>
    public void grounded() {
        if (lmScript.currentMode == LobbyMasterScript.Mode.Race && !hasFinished && !isFrozen) {
            if ((int)walledDir == 0) {
                rig.velocity = new Vector2((int)dir * 400 * speedMultiplier, rig.velocity.y);
            }
            if (Input.GetKeyDown(myKey)) {
                if ((int)walledDir == 0) {

                    rig.velocity = new Vector2((int)dir * 400 * speedMultiplier, 450);
                } else {

                    // A jump from a wall goes away from it: walledDir Right gives -400 times the
                    // multiplier.
                    rig.velocity = new Vector2(-(int)walledDir * 400 * speedMultiplier, 450);

                }
            }
        }
        // Minigame1 allows only straight-up jumps, and a player who has failed can no longer jump.
        if (lmScript.currentMode == LobbyMasterScript.Mode.Minigame1 && !hasFailed && Input.GetKeyDown(myKey))
            rig.velocity = new Vector2(0, 450);
    }

    /// <summary>
    /// The first step of the freeze sequence; unFreezePlayerP1 and then unFreezePlayerP2 restore
    /// what is saved here.
    /// </summary>
    public void FreezePlayer() {
        lastVelocity = rig.velocity;
        lastPos = this.transform.position;
        isFrozen = true;
    }

    public void unFreezePlayerP1() {
        resultImage.gameObject.SetActive(true);
        if (!hasFailed) {
            //you have succeeded
            resultImage.sprite = winImage;
            speedMultiplier = 1.5f;

        } else {
            //you have failed
            resultImage.sprite = failImage;
            speedMultiplier = 0.8f;
        }
        fScript.resetFeet();
        // Puts the player back at the frozen position, and kinematic mode holds it there until
        // unFreezePlayerP2.
        this.transform.position = lastPos;

        rig.isKinematic = true;
    }
    public void unFreezePlayerP2() {
        rig.isKinematic = false;
        isFrozen = false;
        // Resumes the velocity saved in FreezePlayer.
        rig.velocity = lastVelocity;
        StartCoroutine(speedBuff());
    }
    IEnumerator speedBuff() {
        // Clears failure at once so the next minigame starts clean; the speed bonus or penalty
        // lasts four seconds.
        hasFailed = false;
        yield return new WaitForSeconds(4);
        speedMultiplier = 1f;
        resultImage.gameObject.SetActive(false);
    }

    void OnTriggerStay2D(Collider2D col) {
        // The direction persists after leaving a zone, since only staying in one changes it.
        if (col.name.Equals("LeftZone")) {
            dir = Direction.Left;
        } else if (col.name.Equals("RightZone")) {
            dir = Direction.Right;
        }
        // Touching the laser counts as failure only during Minigame1.
        if (col.gameObject.name == "Laser Test" && lmScript.currentMode == LobbyMasterScript.Mode.Minigame1) {
            hasFailed = true;
        }
    }

    void OnCollisionEnter2D(Collision2D col) {
        if (col.gameObject.tag == "Player") {
            // After the first contact, the two players' circle colliders ignore each other, so
            // players pass through one another.
            Physics2D.IgnoreCollision(col.gameObject.GetComponent<CircleCollider2D>(), GetComponent<CircleCollider2D>());
        }

    }

    void OnTriggerExit2D(Collider2D col) {
        // A lap counts on leaving a checkpoint trigger, once per exit.
        if (col.gameObject.tag == "CheckPoint") {
            currentLap++;
        }
    }

    /// <summary>
    /// Known key names map to short labels. Other multi-character names keep only their last
    /// character, with a "num" prefix for keypad keys, so Alpha5 becomes "5" and Keypad7 becomes
    /// "num7". The result is lowercased.
    /// </summary>
    public string keyString(KeyCode key) {
        string x = key.ToString();
        if (x.Equals("Comma"))
            x = ",";
        else if (x.Equals("Period"))
            x = ">";
        else if (x.Equals("Backslash"))
            x = "\\ ";
        else if (x.Equals("Slash"))
            x = "?";
        else if (x.Equals("Semicolon"))
            x = ":";
        else if (x.Equals("Quote"))
            x = "\"";
        else if (x.Equals("LeftBracket"))
            x = "[";
        else if (x.Equals("RightBracket"))
            x = "]";
        else if (x.Equals("Backspace"))
            x = "bksp";
        else if (x.Equals("BackQuote"))
            x = "~";
        else if (x.Equals("Tab"))
            x = "tab";
        else if (x.Equals("CapsLock"))
            x = "cplk";
        else if (x.Equals("LeftControl"))
            x = "lctrl";
        else if (x.Equals("RightControl"))
            x = "rctrl";
        else if (x.Equals("LeftAlt"))
            x = "lalt";
        else if (x.Equals("RightAlt"))
            x = "ralt";
        else if (x.Equals("Equals"))
            x = "=";
        else if (x.Equals("Minus"))
            x = "_";
        else if (x.Equals("NumLock"))
            x = "nmlk";
        else if (x.Equals("KeypadDivide"))
            x = "/";
        else if (x.Equals("KeypadMultiply"))
            x = "*";
        else if (x.Equals("KeypadMinus"))
            x = "-";
        else if (x.Equals("KeypadPlus"))
            x = "+";
        else if (x.Equals("Return"))
            x = "rtn";
        else if (x.Equals("KeypadPeriod"))
            x = ".";
        else if (x.Equals("Insert"))
            x = "ins";
        else if (x.Equals("Delete"))
            x = "del";
        else if (x.Equals("UpArrow"))
            x = "";
        else if (x.Equals("DownArrow"))
            x = "";
        else if (x.Equals("LeftArrow"))
            x = "";
        else if (x.Equals("RightArrow"))
            x = "";
        else if (x.Equals("PageUp"))
            x = "pgup";
        else if (x.Equals("PageDown"))
            x = "pgdn";
        else if (x.Equals("Home"))
            x = "home";
        else if (x.Equals("End"))
            x = "end";
        else if (x.Length > 1) {
            // Named keypad keys such as KeypadPlus are matched above, so they never reach this
            // branch.
            if (x.StartsWith("Keypad")) {
                x = "num" + x.Substring(x.Length - 1);
            } else {
                x = x.Substring(x.Length - 1);

            }
        }
        return x.ToLower();
    }
}
