using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Casino.Tests
{
    /// <summary>WolfRun plays on its own money and pay table: a spin from the lobby, the bet, and how FindMatch scores a line.</summary>
    public class WolfRunTests
    {
        /// <summary>
        /// Tile type numbers used by the FindMatch cases.
        /// </summary>
        private const int Scatter = 11, Wild = 10, Kind = 4;

        private static WolfRun Machine() { return UnityEngine.Object.FindObjectOfType<WolfRun>(); }

        private static void Press(string button)
        {
            // First throws if no button in the scene has that name.
            UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == button).Press();
        }

        /// <summary>The reels by index; a reel's visible rows are items 3 (bottom) to 6 (top).</summary>
        private static Line[] Reels() { return Machine().GetComponentsInChildren<Line>().OrderBy(l => l.idx).ToArray(); }

        /// <summary>
        /// A tile counts as highlighted when its choice object is active.
        /// </summary>
        private static bool Highlighted(Tile tile) { return tile.choice.gameObject.activeSelf; }

        /// <summary>The WolfRun level as the host builds it, without the lobby: WolfRun needs no server.</summary>
        private static WolfRun EnterDirectly()
        {
            Device.New();
            Engine.Reset();
            Engine.RegisterLevel("WolfRun", () => Ui.Root("Canvas", Game.Machines["WolfRun"]));
            Engine.StartLevel("WolfRun");
            // A tenth of a second lets the level start up before the machine is looked up.
            Game.Wait(0.1f);
            return Machine();
        }

        [Fact]
        public void FromTheLobbyTheReturnKeyAndTheSpinButtonSpinAndTheWinsArePaid()
        {
            Device.New();
            using (var server = new Server())
            {
                Device.EnterLobby(server);
                Press("WolfRunButton");
                Assert.True(Game.WaitFor(() => Application.loadedLevelName == "WolfRun", 60f));
                Game.Wait(0.1f);
                // A new device starts WolfRun with 10,000 money.
                Assert.Equal("10,000", Machine().moneyLabel.text);

                // Seeding Unity's random fixes this spin's result, so the positive win below is
                // repeatable.
                UnityEngine.Random.InitState(7);
                Input.Press(KeyCode.Return);
                Assert.True(Game.WaitFor(() => Reels().Any(r => r.items.Any(Highlighted)), 3f));
                Game.Wait(1.5f);
                int[,] result = Globals.Instance.ResultMatrix;
                foreach (Line reel in Reels())
                    for (int row = 0; row < 4; row++)
                        Assert.Equal(result[reel.idx, row], reel.items[6 - row].GetTileType());
                int win = int.Parse(Machine().winLabel.text, System.Globalization.NumberStyles.AllowThousands);
                Assert.True(win > 0);
                // The spin costs the starting bet of 40, so money becomes 10,000 - 40 + win; for
                // example, a win of 200 leaves 10,160.
                Assert.Equal((10000 - 40 + win).ToString("#,##0"), Machine().moneyLabel.text);

                Press("SpinButton");
                Game.Wait(3.5f);
                // A second spin produces a new result matrix object.
                Assert.NotSame(result, Globals.Instance.ResultMatrix);
            }
        }

        [Fact]
        public void TheBetStaysWithinTheBettingStepsAndABetAboveTheMoneyIsRefused()
        {
            WolfRun machine = EnterDirectly();
            // Lowering the bet at its lowest step keeps it at 40.
            machine.BetDownButton.Press();
            Assert.Equal("40", machine.betLabel.text);
            // Pressing up once per betting step stops at the top step of 20,000.
            for (int i = 0; i < PayData.betting.Length; i++) machine.BetUpButton.Press();
            Assert.Equal("20,000", machine.betLabel.text);

            Press("SpinButton");
            Game.Wait(3f);
            // A bet of 20,000 is above the 10,000 money, so the spin is refused: no result is
            // produced and no money is taken.
            Assert.Null(Globals.Instance.ResultMatrix);
            Assert.Equal("10,000", machine.moneyLabel.text);
        }

        [Fact]
        public void EscapeQuitsTheApplication()
        {
            EnterDirectly();
            Input.Press(KeyCode.Escape);
            Game.Wait(Engine.FrameLength);
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void TheReelsFillThePanelWhenItsCornersLieUnderAMovedParent()
        {
            Device.New();
            Engine.Reset();
            Engine.RegisterLevel("WolfRun", () => Ui.Root("Canvas", canvas =>
            {
                Game.Machines["WolfRun"](canvas);
                canvas.position = new Vector3(0f, 0f, 3f);
            }));
            Engine.StartLevel("WolfRun");
            Game.Wait(0.1f);
            WolfRun machine = Machine();
            // The corners span four rows, so half is half a row's height. The top and bottom
            // visible items must sit half a row inside the corners, in world positions that
            // include the canvas's z offset of 3.
            float top = machine.PanelLeftTop.position.z, bottom = machine.PanelRightBottom.position.z, half = (top - bottom) / 8f;
            foreach (Line reel in Reels())
            {
                Assert.Equal(top - half, reel.items[6].transform.position.z, 3);
                Assert.Equal(bottom + half, reel.items[3].transform.position.z, 3);
            }
        }

        [Fact]
        public void ThePayTableHasARowPerSymbolAndOpensAndCloses()
        {
            EnterDirectly();
            Transform infoPanel = GameObject.Find("Canvas").transform.Find("InfoPanel");
            // One PayItem for each row of PayData.table.
            Assert.Equal(PayData.table.GetLength(0), infoPanel.GetComponentsInChildren<PayItem>().Length);
            Press("PayTableButton");
            // Opening puts the info panel at y 0, and closing puts it back at 800.
            Assert.Equal(0f, infoPanel.localPosition.y);
            Press("ClosePayTableButton");
            Assert.Equal(800f, infoPanel.localPosition.y);
        }

        /// <summary>
        /// The visible rows all show the scatter, which pays no line, and pay line 0 (the second row
        /// from the bottom) shows the given symbols; at 2 a line, the win is twice the table's points
        /// for the kind and run.
        /// </summary>
        [Theory]
        [InlineData(new[] { Kind, Kind, Kind, Scatter, Scatter }, Kind, 3)]
        [InlineData(new[] { Kind, Kind, Scatter, Kind, Kind }, Kind, 2)]
        [InlineData(new[] { Kind, Wild, Kind, Scatter, Scatter }, Kind, 3)]
        [InlineData(new[] { Wild, Wild, Kind, Kind, Scatter }, Kind, 4)]
        [InlineData(new[] { Wild, Wild, Wild, Wild, Wild }, Wild, 5)]
        public void FindMatchPaysTheRunFromTheLeftWithWildsAsTheLineSymbol(int[] cells, int kind, int run)
        {
            WolfRun machine = EnterDirectly();
            // One step up makes the bet 80, which is the amount charged at the end.
            machine.BetUpButton.Press();
            Line[] reels = Reels();
            foreach (Line reel in reels)
            {
                foreach (Tile tile in reel.items) tile.SetTileType(Scatter);
                reel.items[3 + PayData.line[0, reel.idx]].SetTileType(cells[reel.idx]);
            }

            typeof(WolfRun).GetMethod("FindMatch", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(machine, new object[] { 0, 3 });
            Game.Wait(0.1f);
            // The table row is the kind and the column is the run length minus one. For example,
            // kind 4 with a run of 3 reads table[4, 2] and pays twice that.
            int win = PayData.table[kind, run - 1] * 2;
            Assert.Equal(win.ToString("#,##0"), machine.winLabel.text);
            for (int j = 0; j < 5; j++)
                Assert.Equal(win > 0 && j < run, Highlighted(reels[j].items[3 + PayData.line[0, j]]));
            Game.Wait(1f);
            // Money ends at 10,000 less the bet of 80 plus the win.
            Assert.Equal((10000 - 80 + win).ToString("#,##0"), machine.moneyLabel.text);
        }
    }
}
