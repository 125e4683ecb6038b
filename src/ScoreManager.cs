/*
 * Tracks the player's match score and lifetime progress. It loads saved totals from a key-value
 * store on Awake and saves them when the result or back state starts. State-machine signals drive
 * a match: the countdown resets per-match values, game start opens a stage record and notes lives,
 * each update tracks the largest ball, and success or defeat fixes the placing. At the result,
 * experience from kills and placing is added and turned into a rank through cumulative thresholds.
 */
using HyperCasual;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using static HyperCasual.StageSystem.StageScoreManager;
using HyperCasual.Storages;
using HyperCasual.StageSystem;

public class ScoreManager : SingletonMonoBehaviour<ScoreManager>
{
	[SerializeField] private BallHolderController player;

	public static readonly int[] requireExp = new int[]
	{
		10, 50, 80, 120, 170, 250, 300, 500, 600, 500,
		600, 800, 1000, 1200, 1400, 1500, 1600, 1700, 3000, 4000,
		8000, 99999999
	};

	private float GameStartTime;

	private int LifeSaverCount;

	public static int[] totalRequireExp;

	/// <summary>
	/// Bonus experience by placing, indexed by order: places 0 and 1 both give 100, and places of 9
	/// or more get 1 through ExpByOrder.
	/// </summary>
	private static readonly int[] expByOrder = new int[]
	{
		100, 100, 50, 30, 20, 15, 10, 5, 3
	};

	private ReactiveProperty<int> RPkillPerOneGame = new ReactiveProperty<int>();

	private ReactiveProperty<int> RPTotalKillCount = new ReactiveProperty<int>();

	private ReactiveProperty<float> RPMaxSnowballSizeRate = new ReactiveProperty<float>();

	private ReactiveProperty<int> RPExp = new ReactiveProperty<int>();

	private ReactiveProperty<int> RPRank = new ReactiveProperty<int>();

	private ReactiveProperty<int> RPTopCount = new ReactiveProperty<int>();

	private KeyValueStore store;

	private StageScoreManager stageScoreManager;

	/// <summary>
	/// Players in the order they left the match, first eliminated first; each player is added only
	/// once.
	/// </summary>
	private List<BallHolderController> ranking = new List<BallHolderController>();

	public static readonly string[] RankNames = new string[]
	{
		"Bronze",
		"Silver",
		"Gold",
		"Diamond",
		"Expert",
		"Master",
		"Legend"
	};

	public int Exp => RPExp.Value;

	public int Rank => RPRank.Value;

	public int prevRank
	{
		get;
		private set;
	}

	public int KillPerOneGame => RPkillPerOneGame.Value;

	public float MaxSnowballSizeRate => RPMaxSnowballSizeRate.Value;

	public int playerOrder
	{
		get;
		private set;
	}

	public int BestOrder
	{
		get;
		private set;
	}

	public int TopCount => RPTopCount.Value;

	public int TotalKillCount => RPTotalKillCount.Value;

	public int PlayCount => stageScoreManager.GetScoreSet(0)?.playCount ?? 0;

	public int currentExp
	{
		get;
		private set;
	}

	public IEnumerable<BallHolderController> OrderOfName => ranking;

	public event Action<BallHolderController> OnAddPlayerName;

	public IObservable<int> OnUpdateKillPerOneGame => RPkillPerOneGame;

	public IObservable<int> OnUpdateTotalKill => RPTotalKillCount;

	public IObservable<float> OnUpdateMaxSnowballSizeRate => RPMaxSnowballSizeRate;

	public IObservable<int> OnUpdateExp => RPExp;

	public IObservable<int> OnUpdateRank => RPRank;

	public IObservable<int> OnUpdateTopCount => RPTopCount;


	private static class Keys
	{
		public static string exp = "Exp";

		public static string rank = "Rank";

		public static string bestOrder = "BestOrder";

		public static string topCount = "orderCount";

		public static string totalKill = "totalKillCount";

		public static string ballSizeRate = "ballSizeRate";
	}

	private void Awake()
	{
		store = KeyValueStore.Get("DefaultKVS");
		RPExp.Value = store.GetInt(Keys.exp, 0);
		RPRank.Value = store.GetInt(Keys.rank, 0);
		BestOrder = store.GetInt(Keys.bestOrder, 0);
		RPTopCount.Value = store.GetInt(Keys.topCount, 0);
		RPTotalKillCount.Value = store.GetInt(Keys.totalKill, 0);
		RPMaxSnowballSizeRate.Value = store.GetFloat(Keys.ballSizeRate, 0f);
		stageScoreManager = StageScoreManager.Default;
		totalRequireExp = new int[requireExp.Length];
		int total = 0;
		// Builds cumulative thresholds of 10, 60, 140, 260 and so on; the rank is how many of them
		// Exp has reached.
		for (int i = 0; i < requireExp.Length; i++)
		{
			total += requireExp[i];
			totalRequireExp[i] = total;
		}
	}

	private void Start()
	{
		StateManager.CountDown.OnStart.Subscribe(delegate
		{
			ResetScoreOnStartGame();
		});
		StateManager.Game.OnStart.Subscribe(delegate
		{
			stageScoreManager.StartStage(0);
			GameStartTime = Time.unscaledTime;
			// Lives at the start, so success can report how many were used.
			LifeSaverCount = player.LifeCount;
		});
		StateManager.Game.OnUpdate.Subscribe(delegate
		{
			UpdateScore();
		});
		StateManager.LosePlayer.OnStart.Subscribe(delegate
		{
			stageScoreManager.Fail(0);
		});
		StateManager.Success.OnStart.Subscribe(delegate
		{
			stageScoreManager.Success(0, KillPerOneGame, LifeSaverCount - player.LifeCount);
			playerOrder = 1;
		});
		StateManager.Result.OnStart.Subscribe(delegate
		{
			// Keeps the rank from before this match's experience is added.
			prevRank = Rank;
			currentExp = CalcExp(KillPerOneGame, playerOrder);
			AddExp(currentExp);
			// Counted once a match, not again for the extra experience of an ad or the roulette.
			if (playerOrder == 1)
			{
				RPTopCount.Value++;
			}
			SaveScore();
		});
		StateManager.Back.OnStart.Subscribe(delegate
		{
			SaveScore();
		});
		SingletonMonoBehaviour<GameRuleController>.Instance.OnDeadPlayer += delegate (BallHolderController player)
		{
			if (player == this.player)
			{
				// Computed before the player joins the list: with 10 players and 3 already out,
				// the player places 7th.
				playerOrder = SingletonMonoBehaviour<GameRuleController>.Instance.PlayerNum - ranking.Count;
			}
			AddPlayerToOrder(player);
		};
		SingletonMonoBehaviour<GameRuleController>.Instance.OnWonPlayer += delegate (BallHolderController enemy)
		{
			AddPlayerToOrder(enemy);
		};
		this.player.OnKillPlayer += delegate
		{
			RPkillPerOneGame.Value++;
			RPTotalKillCount.Value++;
		};
	}

	public void AddPlayerToOrder(BallHolderController player)
	{
		if (!ranking.Contains(player))
		{
			ranking.Add(player);
			if (this.OnAddPlayerName != null)
			{
				this.OnAddPlayerName(player);
			}
		}
	}

	public int AddExtExp(float mul)
	{
		// Only the part of the multiplier above 1 counts, and that part must be at least 1: a
		// multiplier of 3 adds twice currentExp, while any multiplier below 2 adds nothing.
		mul -= 1f;
		if (mul < 1f)
		{
			return 0;
		}
		int extraExp = (int)(currentExp * mul);
		AddExp(extraExp);
		return extraExp;
	}

	public static int ExpByOrder(int order)
	{
		return (order >= expByOrder.Length) ? 1 : expByOrder[order];
	}

	private void ResetScoreOnStartGame()
	{
		RPkillPerOneGame.Value = 0;
		RPMaxSnowballSizeRate.Value = 0f;
		ranking.Clear();
		// 0 means no placing yet, and ExpByOrder gives it the same 100 as first place.
		playerOrder = 0;
	}

	private void UpdateScore()
	{
		SnowBall heldBall = player.heldBall;
		// Ball size relative to the player's height scale, or 0 when nothing is held; only the
		// largest value in a match is kept.
		float sizeRate = ((heldBall != null) ? heldBall.Size : 0f) / player.transform.localScale.y;
		if (sizeRate > RPMaxSnowballSizeRate.Value)
		{
			RPMaxSnowballSizeRate.Value = sizeRate;
		}
	}

	public static int CalcExp(int killCount, int order)
	{
		int exp = 10;
		exp += killCount * 10;
		// 10 base, plus 10 per kill, plus the placing bonus: 3 kills in 2nd place give 10 + 30 +
		// 50 = 90.
		return exp + ExpByOrder(order);
	}

	private void AddExp(int exp)
	{
		Debug.Log("add exp : " + Exp + " -(" + exp + ")> " + (Exp + exp));
		RPExp.Value += exp;
		int i = Rank;
		// Starts from the current rank, since rank never falls, and climbs past every threshold
		// the new total reaches: Exp 70 passes 10 and 60 but not 140, giving rank 2.
		while (Exp >= totalRequireExp[i])
		{
			i++;
		}
		RPRank.Value = i;
	}

	private void SaveScore()
	{
		store.Set(Keys.exp, Exp);
		store.Set(Keys.rank, Rank);
		// A lower placing is better and 0 means unset, so the stored best changes only for a real,
		// better placing.
		if (playerOrder > 0 && (BestOrder == 0 || BestOrder > playerOrder))
		{
			BestOrder = playerOrder;
			store.Set(Keys.bestOrder, playerOrder);
		}
		store.Set(Keys.topCount, TopCount);
		store.Set(Keys.totalKill, TotalKillCount);
		// Kept as a record and written only when this match beats it.
		if (MaxSnowballSizeRate > store.GetFloat(Keys.ballSizeRate, 0f))
		{
			store.Set(Keys.ballSizeRate, MaxSnowballSizeRate);
		}
	}

	[ContextMenu("DeleteData")]
	public void DeleteData()
	{
		KeyValueStore.Get("DefaultKVS").RemoveAll();
	}
}
