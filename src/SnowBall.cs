/*
 * A pooled snowball that follows a holder's anchor, rolls forward once given an acceleration
 * direction, grows with the distance it covers, and spins its visible model to match. OnEnable
 * resets physics and pose on every rent, and on its first enable subscribes to the title state so
 * any active ball goes back to the pool. Each FixedUpdate moves the ball first and then rotates
 * the model from the position change. Collisions decide its fate: against another snowball the
 * sizes are compared, against a player other than its owner it sends a knockback, and a dead area
 * trigger destroys it. Destroying a ball spawns a pooled crash effect, returns the ball to the
 * pool and tells the owner.
 */
using UnityEngine;
using HyperCasual;
using UniRx;

public class SnowBall : MonoBehaviour
{
    [SerializeField]
    private Transform mainCamera;

    [SerializeField]
    private Transform modelTransform;

    public Transform HolderAnchor;

    public float SizeUpRatio { get; set; }
    public Vector3 AccelDirection { get; set; }
    public float Size { get; set; }

    public BallHolderController owner { get; private set; }

    /// <summary>
    /// Position at the start of the current physics step; RollModel turns the change from it into
    /// spin.
    /// </summary>
    private Vector3 prevPos;

    /// <summary>
    /// Multiplies AccelDirection to give the distance moved per physics step.
    /// </summary>
    [SerializeField]
    private float speed = 0.28f;// スピード
    private Rigidbody rigid;

    private bool isInited;

    private void OnEnable()
    {
        if(!isInited)
        {
            // The guard keeps pooled reuse from adding another title subscription on each enable.
            isInited = true;

            StateManager.Title.OnStart.Subscribe(_ =>
            {
                if (gameObject.activeSelf)
                {
                    SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Return(this);
                }
            });
        }

        prevPos = transform.position;
        if (rigid == null)
        {
            rigid = GetComponent<Rigidbody>();
        }
        AccelDirection = Vector3.zero;
        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    void FixedUpdate()
    {
        UpdateRolling();
        RollModel();
    }

    /// <summary>
    /// Setting prevPos to the anchor avoids a spin jump on the first step after the ball is placed.
    /// </summary>
    public void Init(BallHolderController owner, Transform anchor, float size)
    {
        this.owner = owner;
        Move(anchor);
        prevPos = anchor.position;
        Size = size;
        transform.localScale = Vector3.one * size;
        HolderAnchor = anchor;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("SnowBall"))
        {
            OnHitSnowBall(collision.gameObject.GetComponent<SnowBall>(), collision);
        }
        else if (collision.gameObject.CompareTag("Player"))
        {
            OnHitPlayer(Size, collision.gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("DeadArea"))
        {
            OnExitField();
        }
    }

    public void Move(Transform holder)
    {
        transform.position = holder.position;
        transform.rotation = holder.rotation;
    }

    // 転がる処理
    void UpdateRolling()
    {
        // Captured before both the anchor follow and the forward move, so RollModel sees the whole
        // displacement of this step.
        prevPos = transform.position;

        if (HolderAnchor != null)
        {
            Move(HolderAnchor);
        }

        // A ball with no acceleration only follows its anchor and never grows.
        if(AccelDirection.magnitude <= 0f)
        {
            return;
        }

        var nextPos = transform.position + AccelDirection * speed;
        var diff = nextPos - transform.position;
        transform.position = nextPos;

        UpdateSize(diff.magnitude);
    }

    /// <summary>
    /// Growth shrinks as the ball gets bigger, e.g. Size 1, SizeUpRatio 0.5, distance 0.28 gives 1
    /// + 0.14 / 1.1 ≈ 1.127; the 0.1 keeps the divisor positive at Size 0.
    /// </summary>
    public void UpdateSize(float distance)
    {
        Size += SizeUpRatio * distance / (Size + 0.1f);
        transform.localScale = new Vector3(Size, Size, Size);
    }

    void RollModel()
    {
        var diff = transform.position - prevPos;
        var rotate = Vector3.Cross(Vector3.up, diff.normalized);

        // Axis is horizontal and perpendicular to travel; angle is distance × 140 / Size degrees,
        // so 0.28 units at Size 1 turns about 39°, and bigger balls turn more slowly.
        modelTransform.Rotate(rotate, diff.magnitude*140f/Size, Space.World);
    }

    /// <summary>
    /// Each ball runs this on its own contact, so both sides apply the rule. With bounce on, a ball
    /// over 1.5 times larger wins, e.g. 2 vs 1 destroys the 1, while 1.2 vs 1 bounces. With bounce
    /// off, only a ball larger by more than 0.2 survives, so 1.0 vs 1.1 destroys both.
    /// </summary>
    void OnHitSnowBall(SnowBall otherBall, Collision collision)
    {
        if(SingletonMonoBehaviour<SettingManager>.Instance.EnableSnowballBounce)
        {
            float successRatio = 1.5f;
            if (otherBall.Size / Size > successRatio)
            {
                AttackedDirectlyBySnowball();
            }
            else if (Size / otherBall.Size > successRatio)
            {
                return;
            }
            else
            {
                Bound(collision);
            }
        }
        else
        {
            float successRange = 0.2f;
            if (Size - otherBall.Size < -successRange)
            {
                AttackedDirectlyBySnowball();
            }
            else if (Size - otherBall.Size > successRange)
            {
                return;
            }
            else
            {
                AttackedDirectlyBySnowball();
            }
        }
    }

    void OnHitPlayer(float size, GameObject player)
    {
        // A ball with no owner, or a null player, just breaks on contact.
        if(player == null || owner == null)
        {
            Crash();
        }
        else
        {
            if (player.Equals(owner.gameObject))
            {
                return;
            }

            // Aims from a point 0.5 ahead of the ball toward the player, then replaces y with 0.7
            // × (|x| + |z|), e.g. (1,0,0) becomes (750, 525, 0) before the (1 + size) factor.
            Vector3 dir = (player.transform.position - (transform.position + transform.forward * 0.5f)).normalized;
            dir.y = Mathf.Abs(dir.x) + Mathf.Abs(dir.z);
            dir.y *= 0.7f;
            dir *= 750f;
            var velocity = (1f + size) * dir;

            player.GetComponent<BallHolderController>().OnHitBySnowBall(velocity, Size, owner);
            
            owner.HitSnowballToEnemy();
            
            Crash();
        }

    }

    void OnExitField()
    {
        Crash();
    }

    public void AttackedDirectlyBySnowball()
    {
        if(owner != null)
        {
            owner.OnDestroyOwnsBall(this);
        }
        Crash();
    }

    public void Crash()
    {
        var effect = SingletonMonoBehaviour<PoolManager>.Instance.crashEffectPool.Rent();
        // Places the effect at the model child, one unit closer to the camera.
        effect.transform.position = transform.GetChild(0).position - mainCamera.transform.forward;
        effect.transform.localScale = transform.localScale * 0.3f;
        effect.Play(0.7f, SingletonMonoBehaviour<PoolManager>.Instance.crashEffectPool);
        SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Return(this);
        if (owner != null)
        {
            owner.OnDestroyOwnsBall(this);
        }
        this.owner = null;
    }

    /// <summary>
    /// Pushes the ball away from the other's relative velocity with an upward lift of 1.3, e.g.
    /// relative velocity (2,0,0) gives (-1, 1.3, 0) × 400. It then reflects AccelDirection off the
    /// contact normal and turns on gravity. Clearing HolderAnchor stops UpdateRolling from pulling
    /// the ball back to its holder.
    /// </summary>
    public void Bound(Collision collision)
    {
        Vector3 dir = -collision.relativeVelocity;
        dir.y = 0f;
        dir = dir.normalized;
        dir.y = 1.3f;

        rigid.AddForce(dir * 400f, ForceMode.Acceleration);

        // A nearly still ball adopts the push direction before the reflection, so it still travels
        // after the bounce.
        if (AccelDirection.magnitude < 0.1f)
        {
            AccelDirection = dir;
        }
        rigid.useGravity = true;
        AccelDirection = Vector3.Reflect(AccelDirection, collision.contacts[0].normal);

        if (owner != null)
        {
            owner.OnDestroyOwnsBall(this);
        }
        HolderAnchor = null;

        var effect = SingletonMonoBehaviour<PoolManager>.Instance.crashEffectPool.Rent();
        // Unlike Crash, the camera-ward offset scales with the ball's width.
        effect.transform.position = transform.GetChild(0).position - mainCamera.transform.forward * transform.localScale.x;
        effect.transform.localScale = transform.localScale * 0.3f;
        effect.Play(0.7f, SingletonMonoBehaviour<PoolManager>.Instance.crashEffectPool);
    }
}
