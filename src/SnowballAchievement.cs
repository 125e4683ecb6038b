/*
 * Registers the game's achievements at startup and wires each one to its unlock condition,
 * progress display, skin and popup. Unity runs Init on load, which reaches the singleton and calls
 * SetAchievement. For each achievement, the method creates it in the "__Default" manager with a
 * condition lambda, keeps it in a list, and links it to the Character skin of the same name. It
 * then subscribes TryAchieving to the event whose value that condition reads, and registers a
 * progress ratio, a progress text and a listener that opens ActivePopup's achievement popup.
 * Conditions read ScoreManager or UserDataManager when they are evaluated, not when they are
 * registered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;
using DG.Tweening;

using HyperCasual;
using HyperCasual.User;
using HyperCasual.User.AchievementSystem;
using HyperCasual.StageSystem;
using Achievement = HyperCasual.User.AchievementSystem.Achievement;
using AchievementManager = HyperCasual.User.AchievementSystem.AchievementManager;

public class SnowballAchievement : SingletonMonoBehaviour<SnowballAchievement>

{
    AchievementManager achievementManager;
    /// <summary>
    /// Holds every achievement created in SetAchievement, in creation order.
    /// </summary>
    List<Achievement> achievements = new List<Achievement>();

    /// <summary>
    /// Unity calls this static method automatically when the game loads, so no scene object has to
    /// trigger the setup.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void Init()
    {
        Instance.SetAchievement();
    }

    private void SetAchievement()
    {

        // Every achievement below is made by the manager looked up under "__Default" and passes
        // "Default" as its last argument.
        var achievementManager = AchievementManager.Get("__Default");
        var score = ScoreManager.Instance;
        // Skins are searched only within the Character group.
        var skins = SettingsObject<HyperCasual.User.SkinManager>.Instance.GetSkinGroup("Character");

        //スキンByアチーブの連携
        Action<string, Achievement> SetAC = (name, ac) =>
        {
            // The achievement ID doubles as the skin name. Find yields null when no skin has that
            // name, and that result is passed on as it is.
            var skin = skins.Skins.Find(a => a.Name == name);
            SettingsObject<HyperCasual.User.SkinManager>.Instance.TryConnectAchievementAndSkin(skin, ac);

        };

        var userData = SettingsObject<UserDataManager>.Instance;

        //アチーブメント：1日1回ログイン
        var aLogin = achievementManager.MakeNewAchievement("loginTommorow", "Play again tommorow", () => userData.GetTotalLoginDays() >= 2, "Default");
        // Needs at least 2 total login days and is re-checked only when the StateManager Init
        // state ends.
        achievements.Add(aLogin);
        SetAC("loginTommorow", aLogin);

        //達成条件の監視開始
        StateManager.Init.OnEnd.Subscribe(_ => aLogin.TryAchieving());

        //解除条件の割合
        aLogin.RegisterRatioFunc(() => (userData.GetTotalLoginDays() - 1) / (1f));
        // Progress counts the days after the first: 1 login day gives 0 and "0/1", and 2 days give
        // 1 and "1/1".
        aLogin.RegisterRatioTextFunc(() => $"{(userData.GetTotalLoginDays() - 1)}/1");
        // Each achievement in this method gets this same listener, which opens ActivePopup's popup
        // for the achievement that was reached.
        aLogin.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //アチーブメント：7連続ログイン
        var aLoginC7 = achievementManager.MakeNewAchievement("loginContinue7", "Play 7 consecutive days", () => userData.GetContinuousLoginDays() >= 7, "Default");
        achievements.Add(aLoginC7);
        SetAC("loginContinue7", aLoginC7);

        //達成条件の監視開始
        StateManager.Init.OnEnd.Subscribe(_ => aLoginC7.TryAchieving());

        //解除条件の割合
        aLoginC7.RegisterRatioFunc(() => userData.GetContinuousLoginDays() / (7f));
        // Progress is consecutive days over 7, so 3 days show "3/7" with a ratio of about 0.43. It
        // is checked together with the login achievement when Init ends.
        aLoginC7.RegisterRatioTextFunc(() => $"{userData.GetContinuousLoginDays()}/7");
        aLoginC7.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //アチーブメント：プレイヤーの順位が1位
        var aChamp = achievementManager.MakeNewAchievement("champion", "Get the first place", () => score.playerOrder == 1, "Default");
        // playerOrder 1 is first place; the check runs two frames after the Success state starts,
        // using UniRx DelayFrame.
        achievements.Add(aChamp);
        SetAC("champion", aChamp);

        //達成条件の監視開始
        StateManager.Success.OnStart.DelayFrame(2).Subscribe(_ => aChamp.TryAchieving());

        //解除条件の割合
        aChamp.RegisterRatioFunc(() => score.BestOrder == 0 ? 0f : 1f / score.BestOrder);
        // Progress is 1 / BestOrder, so a best order of 4 gives 0.25; a BestOrder of 0 gives 0
        // instead of a division.
        aChamp.RegisterRatioTextFunc(() => $"Best {score.BestOrder}");
        aChamp.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //アチーブメント：トータルで順位が1位を50回
        var aChampx50 = achievementManager.MakeNewAchievement("champTotal50", "Get the first place 50 times", () => score.TopCount >= 50, "Default");
        // Re-checked whenever ScoreManager reports a new TopCount; 20 first places show "20 / 50"
        // with a ratio of 0.4.
        achievements.Add(aChampx50);
        SetAC("champTotal50", aChampx50);

        //達成条件の監視開始
        score.OnUpdateTopCount.Subscribe(_ => aChampx50.TryAchieving());

        //解除条件の割合
        aChampx50.RegisterRatioFunc(() => score.TopCount / (50f));
        aChampx50.RegisterRatioTextFunc(() => $"{score.TopCount} / 50");
        aChampx50.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //アチーブメント：プレイヤー体積の2倍の雪玉を作る
        var aSnowballx2 = achievementManager.MakeNewAchievement("x2Snowball", "Make a snowball 2 times bigger than yourself", () => score.MaxSnowballSizeRate >= 2.0f, "Default");
        // Checked on every OnUpdateMaxSnowballSizeRate; the handler ignores the pushed value and
        // the condition reads the property.
        achievements.Add(aSnowballx2);
        SetAC("x2Snowball", aSnowballx2);

        //達成条件の監視開始
        score.OnUpdateMaxSnowballSizeRate.Subscribe(size =>
        {
            aSnowballx2.TryAchieving();
        });

        //解除条件の割合
        aSnowballx2.RegisterRatioFunc(() => score.MaxSnowballSizeRate / (2.0f));
        // The text truncates to one decimal: a rate of 2.37 becomes Floor(23.7) * 0.1 and is shown
        // as "Best 2.3".
        aSnowballx2.RegisterRatioTextFunc(() => $"Best {Mathf.Floor(score.MaxSnowballSizeRate * 10) * 0.1f:0.0}");
        aSnowballx2.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //アチーブメント：プレイヤー体積の4倍の雪玉を作る
        var aSnowballx4 = achievementManager.MakeNewAchievement("x4Snowball", "Make a snowball 4 times bigger than yourself", () => score.MaxSnowballSizeRate >= 4.0f, "Default");
        // Subscribes separately to the same event as the x2 achievement, so one size update checks
        // both.
        achievements.Add(aSnowballx4);
        SetAC("x4Snowball", aSnowballx4);

        //達成条件の監視開始
        score.OnUpdateMaxSnowballSizeRate.Subscribe(size =>
        {
            aSnowballx4.TryAchieving();
        });

        //解除条件の割合
        aSnowballx4.RegisterRatioFunc(() => score.MaxSnowballSizeRate / (4.0f));
        // The ratio reaches 1 at a rate of 4.0, and a rate of 3.0 gives 0.75.
        aSnowballx4.RegisterRatioTextFunc(() => $"Best {Mathf.Floor(score.MaxSnowballSizeRate * 10) * 0.1f:0.0}");
        aSnowballx4.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //アチーブメント：1ラウンドで4人以上倒す
        var aKill4in1 = achievementManager.MakeNewAchievement("Kill4In1Game", "Beat more than 4 players in one round", () => score.KillPerOneGame >= 4, "Default");
        // Reached at 4 or more kills in the current round; 3 kills show "3/4" with a ratio of
        // 0.75.
        achievements.Add(aKill4in1);
        SetAC("Kill4In1Game", aKill4in1);

        //達成条件の監視開始
        score.OnUpdateKillPerOneGame.Subscribe(count =>
        {
            aKill4in1.TryAchieving();
        });

        //解除条件の割合
        aKill4in1.RegisterRatioFunc(() => score.KillPerOneGame / (4f));
        aKill4in1.RegisterRatioTextFunc(() => $"{score.KillPerOneGame}/4");
        aKill4in1.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //アチーブメント：1ラウンドで6人以上倒す
        var aKill6in1 = achievementManager.MakeNewAchievement("Kill6In1Game", "Beat more than 6 players in one round", () => score.KillPerOneGame >= 6, "Default");
        // Shares the KeyPerOneGame update event with the 4-kill achievement but needs 6 kills or
        // more.
        achievements.Add(aKill6in1);
        SetAC("Kill6In1Game", aKill6in1);

        //達成条件の監視開始
        score.OnUpdateKillPerOneGame.Subscribe(count =>
        {
            aKill6in1.TryAchieving();
        });

        //解除条件の割合
        aKill6in1.RegisterRatioFunc(() => score.KillPerOneGame / (6f));
        aKill6in1.RegisterRatioTextFunc(() => $"{score.KillPerOneGame}/6");
        aKill6in1.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //アチーブメント：プレイヤートータルキル数100
        var aKillTotal100 = achievementManager.MakeNewAchievement("KillTotal100", "Kill 100 players in total.", () => score.TotalKillCount >= 100, "Default");
        // Counts kills across all rounds; 25 kills give "25/100" with a ratio of 0.25.
        achievements.Add(aKillTotal100);
        SetAC("KillTotal100", aKillTotal100);

        //達成条件の監視開始
        score.OnUpdateTotalKill.Subscribe(count =>
        {
            aKillTotal100.TryAchieving();
        });

        //解除条件の割合
        aKillTotal100.RegisterRatioFunc(() => score.TotalKillCount / (100f));
        aKillTotal100.RegisterRatioTextFunc(() => $"{score.TotalKillCount}/100");
        aKillTotal100.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //ランクアチーブメント：ランクが規定値まで
        var aRank1 = achievementManager.MakeNewAchievement("Rank1Silver", "Achieve silver rank.", () => score.Rank >= 3, "Default");
        // The six rank achievements share OnUpdateRank and differ only in threshold, from 3 to 18
        // in steps of 3.
        achievements.Add(aRank1);
        SetAC("Rank1Silver", aRank1);

        //達成条件の監視開始
        score.OnUpdateRank.Subscribe(rank =>
        {
            aRank1.TryAchieving();
        });

        //解除条件の割合
        aRank1.RegisterRatioFunc(() => score.Rank / (3f));
        // A rank of 2 shows "2/3" with a ratio of about 0.67.
        aRank1.RegisterRatioTextFunc(() => $"{score.Rank}/3");
        aRank1.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //ランクアチーブメント：ランクが規定値まで
        var aRank2 = achievementManager.MakeNewAchievement("Rank2Gold", "Achieve gold rank.", () => score.Rank >= 6, "Default");
        achievements.Add(aRank2);
        SetAC("Rank2Gold", aRank2);

        //達成条件の監視開始
        score.OnUpdateRank.Subscribe(rank =>
        {
            aRank2.TryAchieving();
        });

        //解除条件の割合
        aRank2.RegisterRatioFunc(() => score.Rank / (6f));
        // A rank of 3 gives 3/6, a ratio of 0.5 toward this one.
        aRank2.RegisterRatioTextFunc(() => $"{score.Rank}/6");
        aRank2.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //ランクアチーブメント：ランクが規定値まで
        var aRank3 = achievementManager.MakeNewAchievement("Rank3Diamond", "Achieve diamond rank.", () => score.Rank >= 9, "Default");
        achievements.Add(aRank3);
        SetAC("Rank3Diamond", aRank3);

        //達成条件の監視開始
        score.OnUpdateRank.Subscribe(rank =>
        {
            aRank3.TryAchieving();
        });

        //解除条件の割合
        aRank3.RegisterRatioFunc(() => score.Rank / (9f));
        // A rank of 6 gives 6/9, about 0.67.
        aRank3.RegisterRatioTextFunc(() => $"{score.Rank}/9");
        aRank3.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //ランクアチーブメント：ランクが規定値まで
        var aRank4 = achievementManager.MakeNewAchievement("Rank4Expert", "Achieve expert rank.", () => score.Rank >= 12, "Default");
        achievements.Add(aRank4);
        SetAC("Rank4Expert", aRank4);

        //達成条件の監視開始
        score.OnUpdateRank.Subscribe(rank =>
        {
            aRank4.TryAchieving();
        });

        //解除条件の割合
        aRank4.RegisterRatioFunc(() => score.Rank / (12f));
        // A rank of 9 gives 9/12, a ratio of 0.75.
        aRank4.RegisterRatioTextFunc(() => $"{score.Rank}/12");
        aRank4.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //ランクアチーブメント：ランクが規定値まで
        var aRank5 = achievementManager.MakeNewAchievement("Rank5Master", "Achieve master rank.", () => score.Rank >= 15, "Default");
        achievements.Add(aRank5);
        SetAC("Rank5Master", aRank5);

        //達成条件の監視開始
        score.OnUpdateRank.Subscribe(rank =>
        {
            aRank5.TryAchieving();
        });

        //解除条件の割合
        aRank5.RegisterRatioFunc(() => score.Rank / (15f));
        // A rank of 12 gives 12/15, a ratio of 0.8.
        aRank5.RegisterRatioTextFunc(() => $"{score.Rank}/15");
        aRank5.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));


        //ランクアチーブメント：ランクが規定値まで
        var aRank6 = achievementManager.MakeNewAchievement("Rank6Legend", "Achieve legend rank.", () => score.Rank >= 18, "Default");
        achievements.Add(aRank6);
        SetAC("Rank6Legend", aRank6);

        //達成条件の監視開始
        score.OnUpdateRank.Subscribe(rank =>
        {
            aRank6.TryAchieving();
        });

        //解除条件の割合
        aRank6.RegisterRatioFunc(() => score.Rank / (18f));
        // This is the highest rank threshold; rank 18 gives a ratio of exactly 1.
        aRank6.RegisterRatioTextFunc(() => $"{score.Rank}/18");
        aRank6.AddListenerOnAchieved(a => ActivePopup.Instance.OpenAchievePopup(a));

    }

}
