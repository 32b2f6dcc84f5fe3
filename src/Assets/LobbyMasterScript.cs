/*
 * Runs the match flow as a state machine keyed on currentMode. Players join in the lobby by
 * pressing an unused key in OnGUI. Once everyone is ready, a five-second countdown coroutine
 * starts the race, and Update drives the camera and panels for each mode. During a race,
 * minigameCheck switches to a random minigame when any player first reaches a new lap, freezing
 * every player and moving them under minigame01; endMinigame sends them back. finishRace records
 * arrival order and, once everyone has finished, moves the first finishers onto podium spots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LobbyMasterScript : MonoBehaviour {

    private KeyCode key;

    /// <summary>
    /// Seeded with KeyCode.None in Start, so key events that report no key code never spawn a
    /// player.
    /// </summary>
    public ArrayList usedKeys;
    public ArrayList players;
    public GameObject playerPrefab;
    public Transform canvas;
    /// <summary>
    /// A 32-entry palette, indexed by usedColors modulo its length.
    /// </summary>
    private Color[] colors;
    public int amountPlayers;
    public int maxPlayers = 8;
    /// <summary>
    /// Incremented before it is used, so the first player gets colors[1].
    /// </summary>
    private int usedColors;

    /// <summary>
    /// Minigame1 and Minigame2 have the values 3 and 4, and minigameCheck casts a random int in
    /// that range to Mode, so the member order matters.
    /// </summary>
    public enum Mode {Lobby, Race, Finished, Minigame1, Minigame2};
    public Mode currentMode;

    public GameObject lobbySpawn;
    public GameObject lobbyPanel;
    /// <summary>
    /// True while the countdown runs; during that time Update pulls the players toward lobbySpawn.
    /// </summary>
    private bool readyToGo;
    public Text countdown;
    private IEnumerator routine;
    /// <summary>
    /// The lap that triggers the next minigame. Players start on lap 1, so the first minigame comes
    /// when someone reaches lap 2, and the value rises by one each time a minigame starts.
    /// </summary>
    private int mostRecentLap = 2;

    /// <summary>
    /// Holds players in the order finishRace received them, and is replaced with a new list at each
    /// race start.
    /// </summary>
    public ArrayList finishedOrder;

    // victory position
    public Transform[] placement;
    /// <summary>
    /// Index i of placement is the podium spot for finisher i+1.
    /// </summary>
    public Transform camPosition;

    // lobby stuff
    public GameObject lobbyButtonsPanel;

    /// <summary>
    /// Set by the start methods and cleared by endMinigame; in Minigame1 mode it is passed to the
    /// minigame animator every frame.
    /// </summary>
    private bool isPlaying;
    public Transform miniGame1Cam;
    public Transform race;
    public Transform minigame01;

    public Animator anim;
    public Animator miniGame1Anim;

    public Animator countdownAnim;

    public Transform minigame2Panel;
    public Transform minigame2Cam;

    public MinigameHostScript mghScript;

    /// <summary>
    /// Copied into each player's maxLaps and displayed as one less.
    /// </summary>
    public int currentMaxLaps;
    public Text maxLapsText;
    // Use this for initialization
    void Start () {
        usedKeys = new ArrayList();
        usedKeys.Add(KeyCode.None);
        players = new ArrayList();

        countdown.gameObject.SetActive(false);
        // Creating the iterator doesn't run it; it only gives updatePlayers a valid target for
        // StopCoroutine before any race has begun.
        routine = beginRace();
        colors = ColorCreatorScript.getColors(32);
        finishedOrder = new ArrayList();
    }
	
	// Update is called once per frame
	void Update () {
        // lobby
        if (currentMode == Mode.Lobby) {
            lobbyPanel.SetActive(true);
            lobbyButtonsPanel.SetActive(true);
            // A Lerp factor of deltaTime*7 closes a fraction of the remaining gap each frame, so
            // all players ease onto lobbySpawn during the countdown.
            if (readyToGo) {
                for (int i = 0; i < players.Count; i++) {
                    GameObject tempPlayer = (GameObject)players[i];
                    tempPlayer.transform.position = Vector3.Lerp(tempPlayer.transform.position, lobbySpawn.transform.position, Time.deltaTime * 7f);
                }
            }
            updateCamera();
        }
        // race
        else if (currentMode == Mode.Race) {
            lobbyButtonsPanel.SetActive(false);
            lobbyPanel.SetActive(false);
            updateCamera();
            // Checked every race frame, so a minigame starts on the same frame a player reaches
            // the trigger lap.
            minigameCheck();
        }
        // finished
        else if (currentMode == Mode.Finished) {
            lobbyPanel.SetActive(false);
            lobbyButtonsPanel.SetActive(false);

            // On the results screen the camera jumps to a fixed spot and size instead of following
            // players.
            Camera.main.transform.position = camPosition.position;
            Camera.main.orthographicSize = 120f;
        }
        // minigame
        else if (currentMode == Mode.Minigame1) {

            minigame1();
        }
        // minigame 2
        else if (currentMode == Mode.Minigame2) {
            // Eases toward the minigame 2 camera spot and a size of 310, without updateCamera's
            // clamps.
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, minigame2Cam.position, Time.deltaTime * 10f);
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize,310, Time.deltaTime * 10f);
        }
    }

    private void minigame1() {
        miniGame1Anim.SetBool("isPlaying", isPlaying);
        updateCamera();
    }

    public void startMinigame1() {
        isPlaying = true;
    }
    public void startMinigame2() {
        isPlaying = true;
        resetMinigame2();
    }
    /// <summary>
    /// Zeroes every player's fill bar. Each player needs a minigame2Block carrying
    /// Minigame2BlockScript.
    /// </summary>
    public void resetMinigame2() {
        for (int i = 0; i < players.Count; i++) {
            GameObject tempPlayer = (GameObject)players[i];
            PlayerScript pScript = tempPlayer.GetComponent<PlayerScript>();
            pScript.minigame2Block.GetComponent<Minigame2BlockScript>().resetMask();
        }
    }

    /// <summary>
    /// The fail check reads the bar values before resetMinigame2 zeroes them. A value under 85
    /// fails: 12 presses make 90, which passes if no more than 100 non-press frames of 0.05 drain
    /// have passed.
    /// </summary>
    public void endMinigame() {
        miniGame1Anim.SetBool("isPlaying", false);
        anim.SetBool("InMinigame", false);
        // make everyone part of the race
        for (int i = 0; i < players.Count; i++) {
            GameObject tempPlayer = (GameObject)players[i];
            PlayerScript pScript = tempPlayer.GetComponent<PlayerScript>();
            tempPlayer.transform.SetParent(race);
            // Runs before currentMode is set back to Race below; after that, this test could not
            // match.
            if (currentMode == Mode.Minigame2) {
                print(pScript.minigame2Block.GetComponent<Minigame2BlockScript>().val);
                if (pScript.minigame2Block.GetComponent<Minigame2BlockScript>().val < 85f) {
                    pScript.hasFailed = true;
                }
            }
        }
        resetMinigame2();
        // Only the first unfreeze happens here; unFreezeAllP2 is reached through
        // CountdownScript.resume.
        unFreezeAllP1();
        // get countdown going
        countdownAnim.SetTrigger("countdown");

        mghScript.updateGames();

        currentMode = Mode.Race;
        isPlaying = false;
    }

    public void unFreezeAllP1() {
        for (int i = 0; i < players.Count; i++) {
            GameObject tempPlayer = (GameObject)players[i];
            PlayerScript pScript = tempPlayer.GetComponent<PlayerScript>();
            pScript.unFreezePlayerP1();
        }
    }

    public void unFreezeAllP2() {
        for (int i = 0; i < players.Count; i++) {
            GameObject tempPlayer = (GameObject)players[i];
            PlayerScript pScript = tempPlayer.GetComponent<PlayerScript>();
            pScript.unFreezePlayerP2();
        }
    }
    /// <summary>
    /// Stops at the first player whose currentLap has reached mostRecentLap, so at most one
    /// minigame starts per frame. None starts when mostRecentLap equals that player's maxLaps.
    /// Example: with maxLaps 4, minigames start at laps 2 and 3 but not 4.
    /// </summary>
    private void minigameCheck() {
        for (int i = 0; i < players.Count; i++) {
            GameObject tempPlayer = (GameObject)players[i];
            PlayerScript pScript = tempPlayer.GetComponent<PlayerScript>();
            if (pScript.currentLap >= mostRecentLap && mostRecentLap != pScript.maxLaps) {
                mghScript.updateGames();
                // Advanced before the mode changes, so the same lap can't trigger again when the
                // race resumes.
                mostRecentLap++;
                // Minigame 1 or 2
                int mode = Random.Range(3, 5);
                currentMode = (Mode)mode;
                anim.SetBool("InMinigame", true);
                // free everyone from the race
                for (int j = 0; j < players.Count; j++) {
                    GameObject miniPlayers = (GameObject)players[j];
                    PlayerScript tempScript = miniPlayers.GetComponent<PlayerScript>();
                    tempScript.FreezePlayer();
                    miniPlayers.transform.SetParent(minigame01);
                    tempScript.hasFailed = false;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Centres on the mean player position and sizes to the widest pair. The size eases toward half
    /// the largest pairwise distance plus 100, so players 800 apart give a target of 500. It is
    /// then clamped to 500–1500 in the lobby and 450–1500 otherwise. With no players the camera is
    /// left alone.
    /// </summary>
    private void updateCamera(){
        if(players.Count > 0){
            float value = 0f;
            float valueY = 0f;
            float maxDistance = 0;
            foreach(GameObject cPlayer in players){
                value += cPlayer.transform.position.x;
                valueY += cPlayer.transform.position.y;
                foreach(GameObject otherPlayers in players){
                    float dis = Vector3.Distance(cPlayer.transform.position,otherPlayers.transform.position);
                    if(dis > maxDistance){
                        maxDistance = dis;
                    }
                }
            }
            value = value / players.Count;
            valueY = valueY / players.Count;

            // Keeps the camera's own z so only x and y follow the players.
            Vector3 avgPosition = new Vector3(value, valueY, Camera.main.transform.position.z);

            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, avgPosition, Time.deltaTime * 10f);
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, maxDistance / 2+100, Time.deltaTime * 10f);
            if (currentMode == Mode.Lobby) {
                Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, 500, 1500);
            }
            else {
                Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, 450, 1500);
            }
        }
    }

    /// <summary>
    /// Counts finished players among the first mostPeople entries of finishedOrder, then starts
    /// newMatch when three have finished or count reaches finishedOrder.Count-1. With 3 or fewer
    /// players, mostPeople is players.Count-1, so 2 players check only index 0. finishedOrder must
    /// hold at least mostPeople entries when this is called.
    /// </summary>
    public void updateWinners() {
        // finds if 3 people have finished
        int count = 0;
        int mostPeople = 3;
        if (players.Count <= 3) {
            mostPeople = players.Count-1;
        }
        for (int i = 0; i < mostPeople; i++) {
            GameObject temp = (GameObject)finishedOrder[i];
            PlayerScript tempPlayer = temp.GetComponent<PlayerScript>();
            if (tempPlayer.isFinished) {
                count++;
            }
        }

        if (count >= 3 || count >= finishedOrder.Count - 1) {
            StartCoroutine(newMatch());
        }
    }

    /// <summary>
    /// After two seconds it returns to Lobby, resets mostRecentLap and clears each player's ready
    /// and finish flags. It then runs updatePlayers, which lines players up again and, since nobody
    /// is ready, stops any countdown.
    /// </summary>
    IEnumerator newMatch() {
        yield return new WaitForSeconds(2f);
        currentMode = Mode.Lobby;
        for (int i = 0; i < players.Count; i++)
        {
            GameObject tempPlayer = (GameObject)players[i];
            PlayerScript tempScript = tempPlayer.GetComponent<PlayerScript>();
            mostRecentLap = 2;
            tempScript.ready = false;
            tempScript.isFinished = false;
            tempScript.hasFinished = false;
        }

        updatePlayers();
    }

    /// <summary>
    /// Starts a fresh countdown only when at least one player exists and all are ready; otherwise
    /// it stops the countdown and hides its text. The old coroutine is stopped before a new one is
    /// made, so repeated calls restart the five seconds rather than running two countdowns.
    /// </summary>
    public void updatePlayers() {
        int readyCount = 0;
        for(int i = 0; i < players.Count; i++){
            GameObject tempPlayer = (GameObject)players[i];
            if(tempPlayer.GetComponent<PlayerScript>().ready){
                readyCount++;
            }
        }
        if(readyCount == players.Count && players.Count > 0){
            StopCoroutine(routine);
            routine = beginRace();
            StartCoroutine(routine);
        }else{
            StopCoroutine(routine);
            readyToGo = false;
            countdown.gameObject.SetActive(false);
        }

        for(int i = 0; i < players.Count; i++){
            GameObject tempPlayer = (GameObject)players[i];
			// Player i stands 100 units right of lobbySpawn, so the third player (i=2) is at +200.
			tempPlayer.transform.position = lobbySpawn.transform.position + (Vector3.right*100f*i);
            tempPlayer.GetComponent<PlayerScript>().currentLap = 0;
        }
    }

    /// <summary>
    /// The value is clamped to 3–16 and shown minus one, so the label reads 2–15; for example, 3
    /// plus 1 gives 4, shown as 3. Existing players get the new value here, and later joiners copy
    /// it in OnGUI.
    /// </summary>
    public void incrementMaxLaps(int val) {
        currentMaxLaps += val;
        currentMaxLaps = Mathf.Clamp(currentMaxLaps, 3, 16);
        maxLapsText.text = (currentMaxLaps - 1)+"";
        for(int i = 0; i < players.Count; i++) {
            GameObject tempPlayer = (GameObject)players[i];
            PlayerScript tempScript = tempPlayer.GetComponent<PlayerScript>();
            tempScript.maxLaps = currentMaxLaps;
        }
    }

    /// <summary>
    /// Appends p to finishedOrder and zeroes its velocity. Once every player has hasFinished set,
    /// it switches to Finished and moves the first min(3, players.Count) finishers onto placement
    /// spots, so placement needs that many entries.
    /// </summary>
    public void finishRace(GameObject p){
        finishedOrder.Add(p);
        PlayerScript pScript = p.GetComponent<PlayerScript>();
        pScript.hasFinished = true;
        pScript.rig.velocity = Vector2.zero;
        print(pScript.myKey + " finished the race!");

        // move to placment
        int mostPeople = 3;
        if (players.Count <= 3) {
            mostPeople = players.Count;
        }
        int count = 0;
        foreach (GameObject play in players) {
            PlayerScript pScripts = play.GetComponent<PlayerScript>();
            if (pScripts.hasFinished) {
                count++;
            }
        }

        if (count >= players.Count) {
            currentMode = Mode.Finished;
            for (int i = 0; i < mostPeople; i++) {
                GameObject temp = (GameObject)finishedOrder[i];
                temp.transform.position = placement[i].position;
            }
        }
    }
    /// <summary>
    /// Counts 5 down to 1 in one-second steps. Only after the last wait does it clear
    /// finishedOrder, put every player on lap 1 and switch to Race, so stopping it mid-count leaves
    /// the lobby untouched.
    /// </summary>
    IEnumerator beginRace(){
        readyToGo = true;
        countdown.gameObject.SetActive(true);
        countdown.text = "starting in ... 5";
        yield return new WaitForSeconds(1f);
        countdown.text = "starting in ... 4";
        yield return new WaitForSeconds(1f);
        countdown.text = "starting in ... 3";
        yield return new WaitForSeconds(1f);
        countdown.text = "starting in ... 2";
        yield return new WaitForSeconds(1f);
        countdown.text = "starting in ... 1";
        yield return new WaitForSeconds(1f);
        // right when it starts
        finishedOrder = new ArrayList();
        foreach (GameObject player in players) {
            PlayerScript pScript = player.GetComponent<PlayerScript>();
            pScript.currentLap = 1;
        }
        currentMode = Mode.Race;
        countdown.gameObject.SetActive(false);
    }

    /// <summary>
    /// Frees k for reuse half a second after it is started as a coroutine.
    /// </summary>
    public IEnumerator removeKey(KeyCode k) {
        yield return new WaitForSeconds(.5f);
        usedKeys.Remove(k);
    }

    /// <summary>
    /// Both the down and up events of a keypress report isKey; the up event is skipped because the
    /// key was added to usedKeys on the down event. Joining works only in Lobby mode and below
    /// maxPlayers.
    /// </summary>
    void OnGUI(){
        Event e = Event.current;
        if(e.isKey && amountPlayers < maxPlayers && currentMode == Mode.Lobby){
            key = e.keyCode;
            bool isUsed = false;
            for(int i =0; i < usedKeys.Count; i++){
                if(((KeyCode)usedKeys[i]) == key){
                    isUsed = true;
                }
            }
            if(!isUsed){
                usedKeys.Add(key);
                // Spawns 100*amountPlayers right of lobbySpawn, matching updatePlayers' spacing,
                // parented to the canvas.
                GameObject newPlayer = (GameObject)GameObject.Instantiate(playerPrefab,lobbySpawn.transform.position + Vector3.right*100f*amountPlayers,Quaternion.identity);
                newPlayer.transform.SetParent(canvas);
                players.Add(newPlayer);
                amountPlayers++;
                usedColors++;
                newPlayer.GetComponent<PlayerScript>().myKey = key;
                newPlayer.GetComponent<PlayerScript>().myColor = colors[usedColors % colors.Length];
                newPlayer.GetComponent<PlayerScript>().maxLaps = currentMaxLaps;
            }
        }
    }
}
