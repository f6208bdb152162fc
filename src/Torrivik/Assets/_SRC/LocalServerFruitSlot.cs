/*
 * Runs a fruit slot round loop locally in place of a remote server, plus a coin-flip
 * double-or-nothing game. Awake builds two rounds, and Update resolves the current round once its
 * fixed time window ends, pays the winners and opens a fresh round. RequestHandle sends each
 * client request to info, bet placement, bet cancel or double handling, all of which read or
 * change the shared _states object and the per-place balances. Every response carries all balances
 * and the same _states instance, so clients see the rounds as they stand at the moment of the
 * call.
 */
using System;
using SolreTec.Common.Internal.LocalServer;
using ZalmeNo.Internal;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Utils;
using Int64 = System.Int64;
using UInt32 = System.UInt32;
using UInt64 = System.UInt64;
using Random = System.Random;
using System.Collections.Generic;
using System.Linq;

namespace FruitSlots.LocalServer
{
    /// <summary>
    /// One wheel sector: the symbol it shows and the payout multiplier applied to bets on that
    /// symbol.
    /// </summary>
    public class FruitSlotSector
    {
        public int Index;
        public int Symbol;
        public int Multi;
    }

    public class LocalServerFruitSlot : AGameLocalServer
    {
        /// <summary>
        /// Clock origin for every round time, which is held in milliseconds since Awake.
        /// </summary>
        private DateTime _startTime;
        private PFruitSlotStates _states = null!;
        /// <summary>
        /// Round ids start at 100 and bet ids at 1000, each incremented per round or bet.
        /// </summary>
        private UInt64 _stateIndexLast = 100;
        private UInt64 _betIdLast = 1000;
        /// <summary>
        /// Length of one betting round, in milliseconds.
        /// </summary>
        private const Int64 TimeCycle = 15000;
        private const int MaxSector = 24;
        /// <summary>
        /// Landing on one of these sectors adds two more winning sectors; their table entries have
        /// Multi 0, so they pay nothing themselves.
        /// </summary>
        private readonly HashSet<uint> LuckySectors = new() { 2, 14 };
        private Random _rand = new Random();

        /// <summary>
        /// Wheel layout indexed by sector number; Index must match the list position, because wins
        /// look sectors up by position.
        /// </summary>
        List<FruitSlotSector> _sectors = new List<FruitSlotSector>()
        {
            new FruitSlotSector()
            {
                Index = 0,
                Symbol = 3,
                Multi = 3
            },
            new FruitSlotSector()
            {
                Index = 1,
                Symbol = 0,
                Multi = 5
            },
            new FruitSlotSector()
            {
                Index = 2,
                Symbol = 99,
                Multi = 0
            },
            new FruitSlotSector()
            {
                Index = 3,
                Symbol = 5,
                Multi = 30
            },
            new FruitSlotSector()
            {
                Index = 4,
                Symbol = 5,
                Multi = 3
            },
            new FruitSlotSector()
            {
                Index = 5,
                Symbol = 2,
                Multi = 15
            },
            new FruitSlotSector()
            {
                Index = 6,
                Symbol = 2,
                Multi = 3
            },
            new FruitSlotSector()
            {
                Index = 7,
                Symbol = 0,
                Multi = 5
            },
            new FruitSlotSector()
            {
                Index = 8,
                Symbol = 6,
                Multi = 40
            },
            new FruitSlotSector()
            {
                Index = 9,
                Symbol = 6,
                Multi = 3
            },
            new FruitSlotSector()
            {
                Index = 10,
                Symbol = 3,
                Multi = 20
            },
            new FruitSlotSector()
            {
                Index = 11,
                Symbol = 1,
                Multi = 10
            },
            new FruitSlotSector()
            {
                Index = 12,
                Symbol = 1,
                Multi = 3
            },
            new FruitSlotSector()
            {
                Index = 13,
                Symbol = 0,
                Multi = 5
            },
            new FruitSlotSector()
            {
                Index = 14,
                Symbol = 99,
                Multi = 0
            },
            new FruitSlotSector()
            {
                Index = 15,
                Symbol = 4,
                Multi = 3
            },
            new FruitSlotSector()
            {
                Index = 16,
                Symbol = 4,
                Multi = 20
            },
            new FruitSlotSector()
            {
                Index = 17,
                Symbol = 2,
                Multi = 15
            },
            new FruitSlotSector()
            {
                Index = 18,
                Symbol = 0,
                Multi = 3
            },
            new FruitSlotSector()
            {
                Index = 19,
                Symbol = 0,
                Multi = 5
            },
            new FruitSlotSector()
            {
                Index = 20,
                Symbol = 7,
                Multi = 120
            },
            new FruitSlotSector()
            {
                Index = 21,
                Symbol = 7,
                Multi = 50
            },
            new FruitSlotSector()
            {
                Index = 22,
                Symbol = 3,
                Multi = 20
            },
            new FruitSlotSector()
            {
                Index = 23,
                Symbol = 1,
                Multi = 10
            }
        };
        
        private PFruitSlotInfo _info = new PFruitSlotInfo()
        {
            Bet = 100,
            Language = "en",
            StateName = "LOCAL_TEST"
        };

        /// <summary>
        /// Parts of one request are handled in a set order: info, place bet, cancel bet, then
        /// double; an exception from any of them ends the call with no response.
        /// </summary>
        public override PClientResponse RequestHandle(PClientRequest request)
        {
            // A request has to carry at least one of the two game sections.
            if (request == null || ((request.FruitSlots == null) && (request.Double == null)))
            {
                throw new NullReferenceException("Request null");
            }

            var response = new PClientResponse()
            {
                FruitSlots = new PFruitSlotGameResponse()
                {
                    Status = PFruitSlotsStatus.PFruitSlotStatusOk
                }
            };

            if (request.FruitSlots != null)
            {
                if (request.FruitSlots.Info != null)
                {
                    InsertInfo(response.FruitSlots);
                }

                if (request.FruitSlots.PlaceBet != null)
                {
                    PlaceBet(request.FruitSlots.PlaceBet);
                }

                if (request.FruitSlots.CancelBet != null)
                {
                    CancelBet(request.FruitSlots.CancelBet);
                }
            }

            if (request.Double != null)
            {
                response.Double = Double(request.Double);
            }

            // Balances are added after all changes, so they already include this request's bet,
            // refund or double result.
            response.Balances.AddRange(Balances.Balances.LoadAllData().Values);
            response.FruitSlots.States = _states;

            return response;
        }

        public void InsertInfo(PFruitSlotGameResponse response)
        {
            response.Info = _info;
        }

        /// <summary>
        /// Validates and records a bet in the current round, debiting its full stake at once.
        /// </summary>
        public void PlaceBet(PFruitSlotBet bet)
        {
            var userBalance = Balances.Balances.LoadData(bet.PlaceId);

            // Stake is the sum of BetCount times the round's BetValue, e.g. places with counts 1
            // and 3 at BetValue 100 give 400.
            bet.TotalBet = (UInt32)bet.Places.Sum(p => p.BetCount * _states.CurrentState.BetValue);

            // Each place may hold only one bet per round.
            if (_states.CurrentState.Bets.Any(b => b.PlaceId == bet.PlaceId))
            {
                throw new GameTcpException<PFruitSlotsStatus>(PFruitSlotsStatus.PFruitSlotStatusMoreOneBet, "DOUBLE BET INCORRECT");
            }

            if (bet.TotalBet == 0)
            {
                throw new GameTcpException<PFruitSlotsStatus>(PFruitSlotsStatus.PFruitSlotStatusNotFoundBet, "BET NOT FOUND IN PLACES");
            }

            if (userBalance.Value < bet.TotalBet)
            {
                throw new GameTcpException<PFruitSlotsStatus>(PFruitSlotsStatus.PFruitSlotStatusInsufficientBalance, "NOT BALANCE");
            }

            // The debit happens only after all checks pass, so a rejected bet leaves the balance
            // untouched.
            Balances.ChangeBalance(bet.PlaceId, -bet.TotalBet);

            // The bet is stamped with a new id and the round it belongs to; CancelBet finds it
            // later by this id.
            bet.Id = _betIdLast++;
            bet.StateId = _states.CurrentState.Id;

            _states.CurrentState.Bets.Add(bet);
        }

        /// <summary>
        /// Removes a bet from the current round by id and refunds it; bets of past rounds cannot be
        /// cancelled.
        /// </summary>
        public void CancelBet(PFruitSlotBet bet)
        {
            if (_states.CurrentState.Bets.All(b => b.Id != bet.Id))
            {
                throw new GameTcpException<PFruitSlotsStatus>(PFruitSlotsStatus.PFruitSlotStatusNotFoundBet,
                    $"BET NOT FOUND IN STATE {_states.CurrentState.Id}");
            }

            PFruitSlotBet? bet2Remove = null;

            // Only the first bet with the matching id is removed.
            for (var i = 0; i < _states.CurrentState.Bets.Count; i++)
            {
                if (_states.CurrentState.Bets[i].Id != bet.Id)
                {
                    continue;
                }

                bet2Remove = _states.CurrentState.Bets[i];
                _states.CurrentState.Bets.RemoveAt(i);
                break;
            }

            if (bet2Remove == null)
            {
                throw new GameTcpException<PFruitSlotsStatus>(PFruitSlotsStatus.PFruitSlotStatusNotFoundBet,
                    "BET NOT FOUND IN STATE TO CANCEL");
            }

            // The refund is recomputed from the stored bet's places at the current BetValue, not
            // taken from the request.
            Balances.ChangeBalance(bet2Remove.PlaceId, 
                bet2Remove.Places.Sum(b => b.BetCount * _states.CurrentState.BetValue));
        }

        /// <summary>
        /// Double-or-nothing: a positive stake no larger than the balance wins twice the stake or
        /// nothing.
        /// </summary>
        public PDoubleGameResponse Double(PDoubleGameRequest request)
        {
            if (request.Bet == null)
            {
                throw new GameTcpException<PDoubleGameStatus>(PDoubleGameStatus.Unspecified, "request.Bet == NULL");
            }
            if (request.Bet.Bet == 0)
            {
                throw new GameTcpException<PDoubleGameStatus>(PDoubleGameStatus.Unspecified, "request.Bet.Bet == 0");
            }

            var userBalance = Balances.Balances.LoadData(request.Bet.PlaceId);

            if (request.Bet.Bet > userBalance.Value)
            {
                throw new GameTcpException<PDoubleGameStatus>(PDoubleGameStatus.InsufficientBalance, "request.Bet.Bet > userBalance.Value");
            }

            // Next(0, 2) yields 0 or 1, so each outcome has one chance in two.
            var isWin = _rand.Next(0, 2) == 1;

            var response = new PDoubleGameResponse()
            {
                Bet = new PDoubleGameBet()
                {
                    Bet = request.Bet.Bet,
                    PlaceId = request.Bet.PlaceId,
                    Win = isWin ? request.Bet.Bet * 2 : 0
                },
                Status = PDoubleGameStatus.Ok
            };

            // The net change is Win minus stake, e.g. a stake of 50 gives +50 on a win and -50 on
            // a loss.
            Balances.ChangeBalance(request.Bet.PlaceId, (Int64)(response.Bet.Win - request.Bet.Bet));

            return response;
        }

        /// <summary>
        /// Builds the first two rounds; the first (id 100) becomes the previous round and the
        /// second (id 101) the current one.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _startTime = DateTime.Now;

            _states = new PFruitSlotStates()
            {
                PrevState = GetNewState(), CurrentState = GetNewState()
            };
            
            // The previous round is shifted so it ends exactly where the current one starts and
            // lasts one full TimeCycle, looking like a round that has just finished.
            _states.PrevState.NextTime = _states.CurrentState.StartTime;

            _states.PrevState.StartTime = _states.CurrentState.StartTime - TimeCycle;
        }

        /// <summary>
        /// Each frame updates both rounds' clocks; once the current round reaches NextTime it is
        /// resolved and replaced.
        /// </summary>
        void Update()
        {
            _states.PrevState.CurrentTime = GetNowTimeMs();
            _states.CurrentState.CurrentTime = GetNowTimeMs();

            // Rounds end strictly on time: at 14999 ms into a 15000 ms round nothing happens yet.
            if (_states.CurrentState.CurrentTime < _states.CurrentState.NextTime)
            {
                return;
            }

            // Wins are paid before the round is moved to PrevState, so the previous round always
            // carries its sectors and results.
            InsertWinToState(_states.CurrentState);

            _states.PrevState = _states.CurrentState;
            _states.CurrentState = GetNewState();
        }

        /// <summary>
        /// Milliseconds since Awake, the common time base for StartTime, CurrentTime and NextTime.
        /// </summary>
        Int64 GetNowTimeMs()
        {
            return (Int64)(DateTime.Now - _startTime).TotalMilliseconds;
        }

        /// <summary>
        /// Opens a betting round that starts now and ends one TimeCycle later, with a fixed
        /// BetValue of 100.
        /// </summary>
        PFruitSlotState GetNewState()
        {
            var state = new PFruitSlotState();
            state.Id = _stateIndexLast++;
            state.StartTime = GetNowTimeMs();
            state.CurrentTime = state.StartTime;
            state.NextTime = state.CurrentTime + TimeCycle;
            state.GameState = PEventGameState.Bet;
            state.BetValue = 100;

            return state;
        }

        /// <summary>
        /// Draws the winning sectors for a round, stores them on it and credits every bet in it.
        /// </summary>
        void InsertWinToState(PFruitSlotState state)
        {
            // When the first draw of 0 to 99 exceeds 50 (49 of 100 values) the winner is sector 2;
            // otherwise a uniform sector from 0 to 23 is drawn.
            var winSectors = new List<uint>()
            {
                (uint)((_rand.Next(0, 100) > 50) ? 2 : _rand.Next(0, MaxSector))
            };
            
            // On a lucky sector two further sectors are drawn, each different from those already
            // picked, giving three winners in total.
            if (LuckySectors.Contains(winSectors[0]))
            {
                for (var i = 0; i < 2; i++)
                {
                    var sector = 999u;
                    
                    do
                    {
                        sector = (uint)_rand.Next(0, MaxSector);
                    } while (winSectors.Contains(sector));
                    
                    winSectors.Add(sector);
                }
            }

           state.Sectors.AddRange(winSectors);

           // Each bet place collects a win from every winning sector with its symbol, so one place
           // can be paid several times in a round.
           foreach (var bet in state.Bets)
            {
                bet.Places.ForEach(p =>
                {
                    winSectors.ForEach(s =>
                    {
                        // Example: a place on symbol 7 with BetCount 2 and BetValue 100 hitting
                        // sector 20 (Multi 120) gains Win 24000 and Multi 120.
                        if (_sectors[(int)s].Symbol == p.Symbol)
                        {
                            p.Win += (uint)(p.BetCount * state.BetValue * _sectors[(int)s].Multi);
                            p.Multi += _sectors[(int)s].Multi;
                        }
                    });
                });
                
                // TotalBet is recomputed from the places, and TotalWin sums every place's win.
                bet.TotalBet = (uint)bet.Places.Sum(p => p.BetCount * state.BetValue);
                bet.TotalWin = (uint)bet.Places.Sum(p => p.Win);
                    
                // Only the win is credited, since the stake was debited when the bet was placed; a
                // losing bet is credited 0.
                Balances.ChangeBalance(bet.PlaceId, bet.TotalWin);
            }
        }
    }
}
