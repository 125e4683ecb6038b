/*
 * Runs the start-of-round overlay. When CountDown starts, it shows the tutorial and a Ready text
 * that scales in; 2 s later it moves the state machine to Game. When Game starts, it swaps in a Go
 * text that scales in, and 1 s after that it hides the overlay.
 */
using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CountDownUI : MonoBehaviour
{
    [SerializeField] Transform ReadyText;
    [SerializeField] GameObject GoText;

    [SerializeField] GameObject TutorialViewer;

    private int flagcount;

    private void Start()
    {
        // Hidden until the first CountDown start turns it on.
        gameObject.SetActive(false);

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            flagcount = 0;
            gameObject.SetActive(true);
            TutorialViewer.SetActive(true);
            GoText.SetActive(false);
            ReadyText.gameObject.SetActive(true);
            // Starting from 0.1 scale with OutBack makes the text overshoot past 1 before settling
            // at 1.
            ReadyText.localScale = Vector3.one * 0.1f;
            ReadyText.DOScale(1f, 0.7f)
                .SetEase(Ease.OutBack);
        });

        // Here the overlay moves the game on: Game begins 2 s after every CountDown start.
        Observable.Delay(StateManager.CountDown.OnStart, TimeSpan.FromSeconds(2))
            .Subscribe(_ =>
        {
            StateManager.Instance.ShiftTo(StateManager.Game);
        });

        StateManager.Game.OnStart.Subscribe(_ =>
        {
            ReadyText.gameObject.SetActive(false);
            GoText.SetActive(true);
            GoText.transform.localScale = Vector3.one * 0.1f;
            GoText.transform.DOScale(1, 0.3f)
                .SetEase(Ease.OutBack);
        });

        
        // Hiding the whole object also hides the tutorial viewer, which is enabled at CountDown
        // start and never turned off on its own here.
        Observable.Delay(StateManager.Game.OnStart, TimeSpan.FromSeconds(1))
            .Subscribe(_ => 
            {
                GoText.gameObject.SetActive(false);
                gameObject.SetActive(false);
            });
    }
}
