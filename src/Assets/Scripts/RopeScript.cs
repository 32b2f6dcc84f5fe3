/*
 * A zero value deactivates trig and any other value activates it; changeChild moves laser to the
 * given sibling index.
 */
using UnityEngine;

public class RopeScript : MonoBehaviour {
    public GameObject trig;
    public GameObject laser;
    public void changeTrig(int val) {
        if (val == 0) {
            trig.SetActive(false);
        } else {
            trig.SetActive(true);
        }
    }

    public void changeChild(int location) {
        laser.transform.SetSiblingIndex(location);
    }
}
