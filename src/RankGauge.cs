/*
 * Shows the player's rank icon and the experience progress within the current rank. It hides
 * during the countdown and reappears on the result screen. ScoreManager.totalRequireExp holds
 * cumulative thresholds: rank r spans from entry r-1 (or 0) to entry r. OnUpdateView animates
 * currentExp up to a new total and raises rank whenever a threshold is crossed.
 */
using HyperCasual;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RankGauge : SingletonMonoBehaviour<RankGauge>
{
    [SerializeField] private Image rankIcon;
    [SerializeField] private Image gauge;

    [SerializeField] private Text nowExpText;
    [SerializeField] private Text requreExpText;

    /// <summary>
    /// rank and currentExp hold the animated values, which lag ScoreManager's until the coroutine
    /// finishes.
    /// </summary>
    private int rank;
    private float currentExp;
    private Coroutine updateGaugeCoroutine;

    private void Start()
    {
        currentExp = ScoreManager.Instance.Exp;
        Init();

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });

        StateManager.Result.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
        });
    }

    void Init()
    {
        rank = ScoreManager.Instance.Rank;
        int requreExp = ScoreManager.totalRequireExp[rank];
        int prevExp = rank - 1 >= 0 ? ScoreManager.totalRequireExp[rank - 1] : 0;

        int now = (int)currentExp - prevExp;
        // Example: thresholds 100 and 250, rank 1 and 180 exp give now 80, a span of 150 and a
        // fill of about 0.53.
        float ratio = (float)now / (requreExp - prevExp);

        nowExpText.text = now.ToString();
        requreExpText.text = (requreExp - prevExp).ToString();

        gauge.fillAmount = ratio;
        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
    }

    public void OnUpdateView(int next)
    {
        // A running animation is stopped, and the new one continues from the current animated
        // value.
        if (updateGaugeCoroutine != null)
        {
            StopCoroutine(updateGaugeCoroutine);
        }
        updateGaugeCoroutine = StartCoroutine(UpdateGauge(next));
    }

    IEnumerator UpdateGauge(int nextExp)
    {
        int req = ScoreManager.totalRequireExp[rank];
        int prevReq = rank - 1 >= 0 ? ScoreManager.totalRequireExp[rank - 1] : 0;

        while (currentExp < nextExp)
        {
            // Speed is 0.4 of the current rank's span per second, so one full rank takes 2.5 s
            // whatever its size.
            currentExp += Time.deltaTime * (req - prevReq) * .4f;
            if (currentExp >= req)
            {
                rank++;
                req = ScoreManager.totalRequireExp[rank];
                prevReq = ScoreManager.totalRequireExp[rank - 1];
            }

            int now = (int)currentExp - prevReq;
            nowExpText.text = now.ToString();
            requreExpText.text = (req - prevReq).ToString();

            float ratio = (currentExp - prevReq) / (req - prevReq);
            gauge.fillAmount = ratio;

            rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);

            yield return null;
        }

        // Snaps to the target, dropping the overshoot from the last frame.
        currentExp = nextExp;
        yield break;
    }
}
