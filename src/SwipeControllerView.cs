/*
 * Draws the steering arrow: it turns the rig to Direction's angle on the XZ plane and pushes the
 * arrow out by the magnitude times half the rig's width.
 */
using UnityEngine;

public class SwipeControllerView : MonoBehaviour {
    [SerializeField]
    private ISnowBallInput input;
    [SerializeField]
    private RectTransform arrawRig;
    [SerializeField]
    private RectTransform arraw;

    // Update is called once per frame
    void Update() {
        Vector3 dir = input.Direction;
        float angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;
        // A magnitude of 1 on a rig 200 wide places the arrow 100 units out.
        float length = dir.magnitude * arrawRig.rect.width * 0.5f;
        // With no direction, the arrow points up with zero length.
        if (dir.magnitude <= 0) {
            angle = 90;
            length = 0;
        }
        arrawRig.rotation = Quaternion.Euler(0, 0, angle);
        arraw.localPosition = new Vector3(length, 0, 0);
    }
}
