/*
 * Trail that follows an anchor transform until it is cast off. It then lingers for a set time
 * before clearing itself and returning to its pool. It is also cleared and returned when Result
 * ends, and its trail time is set to 5 s when Game starts.
 */
using System;
using UnityEngine;
using HyperCasual;
using UniRx;

[RequireComponent(typeof(TrailRenderer))]
public class TrailForPool : MonoBehaviour {
    ComponentPool<TrailForPool> pool;
    TrailRenderer trail;
    Transform target;
    float lifetime;
    float deleteTime;
    bool isFirstStart = true;
    IDisposable onResultEnd, onGameStart;

    public float startWidth {
        get { return trail.startWidth; }
        set { trail.startWidth = value; }
    }
    public float time {
        get { return trail.time; }
        set { trail.time = value; }
    }

    private void OnEnable() {
        isFirstStart = false;
        trail = GetComponent<TrailRenderer>();
        onResultEnd = StateManager.Result.OnEnd.Subscribe(_ => {
            trail.time = 0;
            pool?.Return(this);
        });
        onGameStart = StateManager.Game.OnStart.Subscribe(_ => {
            trail.time = 5;
        });
    }

    private void OnDisable() {
        onResultEnd.Dispose();
        onGameStart.Dispose();
    }

    void Update() {
        // lifetime counts seconds since Init or CastOffTrail; the huge deleteTime set by Init
        // keeps an attached trail alive. After CastOffTrail(2), it returns about 2 s later.
        if (lifetime > deleteTime) {
            // A trail time of zero erases the drawn trail before reuse; with no pool set, the
            // trail is only cleared.
            trail.time = 0;
            pool?.Return(this);
        }
        lifetime += Time.deltaTime;
        if (target != null) {
            transform.position = target.transform.position;
        }
    }

    /// <summary>
    /// Call after taking the trail from the pool. The lifetime parameter sets the trail's length in
    /// seconds, while the field of the same name restarts at zero.
    /// </summary>
    public void Init(float lifetime, Transform anchor, ComponentPool<TrailForPool> pool) {
        if (trail == null) {
            trail = GetComponent<TrailRenderer>();
        }
        deleteTime = 100000000F;
        trail.time = lifetime;
        this.lifetime = 0;
        this.pool = pool;
        target = anchor;
    }
    /// <summary>
    /// Detaches from the anchor and starts the countdown to return.
    /// </summary>
    public void CastOffTrail(float deletetime) {
        target = null;
        deleteTime = deletetime;
        lifetime = 0;
    }
}
