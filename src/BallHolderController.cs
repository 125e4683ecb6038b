/*
 * Drives one player's body on the field. Each _FixedUpdate first checks ground contact with a
 * short raycast against the FieldCollider layer, then turns and moves the rigidbody along the
 * squared input, growing the held snowball by the distance moved. Snowballs are rented from the
 * pool after a delay, and only once the body is standing. Shooting releases the held ball forward
 * and queues a new one. Entering the DeadArea either spends a life and tweens the body back above
 * the centre, or marks it dead, credits the last player who knocked it, and raises OnDead. State
 * subscriptions reset the counters when CountDown starts and return the held ball to the pool when
 * Back starts; they end when the body is destroyed.
 */
using DG.Tweening;
using HyperCasual;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Rigidbody))]
public class BallHolderController : MonoBehaviour
{
    [SerializeField] private SnowBall snowBallPrefab;
    [SerializeField] GameObject snowBallHoldPos;
    [SerializeField] ISnowBallInput input;
    [SerializeField] RescueArm RescueObject;

    [Header("Param")]
    [SerializeField] float MoveSensitivity = 1;
    [SerializeField] float RotateSensitivity = 1;
    [SerializeField] float DefScale = 1;

    
    Rigidbody rigid;
    /// <summary>
    /// Starts true, so the first ground contact after spawning does not count as a landing and does
    /// not queue a snowball by itself.
    /// </summary>
    bool isStanding = true;
    bool isRescued;

    private int onGroundConditionLayerMask;
    /// <summary>
    /// Holds only the most recently started creation coroutine, because every MakeSnowBall call
    /// overwrites it; the Back handler can stop only that one.
    /// </summary>
    private Coroutine snowballMakingReserve;

    public string PlayerName { get; set; }
    public int Rank { get; set; }
    public bool isDead { get; private set; }
    public int killCount { get; private set; }
    public int LifeCount { get; set; }
    public SnowBall heldBall{ get; private set; }

    /// <summary>
    /// Set by every snowball hit that passes the size threshold, and never cleared in this class,
    /// so the credit goes to whoever hit last.
    /// </summary>
    public BallHolderController lastBlowPlayer { get; private set; }
    /// <summary>
    /// event when this player has dead
    /// </summary>
    public event Action OnDead;
    public event Action<Vector3> OnJumping;
    public event Action OnLanding;
    public event Action<int> OnKillPlayer;
    /// <summary>
    /// snowballとsnowballの衝突にて発火
    /// </summary>
    public event Action OnHitSnowballToSnowball;
    public event Action OnHitSnowballToPlayer;
    IDisposable onCountDownStart, onBackStart;


    private void Start()
    {
        rigid = gameObject.GetComponent<Rigidbody>();
        onGroundConditionLayerMask = LayerMask.GetMask("FieldCollider");
        onCountDownStart = StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            Init();
        });
            // Raised on the killer by the victim, with the victim's kill count; incrementing the
            // parameter changes only the local copy. The growth is (victim kills + 1) * 0.5, so a
            // victim with 2 kills adds 1.5 to the killer's scale over 0.3 s.
            OnKillPlayer += (int enemyKillCount) =>
        {
            killCount += 1;
            enemyKillCount += 1;

            var sizeUp = enemyKillCount * 0.5f;
            transform.DOScale(transform.localScale.x + sizeUp, 0.3f)
            .SetEase(Ease.OutBack)
            .OnComplete(() =>
            {
                transform.position += new Vector3(0, 0.01f, 0);
            });
        };

        onBackStart = StateManager.Back.OnStart.Subscribe(_ =>
        {
            // Any exception while returning the ball or stopping the coroutine is caught and
            // ignored.
            try
            {
                if (heldBall != null && heldBall.gameObject.activeSelf)
                {
                    SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Return(heldBall);
                    heldBall = null;
                }

                if (!isDead && snowballMakingReserve != null)
                {
                    StopCoroutine(snowballMakingReserve);
                }
            }
            catch(System.Exception e)
            {
            }
        });
    }

    private void OnDestroy()
    {
        onCountDownStart?.Dispose();
        onBackStart?.Dispose();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("DeadArea"))
        {
            print("Dead");
            // The rescue makes the body kinematic so physics does not fight the tweens, and
            // isRescued makes UpdatePosition skip input. After a 0.3 s delay it moves to x=0, z=0,
            // y=4 over 2 s, then physics and control come back.
            if(LifeCount > 0)
            {
                LifeCount--;
                isRescued = true;
                rigid.isKinematic = true;
                transform.DOMoveX(0, 2).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveZ(0, 2).SetEase(Ease.InOutQuint).SetDelay(0.3f);
                transform.DOMoveY(4, 2).SetEase(Ease.OutQuad).SetDelay(0.3f).OnComplete(() =>
                {
                    rigid.isKinematic = false;
                    isRescued = false;
                    RescueObject.Bye();
                });

                RescueObject.Rescue();
                return;
            }
            // The credit goes out before isDead is set, so the killer's size-up uses this body's
            // kill count as it stands at death.
            if (lastBlowPlayer != null)
            {
                lastBlowPlayer.OnKillPlayer?.Invoke(killCount);
            }
            isDead = true;
            OnDead?.Invoke();
        }

        /// PlayerとのTriggerだったら
        if (other.gameObject.CompareTag("Player"))
        {
            // The push grows with the distance between the two centres: bodies 0.5 apart get 50
            // units of acceleration along the line that separates them.
            Vector3 pushDir = this.transform.position - other.transform.position;
            rigid.AddForce(pushDir * 100, ForceMode.Acceleration);
        }
    }


    /// <summary>
    /// Public rather than FixedUpdate, so the owner chooses when it runs. Status comes first, so
    /// the movement uses this step's ground state.
    /// </summary>
    public void _FixedUpdate()
    {
        UpdateStatus();
        UpdatePosition();
    }

    public void SetSnowBall()
    {
        MakeSnowBall(0.6f);
    }

    public void initAttitude()
    {
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.Euler(0, 135, 0);
        transform.localScale = Vector3.one * DefScale;
    }

    /// <summary>
    /// True when the held ball is smaller than 0.6, and no ball counts as size 0. Shoot returns
    /// early in that case, so a throw happens only when the held ball has reached size 0.6 or more.
    /// </summary>
    public bool CanShoot()
    {
        return (heldBall != null ? heldBall.Size : 0f) < 0.6f;
    }

    /// <summary>
    /// 足元の玉を投げる
    /// </summary>
    public void Shoot()
    {
        if (CanShoot())
        {
            return;
        }
      
        ShootSnowBall();
        MakeSnowBall();
    }

    void Init()
    {
        isStanding = true;
        isDead = false;
        killCount = 0;
    }


    void UpdateStatus()
    {
        // The ray starts 0.1 above the pivot and reaches 0.2 down, so it finds ground only within
        // 0.1 below the pivot.
        bool newStanding = Physics.Raycast(this.transform.position + Vector3.up * 0.1f, Vector3.down, 0.2f, onGroundConditionLayerMask);

        // True only on the step that goes from not standing to standing. Staying grounded, or
        // leaving the ground, gives false.
        var isLanded = newStanding && isStanding ^ newStanding;
        if (isLanded)
        { 
            OnLanding?.Invoke();

            if (heldBall == null)
            {
                MakeSnowBall();
            }
        }

        isStanding = newStanding;
    }

    void UpdatePosition()
    {
        if (isRescued)
        {
            return;
        }
        float addForceRatio = 2;
        if(heldBall != null)
        {
            float mass = 0.2f;
            // A heavier ball slows movement. With no ball the ratio is 2; with a ball of size 0.6
            // it is 0.2/0.8 + 1 = 1.25.
            addForceRatio = (mass / (mass + heldBall.Size)) + 1;
        }

        Vector3 inputDir = input.Direction;
        // Squaring while keeping the sign softens small inputs: 0.5 becomes 0.25 and -0.5 becomes
        // -0.25, while full deflection stays at ±1.
        inputDir.x = Mathf.Abs(inputDir.x) * inputDir.x;
        inputDir.z = Mathf.Abs(inputDir.z) * inputDir.z;

        if (inputDir.magnitude > 0)
        {
            Vector3 moveDir = Vector3.Slerp(transform.forward,  inputDir, RotateSensitivity);
            Quaternion rotateTo = Quaternion.LookRotation(moveDir, Vector3.up);
            rigid.MoveRotation(rotateTo);

            var beforePos = this.transform.position;
            // A bigger body moves further each step: at scale 2 the step is multiplied by 1.2.
            rigid.MovePosition(rigid.position + addForceRatio * MoveSensitivity * moveDir * ((transform.localScale.x - 1) * 0.2f + 1));

            if(heldBall != null)
            {
                beforePos = rigid.position - beforePos; 
                // Growth is the distance actually travelled, so a move blocked by a collision adds
                // less. It is scaled by (scale - 1) * 0.5 + 1, which is 1.5 at scale 2.
                heldBall.UpdateSize(beforePos.magnitude * ((transform.localScale.x - 1) * 0.5f + 1));
            }
        }
    }

    void MakeSnowBall(float size = 0, float delayTime = 0.5f)
    {
        snowballMakingReserve = StartCoroutine(_MakeSnowBall(size, delayTime));
    }

    IEnumerator _MakeSnowBall(float size, float delayTime)
    {
        // The body must first wait the delay and then stand on the ground. After that the rent
        // happens only if no ball is held and the state is not Title, SkinUI or SettingUI.
        yield return new WaitForSeconds(delayTime);

        /// 着陸までまつ
        yield return new WaitUntil(() => isStanding);

        if (heldBall != null) { yield break; }

        if (SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.Title)) yield break;
        if (SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.SkinUI)) yield break;
        if (SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.SettingUI)) yield break;
        heldBall = SingletonMonoBehaviour<PoolManager>.Instance.snowballPool.Rent();
        heldBall.Init(this, snowBallHoldPos.transform, size);
        heldBall.SizeUpRatio = 0.2f;
    }

    /// <summary>
    /// 生成している雪玉を発射する
    /// </summary>
    void ShootSnowBall()
    {
        // Throwing is ignored during CountDown, and the ball stays held.
        if (SingletonMonoBehaviour<StateManager>.Instance.NowStateIs(StateManager.CountDown)) return;
        if (heldBall == null) return;

        // Clearing HolderAnchor and turning on gravity detaches the ball. It then grows at 0.3
        // instead of the held rate of 0.2.
        heldBall.AccelDirection = this.transform.forward.normalized;
        heldBall.GetComponent<Rigidbody>().useGravity = true;
        heldBall.SizeUpRatio = 0.3f;
        heldBall.HolderAnchor = null;
        heldBall = null;
    }

    public void OnDestroyOwnsBall(SnowBall destroiedBall)
    {
        // Balls that are not the one currently held are ignored, so a thrown ball's destruction
        // does not queue a new ball.
        if (heldBall == null) { return; }
        if (heldBall != destroiedBall) { return; }
        heldBall = null;
        MakeSnowBall();
    }

    public void OnHitBySnowBall(Vector3 shotDir, float snowballSize, BallHolderController blowPlayer)
    {
        // The ball must be at least 0.4 times this body's scale to have any effect: at scale 1.5,
        // a ball of size 0.59 is ignored.
        if (snowballSize < transform.localScale.x * 0.4f)
        {
            return;
        }
        rigid.AddForce(shotDir, ForceMode.Acceleration);
        OnJumping?.Invoke(shotDir);

        var blowEffect = SingletonMonoBehaviour<PoolManager>.Instance.blowEffectPool.Rent();
        blowEffect.Play(1.6f, SingletonMonoBehaviour<PoolManager>.Instance.blowEffectPool, transform);
        if(heldBall != null)
        {
            var lostBall = heldBall;
            heldBall = null;
            lostBall.Crash();

            // A ball lost to a hit comes back after 1.5 s, not the usual 0.5 s.
            MakeSnowBall(0, 1.5f);
        }

        lastBlowPlayer = blowPlayer;
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void HitSnowballToSnowball()
    {
        OnHitSnowballToSnowball?.Invoke();
    }

    public void HitSnowballToEnemy()
    {
        OnHitSnowballToPlayer?.Invoke();
    }
}
