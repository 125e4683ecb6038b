// The title, name, settings, skins, matching, countdown and match played through the example,
// then the refused state transitions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Snowball.Tests.GameTests
{
    public class TitleAndMatchTests
    {
        /// <summary>The output cut into show blocks, each starting at its "state: NAME" line.</summary>
        static List<string[]> Blocks(string output)
        {
            var blocks = new List<string[]>();
            var lines = output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            for (int i = 0; i < lines.Count; i++)
                if (lines[i].StartsWith("state: "))
                {
                    int end = lines.FindIndex(i + 1, l => l.StartsWith("state: "));
                    blocks.Add(lines.Skip(i).Take((end < 0 ? lines.Count : end) - i).ToArray());
                }
            return blocks;
        }

        static string State(string[] block) => block[0].Substring(7);
        static string[] States(string output) => output.Split('\n').Where(l => Regex.IsMatch(l, "^state [A-Z]")).Select(l => l.Trim().Substring(6)).ToArray();
        static string Value(string[] block, string name) => block.FirstOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);

        /// <summary>A player line: x, y, z, scale, lives, dead.</summary>
        static (float x, float y, float z, float scale, int lives, bool dead) Player(string[] block, string name)
        {
            var m = Regex.Match(block.First(l => l.StartsWith("player " + name + ": ")),
                @"\(([-\d.]+), ([-\d.]+), ([-\d.]+)\) scale ([\d.]+) lives (\d+) dead (\w+)");
            float F(int i) => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
            return (F(1), F(2), F(3), F(4), int.Parse(m.Groups[5].Value), m.Groups[6].Value == "True");
        }

        /// <summary>Commands, then n shows a step apart.</summary>
        static string Timeline(string commands, int n, float step = 0.1f) =>
            commands + string.Concat(Enumerable.Repeat($"; wait {step.ToString(CultureInfo.InvariantCulture)}; show", n));

        // With seed 29 the matching reveals take 3.6 s, so Game starts 5.6 s after the click.
        const string ToGame = "wait 0.1; seed 29; click StartButton; wait 5.7";
        // Runs straight off the field; without a life the match ends by LosePlayer, Result 1 s later.
        const string RunOff = "drag 0 300 3; release; wait 20";

        static readonly string[] GaugeNames = { "RankIcon", "NowExp", "RequireExp" };

        [Fact]
        public void TitleTwoFramesAfterLoad_ShowsSavedNameRankAndExperience()
        {
            var data = Game.NewData();
            var first = Blocks(Game.Play("wait 0.034; show; wait 0.017; show; type NameField Ann; " + ToGame + "; " + RunOff + "; show", data));
            Assert.Equal(new[] { "", "Title", "Result" }, first.Select(State));
            var again = Blocks(Game.Play("wait 0.1; show", data))[0];
            Assert.Equal("Title", State(again));
            Assert.Equal("Ann", Value(again, "NameField"));
            Assert.Equal(GaugeNames.Select(n => Value(first[2], n)), GaugeNames.Select(n => Value(again, n)));
            Assert.NotEqual(("[Rank0]", "0"), (Value(again, "RankIcon"), Value(again, "NowExp")));
        }

        [Fact]
        public void TypedName_IsSavedUsedInMatchAndShownOnNextStart()
        {
            var data = Game.NewData();
            var match = Blocks(Game.Play("wait 0.1; type NameField Tester; " + ToGame + "; show", data))[0];
            Assert.Contains("NameTag: Tester", match);
            var again = Blocks(Game.Play("wait 0.1; show", data))[0];
            Assert.Equal("Tester", Value(again, "NameField"));
            Assert.Contains(again, l => l.StartsWith("player Tester: "));
        }

        [Fact]
        public void Settings_ToggleVibrationAndQuality_BackToTitle_KeptOnRestart()
        {
            var data = Game.NewData();
            var output = Game.Play("wait 0.1; click SettingButton; wait 0.1; show; click VibrationButton; click QualityHigh; wait 0.1; show; click SettingBackButton; wait 0.1; show", data);
            var b = Blocks(output);
            Assert.Equal(new[] { "SettingUI", "SettingUI", "Title" }, b.Select(State));
            Assert.Equal(("on", "on"), (Value(b[0], "VibrationButtonOn"), Value(b[0], "QualityLowOn")));
            Assert.Equal(("off", "on", "off"), (Value(b[1], "VibrationButtonOff"), Value(b[1], "QualityHighOn"), Value(b[1], "QualityLowOff")));
            Assert.DoesNotContain(b[2], l => l.StartsWith("Quality") || l.StartsWith("Vibration"));
            var again = Blocks(Game.Play("wait 0.1; click SettingButton; wait 0.1; show", data))[0];
            Assert.Equal(("off", "on"), (Value(again, "VibrationButtonOff"), Value(again, "QualityHighOn")));
        }

        /// <summary>The skin model a player (NAME) or the title preview ("title preview") wears, and its colour.</summary>
        static string Skin(string[] block, string who) => block.First(l => l.StartsWith(who == "title preview" ? who : $"player {who}: ")).Split(" skin ")[1];

        [Fact]
        public void Skins_LockedPageShowsItsAchievement_SelectAppliesAndSavesSkinAndColour_CancelChangesNothing()
        {
            // A saved ball 2.5 times the player's size unlocks x2Snowball (page 5) at the start.
            var data = Game.NewData();
            Game.Store(data, "DefaultKVS").Set("ballSizeRate", 2.5f);
            var b = Blocks(Game.Play("wait 0.1; show; click SkinButton; wait 0.5; show; swipe SkinScroll -300; wait 0.5; show; " + string.Concat(Enumerable.Repeat("swipe SkinScroll -300; ", 4)) +
                "wait 0.5; click ColorButton(Clone) 2; click SelectButton; wait 0.5; show; click SkinButton; wait 0.5; click ColorButton(Clone) 1; click CancelButton; wait 0.5; show", data));
            Assert.Equal(new[] { "Title", "SkinUI", "SkinUI", "Title", "Title" }, b.Select(State));
            Assert.Equal(("NEW", "Model_Default colour (1.00, 1.00, 1.00)"), (Value(b[0], "NewSkinBadge"), Skin(b[0], "")));
            Assert.Equal("SELECT", Value(b[1], "SelectButtonLabel"));
            Assert.Equal(("Play again tommorow", "0/1", null), (Value(b[2], "AchievementDescription"), Value(b[2], "AchievementRatio"), Value(b[2], "SelectButtonLabel")));
            var chosen = "Model_x2Snowball colour (0.20, 0.40, 1.00)";
            Assert.Equal((null, chosen, chosen), (Value(b[3], "NewSkinBadge"), Skin(b[3], ""), Skin(b[3], "title preview")));
            Assert.Equal((chosen, chosen), (Skin(b[4], ""), Skin(b[4], "title preview")));
            var again = Blocks(Game.Play("wait 0.5; show", data))[0];
            Assert.Equal((chosen, chosen), (Skin(again, ""), Skin(again, "title preview")));
        }

        [Fact]
        public void StartMatch_MatchingJoinsEnemies_CountDownPlacesPlayers_GameTwoSecondsLater()
        {
            var b = Blocks(Game.Play(Timeline("wait 0.1; seed 29; click StartButton", 60)));
            var matching = b.Where(x => State(x) == "Matching").ToList();
            var countDown = b.Where(x => State(x) == "CountDown").ToList();
            var game = b.First(x => State(x) == "Game");
            var joined = matching.Select(x => x.Count(l => l.StartsWith("JoinedName(Clone): "))).ToList();
            Assert.Equal(joined.OrderBy(n => n), joined);
            Assert.True(joined.Distinct().Count() >= 3);
            var names = matching.Last().Where(l => l.StartsWith("JoinedName(Clone): ")).Select(l => l.Substring(19)).ToList();
            Assert.Equal(10, names.Count);
            Assert.Equal(" joined", names[0]);
            var enemies = names.Skip(1).Select(n => n.Replace(" joined", "")).ToList();
            // The game's name list holds a few names more than once, so two enemies may share a name.
            Assert.DoesNotContain("", enemies);
            Assert.All(matching.Last().Where(l => l.StartsWith("SlotRankIcon: ")), l => Assert.Matches(@"\[Rank\d\]$", l));
            Assert.InRange(countDown.Count, 19, 21);
            Assert.Equal("Ready", Value(countDown[0], "ReadyText"));
            Assert.Equal((0f, 0f, 0f, 1f), (Player(countDown[0], "").x, Player(countDown[0], "").y, Player(countDown[0], "").z, Player(countDown[0], "").scale));
            Assert.All(enemies, e => Assert.Equal((0f, 1f), (Player(countDown[0], e).y, Player(countDown[0], e).scale)));
            Assert.All(enemies, e => Assert.InRange(Math.Abs(Player(countDown[0], e).x) + Math.Abs(Player(countDown[0], e).z), 4f, 26f));
            Assert.Equal(("Go!", "Kill:0"), (Value(game, "GoText"), Value(game, "KillCounter")));
            Assert.Equal(new[] { "" }.Concat(enemies), game.Where(l => l.StartsWith("NameTag: ")).Select(l => l.Substring(9)));
        }

        [Fact]
        public void Drag_SteersAndGrowsTheBall_ReleaseThrowsItFrom06_NewOneAfter()
        {
            // No size is shown, but a held ball of size s gives each step 0.2 / (0.2 + s) + 1 times the input and no
            // ball 2, so the pace tells the ball. Runs where an enemy came near or hit the player are played again (with 9 enemies most are),
            // and so is a run that fails once or twice, as a ball from afar may knock the player or its held ball.
            int disturbed = 0;
            string T(int n) => string.Concat(Enumerable.Repeat("; wait 0.1; show", n));
            var script = ToGame + "; show; drag 0 100 0.05" + T(12) + "; release; drag 100 0 0.05" + T(3) + "; release; wait 0.5; show; drag 0 -10 0.1; release; wait 0.1; show; drag 0 -100 0.05" + T(6);
            for (int run = 0; run < 60; run++)
            {
                var b = Blocks(Game.Play(script));
                var p = b.Select(x => new Vector2(Player(x, "").x, Player(x, "").z)).ToList();
                if (b.Count != 24 || b.Any(x => Player(x, "").y != 0) || b.Select((x, i) => Regex.Matches(string.Join("\n", x), @"player .+: position \(([-\d.]+), [-\d.]+, ([-\d.]+)\)")
                    .Any(m => Vector2.Distance(p[i], new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture))) < 2.5f)).Any(n => n)) continue;
                float Pace(int i, int j) => Vector2.Distance(p[i], p[j]) / (j - i);
                try
                {
                    Assert.Equal("Game", State(b[0]));
                    Assert.True(p[12].Y > 5 && Math.Abs(p[12].X) < p[12].Y / 4 && p[15].X - p[13].X > 1.5f && p[18].Y - p[23].Y > 2, "steered along the drags");
                    Assert.True(Pace(1, 4) > 1.025f * Pace(9, 12), "the held ball grows with the distance, so the pace falls");
                    Assert.True(Pace(13, 15) > 1.5f * Pace(9, 12), "the release threw the ball");
                    Assert.InRange(Pace(15, 16), 0f, 0.3f);
                    Assert.True(Pace(18, 21) < 0.8f * Pace(13, 15), "a new ball came, and a release below 0.6 kept it");
                    return;
                }
                catch (Xunit.Sdk.XunitException) when (++disturbed < 3) { }
            }
            Assert.Fail("an enemy came near in every run");
        }

        [Fact]
        public void IdlePlayer_IsKnockedOffByAThrow_KillerCreditedAndGrows_PlayersKillsCountedAndPopped()
        {
            // Only a snowball lifts a player; a bump only pushes it aside and credits no one. The credit shows only
            // while the killer lives. Runs that end otherwise are played again.
            bool credited = false;
            for (int run = 0; run < 5 && !credited; run++)
            {
                var b = Blocks(Game.Play(Timeline("wait 0.1; click StartButton; wait 6", 200, 0.25f)));
                int lose = b.FindIndex(x => State(x) == "LosePlayer");
                var killer = Value(b.Last(x => State(x) == "Result"), "KillerName");
                Assert.Equal((0, true), (Player(b[lose], "").lives, Player(b[lose], "").dead));
                Assert.InRange(b.Count(x => State(x) == "LosePlayer"), 3, 5);
                if (!b.Take(lose).Any(x => Player(x, "").y > 1)) Assert.Equal("", killer);
                // With no other drop in the meantime, as any kill of its own would grow it too.
                else if (credited = !string.IsNullOrEmpty(killer) && b[lose - 1].Count(l => l.StartsWith($"player {killer.Substring(10)}: ")) == 1
                    && b.Skip(lose - 1).Take(3).Sum(x => x.Count(l => l == "Dead")) == 1)
                    // Its killer grows by (the player's kills + 1) × 0.5, within the rounding of the two printed scales.
                    Assert.Equal(Player(b[lose - 1], killer.Substring(10)).scale + 0.5f * int.Parse(Value(b[lose - 1], "KillCounter").Substring(5)) + 0.5f, Player(b[lose + 2], killer.Substring(10)).scale, 0.011f);
            }
            Assert.True(credited, "no run where a throw knocked the player off and its killer lived");
            // The player's kills: each raises "Kill:N" by one and pops up "+K" (the victim's kills + 1), and the player grows by K × 0.5.
            // With 99 kills saved, the first one is the 100th and pops KillTotal100 up at once (the ball achievements, which
            // could pop up first, are unlocked at the start by the saved ball size).
            // Each try starts from that save: a kill that no show caught (one that ends the match) would otherwise have
            // unlocked KillTotal100 already. The growth is checked while the counter shows that no other kill came.
            int checkedKills = 0;
            for (int run = 0; run < 12 && checkedKills == 0; run++)
            {
                var data = Game.NewData();
                Game.Store(data, "DefaultKVS").Set("totalKillCount", 99);
                Game.Store(data, "DefaultKVS").Set("ballSizeRate", 4f);
                var g = Blocks(PlayToWin(run, data)).Where(x => x.Any(l => l.StartsWith("player Bot: "))).ToList();
                var firstKill = g.FirstOrDefault(x => Value(x, "KillCounter") == "Kill:1");
                if (firstKill == null) continue;
                Assert.Contains("AchievedText: NEW SKIN!", firstKill);
                int Kills(int i) => int.Parse(Value(g[i], "KillCounter")?.Substring(5) ?? "-1");
                for (int i = 1; i < g.Count; i++)
                {
                    bool shown = Value(g[i], "ScaleUpText") != null;
                    if (Kills(i) < 0 || Kills(i - 1) < 0 || Kills(i) == Kills(i - 1) && !(shown && Value(g[i - 1], "ScaleUpText") == null)) continue;
                    Assert.Equal((Kills(i - 1) + 1, true), (Kills(i), shown));
                    int k = int.Parse(Value(g[i], "ScaleUpText").Substring(1));
                    if (i < 2 || i + 5 >= g.Count || Enumerable.Range(i + 1, 5).Any(j => Kills(j) != Kills(i)) || Player(g[i - 2], "Bot").scale != Player(g[i - 1], "Bot").scale) continue;
                    Assert.Equal(Player(g[i - 1], "Bot").scale + 0.5f * k, Player(g[i + 5], "Bot").scale, 0.011f);
                    checkedKills++;
                }
            }
            Assert.True(checkedKills > 0, "no kill by the player");
        }

        [Fact]
        public void FallWithALife_CarriedBackAboveTheCentre_ThenDiesWithout()
        {
            var b = Blocks(Game.Play(Timeline("wait 0.1; click LifeRewardButton; wait 0.1; show; " + ToGame + "; drag 0 300 0.5; drag 0 0 3; release", 120, 0.25f) + "; drag 0 300 3; release; wait 8; show"));
            Assert.Equal(1, Player(b[0], "").lives);
            var rescued = b.FindIndex(x => Player(x, "").lives == 0);
            Assert.True(rescued > 0, "a life was spent");
            Assert.False(Player(b[rescued], "").dead);
            var above = b.FindIndex(rescued, x => Math.Abs(Player(x, "").x) < 0.1f && Math.Abs(Player(x, "").z) < 0.1f && Player(x, "").y is > 3.3f and <= 4.01f);
            Assert.True(above > 0, "carried back above the centre");
            // Turning kinematic for the rescue stopped the body: half a second on it has fallen from rest (less than 1.3),
            // not on at the speed of its fall.
            Assert.True(Player(b[above + 2], "").y > 2.5f, "fell from rest");
            // Unless the enemies all dropped out first.
            Assert.True(Player(b.Last(), "").dead || b.Any(x => State(x) == "Success"));
        }

        [Fact]
        public void FieldShrinks_NoPlayerStandsBeyondItsEdge()
        {
            // The first field is 30 wide; its scale falls by 1/60 a second of play, down to 0.25.
            var blocks = Blocks(Game.Play(Timeline(ToGame, 100, 0.5f)));
            var standing = new HashSet<string>();
            for (int k = 0; k < blocks.Count; k++)
            {
                float edge = 15 * Math.Max(0.25f, 1 - (0.1f + 0.5f * (k + 1)) / 60);
                foreach (Match m in Regex.Matches(string.Join("\n", blocks[k]), @"player (.*): position \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) scale ([\d.]+) lives \d+ dead False"))
                {
                    float F(int i) => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
                    // Standing: on the field's top in two samples running, so not just passing through it.
                    bool stands = Math.Abs(F(3)) < 0.05f;
                    if (stands && !standing.Add(m.Groups[1].Value))
                        Assert.True(Math.Max(Math.Abs(F(2)), Math.Abs(F(4))) <= edge + 0.5f * F(5) + 0.5f, $"{m.Value} beyond the edge {edge}");
                    if (!stands) standing.Remove(m.Groups[1].Value);
                }
            }
        }

        /// <summary>
        /// Plays one match as "Bot": each tenth of a second it reads the players, circles the nearest enemy (off any
        /// enemy's line, inside the shrinking field) while its ball grows, then turns to where that enemy will be and
        /// releases to throw. Returns all that was printed, with 16 shows a quarter second apart once Success starts,
        /// then what the commands after a win printed. With more than one match, a lost match comes first, and the bot
        /// plays again after each loss up to that many times; each lost Result is left for the roulette while an enemy
        /// falls (when one does within 15 s), so that it drops out after Result.
        /// </summary>
        static string PlayToWin(int seed, string data = null, string afterWin = "", int matches = 1)
        {
            using var game = new Game.Session(data);
            var log = new StringBuilder(game.Send("wait 0.1; type NameField Bot"));
            void ToRoulette(string lost)
            {
                for (int i = 0; i < 150 && !Regex.IsMatch(lost.Substring(lost.LastIndexOf("state: ")), @"^state: Result[\s\S]*RouletteButtonLabel[\s\S]*position \([-\d.]+, -([1-9]|\d\d)[\d.]*, .* dead False"); i++)
                    lost += game.Send("wait 0.1; show");
                log.Append(lost + game.Send("click RouletteButton; wait 1; click SpinButton; wait 13; click EndButton; wait 1"));
            }
            if (matches > 1)
            {
                var lost = game.Send("seed 29; click StartButton");
                for (int i = 0; i < 300 && !lost.Contains("state Game"); i++) lost += game.Send("wait 0.1");
                ToRoulette(lost + game.Send("drag 0 300 3; release; wait 4; show"));
            }
            for (int match = 1; ; match++)
            {
                var start = log.Length;
                log.Append(game.Send($"seed {seed}; click StartButton"));
                for (int i = 0; i < 300 && !log.ToString(start, log.Length - start).Contains("state Game"); i++) log.Append(game.Send("wait 0.1; show"));
                Vector2 dir = default, heading = default;
                var last = new Dictionary<string, Vector2>();
                float t = 0, moved = 1.2f, sinceThrow = 1;
                for (string command = "show"; t < 90; t += 0.1f)
                {
                    var s = game.Send(command);
                    log.Append(s);
                    if (s.Contains("state Success")) { log.Append(game.Send(Timeline("show", 16, 0.25f) + afterWin)); break; }
                    if (!s.Contains("state: Game")) break;
                    var ps = Regex.Matches(s, @"player (.*): position \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) scale ([\d.]+) lives \d+ dead False").Select(m =>
                    {
                        float F(int i) => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
                        return (name: m.Groups[1].Value, p: new Vector2(F(2), F(4)), y: F(3), scale: F(5));
                    }).ToList();
                    var before = last;
                    last = new Dictionary<string, Vector2>();
                    foreach (var p in ps) last[p.name] = p.p;
                    Vector2 Moved((string name, Vector2 p, float y, float scale) o) => o.p - before.GetValueOrDefault(o.name, o.p);
                    var me = ps.First(p => p.name == "Bot");
                    if (Moved(me).Length() > 0.05f) heading = Vector2.Normalize(Moved(me));
                    // The held ball appears 0.5 s after a throw and grows with the distance moved: (size + 0.1)² = 0.01 + 0.4 × distance.
                    if ((sinceThrow += 0.1f) > 0.7f) moved += Moved(me).Length() * ((me.scale - 1) * 0.5f + 1);
                    float size = MathF.Sqrt(0.01f + 0.4f * moved) - 0.1f;
                    var enemies = ps.Where(p => p.name != "Bot" && Math.Abs(p.y) < 0.3f).OrderBy(p => Vector2.Distance(p.p, me.p)).ToList();
                    var e = enemies.FirstOrDefault();
                    // Where the enemy will be when a ball (14 a second) reaches it; the centre when none stands.
                    var lead = e.name == null ? Vector2.Zero : e.p + Moved(e) * Vector2.Distance(e.p, me.p) / 1.4f;
                    float d = Vector2.Distance(lead, me.p), half = 15 * Math.Max(0.25f, 1 - t / 60);
                    var u = (lead - me.p) / Math.Max(d, 0.01f);
                    if (e.name != null && size >= 2.5f && d < 9 && Vector2.Dot(heading, u) > 0.97f)
                    {
                        command = "release; wait 0.083; show";
                        (dir, moved, sinceThrow) = (Vector2.Zero, 0, 0);
                        continue;
                    }
                    var side = new Vector2(-u.Y, u.X);
                    if (Vector2.Dot(side, -me.p) < 0) side = -side;
                    var want = e.name == null ? u * Math.Min(d / 3, 1) : size >= 2.5f ? u : side + u * (d - 6) / 3;
                    foreach (var o in enemies.Where(o => Vector2.Distance(o.p, me.p) < 10 && Moved(o).Length() > 0.01f))
                    {
                        // Out of the line an enemy walks (and would throw) along.
                        var h = Vector2.Normalize(Moved(o));
                        if (Vector2.Dot(h, Vector2.Normalize(me.p - o.p)) > 0.8f) want += Vector2.Normalize(me.p - o.p - h * Vector2.Dot(me.p - o.p, h)) * 4;
                    }
                    foreach (var o in enemies.Where(o => Vector2.Distance(o.p, me.p) < 4)) want += Vector2.Normalize(me.p - o.p) * 2;
                    // Standing right on an enemy's line or spot leaves no way out of it: sidestep instead.
                    if (!float.IsFinite(want.X + want.Y)) want = side;
                    if (Math.Abs(me.p.X) > half - 2.5f) want.X -= Math.Sign(me.p.X) * 3;
                    if (Math.Abs(me.p.Y) > half - 2.5f) want.Y -= Math.Sign(me.p.Y) * 3;
                    // The body moves along the drag direction with its x squared: undo that, at a length up to 0.95.
                    float n = Math.Min(want.Length(), 0.95f), r = Math.Abs(want.X) / Math.Max(Math.Abs(want.Y), 1e-4f), b = (MathF.Sqrt(r * r + 4 * n * n) - r) / 2;
                    var to = new Vector2(Math.Sign(want.X) * MathF.Sqrt(Math.Max(0, n * n - b * b)), Math.Sign(want.Y) * b);
                    command = FormattableString.Invariant($"drag {(to.X - dir.X) * 100:0.##} {(to.Y - dir.Y) * 100:0.##} 0.034; wait 0.05; show");
                    dir = to;
                }
                if (match == matches || log.ToString(start, log.Length - start).Contains("state Success")) break;
                ToRoulette(game.Send("release; wait 1.5; show"));
            }
            return log.ToString();
        }

        [Fact]
        public void Win_SuccessThenResultThreeSecondsLaterAsFirst()
        {
            // The bot wins about a third of its matches on the first field and fewer on the second, which every other match
            // uses: 8 sessions of up to 6 matches all lose less often than 1 in 100000.
            var output = "";
            // Saved rank 2; then double experience and the skin page of champTotal50 after the win: first place counts once a match.
            var data = Game.NewData();
            Game.Store(data, "DefaultKVS").Set("Exp", 70);
            Game.Store(data, "DefaultKVS").Set("Rank", 2);
            var afterWin = "; click DoubleExpButton; wait 3; click ContinueButton; wait 1; click SkinButton; wait 1; " + string.Concat(Enumerable.Repeat("swipe SkinScroll -300; ", 4)) + "wait 1; show";
            for (int i = 0; i < 8 && !output.Contains("state Success"); i++) output = PlayToWin(i, data, afterWin, matches: 6);
            var b = Blocks(output);
            var won = b.Where(x => State(x) == "Success").ToList();
            Assert.InRange(won.Count, 11, 13);
            Assert.Equal("WINNER!", Value(won[0], "SuccessText"));
            // ResultUI fills its header a frame after Result starts: read the last show, a second into Result.
            var result = b.Last(x => State(x) == "Result");
            Assert.Equal(("1st", false), (Value(result, "OrderHeaderText"), Player(result, "Bot").dead));
            Assert.Equal("1 / 50", Value(b.Last(), "AchievementRatio"));
            // The player's slot, name tag and row (its own, at 1st) show the rank on the gauge, and the list holds no
            // one of the match before.
            var matching = b.Last(x => State(x) == "Matching");
            var rank = Value(matching, "RankIcon");
            Assert.NotEqual("[Rank0]", rank);
            Assert.Equal((rank, rank), (Value(matching, "SlotRankIcon"), Value(b.Last(x => State(x) == "Game"), "NameRankIcon")));
            var mine = result.Take(Array.IndexOf(result, "PlayerMark: YOU")).Reverse().ToArray();
            Assert.Equal(("1st", rank), (Value(mine, "OrderPlace"), Value(mine, "OrderRankIcon")));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void RefusedTransitions_ButtonsOutsideTheirStateChangeNothing()
        {
            var output = Game.Play("wait 0.017; click StartButton; click SkinButton; click SettingButton; wait 0.1; " +
                "click SkinButton; click SkinButton; click StartButton; click SettingButton; wait 0.5; click CancelButton; wait 0.5; " +
                "click SettingButton; click SkinButton; click StartButton; click SettingButton; wait 0.2; click SettingBackButton; wait 0.5; " +
                ToGame + "; " + RunOff + "; click SettingButton; click SkinButton; click ContinueButton; wait 0.5; show");
            Assert.Equal(new[] { "Title", "SkinUI", "Title", "SettingUI", "Title", "Matching", "CountDown", "Game", "LosePlayer", "Result", "Back", "Title" }, States(output));
        }
    }
}
