using UnityEngine;

/// <summary>
/// Update also runs in the editor, so the position follows while editing.
/// </summary>
[ExecuteInEditMode]
public class KeepPositionScript : MonoBehaviour {

	private RectTransform recT;
	// Use this for initialization
	void Start () {
		recT = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
		// Needs three ancestor levels above this object.
		transform.position = transform.parent.parent.parent.position;		
	}
}
