/*
 * Runs the post-match reward wheel. Start builds wheel segments and divider lines from the
 * configured rewards, and precomputes each reward's cumulative start probability, which both the
 * layout and the pick read. When the state machine opens the wheel, it spins to a randomly chosen
 * reward, shows it, runs its action and then offers an ad-gated re-spin or an exit. One coroutine
 * handle is shared so that a new spin can cancel a result animation still in progress.
 */
using DG.Tweening;
using HyperCasual;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RouletteUI : MonoBehaviour
{
	[SerializeField] private BallHolderController player;
	[SerializeField]
	private Button StartSpinButton;

	[SerializeField]
	private Button ReSpinButton;

	[SerializeField]
	private Button EndButton;

	[SerializeField]
	private Transform rouletteRotaterBase;

	[SerializeField]
	private Image roulettePartitionPrefab;

	[SerializeField]
	private Transform RewardViewBase;

	[SerializeField]
	private Transform RewardViewLight;

	[SerializeField]
	private Image RewardViewIcon;

	[SerializeField]
	private Text RewardViewName;

	[SerializeField]
	private UnityAction test;

	[SerializeField]
	private RewardData[] rewards;

	/// <summary>
	/// Set only while the result animation runs, and cleared at its end, so a later spin knows
	/// there is nothing to stop.
	/// </summary>
	private Coroutine buttonAnimationCoroutine;

	private static UnityAction sm;

	[Serializable]
	public class RewardData
	{
		public float probability;

		public string text;

		public string subText;

		public Sprite icon;

		public Color baseColor;

		public Color textColor;

		public RoulettePart PartBasePrefab;

		public UnityEvent action;

		[NonSerialized]
		public float accumulationProb;
	}

	private void Start()
	{
		gameObject.SetActive(false);
		StateManager.RouletteUI.OnStart.Subscribe(delegate
		{
			gameObject.SetActive(true);
			EndButton.gameObject.SetActive(false);
			ReSpinButton.gameObject.SetActive(false);
			StartSpinButton.gameObject.SetActive(false);
			RewardViewBase.gameObject.SetActive(false);
			StartCoroutine(ShowStartButtonAnimation());
		});
		StateManager.RouletteUI.OnEnd.Subscribe(delegate
		{
			gameObject.SetActive(false);
		});
		StateManager.RouletteUI.OnFixedUpdate.Subscribe(delegate
		{
			RewardViewLight.Rotate(0f, 0f, 100f * Time.deltaTime);
		});
		StartSpinButton.onClick.AddListener(delegate
		{
			StartSpinRoulette();
		});
		EndButton.onClick.AddListener(delegate
		{
			// Leaving through the Back state also makes ScoreManager save the score.
			SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Back);
		});
		ReSpinButton.onClick.AddListener(delegate
		{
			// Spins again only when a rewarded video is available; otherwise the click does
			// nothing.
			if (ShowAdsManager.instance.CheckShowVideoReward())
			{
				ShowAdsManager.instance.ShowVideoReward();
				StartSpinRoulette();
			}
		});
		// Each reward starts at the running total of the earlier probabilities, so the sectors lie
		// end to end: probabilities 0.5, 0.3 and 0.2 start at 0, 0.5 and 0.8.
		float accumulation = 0f;
		for (int i = 0; i < rewards.Length; i++)
		{
			rewards[i].accumulationProb = accumulation;
			accumulation += rewards[i].probability;
		}
		foreach (RewardData rewardData in rewards)
		{
			RoulettePart roulettePart = Instantiate(rewardData.PartBasePrefab, rouletteRotaterBase);
			roulettePart.gameObject.SetActive(true);
			roulettePart.Set(rewardData);
		}
		foreach (RewardData rewardData in rewards)
		{
			Image image = Instantiate(roulettePartitionPrefab, rouletteRotaterBase);
			image.gameObject.SetActive(true);
			// Dividers sit at each sector's start as a negative z rotation; a start of 0.5 gives
			// -180 degrees.
			image.transform.localRotation = Quaternion.Euler(0f, 0f, -rewardData.accumulationProb * 360f);
		}
	}

	private void StartSpinRoulette()
	{
		// Stopping the previous result animation keeps its buttons from popping up mid-spin, and
		// hiding every button prevents a second spin from starting at once.
		if (buttonAnimationCoroutine != null)
		{
			StopCoroutine(buttonAnimationCoroutine);
		}
		ReSpinButton.gameObject.SetActive(false);
		EndButton.gameObject.SetActive(false);
		RewardViewBase.gameObject.SetActive(false);
		StartSpinButton.gameObject.SetActive(false);
		SpinRoulette();
	}

	private void SpinRoulette()
	{
		float probability = UnityEngine.Random.value;
		// Takes the first reward whose sector end reaches the draw: with the example above, a draw
		// of 0.6 skips the end at 0.5 and lands on the second reward. If no end reaches the draw,
		// the first reward is used.
		RewardData reward = rewards.FirstOrDefault((RewardData r) => r.accumulationProb + r.probability >= probability) ?? rewards[0];
		float startAngle = reward.accumulationProb * 360f;
		float sweepAngle = reward.probability * 360f;
		int turns = UnityEngine.Random.Range(12, 18);
		// Stops 10% to 90% into the chosen sector, so it never rests on a divider: 12 turns into a
		// sector from 180 to 288 degrees ends between about 4511 and 4597 degrees.
		float endValue = turns * 360 + Mathf.Lerp(startAngle, startAngle + sweepAngle, UnityEngine.Random.value * 0.8f + 0.1f);
		// Both tweens write this captured angle, so the slow-down continues from where the
		// speed-up left the wheel, and each spin begins from the previous resting angle.
		float angle = rouletteRotaterBase.localRotation.eulerAngles.z;
		DOTween.To(() => angle, delegate (float n)
		{
			angle = n;
			rouletteRotaterBase.localRotation = Quaternion.Euler(0f, 0f, n);
		}, endValue * 0.4f, 1.4f).SetEase(Ease.InQuad);
		DOTween.To(() => angle, delegate (float n)
		{
			angle = n;
			rouletteRotaterBase.localRotation = Quaternion.Euler(0f, 0f, n);
		}, endValue, 7f).SetEase(Ease.OutExpo).SetDelay(1.4f).OnComplete(delegate
		{
			// The result panel and the reward's inspector-assigned action run only after the
			// slow-down finishes.
			buttonAnimationCoroutine = StartCoroutine(ShowButtonAnimation(reward));
			reward.action.Invoke();
		});
	}

	private IEnumerator ShowStartButtonAnimation()
	{
		yield return new WaitForSeconds(0.4f);
		StartSpinButton.gameObject.SetActive(true);
		// Drops the button 80 units, then tweens it back up by the same relative amount, so it
		// returns to its layout position with an overshoot.
		StartSpinButton.transform.localPosition -= Vector3.up * 80f;
		StartSpinButton.transform.DOLocalMoveY(80f, 0.8f).SetRelative().SetEase(Ease.OutBack);
	}

	private IEnumerator ShowButtonAnimation(RewardData reward)
	{
		RewardViewIcon.sprite = reward.icon;
		RewardViewIcon.gameObject.SetActive(false);
		// Adds the space only when subText is set, so an empty subText shows the text alone.
		RewardViewName.text = reward.subText + ((!string.IsNullOrEmpty(reward.subText)) ? " " : string.Empty) + reward.text;
		RewardViewBase.gameObject.SetActive(true);
		RewardViewBase.localScale = Vector3.zero;
		RewardViewBase.DOScale(1f, 0.7f).SetEase(Ease.OutBack);
		RewardViewIcon.gameObject.SetActive(true);
		RewardViewIcon.transform.DOScale(1f, 0.7f).SetEase(Ease.OutBack).SetDelay(0.45f);
		// The re-spin button appears 2.2 seconds after the panel, and the exit button one second
		// later.
		yield return new WaitForSeconds(2.2f);
		ReSpinButton.transform.localScale = Vector3.zero;
		ReSpinButton.transform.DOScale(Vector3.one, 0.4f);
		ReSpinButton.gameObject.SetActive(true);
		yield return new WaitForSeconds(1f);
		EndButton.transform.localScale = Vector3.zero;
		EndButton.transform.DOScale(Vector3.one, 0.4f);
		EndButton.gameObject.SetActive(true);
		buttonAnimationCoroutine = null;
	}

	public void RewardOfAddLife()
	{
		player.LifeCount++;
		Debug.Log("roulette add life : " + player.LifeCount);
	}

	public void RewardOfAddExp(float mul)
	{
		SingletonMonoBehaviour<ScoreManager>.Instance.AddExtExp(mul);
		SingletonMonoBehaviour<RankGauge>.Instance.OnUpdateView(SingletonMonoBehaviour<ScoreManager>.Instance.Exp);
		Debug.Log("roulette add exp : " + SingletonMonoBehaviour<ScoreManager>.Instance.currentExp + "x" + mul);
	}
}
