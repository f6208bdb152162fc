using System.Linq;
using FruitSlots._SRC;
using FruitSlots._SRC.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalmeNo;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace FruitSlots.Tests
{
    /// <summary>The main cycle in the host's scene: start-up, rounds and the wheel, the jackpots.</summary>
    public class GameTests : Scene
    {
        private static readonly EFruitsType[] FruitOfSymbol =
        {
            EFruitsType.Cherry, EFruitsType.Orange, EFruitsType.Banana, EFruitsType.Bell,
            EFruitsType.Watermelon, EFruitsType.Grapes, EFruitsType.Triple, EFruitsType.Bar
        };

        public GameTests()
        {
            StartGame(1);
        }

        private static string MainState => Settings.Fsm.CurrentName;

        private static FieldSector FieldSectorOf(int serverSector) =>
            Engine.ActiveObjects().Single(o => o.name == $"Sector{23 - serverSector:D2}").GetComponent<FieldSector>();

        private static bool Won(int serverSector) => FieldSectorOf(serverSector).gameObject.GetComponentsInChildren<Image>()
            .Single(i => i.gameObject.name == "Frame").sprite.name == "WinFrame";

        [Fact]
        public void StartUpShowsTheBetCostAndHidesTheLoadingWindowOnceReady()
        {
            Engine.Frame(0.02f);
            Assert.Equal("Init", MainState);
            Assert.True(Model.GetBool("LoadingWindow"));

            RunUntil(() => MainState == "Ready");
            Assert.False(Model.GetBool("LoadingWindow"));
            Assert.Equal("BET 100", TextOf("Game/BetText"));
            Assert.NotNull(TextOf("Loading/LoadingContent/LoadingText"));
            Run(1.1f);
            Assert.Null(TextOf("Loading/LoadingContent/LoadingText"));
        }

        [Fact]
        public void ARoundSpinsTheWheelToTheServersSectorsThenWinsAndShowsTheNextRound()
        {
            RunUntil(() => MainState == "Ready");
            var round = Model.Get<PFruitSlotState>("State");

            CloseRound();
            RunUntil(() => MainState == "Play");
            var sectors = round.Sectors.Select(s => (int)s).ToList();
            Assert.NotEmpty(sectors);
            RunUntil(() => MainState == "Win");
            Assert.All(sectors, s => Assert.True(Won(s)));
            Assert.Equal(sectors.Count, Enumerable.Range(0, 24).Count(Won));

            RunUntil(() => MainState == "Ready");
            Assert.Equal(round.Id + 1, Model.Get<PFruitSlotState>("State").Id);
            Assert.Equal(round.Id, Model.Get<ulong>("LastShowStateId"));
        }

        [Theory]
        [InlineData(new uint[] { 5 })]
        [InlineData(new uint[] { 14, 0, 23 })]
        public void TheFieldFinishesOnEverySectorItIsGiven(uint[] sectors)
        {
            RunUntil(() => MainState == "Ready");
            var round = new PFruitSlotState { Id = 1 };
            round.Sectors.AddRange(sectors);
            Model.Set("State", round);

            Settings.Fsm.Change("Play");
            RunUntil(() => MainState == "Win");

            Assert.Equal(sectors.Select(s => (int)s).OrderBy(s => s), Enumerable.Range(0, 24).Where(Won));
        }

        [Fact]
        public void EachSectorShowsTheFruitTheServerPaysThere()
        {
            Engine.Frame(0.02f);
            for (var s = 0; s < 24; s++)
            {
                var symbol = LocalServerTests.Symbols[s];
                var sector = FieldSectorOf(s);
                Assert.Equal(symbol == 99, sector.IsLucky);
                if (symbol != 99)
                {
                    Assert.Equal(FruitOfSymbol[symbol], sector.currentType);
                }
            }
        }

        [Fact]
        public void JackpotsShowTheTestJackpotsOnTheirControllersAndHideTheRest()
        {
            Engine.Frame(0.02f);
            Assert.Equal("500 000", TextOf("Jackpot0/Value"));
            Assert.Equal("Jackpot2", TextOf("Jackpot2/Name"));
            Assert.DoesNotContain(Engine.ActiveObjects(), o => o.name == "Jackpot3");
        }
    }
}
