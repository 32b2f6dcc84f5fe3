/*
 * Copies myValue into the slider every frame, in edit mode too, so animating myValue drives the
 * slider.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
public class SliderAnimationScript : MonoBehaviour {
    public Slider sl;
    [Range(1f, 0f)]
    public float myValue = 1f;
    void Update() {
        sl.value = myValue;
    }
}
