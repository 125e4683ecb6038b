/*
 * Moves a tutorial finger in a figure eight: x is a sine squared with its sign kept, and y a sine
 * at double frequency.
 */
using UnityEngine;

public class TutorialMovement : MonoBehaviour {
    [SerializeField]
    private RectTransform Finger;
    float t = 0;
    [SerializeField]
    private float animationSpeed = 0.01f;
    [SerializeField]
    private float width = 180;
    [SerializeField]
    private float height = 80;

    // Update is called once per frame
    void Update() {
        t += animationSpeed;
        // t wraps at 2π, so the float stays small.
        if (t > Mathf.PI * 2) {
            t -= Mathf.PI * 2;
        }
        float x = Mathf.Sin(t);
        // Flattens the curve near the centre: 0.5 becomes 0.25.
        x *= Mathf.Abs(x);
        Finger.localPosition = new Vector3(x * width, Mathf.Sin(2 * t) * height, 0);
    }
}
