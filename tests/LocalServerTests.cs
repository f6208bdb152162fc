using System;
using System.Linq;
using FruitSlots.LocalServer;
using SolreTec.Common.Internal.Client;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace FruitSlots.Tests
{
    /// <summary>The local server's rules, as the client reaches it.</summary>
    public class LocalServerTests : Scene
    {
        // The server's table: the symbol and the multiplier of each sector (99: lucky).
        internal static readonly int[] Symbols = { 3, 0, 99, 5, 5, 2, 2, 0, 6, 6, 3, 1, 1, 0, 99, 4, 4, 2, 0, 0, 7, 7, 3, 1 };
        private static readonly int[] Multis = { 3, 5, 0, 30, 3, 15, 3, 5, 40, 3, 20, 10, 3, 5, 0, 3, 20, 15, 3, 5, 120, 50, 20, 10 };

        public LocalServerTests()
        {
            ((GameObject)null).Child("Server", false).AddComponent<LocalServerFruitSlot>().With("testBalance", 100000L).gameObject.SetActive(true);
        }

        private static PClientResponse Send(PFruitSlotGameRequest request) => Wait(GameClient.Instance.Request(request));

        private static PClientResponse Wait(IObservable<PClientResponse> request)
        {
            PClientResponse response = null;
            Exception error = null;
            request.Subscribe(r => response = r, e => error = e);
            if (error != null)
            {
                throw error;
            }
            return response;
        }

        private static long BalanceOf(PClientResponse response, uint place) => response.Balances.Single(b => b.PlaceId == place).Value;

        private static PFruitSlotGameRequest Bet(uint place, params (int Symbol, uint Count)[] places)
        {
            var bet = new PFruitSlotBet { PlaceId = place };
            bet.Places.AddRange(places.Select(p => new PFruitSlotBetPlace { Symbol = p.Symbol, BetCount = p.Count }));
            return new PFruitSlotGameRequest { PlaceBet = bet };
        }

        private static TStatus StatusOf<TStatus>(Action request) => Assert.Throws<GameTcpException<TStatus>>(request).Status;

        [Fact]
        public void EveryPlaceHasTheTestBalanceAndTheInfo()
        {
            var response = Send(new PFruitSlotGameRequest { Info = new PFruitSlotInfo() });

            Assert.Equal(100u, response.FruitSlots.Info.Bet);
            Assert.Equal(new uint[] { 1, 2, 3, 4, 5 }, response.Balances.Select(b => b.PlaceId));
            Assert.All(response.Balances, b => Assert.Equal(100000L, b.Value));
        }

        [Fact]
        public void ABetIsTakenOnceAndOnlyWithinTheBalance()
        {
            var response = Send(Bet(1, (1, 2), (4, 1)));

            Assert.Equal(99700L, BalanceOf(response, 1));
            var placed = response.FruitSlots.States.CurrentState.Bets.Single();
            Assert.Equal(300u, placed.TotalBet);
            Assert.Equal(response.FruitSlots.States.CurrentState.Id, placed.StateId);

            Assert.Equal(PFruitSlotsStatus.PFruitSlotStatusMoreOneBet, StatusOf<PFruitSlotsStatus>(() => Send(Bet(1, (2, 1)))));
            Assert.Equal(PFruitSlotsStatus.PFruitSlotStatusNotFoundBet, StatusOf<PFruitSlotsStatus>(() => Send(Bet(2, (2, 0)))));
            Assert.Equal(PFruitSlotsStatus.PFruitSlotStatusInsufficientBalance, StatusOf<PFruitSlotsStatus>(() => Send(Bet(2, (2, 1001)))));
            Assert.Equal(100000L, BalanceOf(Send(new PFruitSlotGameRequest()), 2));
        }

        [Fact]
        public void ACancelRefundsThePlacedBetOnly()
        {
            var placed = Send(Bet(3, (0, 4))).FruitSlots.States.CurrentState.Bets.Single();

            var response = Send(new PFruitSlotGameRequest { CancelBet = new PFruitSlotBet { PlaceId = 3, Id = placed.Id } });

            Assert.Equal(100000L, BalanceOf(response, 3));
            Assert.Empty(response.FruitSlots.States.CurrentState.Bets);
            Assert.Equal(PFruitSlotsStatus.PFruitSlotStatusNotFoundBet,
                StatusOf<PFruitSlotsStatus>(() => Send(new PFruitSlotGameRequest { CancelBet = new PFruitSlotBet { PlaceId = 3, Id = placed.Id } })));
        }

        [Fact]
        public void ADoubleWinsTwiceTheStakeOrLosesItAndRefusesZeroOrMoreThanTheBalance()
        {
            var balance = 100000L;
            var outcomes = Enumerable.Range(0, 30).Select(_ =>
            {
                var response = Wait(GameClient.Instance.Request(new PDoubleGameRequest { Bet = new PDoubleGameBet { PlaceId = 4, Bet = 10 } }));
                balance += response.Double.Bet.Win == 20 ? 10 : -10;
                Assert.Equal(balance, BalanceOf(response, 4));
                return response.Double.Bet.Win;
            }).ToList();
            Assert.Equal(new ulong[] { 0, 20 }, outcomes.Distinct().OrderBy(w => w));

            Assert.Equal(PDoubleGameStatus.Unspecified, StatusOf<PDoubleGameStatus>(() =>
                Wait(GameClient.Instance.Request(new PDoubleGameRequest { Bet = new PDoubleGameBet { PlaceId = 4 } }))));
            Assert.Equal(PDoubleGameStatus.InsufficientBalance, StatusOf<PDoubleGameStatus>(() =>
                Wait(GameClient.Instance.Request(new PDoubleGameRequest { Bet = new PDoubleGameBet { PlaceId = 4, Bet = 1000000 } }))));
        }

        [Fact]
        public void AClosedRoundPaysEachFruitOnItsSectorsAndALuckySectorBringsTwoMore()
        {
            var luckySeen = false;
            for (var round = 0; round < 12 && !luckySeen; round++)
            {
                var open = Send(Bet(5, Enumerable.Range(0, 8).Select(s => (s, 1u)).ToArray())).FruitSlots.States.CurrentState;
                CloseRound();
                var closed = Send(new PFruitSlotGameRequest()).FruitSlots.States.PrevState;
                Assert.Same(open, closed);

                var sectors = closed.Sectors.Select(s => (int)s).ToList();
                Assert.Equal(sectors.Count, sectors.Distinct().Count());
                Assert.Equal(Symbols[sectors[0]] == 99 ? 3 : 1, sectors.Count);
                luckySeen |= sectors.Count == 3;
                foreach (var place in closed.Bets.Single().Places)
                {
                    var multi = sectors.Where(s => Symbols[s] == place.Symbol).Sum(s => Multis[s]);
                    Assert.Equal(multi, place.Multi);
                    Assert.Equal((uint)(100 * multi), place.Win);
                }
                Assert.Equal((uint)closed.Bets.Single().Places.Sum(p => p.Win), closed.Bets.Single().TotalWin);
            }
            Assert.True(luckySeen);
        }
    }
}
