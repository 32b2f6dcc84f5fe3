/*
 * Drives one player's minigame 2 fill bar. Each press of that player's key adds 7.5 to val, and
 * every other frame takes off 0.05. The slider eases toward val/100, and LobbyMasterScript tests
 * val against 85 and zeroes it via resetMask.
 */
using UnityEngine;
using UnityEngine.UI;

public class Minigame2BlockScript : MonoBehaviour {

    public PlayerScript pScript;
    public Text letter;
    public Image topBack;
    public Image bottomBack;
    public Slider mask;
    public float val;
    // Use this for initialization
    void Start () {
	
	}

    public void resetMask() {
        val = 0;
    }
	
	// Update is called once per frame
	void Update () {
        letter.text = pScript.keyString(pScript.myKey);
        topBack.color = pScript.myColor;
        bottomBack.color = pScript.myColor;
        if (Input.GetKeyDown(pScript.myKey)) {
            val += 7.5f;
        }
        else {
            val -= 0.05f;
        }
        mask.value = Mathf.Lerp(mask.value, val/100f, Time.deltaTime*25f);
    }
}
