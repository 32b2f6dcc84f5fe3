/*
 * Shows the panel, slider and prompt for whichever minigame LobbyMasterScript's mode selects,
 * refreshing every frame from Update. In any other mode it hides both minigames, the slider and
 * doubleCheckTrig. StartGame and endMiniGame forward to the lobby controller to begin or end the
 * active minigame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigameHostScript : MonoBehaviour {

    public LobbyMasterScript lmScript;
    public GameObject minigame1;
    public GameObject minigame2;
    public GameObject doubleCheckTrig;
    public GameObject slider;
    public Text minigameText;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        updateGames();
	}

    /// <summary>
    /// Does nothing outside the two minigame modes.
    /// </summary>
    public void StartGame() {
        if (lmScript.currentMode == LobbyMasterScript.Mode.Minigame1) {
            lmScript.startMinigame1();
        }
        else if (lmScript.currentMode == LobbyMasterScript.Mode.Minigame2) {
            lmScript.startMinigame2();
        }
    }

    /// <summary>
    /// Each minigame branch only switches its own panel on. Panels are switched off, and
    /// doubleCheckTrig is deactivated, only in the non-minigame branch.
    /// </summary>
    public void updateGames() {
        if (lmScript.currentMode == LobbyMasterScript.Mode.Minigame1) {
            minigame1.SetActive(true);
            slider.SetActive(true);
            minigameText.text = "jump!";
        }
        else if (lmScript.currentMode == LobbyMasterScript.Mode.Minigame2) {
            minigame2.SetActive(true);
            slider.SetActive(true);
            minigameText.text = "fill up the bar!";
        }
        else {
            doubleCheckTrig.SetActive(false);
            minigame2.SetActive(false);
            minigame1.SetActive(false);
            slider.SetActive(false);
        }
    }

    public void endMiniGame() {
        lmScript.endMinigame();
    }
}
