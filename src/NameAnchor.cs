/*
 * Keeps a player's name tag and rank icon above that player on screen. SetPlayer fills in the name
 * and icon and sets the target. During the CountDown, Game, LosePlayer and Result states, every
 * FixedUpdate tick projects the target into screen space and moves the tag there.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using HyperCasual;

public class NameAnchor : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private Image rankIcon;
    public Camera Camera;

    private BallHolderController Player;
    private Transform Target;

    private void Start()
    {
        Observable.Merge(
            StateManager.CountDown.OnFixedUpdate,
            StateManager.Game.OnFixedUpdate,
            StateManager.LosePlayer.OnFixedUpdate,
            StateManager.Result.OnFixedUpdate)
        .Subscribe(_ =>
        {
            if (Player == null || Player.isDead)
            {
                // While there is no player or the player is dead, the tag is moved far off screen
                // rather than disabled, so the subscription keeps running.
                transform.position = Vector3.one * -10000;
                return;
            }

            Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera, Target.position);
            // Places the tag 140 pixels above the projected point.
            pos.y += 140;

            transform.position = pos;
        });
    }

    public void SetPlayer(BallHolderController player)
    {
        Player = player;
        Target = player.transform;
        text.text = Player.PlayerName;

        rankIcon.sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(player.Rank);
    }
}
