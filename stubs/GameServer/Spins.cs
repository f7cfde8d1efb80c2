// Stand-in for the game server: the spin route, one method per slot machine, in the reply shape each machine reads; the progressive pool's route.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    using Grid = List<List<string>>;   // [reel][row], symbol names

    public static partial class Game
    {
        // Symbol names per machine, in the order of the client's item ids (index = id).
        public static readonly Dictionary<string, string[]> Symbols = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["DoubleDiamond"] = new[] { "doublediamond", "seven", "bar3", "bar2", "bar1", "cheery", "blank" },
            ["RedHotRespin"] = new[] { "respin", "r7", "b7", "bar3", "bar2", "bar1", "blank" },
            ["DavinciDiamond"] = new[] { "bonus", "monalisa", "girl", "man", "ruby", "emerald", "sapphire", "diamond", "bell", "wild" },
            ["QuickHit"] = new[] { "wild", "quickhit", "seven", "bar3", "bar2", "bar1", "cherry" },
            ["LightningLink"] = new[] { "wild", "seven", "bell", "bar3", "bar2", "bar1", "cherry", "melon", "plum", "orange", "lemon", "bonus", "ball" },
            ["LightningLink2"] = new[] { "wild", "seven", "bell", "bar3", "bar2", "bar1", "cherry", "melon", "plum", "orange", "bonus", "ball" },
            ["FiveXSliding"] = new[] { "bar1", "bar2", "bar3", "seven", "wild5x", "nudge_bar", "nudge_seven", "nudge_wild", "nudge_respin", "blank" },
            ["RapidFireSevens"] = new[] { "r7", "b7", "w7", "bar3", "bar2", "bar1", "bonus", "wild2x", "wild3x", "wild5x", "cherry", "blank" },
            ["TripleRedHotSevensFreespin"] = new[] { "tl", "r7", "b7", "w7", "bar", "blank", "scatter" },
        };

        // Wild symbols and the multiplier each puts on a line it completes.
        static readonly Dictionary<string, int> Wilds = new Dictionary<string, int>
        {
            ["doublediamond"] = 2, ["respin"] = 1, ["wild5x"] = 5, ["nudge_wild"] = 5, ["wild2x"] = 2, ["wild3x"] = 3, ["tl"] = 3, ["wild"] = 1, ["nudge_respin"] = 1,
        };

        // Pay per line bet for three of a kind (five-reel machines: times count - 2); unlisted symbols do not pay.
        static readonly Dictionary<string, int> Pays = new Dictionary<string, int>
        {
            ["doublediamond"] = 25, ["tl"] = 25, ["wild5x"] = 20, ["nudge_wild"] = 20, ["wild"] = 15, ["respin"] = 15, ["wild2x"] = 10, ["wild3x"] = 15,
            ["seven"] = 10, ["r7"] = 10, ["nudge_seven"] = 10, ["b7"] = 7, ["w7"] = 5, ["monalisa"] = 10, ["girl"] = 7,
            ["man"] = 5, ["diamond"] = 4, ["sapphire"] = 3, ["emerald"] = 2, ["ruby"] = 2, ["bell"] = 2, ["bar3"] = 5, ["bar2"] = 2,
            ["bar1"] = 1, ["bar"] = 2, ["nudge_bar"] = 2, ["nudge_respin"] = 2, ["cherry"] = 1, ["cheery"] = 1, ["melon"] = 1, ["plum"] = 1, ["orange"] = 1, ["lemon"] = 1,
        };

        // When each slot's progressive pool last started from its default bonus; it grows at the economy's
        // progressiveRatePerSecond, as the client's jackpot display counts it.
        static readonly Dictionary<string, DateTime> PoolStarts = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A qualifying spin's chance of winning the progressive pool (setting GAMESERVER_PROGRESSIVE_CHANCE).</summary>
        public static double ProgressiveChance = 0.005;

        static Random R { get { return Program.Rng; } }
        static bool Chance(double p) { return R.NextDouble() < p; }
        static T Pick<T>(IList<T> list) { return list[R.Next(list.Count)]; }

        /// <summary>A symbol from the pool, a wild only one time in twelve.</summary>
        static string Sym(string[] pool)
        {
            var wilds = pool.Where(Wilds.ContainsKey).ToArray();
            return wilds.Length > 0 && (wilds.Length == pool.Length || Chance(1 / 12.0)) ? Pick(wilds) : Pick(pool.Where(p => !Wilds.ContainsKey(p)).ToArray());
        }

        /// <summary>What one spin request is about; Win collects everything paid.</summary>
        class Ctx { public long BetPerLine, Cost, Win, Pool; public bool Progressive; public string[] Syms; }

        public static JObject Spin(User user, JObject msg)
        {
            string slotId = (string)msg["slotId"] ?? "";
            var eco = SlotEconomy(slotId);
            if (eco == null || !Symbols.ContainsKey(slotId)) return Program.Fail(500, "unknown slot " + slotId);
            long betPerLine = (long?)msg["betPerLine"] ?? 0, betLines = (long?)msg["betLines"] ?? 1, cost = betPerLine * betLines;
            if (betPerLine <= 0 || betLines <= 0) return Program.Fail(500, "bad bet");
            if (cost > user.player.chips) return Program.Fail(500, "not enough chips");
            string slot = (string)eco["slotCode"];
            user.player.chips -= cost;

            var jackpot = eco["jackpot"];
            long pool = Pool(slot, jackpot);
            var c = new Ctx { BetPerLine = betPerLine, Cost = cost, Syms = Symbols[slot] };
            if ((bool)jackpot["enabled"] && cost >= (long)jackpot["qualifyBet"] && Chance(ProgressiveChance))
            {
                c.Progressive = true; c.Pool = pool;
            }
            JObject result;
            switch (slot)
            {
                case "DoubleDiamond": result = ClassicResult(c, ClassicSpin(c, 2, 0.1)); break;
                case "RedHotRespin": result = RedHotRespin(c); break;
                case "DavinciDiamond": result = DavinciDiamond(c); break;
                case "QuickHit": result = QuickHit(c); break;
                case "LightningLink": result = LightningLink(c, new[] { "MINI", "MINOR", "MAJOR", "MEGA" }, new[] { 8, 15, 30, 200 }, 30, false); break;
                case "LightningLink2": result = LightningLink(c, new[] { "MINI", "MINOR", "MAJOR", "GRAND" }, new[] { 5, 10, 20, 100 }, 50, true); break;
                case "FiveXSliding": result = FiveXSliding(c); break;
                case "RapidFireSevens": result = FreeSpinClassic(c, false); break;
                default: result = FreeSpinClassic(c, true); break;
            }
            user.player.chips += c.Win;
            if (c.Progressive) PoolStarts[slot] = DateTime.UtcNow;

            long bonus = 0;
            user.player.exp += cost;
            while (user.player.exp >= LevelExp(user.player.level + 1))
            {
                user.player.level++;
                bonus += Program.Cfg("levelUpBonusPerLevel") * user.player.level;
            }
            user.player.chips += bonus;
            AddTournamentWin(user, slot, cost, c.Win);
            var challenge = ChallengeSpin(user, slot, c.Win, (bool?)msg["enableChallenge"] == true);
            return Program.Ok(new { result, user, expAndLevelAndBonus = new { level = user.player.level, exp = user.player.exp, bonus }, challenge });
        }

        /// <summary>The slot's progressive pool now: its default bonus grown since it last started.</summary>
        static long Pool(string slot, JToken jackpot)
        {
            if (!PoolStarts.ContainsKey(slot)) PoolStarts[slot] = DateTime.UtcNow;
            return (long)jackpot["defaultBonus"] + (long)((DateTime.UtcNow - PoolStarts[slot]).TotalSeconds * (long)jackpot["progressiveRatePerSecond"]);
        }

        /// <summary>The getProgressiveBonus route: the ProgressiveResult shape, the slot's pool as its bonus.</summary>
        public static JObject ProgressiveBonus(string slotId)
        {
            var eco = SlotEconomy(slotId);
            if (eco == null) return Program.Fail(500, "unknown slot " + slotId);
            string slot = (string)eco["slotCode"];
            long bonus = Pool(slot, eco["jackpot"]);
            return Program.Ok(new { result = new { slotCode = slot, bonus, resetTime = PoolStarts[slot].ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'") } });
        }

        /// <summary>The progressive pool, won only on a spin with a line win (the machines show it in their line-win effects).</summary>
        static long Prize(Ctx c, bool lineWin)
        {
            c.Progressive &= lineWin;
            return c.Progressive ? c.Pool : 0;
        }

        public static JToken SlotEconomy(string slotId)
        {
            return Program.Economy["slotEconomy"].FirstOrDefault(s => string.Equals((string)s["slotCode"], slotId, StringComparison.OrdinalIgnoreCase));
        }

        static long LevelExp(int level)
        {
            var row = Program.Economy["economy"]["level"]["levelEnum"].FirstOrDefault(l => (int)l["id"] == level);
            return row != null ? (long)row["exp"] : 100000L * (level - 3);  // EconomyController.GetLevelEconomy's rule
        }

        static string[] Paying(Ctx c, params string[] except)
        {
            return c.Syms.Where(s => s != "blank" && !except.Contains(s)).ToArray();
        }

        // ---- three-reel machines: 3 reels x 5 rows, symbols on every other row, one pay line through row mid ----

        class Classic { public Grid Matrix; public int Odd; public long Chips; }

        /// <summary>A column of 5 with `center` at row mid and blanks between the symbols (or symbols around a blank center).</summary>
        static List<string> ClassicReel(Ctx c, string center, int mid, string[] pool)
        {
            var col = new List<string>();
            for (int r = 0; r < 5; r++)
                col.Add(r == mid ? center : ((r - mid) % 2 == 0) == (center != "blank") ? Sym(pool) : "blank");
            return col;
        }

        static Classic ClassicSpin(Ctx c, int mid, double forceWin, string[] centers = null, string[] except = null)
        {
            var pool = Paying(c, except ?? new string[0]);
            if (centers == null)
            {
                string same = Pick(pool.Where(p => !Wilds.ContainsKey(p)).ToArray());
                bool force = Chance(forceWin);
                centers = Enumerable.Range(0, 3).Select(_ => force ? same : Chance(0.3) ? "blank" : Sym(pool)).ToArray();
            }
            var around = pool.Where(p => !p.StartsWith("nudge")).ToArray();   // nudge symbols only ever sit on row mid
            var m = centers.Select(s => ClassicReel(c, s, mid, around)).ToList();
            return Score(c, m, mid);
        }

        /// <summary>Three on row mid pay: same symbol, wilds substituting (the biggest wild multiplies), or any mix of bars (5).</summary>
        static Classic Score(Ctx c, Grid m, int mid)
        {
            var line = m.Select(col => col[mid]).ToList();
            var plain = line.Where(s => !Wilds.ContainsKey(s)).ToList();
            int mult = line.Where(Wilds.ContainsKey).Select(s => Wilds[s]).DefaultIfEmpty(1).Max();
            int odd = 0;
            if (line.All(Pays.ContainsKey))
            {
                if (plain.Count == 0) odd = Pays[line[0]];
                else if (plain.All(s => s == plain[0])) odd = Pays[plain[0]] * mult;
                else if (plain.All(s => s.Contains("bar"))) odd = 5 * mult;
            }
            return new Classic { Matrix = m, Odd = odd, Chips = odd * c.BetPerLine };
        }

        static JArray ClassicWins(Classic s) { return s.Odd > 0 ? JArray.FromObject(new[] { new { odd = s.Odd, line = new[] { 0, 0, 0 } } }) : new JArray(); }

        /// <summary>The DDSpinResult shape; the progressive pool goes to the first spin of a reply.</summary>
        static JObject ClassicResult(Ctx c, Classic s, bool first = true)
        {
            long chips = s.Chips + (first ? Prize(c, s.Odd > 0) : 0);
            c.Win += chips;
            return JObject.FromObject(new { matrix = s.Matrix, wins = ClassicWins(s), chips, fchips = chips, cost = c.Cost, winProgressive = first && c.Progressive });
        }

        static JObject RedHotRespin(Ctx c)
        {
            var s = ClassicSpin(c, 2, 0.1);
            bool respin = Chance(0.25);
            if (respin && s.Odd == 0) { s.Matrix[1] = ClassicReel(c, "respin", 2, Paying(c, "respin")); s = Score(c, s.Matrix, 2); }
            var result = ClassicResult(c, s);
            if (s.Matrix[1][2] == "respin" && s.Odd == 0)
            {
                var again = ClassicSpin(c, 2, 0.3);
                again.Matrix[1] = s.Matrix[1];
                again = Score(c, again.Matrix, 2);
                var r = ClassicResult(c, again, false);
                r.Remove("cost");   // RHRRespinResult has no cost
                result["respin"] = r;
                result["fchips"] = (long)result["chips"] + (long)r["chips"];
            }
            return result;
        }

        /// <summary>Rapid Fire Sevens (bonus on reel 3's middle starts free spins) and Triple Red Hot Sevens Free Spin
        /// (three scatters start free spins with a multiplier each; a free spin may add more).</summary>
        static JObject FreeSpinClassic(Ctx c, bool triple)
        {
            string trigger = triple ? "scatter" : "bonus";
            var first = ClassicSpin(c, 2, 0.1, null, new[] { trigger });
            int count = 0;
            if (Chance(0.1))
            {
                count = triple ? 5 : 3 + R.Next(4);
                var centers = first.Matrix.Select(col => col[2]).ToArray();
                if (triple) centers = new[] { trigger, trigger, trigger }; else centers[2] = trigger;
                first = ClassicSpin(c, 2, 0, centers, new[] { trigger });
            }
            var firstSpin = ClassicResult(c, first);
            var free = new JArray();
            for (int i = 0; i < count && i < 15; i++)
            {
                var s = ClassicSpin(c, 2, 0.2, null, new[] { trigger });
                int multiplier = triple ? Pick(new[] { 2, 3, 4, 5 }) : 1;   // the client's multiplier art starts at 2x
                s.Chips *= multiplier; s.Odd *= multiplier;
                var spin = ClassicResult(c, s, false);
                if (triple)
                {
                    int more = Chance(0.1) ? Math.Min(3, 15 - count) : 0;
                    count += more;
                    spin["multiplier"] = multiplier; spin["freeSpinCount"] = more;
                }
                free.Add(spin);
            }
            if (triple) { firstSpin["multiplier"] = 1; firstSpin["freeSpinCount"] = count == 0 ? 0 : 5; }
            return JObject.FromObject(new
            {
                firstSpin, freeSpins = free, fchips = c.Win, odd = c.Win / Math.Max(1, c.BetPerLine), cost = c.Cost,
                winProgressive = c.Progressive, progressivePrize = c.Progressive ? c.Pool : 0
            });
        }

        static JObject FiveXSliding(Ctx c)
        {
            const int mid = 2;   // row 2 lands on the client's middle line (tile 3: rows start at tile 1)
            var nudges = c.Syms.Where(s => s.StartsWith("nudge")).ToArray();
            var s = ClassicSpin(c, mid, 0.1);
            Grid origin = new Grid();
            if (Chance(0.3))   // one reel lands a row off a nudge symbol and slides onto it
            {
                int reel = R.Next(3), shift = Chance(0.5) ? 1 : -1;
                var centers = s.Matrix.Select(col => col[mid]).ToArray();
                centers[reel] = Chance(0.5) ? "nudge_respin" : Pick(nudges);
                s = ClassicSpin(c, mid, 0, centers);
                origin = s.Matrix.Select(col => col.ToList()).ToList();
                var o = origin[reel];
                if (shift > 0) { o.RemoveAt(4); o.Insert(0, "blank"); } else { o.RemoveAt(0); o.Add("blank"); }
            }
            var first = ClassicResult(c, s);
            first["originMatrix"] = JArray.FromObject(origin);
            var respins = new JArray();
            if (s.Matrix[1][mid] == "nudge_respin")
            {
                var again = ClassicSpin(c, mid, 0.3);
                again.Matrix[1] = s.Matrix[1];
                var r = ClassicResult(c, Score(c, again.Matrix, mid), false);
                r["originMatrix"] = new JArray();
                respins.Add(r);
            }
            first["respins"] = respins;
            // wins and matrix also at the top: ShowWinLinesHighLight reads the reply as a DDSpinResult.
            return JObject.FromObject(new { firstSpin = first, fchips = c.Win, odd = c.Win / Math.Max(1, c.BetPerLine), cost = c.Cost, wins = first["wins"], matrix = first["matrix"], winProgressive = c.Progressive });
        }

        // ---- five-reel machines: 5 reels x 3 rows, pay lines left to right ----

        static List<int[]> Lines(int n)
        {
            var lines = new List<int[]> { new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 }, new[] { 2, 1, 0, 1, 2 } };
            for (int k = 0; lines.Count < n; k++)
            {
                var l = Enumerable.Range(0, 5).Select(i => (k / (int)Math.Pow(3, i)) % 3).ToArray();
                if (!lines.Any(x => x.SequenceEqual(l))) lines.Add(l);
            }
            return lines;
        }

        static Grid Board(Ctx c, string[] pool, double forceWin)
        {
            var g = Enumerable.Range(0, 5).Select(_ => Enumerable.Range(0, 3).Select(__ => Sym(pool)).ToList()).ToList();
            if (Chance(forceWin)) { string s = Pick(pool.Where(p => !Wilds.ContainsKey(p)).ToArray()); int n = 3 + R.Next(3); for (int i = 0; i < n; i++) g[i][1] = s; }
            return g;
        }

        /// <summary>Line wins as the client reads them: one row per reel, then how many reels from the left match.</summary>
        static List<(int[] line, int count, int odd)> LineWins(Grid g, int lineCount)
        {
            var wins = new List<(int[], int, int)>();
            foreach (var l in Lines(lineCount))
            {
                var cells = l.Select((row, reel) => g[reel][row]).ToList();
                string sym = cells.FirstOrDefault(s => !Wilds.ContainsKey(s)) ?? cells[0];
                int n = cells.TakeWhile(s => s == sym || Wilds.ContainsKey(s)).Count();
                if (n >= 3 && Pays.ContainsKey(sym)) wins.Add((l.Concat(new[] { n }).ToArray(), n, Pays[sym] * (n - 2)));
            }
            return wins;
        }

        static object WinList(List<(int[] line, int count, int odd)> wins) { return wins.Select(w => new { odd = w.odd, line = w.line }).ToList(); }

        static List<List<int>> Marks(Grid g, string sym) { return g.Select(col => col.Select(s => s == sym ? 1 : 0).ToList()).ToList(); }

        static int Count(Grid g, string sym) { return g.Sum(col => col.Count(s => s == sym)); }

        static void Scatter(Grid g, string sym, int n)
        {
            foreach (var reel in Enumerable.Range(0, 5).OrderBy(_ => R.Next()).Take(n)) g[reel][R.Next(3)] = sym;
        }

        static JObject QuickHit(Ctx c)
        {
            var g = Board(c, Paying(c, "quickhit"), 0.3);
            // quick hits anywhere on the board, now and then more than five: 5 to 9 pay the rewards the machine shows by bet
            int quickHits = 3 + R.Next(3);
            while (quickHits < 9 && Chance(0.15)) quickHits++;
            if (Chance(0.1)) foreach (var cell in Enumerable.Range(0, 15).OrderBy(_ => R.Next()).Take(quickHits)) g[cell / 3][cell % 3] = "quickhit";
            var wins = LineWins(g, 30);
            int hits = Count(g, "quickhit");
            int sOdd = hits >= 3 ? new[] { 2, 5, 20, 50, 100, 200, 1000 }[Math.Min(hits, 9) - 3] : 0;
            long chips = wins.Sum(w => w.odd) * c.BetPerLine + sOdd * c.Cost + Prize(c, wins.Count > 0);
            c.Win = chips;
            return JObject.FromObject(new
            {
                matrix = g, wins = WinList(wins), chips, fchips = chips, cost = c.Cost, winProgressive = c.Progressive,
                scatterWins = new { odd = sOdd, scatterMatrix = Marks(g, "quickhit"), chips = sOdd * c.Cost }
            });
        }

        /// <summary>Tumbling reels: winning cells (and retrigger scatters in free spins) vanish, the rest fall, new symbols drop in on top.</summary>
        static JObject DavinciCascade(Ctx c, Grid g, bool inFree, out long chips, out int freeSpins)
        {
            var steps = new JArray();
            chips = 0; freeSpins = 0;
            var drops = new Grid();
            var pool = Paying(c, "bonus");
            for (int step = 0; ; step++)
            {
                var wins = LineWins(g, 20);
                long stepChips = wins.Sum(w => w.odd) * c.BetPerLine;
                int scatters = step == 0 ? Count(g, "bonus") : 0;
                int awarded = scatters >= 3 ? (inFree ? 3 : 6) : 0;
                freeSpins += awarded;
                chips += stepChips;
                steps.Add(JObject.FromObject(new
                {
                    odd = wins.Sum(w => w.odd), chips = stepChips, lineWins = WinList(wins), scatterMatrix = new int[0][],
                    freespin = new { count = awarded, matrix = awarded > 0 ? Marks(g, "bonus") : new List<List<int>>() }, drops, matrix = g
                }));
                var gone = g.Select(_ => new HashSet<int>()).ToList();
                foreach (var w in wins) for (int reel = 0; reel < w.count; reel++) gone[reel].Add(w.line[reel]);
                if (inFree && awarded > 0) for (int reel = 0; reel < 5; reel++) for (int row = 0; row < 3; row++) if (g[reel][row] == "bonus") gone[reel].Add(row);
                if (gone.All(x => x.Count == 0) || step >= 3) break;
                drops = gone.Select(x => x.Select(_ => Sym(pool)).ToList()).ToList();
                // drops[reel][0] lands lowest, on the last emptied row, as the client fills them
                g = g.Select((col, reel) => Enumerable.Reverse(drops[reel]).Concat(col.Where((_, row) => !gone[reel].Contains(row))).ToList()).ToList();
            }
            return JObject.FromObject(new { spinResults = steps });
        }

        static JObject DavinciDiamond(Ctx c)
        {
            var g = Board(c, Paying(c, "bonus"), 0.35);
            if (Chance(0.15)) Scatter(g, "bonus", 3);
            var first = DavinciCascade(c, g, false, out long firstChips, out int count);
            first["chips"] = firstChips; first["odd"] = firstChips / c.BetPerLine; first["freeSpinCount"] = count; first["leftFreeSpinCount"] = count;
            long total = firstChips;
            var bonusSpins = new JArray();
            for (int i = 0; i < count && i < 15; i++)
            {
                var fg = Board(c, Paying(c, "bonus"), 0.4);
                if (Chance(0.1)) Scatter(fg, "bonus", 3);
                var spin = DavinciCascade(c, fg, true, out long chips, out int more);
                count += more; total += chips;
                spin["chips"] = chips; spin["odd"] = chips / c.BetPerLine; spin["freeSpinCount"] = more; spin["leftFreeSpinCount"] = Math.Min(count, 15) - i - 1;
                bonusSpins.Add(spin);
            }
            total += Prize(c, firstChips > 0);
            c.Win = total;
            return JObject.FromObject(new { firstSpin = first, bonusSpins, odd = total / c.BetPerLine, fchips = total, freeSpinCount = Math.Min(count, 15), cost = c.Cost, winProgressive = c.Progressive });
        }

        /// <summary>Lightning Link (both): bonus scatters give free spins, six or more balls start the ball respins. With the big
        /// wheel (Lightning Link 2) a free spin's reels 1 to 3 show one big symbol; a big ball's value is won once, at its centre.</summary>
        static JObject LightningLink(Ctx c, string[] jackpots, int[] jackpotTimes, int lineCount, bool bigWheel)
        {
            var regular = Paying(c, "bonus", "ball");
            var values = new Func<string>(() => Chance(0.02) ? Pick(jackpots) : (c.Cost * Pick(new[] { 1, 2, 4 }) / 4).ToString());
            Func<string, long> worth = v => Array.IndexOf(jackpots, v) is int j && j >= 0 ? c.Cost * jackpotTimes[j] : long.Parse(v);
            Func<bool, JObject> spin = null;
            int freeCount = 0;
            spin = (inFree) =>
            {
                var g = Board(c, regular, 0.3);
                double roll = R.NextDouble();
                if (roll < 0.05) foreach (var cell in Enumerable.Range(0, 15).OrderBy(_ => R.Next()).Take(6 + R.Next(3))) g[cell / 3][cell % 3] = "ball";
                else if (!inFree && roll < 0.2) Scatter(g, "bonus", 3);
                else if (Chance(0.5)) foreach (var cell in Enumerable.Range(0, 15).OrderBy(_ => R.Next()).Take(1 + R.Next(2))) g[cell / 3][cell % 3] = "ball";
                bool big = bigWheel && inFree;
                string bigSym = big ? (Chance(0.3) ? "ball" : Chance(0.15) ? "bonus" : Sym(regular)) : null, bigValue = big ? values() : null;
                if (big) for (int reel = 1; reel < 4; reel++) for (int row = 0; row < 3; row++) g[reel][row] = bigSym;
                var valueMatrix = g.Select((col, reel) => col.Select(s => s != "ball" ? "" : big && reel >= 1 && reel < 4 ? bigValue : values()).ToList()).ToList();
                var wins = LineWins(g, lineCount);
                long lineChips = wins.Sum(w => w.odd) * c.BetPerLine;
                int scatters = Count(g, "bonus"), count = scatters >= 3 ? 5 : 0;
                long scatterChips = count > 0 && !inFree ? 2 * c.Cost : 0;   // more free spins won in free spins pay nothing more
                freeCount += count;
                var respins = new JArray();
                var winMap = g.Select(col => col.Select(_ => 0L).ToList()).ToList();
                long respinChips = 0;
                var shown = new { matrix = g.Select(col => col.ToList()).ToList(), values = valueMatrix.Select(col => col.ToList()).ToList(), balls = Count(g, "ball") };
                if (Count(g, "ball") >= 6)
                {
                    for (int left = 3; left > 0 && Count(g, "ball") < 15;)
                    {
                        var drop = g.Select(col => col.Select(_ => "").ToList()).ToList();
                        int landed = 0;
                        for (int reel = 0; reel < 5; reel++)
                            for (int row = 0; row < 3; row++)
                                if (g[reel][row] != "ball" && !(big && reel >= 1 && reel < 4) && Chance(0.1)) { g[reel][row] = "ball"; drop[reel][row] = "ball"; valueMatrix[reel][row] = values(); landed++; }
                        left = landed > 0 ? 3 : left - 1;
                        respins.Add(JObject.FromObject(new { count = landed, ballCount = Count(g, "ball"), matrix = valueMatrix.Select(col => col.ToList()).ToList(), dropMatrix = drop }));
                    }
                    for (int reel = 0; reel < 5; reel++)
                        for (int row = 0; row < 3; row++)
                            if (g[reel][row] == "ball" && !(big && reel >= 1 && reel < 4 && (reel, row) != (2, 1))) { winMap[reel][row] = worth(valueMatrix[reel][row]); respinChips += winMap[reel][row]; }
                }
                long chips = lineChips + scatterChips + respinChips;
                c.Win += chips;
                return JObject.FromObject(new
                {
                    freeSpinCount = count, odd = chips / c.BetPerLine, chips,
                    firstSpinResult = new
                    {
                        matrix = shown.matrix, odd = wins.Sum(w => w.odd), chips = lineChips, lineWins = WinList(wins),
                        freespin = new { chips = scatterChips, odd = scatterChips > 0 ? 2 : 0, count, matrix = Marks(shown.matrix, "bonus") },
                        ball = new { count = shown.balls, valueMatrix = shown.values }
                    },
                    respinResult = new { odd = respinChips / c.BetPerLine, chips = respinChips, respins, winMap }
                });
            };
            var firstSpin = spin(false);
            var freeSpins = new JArray();
            for (int i = 0; i < freeCount && i < 15; i++) freeSpins.Add(spin(true));
            c.Win += Prize(c, firstSpin["firstSpinResult"]["lineWins"].HasValues);
            return JObject.FromObject(new { firstSpin, freeSpins, odd = c.Win / c.BetPerLine, fchips = c.Win, cost = c.Cost, winProgressive = c.Progressive });
        }
    }
}
