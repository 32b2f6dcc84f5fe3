/*
 * Tilts the player's feet to follow the ground and reports when the player is grounded. Each frame
 * it casts rays straight down from two probe points. When both rays report distances under 2000,
 * it nudges the z angle by 5 degrees toward balancing the two distances. In the same case it sets
 * the player's isGrounded flag from a 20-unit threshold. The angle is then clamped, and the
 * animator's Grounded flag follows a looser check that needs both probes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeetScript : MonoBehaviour {

	
	private const float grounded = 20f;
	private float rotRate = 5;

	public RectTransform p1;
	public RectTransform p2;
	public PlayerScript pScript;

	public Animator anim;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		RaycastHit2D rh2dp1 = Physics2D.Raycast(p1.position, -Vector3.up , 5000f);
		RaycastHit2D rh2dp2 = Physics2D.Raycast(p2.position, -Vector3.up , 5000f);
		float rot = transform.rotation.eulerAngles.z;

		if (rh2dp1.distance < 2000 && rh2dp2.distance < 2000) {

			Debug.DrawRay(p1.position, -Vector3.up * 200f, Color.blue);
			Debug.DrawRay(p2.position, -Vector3.up * 200f, Color.blue);

			Debug.DrawRay(p1.position, -Vector3.up * grounded, Color.red);
			Debug.DrawRay(p2.position, -Vector3.up * grounded, Color.red);

			// If p1 is farther from the ground than p2, z rises by 5 each frame. Equal distances
			// leave the angle unchanged.
			if (rh2dp1.distance > rh2dp2.distance) {
			 	rot += rotRate;
			}
			else if (rh2dp1.distance < rh2dp2.distance) {
			 	rot -= rotRate;
			}

			if (rh2dp1.distance < grounded || rh2dp2.distance < grounded) {
			 	pScript.grounded();
			 	pScript.isGrounded = true;
			}
			else {
			 	pScript.isGrounded = false;
			}
		}
		

		// Keeps the angle within 0–120 or 300–360. For example, 250 becomes 300 and 150 becomes
		// 120.
		if (rot < 300 && rot > 180) {
			 rot = 300;
		}
		else if (rot > 120 && rot <= 180) {
			 rot = 120;
		}

		transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rot));

		// Uses a looser 50-unit threshold than grounded, and requires both probes to be within it.
		if (rh2dp1.distance < 50 && rh2dp2.distance < 50) {
			anim.SetBool("Grounded", true);
		}
		else {
			anim.SetBool("Grounded",false);
		}
		
	}

	public void resetFeet() {
		transform.rotation = Quaternion.Euler(new Vector3(0f,0f,0f));
	}
}
