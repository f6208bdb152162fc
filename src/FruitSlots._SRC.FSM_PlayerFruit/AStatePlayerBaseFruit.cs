using System.Linq;
using FruitSlots._SRC.Data;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    /// <summary>A state of a player's FSM: its player's fields and events, the rounds, and the player's bet.</summary>
    public abstract class AStatePlayerBaseFruit : FSMState
    {
        protected AStatePlayerBaseFruit(int playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public int PlayerIndex { get; }

        public PFruitSlotState State => Model.Get<PFruitSlotState>("State");
        public PFruitSlotState NextState => Model.Get<PFruitSlotState>("NextState");
        public EFruitGameStatus GameStatus => Model.Get("GameStatus", EFruitGameStatus.Unknown);

        /// <summary>Whether the player's bet is in the round on show (else in the server's next one).</summary>
        public bool IsPlayInCurrentState
        {
            get => Model.GetBool(Field("IsPlayInCurrentState"));
            set => Model.Set(Field("IsPlayInCurrentState"), value);
        }

        public EFruitPlayerStatus FruitPlayerState
        {
            get => Model.Get(Field("FSMState"), EFruitPlayerStatus.Ready);
            set => Model.Set(Field("FSMState"), value);
        }

        public PFruitSlotBet MyBet => (IsPlayInCurrentState ? State : NextState)?.Bets.FirstOrDefault(b => b.PlaceId == PlayerIndex);

        public string Field(string name) => PlayerIndex.Field(name);

        public string Event(string name) => PlayerIndex.Event(name);
    }
}
