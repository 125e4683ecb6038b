/*
 * Plays a rank-up animation the next time the title screen starts after ScoreManager reports a new
 * rank. The reported rank waits in rankUpFlag, where 0 means nothing is pending, and is cleared
 * once the animation starts. The animation steps the icon through every intermediate rank from
 * ScoreManager.prevRank up to the new one. Closing shrinks the popup toward the rank gauge and
 * hides it.
 */
using HyperCasual;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RankUpPopup : SingletonMonoBehaviour<RankUpPopup>
{
    [SerializeField] CanvasGroup BlindForRankUpView;
    [SerializeField] Image RankIconOfRankUp;

    /// <summary>
    /// Pending target rank, consumed by the title-start subscription.
    /// </summary>
    private int rankUpFlag;


    void Start()
    {
        this.gameObject.SetActive(false);
        BlindForRankUpView.gameObject.SetActive(false);

        StateManager.Title.OnStart.Subscribe(_ =>
        {
            if (rankUpFlag > 0)
            {
                this.gameObject.SetActive(true);
                StartCoroutine(RankUpAnimation(rankUpFlag));
                rankUpFlag = 0;
            }
        });

        ScoreManager.Instance.OnUpdateRank.Subscribe(SetRankUpView);

        rankUpFlag = 0;
    }

    public void SetRankUpView(int nextRank)
    {
        rankUpFlag = nextRank;
    }

    IEnumerator RankUpAnimation(int nextRank)
    {
        int leftDistance = 2;
        int prevRank = ScoreManager.Instance.prevRank;

        // view
        BlindForRankUpView.gameObject.SetActive(true);
        BlindForRankUpView.alpha = 0;
        BlindForRankUpView.DOFade(1f, .5f);

        this.transform.localScale = Vector3.one * .2f;
        this.transform.DOScale(1f, .6f).SetEase(Ease.OutBack);
        // Re-centres on the parent, because closing moves the popup onto the gauge.
        this.transform.position = transform.parent.position;

        RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(prevRank);

        // 가운데에 초기 랭크 아이콘 출력 "신입->신입" 
        yield return new WaitForSeconds(.5f);

        // Saved after the half-second wait and before the icon slides left, so the final rank is
        // shown back at this position.
        Vector3 iconDefPos = RankIconOfRankUp.transform.position;

        // 왼쪽으로 이동
        RankIconOfRankUp.transform.DOMoveX(-leftDistance, .25f).SetRelative().SetEase(Ease.InExpo); 

        yield return new WaitForSeconds(.5f);

        // 반복문으로 이동하면서 switch만
        for (int i = 1; i < nextRank - prevRank; i++)
        {
            // Example: prevRank 2 and nextRank 5 run i = 1 and 2, showing ranks 3 and 4, and rank
            // 5 appears after the loop; a one-rank jump skips the loop. Each step is 0.03 s
            // faster: 0.29 s at i = 1, down to the 0.1 s floor from i = 8.
            float time = Mathf.Max((.32f - .03f * i), .1f);

            RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(i + prevRank);
            // Jumps the icon from the left side to the right and slides it back, so each rank
            // enters from the right.
            RankIconOfRankUp.transform.position += Vector3.right * leftDistance * 2;
            RankIconOfRankUp.transform.DOMoveX(-leftDistance * 2, time).SetRelative();

            yield return new WaitForSeconds(.32f);
        }

        yield return new WaitForSeconds(.2f);

        RankIconOfRankUp.sprite = RankIcons.Instance.GetImageFromIdx(nextRank);
        RankIconOfRankUp.transform.position = iconDefPos;
        RankIconOfRankUp.transform.localScale = Vector3.one * 1.5f;
        RankIconOfRankUp.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);

        yield break;
    }

    public void OnClickCloseRankUp()
    {
        transform.DOScale(.2f, .5f).SetEase(Ease.InBack);
        transform.DOMove(RankGauge.Instance.transform.position, .5f).SetEase(Ease.InQuint);
        // Deactivation waits for the fade to finish, so the shrink and move tweens can play.
        BlindForRankUpView.DOFade(0f, .5f).OnComplete(() =>
        {
            BlindForRankUpView.gameObject.SetActive(false);
            this.gameObject.SetActive(false);
        });
    }
}
