/*
 * Shows the win screen while Success is active: hidden at start, it plays confetti and pops the
 * header in on Success. It asks for Result three seconds later.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UniRx;

public class SuccessUI : MonoBehaviour {
    [SerializeField]
    ParticleSystem Confetti;
    [SerializeField]
    CanvasGroup HeaderCanvasGroup;
    [SerializeField]
    Transform HeaderTransform;

    // Start is called before the first frame update
    void Start() {
        // The object hides itself, but the subscriptions below sit on static subjects and still
        // fire while it is inactive.
        gameObject.SetActive(false);
        StateManager.Success.OnStart.Subscribe(_ => {
            Confetti.Play();
            gameObject.SetActive(true);
            HeaderCanvasGroup.alpha = 0;
            // The header starts transparent at triple scale, then fades in and shrinks to normal
            // size over 0.4 s.
            HeaderTransform.localScale = Vector3.one * 3;
            HeaderCanvasGroup.DOFade(1, 0.4F).SetEase(Ease.OutCubic);
            HeaderTransform.DOScale(1, 0.4F).SetEase(Ease.OutQuad);
        });
        StateManager.Success.OnStart.Delay(TimeSpan.FromSeconds(3)).Subscribe(_ => StateManager.Instance.ShiftTo(StateManager.Result));
        StateManager.Success.OnEnd.Subscribe(_ => {
            gameObject.SetActive(false);
        });
        // The confetti keeps playing through Result and stops only when Title starts.
        StateManager.Title.OnStart.Subscribe(_ => {
            Confetti.Stop();
        });
    }
}
