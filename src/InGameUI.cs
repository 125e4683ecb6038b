/*
 * Drives the in-match overlay, which shows itself at countdown and hides on title, loss and
 * success. Start creates one name label per player and one direction marker per opponent, and
 * binds them to the player and the active enemies one frame after the countdown begins. Markers
 * move every fixed step of countdown and game, and a kill pops up a rising "+N" text while the
 * kill counter follows the score stream.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HyperCasual;
using System;
using UniRx;
using DG.Tweening;

public class InGameUI : SingletonMonoBehaviour<InGameUI>
{
    [SerializeField]
    private NameAnchor nameAnchorPrefab;
    [SerializeField]
    private DirectionGuide directionGuidePrefab;
    [SerializeField]
    private BallHolderController player;
    [SerializeField]
    private Camera Camera;
    [SerializeField] Text scaleUpText;
    [SerializeField]
    private Text killCountText;
    /// <summary>
    /// Resting position of the kill popup, captured once so each animation starts from it and
    /// returns to it.
    /// </summary>
    private Vector3 scaleupTextDefPos;
    private Tween scaleUpTween;

    /// <summary>
    /// Slot 0 labels the player, and later slots label enemies in the order ActiveEnemies yields
    /// them.
    /// </summary>
    private List<NameAnchor> enemyNameList = new List<NameAnchor>();
    private List<DirectionGuide> dirGuideList = new List<DirectionGuide>();
    private void Start()
    {
        gameObject.SetActive(false);

        scaleupTextDefPos = scaleUpText.transform.position;
        // タイトル開始時、UIを非表示にする
        StateManager.Title.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        // カウントダウン開始時、UIを表示する
        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });

        // プレイヤー位置が確定するまで待機
        StateManager.CountDown.OnStart.DelayFrame(1).Subscribe(_ =>
        {
            // プレイヤーの位置を設定
            int index = 0;
            enemyNameList[index].Camera = Camera;
            enemyNameList[index++].SetPlayer(player);

            // 敵キャラクターの位置を設定
            foreach (var boss in GameRuleController.Instance.ActiveEnemies)
            {
                // Enemies take labels from slot 1 on and markers from slot 0, so with PlayerNum 4
                // the labels are 0 to 3 and the markers 0 to 2.
                enemyNameList[index].SetPlayer(boss);
                dirGuideList[index - 1].Init(boss, UnityEngine.Random.ColorHSV());
                index++;
            }
        });

        // Markers move only in countdown and game, and in other states they stay where they were.
        StateManager.CountDown.OnFixedUpdate.Subscribe(_ =>
        {
            foreach (var dir in dirGuideList)
            {
                dir.UpdatePosition();
            }
        });
        StateManager.Game.OnFixedUpdate.Subscribe(_ =>
        {
            foreach (var dir in dirGuideList)
            {
                dir.UpdatePosition();
            }
        });

        // ゲーム終了時、UIを非表示にする
        StateManager.LosePlayer.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });
        StateManager.Success.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        // プレイヤー数分の要素を追加しておく
        for (int i = 0; i < GameRuleController.Instance.PlayerNum; i++)
        {
            // The lists are filled after the subscriptions above, so the delayed countdown handler
            // expects them to be populated by the time it runs.
            var nameAnchorInstance = Instantiate(nameAnchorPrefab, transform);
            nameAnchorInstance.Camera = Camera;
            enemyNameList.Add(nameAnchorInstance);
        }
        // The player gets no marker, hence one fewer than PlayerNum.
        for (int i = 0; i < GameRuleController.Instance.PlayerNum - 1; i++)
        {
            var dirGuideInstance = Instantiate(directionGuidePrefab, transform);
            dirGuideInstance.camera = Camera;
            dirGuideList.Add(dirGuideInstance);
        }

        player.OnKillPlayer += (count) =>
        {
            // A new kill stops the previous popup's rise or hide, so only this one's timer hides it.
            scaleUpTween?.Kill();
            scaleUpText.transform.position = scaleupTextDefPos;
            scaleUpText.gameObject.SetActive(true);
            // Shows count plus one, so a count of 2 displays "+3".
            scaleUpText.text = string.Format("+{0}", count + 1);
            // Rises 30 units in 0.2 seconds and holds for 1 second, then hides and snaps back to
            // its resting position.
            scaleUpTween = scaleUpText.transform.DOMoveY(scaleupTextDefPos.y + 30f, 0.2f).SetEase(Ease.OutExpo).OnComplete(() =>
           {
               scaleUpTween = DOVirtual.DelayedCall(1f, () =>
               {
                   scaleUpText.transform.position = scaleupTextDefPos;
                   scaleUpText.gameObject.SetActive(false);
               });
           });
        };

        ScoreManager.Instance.OnUpdateKillPerOneGame.Subscribe(count =>
        {
            killCountText.text = string.Format("Kill:{0}", count);
        });
    }
}
