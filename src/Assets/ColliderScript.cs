/*
 * While any trigger tagged Map overlaps this collider, calls grounded on the linked player.
 */
using UnityEngine;

public class ColliderScript : MonoBehaviour {

    public PlayerScript pScript;

    void OnTriggerStay2D(Collider2D col) {
        if (col.tag == "Map") {
            pScript.grounded();
        }
    }
}
