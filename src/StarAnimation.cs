/*
 * Flies a star object out from a start point to a random spot within startCircleDistance, then on
 * to a goal, and destroys it once done. Each call runs two chained tweens: a 0.35 s OutQuint
 * burst, then a 0.25 s move to the goal. OnComplete fires before Destroy, so listeners run while
 * the object still exists.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class StarAnimation : MonoBehaviour {
    [SerializeField]
    private float startCircleDistance = 100;

    public event Action OnComplete;
    public void Play(Vector3 start, Vector3 goal) {
        transform.position = start;
        // A random point inside a circle of radius startCircleDistance; with 100 the burst lands
        // up to 100 units from start on the XY plane.
        var startPos = UnityEngine.Random.insideUnitCircle * startCircleDistance;
        transform.DOMove(start + new Vector3(startPos.x, startPos.y), 0.35F)
            .SetEase(Ease.OutQuint)
            .OnComplete(() => {
                transform.DOMove(goal, 0.25F).OnComplete(() => {
                    OnComplete?.Invoke();
                    Destroy(gameObject);
                });
            });
    }
    public void PlayLocal(Vector3 start, Vector3 goal) {
        transform.localPosition = start;
        var startPos = UnityEngine.Random.insideUnitCircle * startCircleDistance;
        // SetRelative adds the random offset to the current local position, so the burst starts
        // from the start argument just set.
        transform.DOLocalMove(new Vector3(startPos.x, startPos.y), 0.35F)
            .SetRelative()
            .SetEase(Ease.OutQuint)
            .OnComplete(() => {
                transform.DOLocalMove(goal, 0.25F).OnComplete(() => {
                    OnComplete?.Invoke();
                    Destroy(gameObject);
                });
            });
    }
}
