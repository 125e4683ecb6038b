// Losing, the result and what it saves, the rewards, rank-up, achievements, lighting and
// the camera, played through the example; then the rules they rest on (experience, placing bonus,
// rank thresholds). A match's course depends on chance, so each test asserts what holds for every
// outcome the code allows.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HyperCasual.Storages;
using UnityEngine;
using Xunit;

namespace Snowball.Tests.GameTests
{
    public class ResultAndRewardTests
    {
        /// <summary>From Title: a match in which the player runs straight on until it drops out (or wins), then Result.</summary>
        const string Match = "seed 29; click StartButton; wait 7; drag 0 100 1; wait 20; release";

        /// <summary>Cumulative experience that each rank needs: 10, 10+50, +80, +120, +170.</summary>
        static readonly int[] Thresholds = { 10, 60, 140, 260, 430 };

        static int RankOf(int exp) => Thresholds.Count(t => exp >= t);

        /// <summary>10, plus 10 per kill, plus the placing bonus: 100, 50, 30, 20, 15, 10, 5, 3 for 1st to 8th, then 1.</summary>
        static int ExpFor(int order, int kills) => 10 + 10 * kills + (order < 9 ? new[] { 0, 100, 50, 30, 20, 15, 10, 5, 3 }[order] : 1);

        /// <summary>Each "show" block of the output, starting at its "state:" line.</summary>
        static string[] Shows(string output) => output.Split("\nstate: ").Skip(1).Select(s => "state: " + s).ToArray();

        /// <summary>The text shown as "NAME: text" (the last one), or null.</summary>
        static string Val(string show, string name) =>
            show.Split('\n').LastOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);

        static int Int(string text) => int.Parse(Regex.Match(text, @"-?\d+").Value);

        static Vector3 Vec(string text)
        {
            var m = Regex.Match(text, @"\((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)");
            return new Vector3(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value), float.Parse(m.Groups[3].Value));
        }

        /// <summary>A player's line in a show: position and scale.</summary>
        static (Vector3 pos, float scale, bool dead)? Player(string show, string name)
        {
            var m = Regex.Match(show, $@"player {Regex.Escape(name)}: position (\(.*?\)) scale ([\d.]+) lives \d+ dead (\w+)");
            return m.Success ? (Vec(m.Groups[1].Value), float.Parse(m.Groups[2].Value), m.Groups[3].Value == "True") : null;
        }

        static string Repeat(string step, int times) => string.Join("; ", Enumerable.Repeat(step, times));

        /// <summary>The placing, kills and experience the first Result show holds, checked against the rules and the log.</summary>
        static (int order, int kills, int exp) CheckResult(string output, int expBefore)
        {
            var show = Shows(output).First(s => s.StartsWith("state: Result"));
            var order = Int(Val(show, "OrderHeaderText"));
            Assert.Equal(order switch { 1 => "1st", 2 => "2nd", 3 => "3rd", _ => order + "th" }, Val(show, "OrderHeaderText"));
            var kills = Int(Val(show, "KillCount"));
            var exp = ExpFor(order, kills);
            Assert.Equal($"kill : {kills}", Val(show, "KillCount"));
            Assert.Equal($"+{exp}", Val(show, "ExpText"));
            Assert.Contains($"add exp : {expBefore} -({exp})> {expBefore + exp}", output);
            return (order, kills, exp);
        }

        [Fact]
        public void Lose_LosePlayerThenResultOneSecondLater_KilledByAnEnemyOrNoOne()
        {
            var output = Game.Play("wait 1; type NameField Me; seed 29; click StartButton; wait 7; " + Repeat("wait 0.1; show", 700));
            var states = Regex.Matches(output, "^state (\\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "Title", "Matching", "CountDown", "Game", "LosePlayer", "Result" }, states);
            var shows = Shows(output);
            Assert.InRange(shows.Count(s => s.StartsWith("state: LosePlayer")), 9, 11);
            var enemies = Regex.Matches(shows.First(), "^NameTag: (.+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).Where(n => n != "Me");
            // Standing still, the player is nearly always knocked off; it may also fall with no one to credit.
            var killer = Val(shows.Last(), "KillerName");
            Assert.True(killer == "" || killer.StartsWith("killed by ") && enemies.Contains(killer.Substring(10)), killer);
        }

        [Fact]
        public void Result_PlacingExpAndSavedTotals_FollowTheRules()
        {
            var data = Game.NewData();
            var output = Game.Play($"wait 1; {Match}; show; click ContinueButton; wait 1; show", data);
            var (order, kills, exp) = CheckResult(output, 0);
            var won = output.Contains("state Success");
            // Placing: 1st on a win, else one behind the players still in when the player dropped out.
            var dropped = output.Substring(0, Math.Max(0, output.IndexOf("state LosePlayer"))).Split('\n').Count(l => l == "Dead");
            Assert.Equal(won ? 1 : 11 - dropped, order);
            Assert.True(won || Val(Shows(output).Last(s => s.StartsWith("state: Result")), "KillerName") != null);
            Assert.Contains("state Back\nstate Title", output);
            Assert.StartsWith("state: Title", Shows(output).Last());

            // A restart shows the saved experience and rank, best placing, first places and kills.
            var again = Shows(Game.Play("wait 1; show; click SkinButton; wait 1; " + Repeat("swipe SkinScroll -300", 3) + "; wait 1; show; swipe SkinScroll -300; wait 1; show; "
                + Repeat("swipe SkinScroll -300", 5) + "; wait 1; show", data));
            var rank = RankOf(exp);
            Assert.Equal($"[Rank{rank}]", Val(again[0], "RankIcon"));
            Assert.Equal(exp - Thresholds[rank - 1], Int(Val(again[0], "NowExp")));
            Assert.Equal(Thresholds[rank] - Thresholds[rank - 1], Int(Val(again[0], "RequireExp")));
            Assert.Equal(won ? null : $"Best {order}", Val(again[1], "AchievementRatio"));
            Assert.Equal(won ? null : $"fill {1f / order:0.00}", Val(again[1], "AchievementBar"));
            Assert.Equal($"{(won ? 1 : 0)} / 50", Val(again[2], "AchievementRatio"));
            // A ball thrown in the match may still knock an enemy off during Result: that kill counts too.
            Assert.InRange(Int(Val(again[3], "AchievementRatio")), kills, 9);
        }

        [Fact]
        public void DoubleExp_ShowsTwiceAndAddsTheExtraThroughTheAd()
        {
            var data = Game.NewData();
            // Pressed once the stars have landed on the rank gauge, which then climbs to the doubled experience.
            var output = Game.Play($"wait 1; {Match}; show; wait 3; click DoubleExpButton; show; wait 8; show; click ContinueButton; wait 1", data);
            var (_, _, exp) = CheckResult(output, 0);
            Assert.Contains("Ad: rewarded video shown", output);
            Assert.Equal($"+{2 * exp}exp", Val(Shows(output)[^2], "ExpText"));
            GaugeShows(Shows(output).Last(), 2 * exp);
            Assert.Contains($"add exp : {exp} -({exp})> {2 * exp}", output);
            Assert.Equal($"[Rank{RankOf(2 * exp)}]", Val(Shows(Game.Play("wait 1; show", data))[0], "RankIcon"));

            // Pressed as Result starts, before the stars land: the press's fill and the star's overlap, and the gauge
            // stops at the doubled experience on Result and on the next Title.
            using var game = new Game.Session();
            var early = game.Send("wait 1; seed 29; click StartButton; wait 7; drag 0 100 1");
            for (int i = 0; i < 300 && !early.Contains("state Result"); i++) early += game.Send("wait 0.1");
            early += game.Send("click DoubleExpButton; wait 12; release; show; click ContinueButton; wait 1; show");
            var first = Int(Regex.Match(early, @"add exp : 0 -\((\d+)\)").Groups[1].Value);
            Assert.All(Shows(early), show => GaugeShows(show, 2 * first));

            void GaugeShows(string show, int total)
            {
                var rank = RankOf(total);
                Assert.Equal($"[Rank{rank}]", Val(show, "RankIcon"));
                Assert.InRange(Int(Val(show, "NowExp")), total - Thresholds[rank - 1], total - Thresholds[rank - 1] + 1);
            }
        }

        /// <summary>A seed whose first Random.value falls in (low, high].</summary>
        static int SeedFor(float low, float high)
        {
            for (int n = 1; ; n++)
            {
                UnityEngine.Random.InitState(n);
                var v = UnityEngine.Random.value;
                if (v > low && v <= high) return n;
            }
        }

        [Fact]
        public void Roulette_LandsByProbability_RunsTheReward_RespinsAndEnds()
        {
            // Rewards: an extra life (0.4), experience x2 (0.4), x3 (0.2); the draw is the spin's first Random.value.
            int life = SeedFor(-1, 0.4f), x2 = SeedFor(0.4f, 0.8f), x3 = SeedFor(0.8f, 1);
            var output = Game.Play($"wait 1; {Match}; show; wait 1; click RouletteButton; wait 1; seed {life}; click SpinButton; wait 11; show; "
                + $"seed {x2}; click ReSpinButton; wait 11; show; seed {x3}; click ReSpinButton; wait 12; show; click EndButton; wait 1; show");
            var (_, _, exp) = CheckResult(output, 0);
            Assert.Contains("state RouletteUI", output);
            var shows = Shows(output).Where(s => s.StartsWith("state: RouletteUI")).ToArray();
            Assert.Equal(new[] { "+1 LIFE", "x2 EXP", "x3 EXP" }, shows.Select(s => Val(s, "RewardName")));
            Assert.Contains("roulette add life : 1", output);
            Assert.Contains($"add exp : {exp} -({exp})> {2 * exp}", output);
            Assert.Contains($"add exp : {2 * exp} -({2 * exp})> {4 * exp}", output);
            Assert.Equal(3, Regex.Matches(output, "Ad: rewarded video shown").Count);
            Assert.Contains("state Back\nstate Title", output);
            Assert.Equal("+1 LIFE", Val(Shows(output).Last(), "ExtraLife"));
        }

        [Fact]
        public void ExtraLifeOnTitle_OneLifeThroughTheAd_OncePerVisit()
        {
            var output = Game.Play("wait 1; show; click LifeRewardButton; show; click LifeRewardButton; type NameField Me; click StartButton; wait 5; show");
            var shows = Shows(output);
            Assert.Equal("FREE LIFE", Val(shows[0], "LifeRewardButtonLabel"));
            Assert.Null(Val(shows[0], "ExtraLife"));
            Assert.Equal("+1 LIFE", Val(shows[1], "ExtraLife"));
            Assert.Null(Val(shows[1], "LifeRewardButtonLabel"));
            Assert.Single(Regex.Matches(output, "Ad: rewarded video shown"));
            Assert.Contains("no active object LifeRewardButton", output);
            Assert.Matches("player Me: .* lives 1 dead False", shows[2]);
        }

        [Fact]
        public void RankUp_PopupClimbsToTheNewRank_CloseShrinksItAway()
        {
            var output = Game.Play($"wait 1; {Match}; show; click DoubleExpButton; wait 3; click ContinueButton; " + Repeat("wait 0.1; show", 40)
                + "; click RankUpCloseButton; wait 1; show");
            var (_, _, exp) = CheckResult(output, 0);
            var rank = RankOf(2 * exp);
            var icons = Shows(output).Where(s => s.StartsWith("state: Title")).Select(s => Val(s, "RankUpIcon")).ToArray();
            Assert.Equal("[Rank0]", icons[0]);
            Assert.Equal($"[Rank{rank}]", icons[^2]);
            Assert.Equal(Enumerable.Range(0, rank + 1).Select(r => $"[Rank{r}]"), icons.SkipLast(1).Distinct());
            Assert.Null(icons[^1]);
        }

        [Fact]
        public void Achievements_RankAchievementUnlocksItsSkin_PopsUp_AndIsSaved()
        {
            // With 130 experience saved (rank 2), a match with double experience (at least 2 × 11) passes 140: rank 3,
            // "Achieve silver rank." (skin page 10).
            var data = Game.NewData();
            Game.Store(data, "DefaultKVS").Set("Exp", 130);
            Game.Store(data, "DefaultKVS").Set("Rank", 2);
            var skinPage10 = "click SkinButton; wait 1; " + Repeat("swipe SkinScroll -300", 10) + "; wait 1; show; swipe SkinScroll -300; wait 1; show";
            var before = Shows(Game.Play("wait 1; " + skinPage10, data));
            Assert.Equal("Achieve silver rank.", Val(before[0], "AchievementDescription"));
            Assert.Equal("2/3", Val(before[0], "AchievementRatio"));

            var round = "seed 29; click StartButton; wait 7; drag 0 100 1; " + Repeat("wait 0.25; show", 80) + "; release; click DoubleExpButton; show; wait 3; click ContinueButton; wait 1";
            var output = Game.Play($"wait 1; {round}; {skinPage10}", data);
            int total = 130;
            foreach (Match m in Regex.Matches(output, @"add exp : (\d+) -\((\d+)\)> (\d+)"))
            {
                Assert.Equal(total, int.Parse(m.Groups[1].Value));
                total += int.Parse(m.Groups[2].Value);
            }
            var rank = RankOf(total);
            Assert.True(rank >= 3);
            // Each achievement pops up once: at most x2Snowball, x4Snowball, Rank1Silver and champion can be reached here.
            var popups = Shows(output).Select(s => s.Contains("AchievedText: NEW SKIN!")).ToArray();
            Assert.InRange(popups.Where((p, i) => p && (i == 0 || !popups[i - 1])).Count(), 1, 4);
            var after = Shows(output).TakeLast(2).ToArray();
            Assert.Null(Val(after[0], "AchievementDescription"));
            Assert.Equal("SELECT", Val(after[0], "SelectButtonLabel"));
            Assert.Equal($"{rank}/6", Val(after[1], "AchievementRatio"));

            var restart = Shows(Game.Play("wait 1; " + skinPage10, data));
            Assert.Equal("SELECT", Val(restart[0], "SelectButtonLabel"));
            Assert.Equal($"{rank}/6", Val(restart[1], "AchievementRatio"));
        }

        [Fact]
        public void Lighting_MovesOnEverySecondRound_DayEveningNightDay()
        {
            var round = $"{Match}; click ContinueButton; wait 1; show";
            var output = Game.Play("wait 1; show; " + Repeat(round, 6));
            var lights = Shows(output).Where(s => s.StartsWith("state: Title")).Select(s => Regex.Match(s, @"light (\(.*\))").Groups[1].Value).ToArray();
            string day = "(1.00, 1.00, 1.00)", evening = "(1.00, 0.60, 0.30)", night = "(0.30, 0.30, 0.60)";
            Assert.Equal(new[] { day, day, evening, evening, night, night, day }, lights);
        }

        [Fact]
        public void Camera_TitlePose_FollowRigInGame_KillerAtResult()
        {
            var output = Game.Play("wait 1; show; seed 29; click StartButton; wait 7; " + Repeat("wait 0.5; show", 140));
            var shows = Shows(output);
            Assert.Matches(@"camera \(0\.00, 2\.00, 44\.00\) fov 40", shows[0]);
            // The rig keeps the game pose's direction (0, 18, -14) from the followed player, half of it
            // fixed and half growing with its scale.
            void Follows(string show, string name)
            {
                var p = Player(show, name).Value;
                var offset = Vec(Regex.Match(show, @"camera (\(.*?\))").Value) - p.pos;
                var expected = new Vector3(0, 9, -7) * (1 + 0.5f * p.scale);
                Assert.True((offset - expected).magnitude < 0.05f, $"{name}: {offset} for {expected}");
                Assert.Contains("fov 60", show);
            }
            Follows(shows[1], "");
            // ResultUI fills in a frame after Result starts.
            var result = shows.First(s => s.StartsWith("state: Result") && s.Contains("ExpText: "));
            var killer = Val(result, "KillerName");
            // A killer whose name another enemy shares can't be told apart.
            if (!string.IsNullOrEmpty(killer) && Regex.Matches(result, $"player {Regex.Escape(killer.Substring(10))}: ").Count == 1
                && Player(result, killer.Substring(10)) is { dead: false }) Follows(result, killer.Substring(10));
        }

        [Fact]
        public void SavedDataReset_DeleteDataAndDeleteSettingClearTheirStores()
        {
            // Nothing in the game calls them (the inspector's context menu does), so they are called here.
            var score = KeyValueStore.Get("DefaultKVS");
            score.Set("Exp", 70);
            score.Set("PlayerName", "Yuki");
            KeyValueStore.Get("SnowballSetting").Set("Rank", 2);
            var go = new GameObject("SavedDataReset");
            go.SetActive(false);
            go.AddComponent<ScoreManager>().DeleteData();
            var reloaded = new KeyValueStoreRepository(ObjectStorage.Default);
            Assert.False(reloaded.Get("DefaultKVS").HasKey("Exp"));
            Assert.False(reloaded.Get("DefaultKVS").HasKey("PlayerName"));
            Assert.True(new KeyValueStoreRepository(ObjectStorage.Default).Get("SnowballSetting").HasKey("Rank"));
            go.AddComponent<SettingManager>().DeleteSetting();
            Assert.False(new KeyValueStoreRepository(ObjectStorage.Default).Get("SnowballSetting").HasKey("Rank"));
        }
    }
}
