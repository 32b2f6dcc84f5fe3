/*
 * Forwards resume to the lobby controller, which calls unFreezePlayerP2 on every player.
 */
using UnityEngine;

public class CountdownScript : MonoBehaviour {

	public LobbyMasterScript lmScript;
	
	public void resume() {
		lmScript.unFreezeAllP2();
	}
}
