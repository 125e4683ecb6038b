/*
 * Base enemy AI, driven by its owner every frame. On a timer it picks a new walking direction and
 * decides whether to throw the held ball, and every frame it casts rays down at the ground ahead
 * to steer away from ledges. Subclasses change the movement and shooting decisions but reuse the
 * timer and the ledge steering. Init must run before Update, because every step reads the input
 * and character it stores.
 */
using UnityEngine;

public class AIControllerRandomWalk
{
    protected AIInputWrapper input;
    protected float timer;
    protected BallHolderController character;
    int layerMask;

    public float UpdateIntervalTime { get; set; } = 2f;

    readonly Quaternion leftTurn = Quaternion.Euler(0, -5, 0);
    Quaternion rightTurn = Quaternion.Euler(0, 5, 0);

    public virtual void Init(AIInputWrapper input, BallHolderController character, int layerMask)
    {
        this.input = input;
        this.character = character;
        this.layerMask = layerMask;
        UpdateIntervalTime = Random.Range(1f, 2.5f);
    }

    public virtual void Update()
    {
        timer += Time.deltaTime;
        if (timer >= UpdateIntervalTime)
        {
            // Subtracting instead of zeroing keeps the overshoot. Status is updated before
            // shooting so that a subclass's shooting step can override the interval it sets.
            timer -= UpdateIntervalTime;
            UpdateAiStatus();
            ThoughtShooting();
        }

        AvoidFalling();
    }

    protected virtual void UpdateAiStatus()
    {
        UpdateIntervalTime = Random.Range(0.7f, 2.5f);

        //ランダムな方向に歩く
        var dir = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
        // The length is scaled to between 0.2 and 1 after normalizing, so walking strength varies
        // with each pick.
        input.Direction = dir.normalized * Random.Range(0.2f, 1f);
    }

    /// <summary>
    /// 進行方向の足場を調べて、落ちないように向きを変える
    /// </summary>
    protected void AvoidFalling()
    {
        if (input.Direction.magnitude <= 0f) return;

        var forward = input.Direction.normalized;
        // Probe points are measured from half a unit up and two units along the walking direction.
        // With one-unit rays, the near probes find ground at most half a unit below the
        // character's position.
        var origin = input.transform.position + Vector3.up * 0.5f + forward * 2f;

        RaycastHit hit;
        // Near probes sit five units ahead and three units to each side along the character's own
        // right axis, not along the walking direction.
        bool hitFront = Physics.Raycast(origin + forward * 3f, Vector3.down, out hit, 1f, layerMask);
        bool hitLeft = Physics.Raycast(origin - input.transform.right * 3f, Vector3.down, out hit, 1f, layerMask);
        bool hitRight = Physics.Raycast(origin + input.transform.right * 3f, Vector3.down, out hit, 1f, layerMask);

        if (!hitFront && !hitLeft && !hitRight)
        {
            //近くに足場がないなら、さらに先を調べる
            origin += forward * 5f;
            bool hitFarFront = Physics.Raycast(origin + forward * 3f, Vector3.down, out hit, 10f, layerMask);
            bool hitFarLeft = Physics.Raycast(origin - input.transform.right * 6f, Vector3.down, out hit, 10f, layerMask);
            bool hitFarRight = Physics.Raycast(origin + input.transform.right * 6f, Vector3.down, out hit, 10f, layerMask);

            // No ground near or far, so the character turns 90 degrees about the vertical axis.
            if (!hitFarFront && !hitFarLeft && !hitFarRight)
            {
                input.Direction = Quaternion.Euler(0, 90, 0) * input.Direction;
            }
            else if (hitFarLeft ^ hitFarRight)
            {
                // Exactly one far side has ground, so the character steps 5 degrees toward it.
                // Front-only or two-sided ground keeps the current direction.
                if (hitFarLeft)
                {
                    input.Direction = leftTurn * input.Direction;
                }
                if (hitFarRight)
                {
                    input.Direction = rightTurn * input.Direction;
                }
            }
        }
        else
        {
            if (!hitFront)
            {
                //前に足場がないなら、左右どちらかに向きを変える
                bool turnLeft = Random.value < 0.5f;
                var dir = input.Direction;
                float x = dir.x;
                // Swaps x and z to turn 90 degrees: turning left maps (1,0,0) to (0,0,1), and
                // turning right maps it to (0,0,-1). Resetting the timer holds the new heading for
                // a full interval.
                dir.x = (turnLeft ? -1 : 1) * dir.z;
                dir.z = (turnLeft ? 1 : -1) * x;
                input.Direction = dir;
                timer = 0f;
            }

            if (hitLeft ^ hitRight)
            {
                // Exactly one near side has ground, so the character steps 5 degrees toward the
                // side that hit.
                if (!hitLeft)
                {
                    input.Direction = rightTurn * input.Direction;
                }
                else
                {
                    input.Direction = leftTurn * input.Direction;
                }
            }
        }

        Debug.DrawLine(origin + forward * 3f, origin + forward * 3f + Vector3.down, Color.red);
        Debug.DrawLine(origin - input.transform.right * 3f, origin - input.transform.right * 3f + Vector3.down, Color.red);
        Debug.DrawLine(origin + input.transform.right * 3f, origin + input.transform.right * 3f + Vector3.down, Color.red);
    }

    protected virtual void ThoughtShooting()
    {
        SnowBall ball = character.heldBall;
        if (ball == null) return;

        // The threshold is rolled from 1 to 2.5, so a ball larger than 2.5 is always thrown and
        // one of size 1 or less never is.
        bool isShoot = ball.Size > Random.Range(1f, 2.5f);
        if (isShoot)
        {
            character.Shoot();
        }
    }
}
