/*
 * Runs the matching screen shown before a round. Start builds one slot and one "joined" label per
 * player, then follows the Matching state. When matching starts, the screen is shown, or the state
 * skips straight to CountDown if the setting disables the screen. Two frames later the player and
 * each active enemy are placed into slots, and a coroutine reveals the slots one by one at random
 * intervals before shifting to CountDown. When Matching ends, the screen is hidden. joinedIndex is
 * the next free slot and is reset each time matching starts.
 */
using DG.Tweening;
using HyperCasual;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MatchingUI : MonoBehaviour
{
    [SerializeField] private BallHolderController Player;
    [SerializeField] private Transform matchingPlayersBase;
    [SerializeField] private Transform matchingPlayerObj;
    [SerializeField] private Transform joinedPlayerNameBase;
    [SerializeField] private Text joinedPlayerNameText;

    private List<Transform> matchingPlayerUIs = new List<Transform>();
    private List<Text> joinedPlayerNames = new List<Text>();

    private int joinedIndex = 0;

    private void Start()
    {
        // Hidden until the Matching state starts.
        gameObject.SetActive(false);
        // The slot count comes from PlayerNum; the player plus all active enemies must fit in it,
        // because AddEnemy indexes the slot lists directly.
        InitUI(SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum);

        StateManager.Matching.OnStart
        .Subscribe(_ =>
        {
            if (!SingletonMonoBehaviour<SettingManager>.Instance.EnableMatchingUI)
            {
                SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.CountDown);
                gameObject.SetActive(false);
                return;
            }
            joinedIndex = 0;
            gameObject.SetActive(true);
        });
        // Runs two frames after the handler above, so joinedIndex has already been reset and the
        // screen shown.
        StateManager.Matching.OnStart.DelayFrame(frameCount: 2).Subscribe(_ =>
        {
            if (!SingletonMonoBehaviour<SettingManager>.Instance.EnableMatchingUI) return;
            // The player always takes slot 0, which StartMatchingAnimation reveals first with no
            // wait.
            AddEnemy(Player, true);
            foreach (var enemy in SingletonMonoBehaviour<GameRuleController>.Instance.ActiveEnemies)
            {
                AddEnemy(enemy);
            }

            StartCoroutine(StartMatchingAnimation());
        });
        StateManager.Matching.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });
    }

    private void InitUI(int enemyNum)
    {
        for (int i = 0; i < enemyNum; i++)
        {
            var ui = Instantiate(matchingPlayerObj, matchingPlayersBase);

            var uiJoinName = Instantiate(joinedPlayerNameText, joinedPlayerNameBase);

            ui.gameObject.SetActive(false);
            uiJoinName.gameObject.SetActive(false);

            matchingPlayerUIs.Add(ui);
            joinedPlayerNames.Add(uiJoinName);
        }
    }

    private void AddEnemy(BallHolderController enemy, bool isPlayer = false)
    {
        var ui = matchingPlayerUIs[joinedIndex];
        ui.GetComponentInChildren<Image>().sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(enemy.Rank);

        // worldPositionStays is false, so the values below are relative to the slot.
        enemy.transform.SetParent(ui.transform, false);

        //Col, Pos, Rot, Scale; is magic number.
        enemy.transform.localPosition = new Vector3(0, 60, -50);
        // The player faces the opposite way to the enemies, with a yaw of 150 against -150 and the
        // roll flipped.
        enemy.transform.localRotation = !isPlayer ? Quaternion.Euler(10, -150, 5) :
            Quaternion.Euler(10, 150, -5);
        enemy.transform.localScale = Vector3.one * 40;

        enemy.gameObject.SetActive(true);

        // Left almost flat; StartMatchingAnimation sets the scale again before tweening the height
        // to 1.
        ui.localScale = new Vector3(1, 0.001f, 0.001f);

        joinedPlayerNames[joinedIndex].text = $"{enemy.PlayerName} joined";
        // The label stays hidden until its slot is revealed.
        joinedPlayerNames[joinedIndex].gameObject.SetActive(false);
        joinedIndex++;
    }

    private IEnumerator StartMatchingAnimation()
    {
        yield return new WaitForEndOfFrame();

        //Player
        matchingPlayerUIs[0].localScale = new Vector3(1, 0f, 0.4f);
        matchingPlayerUIs[0].DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
        matchingPlayerUIs[0].gameObject.SetActive(true);
        joinedPlayerNames[0].gameObject.SetActive(true);

        //Enemy
        for (int i = 1; i < matchingPlayerUIs.Count; i++)
        {
            // Squaring a uniform value favours short waits. For example, 0.5 becomes 0.25, which
            // gives 0.25 × 1.4 + 0.01 = 0.36 seconds, and the full range is 0.01 to 1.41 seconds.
            float rand = UnityEngine.Random.value;
            rand *= rand;
            yield return new WaitForSeconds(rand * 1.4f + 0.01f);
            matchingPlayerUIs[i].localScale = new Vector3(1, 0.001f, 0.4f);
            matchingPlayerUIs[i].DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
            matchingPlayerUIs[i].gameObject.SetActive(true);
            joinedPlayerNames[i].gameObject.SetActive(true);
        }

        // Holds the full line-up for 1.3 seconds after the last reveal before moving on to the
        // countdown.
        yield return new WaitForSeconds(1.3f);

        SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.CountDown);
    }

}
