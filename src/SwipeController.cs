/*
 * Turns mouse drags into a steering direction. Each frame it maps the screen-space drag delta onto
 * the XZ plane, scales it and adds it to Direction. Direction grows without a limit and resets to
 * zero on release.
 */
using UnityEngine;

public class SwipeController : ISnowBallInput {
    private Vector3 prevPos;
    private Vector3 currentPos;
    [SerializeField]
    private float sensitivity = 0.01f;
    // Update is called once per frame
    void Update() {
        UpdateMousePosition();
        UpdateController();
    }

    private void UpdateMousePosition() {
        var mouseDown = Input.GetMouseButtonDown(0);
        var mouse = Input.GetMouseButton(0);
        var mouseUp = Input.GetMouseButtonUp(0);
        // Press and hold fire in the same frame, and both leave prev equal to current, so the
        // first delta is zero.
        if (mouseDown) {
            currentPos = Input.mousePosition;
            prevPos = currentPos;
        }
        if (mouse) {
            prevPos = currentPos;
            currentPos = Input.mousePosition;
        }
        if (mouseUp) {
            prevPos = currentPos;
            Direction = Vector3.zero;
        }
    }
    private void UpdateController() {
        Vector3 dir = currentPos - prevPos;
        // Screen Y becomes world Z; a 50-pixel rightward drag at sensitivity 0.01 adds (0.5, 0,
        // 0).
        dir.z = dir.y;
        dir.y = 0;
        Direction += dir * sensitivity;
    }
}
