/*
 * Component that only stores an integer checkpoint number per instance.
 */
using UnityEngine;

public class CheckPointScript : MonoBehaviour {
    
    public int checkPointNumber;
    
}
