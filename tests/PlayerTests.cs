using System.Linq;
using System.Threading;
using FruitSlots._SRC;
using SolreTec.Common.Device;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalmeNo;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace FruitSlots.Tests
{
    /// <summary>Players in the host's scene, driven by their devices, with the local server.</summary>
    public class PlayerTests : Scene
    {
        private const ECustomInputCode Up = ECustomInputCode.ScrollMoveUp;
        private const ECustomInputCode Down = ECustomInputCode.ScrollMoveDown;
        private const ECustomInputCode First = ECustomInputCode.FirstButton;

        public PlayerTests()
        {
            StartGame(2);
            RunUntil(() => Settings.Fsm.CurrentName == "Ready" && Settings.PlayerFsms.Count == 2 && StateOf(1) == "Ready");
            Run(0.5f);
        }

        private static string StateOf(int player) => Settings.PlayerFsms[player - 1].CurrentName;

        private long Shown(int player) => Model.GetLong($"P{player}Balance");

        private long Real(int player) => Model.GetLong($"P{player}BalanceReal");

        /// <summary>From the first fruit (Cherry, where Ready starts), bets count times on each fruit given by slot id, then starts.</summary>
        private void BetAndStart(int player, params (int Slot, int Count)[] bets)
        {
            var at = 0;
            foreach (var (slot, count) in bets)
            {
                Press(player, slot > at ? Down : Up, System.Math.Abs(slot - at));
                Press(player, First, count);
                at = slot;
            }
            Press(player, Up, at + 1);
            Press(player, First);
        }

        private void PlayRound()
        {
            CloseRound();
            RunUntil(() => Settings.Fsm.CurrentName == "Win");
            Engine.Frame(0.02f);
        }

        /// <summary>Bets on every fruit, so the round wins, and goes on to the hi-lo game.</summary>
        private void WinIntoHilo()
        {
            BetAndStart(1, Enumerable.Range(0, 8).Select(s => (s, 1)).ToArray());
            RunUntil(() => StateOf(1) == "WaitGameOrCancel");
            PlayRound();
            RunUntil(() => StateOf(1) == "ReadyHilo");
        }

        [Fact]
        public void EachDeviceGetsAPanelWithItsBalanceAndAnUnpluggedPanelHidesOnlyWithNoBalance()
        {
            Assert.Equal("10 000", PanelText(1, "RocketBalance"));
            Assert.Equal("2", PanelText(2, "Info/Id"));

            var button = Engine.ActiveObjects().Select(o => o.GetComponent<PlayerUpperButtons>()).First(b => b != null)
                .With("icon", null).With("mouseSprite", new Sprite("Mouse"));
            button.PlayerDeviceUpdate(Devices[0]);
            button.SetNormal();
            Assert.NotNull(button.GetComponentsInChildren<Image>().First().sprite);

            Engine.ActiveObjects().Select(o => o.GetComponent<PlayerList>()).First(l => l != null).hideTime = 0.1f;
            Devices[1].Connected = false;
            RefreshDevices();
            Assert.Equal("PLAYER 2 UNPLUGGED", PanelText(2, "Disconnect/Unplugged"));
            Thread.Sleep(200);
            Run(1f);
            Assert.Equal("2", PanelText(2, "Info/Id"));

            Devices[0].Connected = false;
            RefreshDevices();
            Model.Set("P1Balance", 0L);
            Model.Set("P2Balance", 0L);
            Thread.Sleep(200);
            Run(1f);
            Assert.Equal(new[] { "CONNECT A DEVICE" }, Engine.ActiveObjects().Select(o => o.GetComponent<TMPro.TMP_Text>()).Where(t => t != null && t.transform.parent.gameObject.name == "Players").Select(t => t.text));
            Assert.DoesNotContain(Engine.ActiveObjects(), o => o.GetComponent<FruitSlots._SRC.FSM_PlayerFruit.FruitsPlayerFSM>() != null);
        }

        [Fact]
        public void BetsOnTwoFruitsArePlacedMarkedOnTheFieldAndTakenFromTheBalance()
        {
            BetAndStart(1, (1, 2), (2, 1));
            RunUntil(() => StateOf(1) == "WaitGameOrCancel");

            Assert.Equal(9700L, Real(1));
            Assert.Equal(9700L, Shown(1));
            Assert.Equal("02", PanelText(1, "SlotOrange/Count"));
            var bet = Model.Get<PFruitSlotState>("State").Bets.Single();
            Assert.Equal(new[] { (1, 2u), (2, 1u) }, bet.Places.Select(p => (p.Symbol, p.BetCount)).OrderBy(p => p.Symbol));
            var marked = Enumerable.Range(0, 24).Where(i => Engine.ActiveObjects().Single(o => o.name == $"Sector{i:D2}")
                .GetComponentsInChildren<Image>().Single(img => img.gameObject.name == "Place0").enabled).ToList();
            Assert.Equal(new[] { 5, 6, 11, 12, 17, 23 }.Select(s => 23 - s).OrderBy(i => i), marked);
            Assert.Equal("Wait Bet", PanelText(2, "Tooltip/Formula"));
        }

        [Fact]
        public void ABetOverTheBalanceGoesToErrorAndBackToReady()
        {
            Press(1, First, 100);
            Assert.Equal("Ready", StateOf(1));

            Press(1, First);

            Assert.Equal("Error", StateOf(1));
            Run(2.1f);
            Assert.Equal("Ready", StateOf(1));
            Assert.Equal("100", PanelText(1, "SlotCherry/Count"));
        }

        [Fact]
        public void APlacedBetIsCancelledAndRefundedBeforeTheRoundCloses()
        {
            BetAndStart(1, (0, 3));
            RunUntil(() => StateOf(1) == "WaitGameOrCancel");
            Assert.Equal(9700L, Shown(1));

            Press(1, First);
            RunUntil(() => StateOf(1) == "Ready");

            Assert.Equal(10000L, Real(1));
            Assert.Equal(10000L, Shown(1));
            Assert.Empty(Model.Get<PFruitSlotState>("State").Bets);

            Press(1, First);
            RunUntil(() => StateOf(1) == "WaitGameOrCancel");
            var server = GameClient.Instance.Server;
            GameClient.Instance.Server = null;
            Press(1, First);
            RunUntil(() => StateOf(1) == "Error");
            GameClient.Instance.Server = server;
            RunUntil(() => StateOf(1) == "Ready");
        }

        [Fact]
        public void AWinShowsTheFormulaAndIsHeldBackUntilTaken()
        {
            BetAndStart(1, Enumerable.Range(0, 8).Select(s => (s, 1)).ToArray());
            RunUntil(() => StateOf(1) == "WaitGameOrCancel");
            PlayRound();

            var bet = Model.Get<PFruitSlotState>("State").Bets.Single();
            Assert.True(bet.TotalWin > 0);
            Assert.Contains(StateOf(1), new[] { "WinState", "BigWin" });
            var places = bet.Places.Where(p => p.Win > 0).ToList();
            Assert.StartsWith(places.Count > 1 ? "LUCKY !!!" : $"1*100*{places[0].Multi}=", PanelText(1, "Tooltip/Formula"));
            Assert.Equal(9200L + bet.TotalWin, Real(1));
            Assert.Equal(9200L, Shown(1));

            RunUntil(() => StateOf(1) == "ReadyHilo");
            Press(1, Up);
            Press(1, First);

            Assert.Equal("Ready", StateOf(1));
            Assert.Equal(Real(1), Shown(1));
        }

        [Fact]
        public void ALostRoundGoesToLoseStateThenReady()
        {
            Press(1, Down, 7);
            Press(1, First);
            Press(1, Up, 8);
            Press(1, First);
            for (var round = 0; ; round++)
            {
                Assert.True(round < 10);
                RunUntil(() => StateOf(1) == "WaitGameOrCancel");
                PlayRound();
                if (StateOf(1) == "LoseState")
                {
                    break;
                }
                RunUntil(() => StateOf(1) == "ReadyHilo");
                Press(1, Up);
                Press(1, First);
                RunUntil(() => Settings.Fsm.CurrentName == "Ready");
                Press(1, First);
            }

            Assert.Equal("NO WIN", PanelText(1, "Tooltip/Formula"));
            Assert.Equal(Real(1), Shown(1));
            Run(4.3f);
            Assert.Equal("Ready", StateOf(1));
        }

        [Fact]
        public void AHiloRoundPaysTheDoubledStakeOrLosesIt()
        {
            WinIntoHilo();
            var win = (long)Model.Get<PFruitSlotState>("State").Bets.Single().TotalWin;
            var before = Real(1);

            Press(1, First);
            Assert.Equal(-2 * win, Model.GetLong("P1BalanceOffset"));
            Press(1, Down);
            Press(1, First);
            Assert.Equal(-win, Model.GetLong("P1BalanceOffset"));
            Press(1, Down);
            Press(1, First);
            RunUntil(() => StateOf(1) == "RiskResultHilo");
            var won = Model.Get<ulong>("DoubleWin") > 0;
            Assert.Equal(before + (won ? win : -win), Real(1));
            Run(1.1f);

            Assert.Equal(won ? "ReadyHilo" : "Ready", StateOf(1));
            Assert.Equal(won ? -2 * win : 0, Model.GetLong("P1BalanceOffset"));
        }

        [Fact]
        public void AHiloStakeTheServerRefusesEndsInErrorThenReady()
        {
            WinIntoHilo();
            GameClient.Instance.Server.Balances.ChangeBalance(1, -Real(1));

            Press(1, Down, 2);
            Press(1, First);
            RunUntil(() => StateOf(1) == "Error");
            RunUntil(() => StateOf(1) == "Ready");
        }
    }
}
