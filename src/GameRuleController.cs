/*
 * Runs the round rules for the player and the AI enemies. On Matching it creates enemyNum enemies
 * with shuffled names and ranks near the player's, and on CountDown it places them at the current
 * field's shuffled spawn points. During play states it forwards fixed updates to the enemies and
 * counts eliminations to decide the outcome, reporting each through OnDeadPlayer and OnWonPlayer.
 * On Title it removes the enemies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class GameRuleController : HyperCasual.SingletonMonoBehaviour<GameRuleController>
{
    /// <summary>
    /// Shuffled for each match and then read from the front by enemy index. Some names repeat, so
    /// two enemies can share a name.
    /// </summary>
    static string[] nameList = new string[]{"Patches","Vamos","Senpai","FireKeep","Chantal","Nicole","Wendy","Jooooo","BeerWard","Anonymous","Howitzer","oshimasta","n0xz","dargons","flore5","just4me","fishymam",":)","-_-","chat0021","Mr.Cheat","MIKADO","Baitsua","Boss","Master","Doctor","Zodiac","Viper","Snake","X","Z","FD","HQ","Earl","HAL","Bishop","Jr.","Buster","Lightning","Volt","<html>","8-bit","Comet","Hubble","Supernova","Dark Matter","Agent 999","Alias","Blueberry","Butterfly","Champagne","Chardonnay","Black Lotus","Black Widow","Dahlia","Dollface","Firefly","Frostbite","Lunar","Ai","Neptune","Shadow","Venus","Vivi","Zelda","Ivy","Jo Jo","Juno","Dorothy","Scarlet","Sherry","Soda Pop","Pixy","Shortcake","Jolly","Chocolate Chip","Juice","Juiz","Aqua","Pigtail","CooCoo","Kitten","Tetra","Iris","Lilac","Penny","Ruby","Aurora","Crystal","Lapis","Lele","Coco","BBQ","Pizza","BBQ","Pizza","BBQ","Pizza","BBQ","Choco","Mustard","Cheese","Cheeser","Choco","Mustard","Cheese","Lion","Pandei","Mari","VirtualDog","4423","Locopony","stealthfrog","Aquason","Retoast","Jam","crimsama","Timmy","Doublejump","Enigma","Zoze","Xylos","A04","<3","iiiiiiii",";P"};
    public event Action<BallHolderController> OnDeadPlayer;
    public event Action<BallHolderController> OnWonPlayer;
    public List<BallHolderController> ActiveEnemies { get; } = new List<BallHolderController>();
    public BallHolderController Player { get { return player; } }
    /// <summary>
    /// Counts the player plus every enemy.
    /// </summary>
    public int PlayerNum{ get { return enemyNum + 1;  } }





    [SerializeField]
    BallHolderController player;
    [SerializeField]
    BallHolderController EnemyPrefab;

    [SerializeField]
    int enemyNum = 1;//敵プレイヤーの数

    int nowPlayerCount; //最初に決まるプレイヤー数。Dieするたびに減算する。




    void Start()
    {
        StateManager.Title.OnStart.Subscribe(_ => {
            DeletePlayers();
        });
        StateManager.Matching.OnStart.Subscribe(_ => {
            InitGame();
        });
        StateManager.CountDown.OnStart.Subscribe(_ => {
            InitEnemiesTransform();
        });

        // When the player dies while enemies remain, the state moves to LosePlayer and the
        // surviving enemies switch to random wandering. The separate handler below also passes the
        // player to LosePlayer.
        player.OnDead += () => {
            if(ActiveEnemies.Count == 0)
                return;

            StateManager.Instance.ShiftTo(StateManager.LosePlayer);
            ChangeAllEnemiesAI(AIInputWrapper.AiType.RandomWalk);
        };

        StateManager.Title.OnStart.Subscribe(_ => {
            foreach (var enemy in ActiveEnemies) {
                enemy.Destroy();
            }
        });
        // Enemies get their physics ticks only during Game, LosePlayer and Result.
        var playUpdate = Observable.Merge(StateManager.Game.OnFixedUpdate, StateManager.LosePlayer.OnFixedUpdate, StateManager.Result.OnFixedUpdate);
        playUpdate.Subscribe(_ => {
            foreach (var i in ActiveEnemies)
            {
                i._FixedUpdate();
            }
        });

        player.OnDead += () =>
        {
            LosePlayer(player);
        };
    }

    void InitGame()
    {
        player.Rank = ScoreManager.Instance.Rank;
        SetEnemies(enemyNum);
        nowPlayerCount = PlayerNum;
    }
    void SetEnemies(int playerNum) {

        // Sorting by a fresh Guid per element yields a random order.
        nameList = nameList.OrderBy(i => Guid.NewGuid()).ToArray();
        for(var i = 0; i < playerNum; i++) {
            CreateEnemy(i);
        }
    }

    void CreateEnemy(int idx)
    {
        // Integer Random.Range excludes the upper bound, so the offset is -10 to 9. The clamp
        // keeps the rank a valid requireExp index: rank 3 with offset -8 gives -5, which becomes
        // 0.
        var rank = ScoreManager.Instance.Rank + UnityEngine.Random.Range(-10, 10);
        rank = Mathf.Clamp(rank, 0, ScoreManager.requireExp.Length - 1);
        var enemy = Instantiate(EnemyPrefab, transform);
        // The enemy stays inactive with gravity off until InitEnemiesTransform places it during
        // CountDown.
        enemy.gameObject.SetActive(false);
        enemy.PlayerName = nameList[idx];
        enemy.OnDead += () => { LosePlayer(enemy); };
        enemy.Rank = rank;
        enemy.GetComponent<Rigidbody>().useGravity = false;
        // A single enemy targets the player; with more than one, each enemy wanders randomly.
        enemy.GetComponent<AIInputWrapper>().ChangeAI(enemyNum == 1 ? AIInputWrapper.AiType.AttackPlayer : AIInputWrapper.AiType.RandomWalk);

        SkinManager.Instance.GetRandomSkin().RegisterController(enemy);
        ActiveEnemies.Add(enemy);
    }

    void InitEnemiesTransform()
    {
        var points = FieldManager.Instance.currentField.SpawnPoints;

        // Shuffles the spawn points. When there are more enemies than points, the modulo wraps
        // around, and a random offset of up to 4 units on XZ keeps enemies sharing a point from
        // stacking; y is then forced to 0.
        points = points.OrderBy(_ => Guid.NewGuid()).ToArray();

        var idx = 0;
        foreach (var enemy in ActiveEnemies)
        {
            var random = UnityEngine.Random.insideUnitCircle * 4;
            var pos = points[idx++ % points.Length].position + new Vector3(random.x, 0, random.y);
            pos.y = 0;
            enemy.gameObject.SetActive(true);
            enemy.transform.SetParent(transform);
            enemy.initAttitude();
            enemy.transform.position = pos;
            enemy.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.value * 360, 0);
            enemy.GetComponent<Rigidbody>().useGravity = true;
            enemy.SetSnowBall();
        }
    }

    float RandomFieldPos()
    {
        return UnityEngine.Random.Range(-13, 13);
    }

    void DeletePlayers()
    {
        foreach (var enemy in ActiveEnemies)
        {
            enemy.Destroy();
        }
        ActiveEnemies.Clear();
    }


    void LosePlayer(BallHolderController machine) {

        // Counting stops when one contestant is left, so later deaths change nothing. Example: the
        // player plus 3 enemies starts at 4.
        if (nowPlayerCount <= 1) {
            return;
        }

        nowPlayerCount--;
        var isEnemy = (Player != machine);

        if (isEnemy)
        {
            ActiveEnemies.Remove(machine);
            // An enemy leaves the active list at once, but its object is destroyed only after 2 s.
            // The player is never removed from the list.
            Destroy(machine.gameObject, 2);
        }

        if (OnDeadPlayer != null)
        {
            OnDeadPlayer(machine);
        }
        // The checks run in order. With the player alive and no enemies left, the state shifts to
        // Success and the player is reported as winner. With the player alive and two enemies
        // left, every enemy switches to attacking the player. With the player dead and one enemy
        // left, that enemy stays put and is reported as winner.
        if (!player.isDead && ActiveEnemies.Count <= 0)
        {
            StateManager.Instance.ShiftTo(StateManager.Success);
        }
        if (!player.isDead && ActiveEnemies.Count == 2)
        {
            ChangeAllEnemiesAI(AIInputWrapper.AiType.AttackPlayer);
        }

        if (player.isDead && ActiveEnemies.Count == 1)
        {
            ChangeAllEnemiesAI(AIInputWrapper.AiType.Stay);
            if (OnWonPlayer != null)
            {
                OnWonPlayer(ActiveEnemies.First());
            }
        }
        if (!player.isDead && ActiveEnemies.Count == 0)
        {
            if (OnWonPlayer != null)
            {
                OnWonPlayer(player);
            }
        }
    }
    public void ChangeAllEnemiesAI(AIInputWrapper.AiType type)
    {
        foreach (var enemy in ActiveEnemies)
        {
            enemy.GetComponent<AIInputWrapper>().ChangeAI(type);
        }
    }
}
