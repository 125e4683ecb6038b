/*
 * Handles a player's model: its body colour and the wheel trails rented from a pool at each trail
 * anchor. SetColor rents the first set of trails, so the trail list is empty before it is called.
 * RegisterController attaches the model to a controller and hooks its events. Jumping or dying
 * casts off the current trails and rents fresh ones, landing sets the trails' time to 5, and
 * killing a player rescales trail width to the controller's scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class Model : MonoBehaviour
{
    [SerializeField] private float trailWidth = 0.1f;
    [SerializeField] private List<Transform> trailAnchors;
    [SerializeField] private int bodyMaterialIndex;

    private BallHolderController controller;

    private List<TrailForPool> trails = new List<TrailForPool>();

    public void SetColor(Color color)
    {
        // Renderer.materials returns this renderer's own material instances, so the colour change
        // affects only this model.
        GetComponent<Renderer>().materials[bodyMaterialIndex].color = color;

        foreach (var anchor in trailAnchors)
        {
            TrailForPool trail = HyperCasual.SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool.Rent();
            trail.transform.position = anchor.position;
            trail.startWidth = trailWidth;
            // Init is given the anchor and the pool that the trail was rented from.
            trail.Init(0, anchor, HyperCasual.SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool);
            trails.Add(trail);
        }

    }

    public Color GetColor()
    {
        return GetComponent<Renderer>().materials[bodyMaterialIndex].color;
    }

    public void RegisterController(BallHolderController controller)
    {
        this.controller = controller;

        transform.SetParent(controller.transform, false);

        controller.OnJumping += CastOffTrail;
        controller.OnLanding += ReactiveTrail;
        // Death casts off the trails the same way a jump does; CastOffTrail does not read the
        // direction it is passed.
        System.Action onDead = () => CastOffTrail(Vector3.zero);
        controller.OnDead += onDead;
        System.Action<int> onKillPlayer = null;

        // When the model is destroyed, its handlers are removed so the controller no longer calls
        // into it.
        gameObject.OnDestroyAsObservable().Subscribe(_ =>
        {
            controller.OnJumping -= CastOffTrail;
            controller.OnLanding -= ReactiveTrail;
            controller.OnDead -= onDead;
            controller.OnKillPlayer -= onKillPlayer;
        });

        controller.OnKillPlayer += onKillPlayer = (_) =>
        {
            foreach (var trail in trails)
            {
                // Width follows the controller's x scale, so a trailWidth of 0.1 at scale 2 gives
                // 0.2.
                trail.startWidth = trailWidth * controller.transform.localScale.x;
            }
        };
    }

    private void CastOffTrail(Vector3 blowDir)
    {
        foreach (var trail in trails)
        {
            trail.CastOffTrail(deletetime: 6);
        }

        // Cast-off trails are dropped from the list and replaced by freshly rented ones at the
        // same anchors.
        trails.Clear();

        foreach (var anchor in trailAnchors)
        {
            TrailForPool trail = HyperCasual.SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool.Rent();
            trail.transform.position = anchor.position;
            trail.Init(0, anchor, HyperCasual.SingletonMonoBehaviour<PoolManager>.Instance.wheelTrailPool);
            // Without a registered controller the width falls back to 1 instead of trailWidth.
            trail.startWidth = this.controller != null ? trailWidth * this.controller.transform.localScale.x : 1;
            trails.Add(trail);
        }
    }

    private void ReactiveTrail()
    {
        foreach (var trail in trails)
        {
            trail.time = 5f;
        }
    }
}
