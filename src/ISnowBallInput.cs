/*
 * Base input component exposing a movement direction that subclasses set.
 */
using UnityEngine;

public class ISnowBallInput : MonoBehaviour
{
    private Vector3 direction;
    public Vector3 Direction
    {
        get { return this.direction; }
        // Longer vectors are normalized, so (3,0,4) becomes (0.6,0,0.8), while shorter ones keep
        // their length.
        protected set
        {
            this.direction = value;
            if (this.direction.magnitude > 1)
            {
                this.direction = this.direction.normalized;
            }
        }
    }
}
