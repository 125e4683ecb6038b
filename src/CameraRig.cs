/*
 * Keeps the camera on the direction from the target that it had at start, and moves it further out
 * as the target's x scale grows.
 */
using UnityEngine;

public class CameraRig : MonoBehaviour
{
    [SerializeField] Transform Target;
    private Vector3 defaultDir;
    private float defaultDistance;
    private float currentDistance;
    [SerializeField] float ratioBySize = 1;
    private void Start()
    {
        defaultDir = (this.transform.position - Target.position);
        // Example with ratioBySize 0.5 and a start distance of 10: the base is 5, which gives 7.5
        // at scale 1 and 10 at scale 2. A ratio of 1 makes the base 0, so the camera sits on the
        // target.
        defaultDistance = defaultDir.magnitude * (1 - ratioBySize);
        defaultDir = defaultDir.normalized;
        currentDistance = defaultDistance;
    }
    // Update is called once per frame
    void Update()
    {
        currentDistance = defaultDistance * (1 + (ratioBySize * Target.localScale.x));
        transform.position = Target.position + (defaultDir * currentDistance);
    }
    public void ChangeTarget(Transform newTarget) => Target = newTarget;
}
