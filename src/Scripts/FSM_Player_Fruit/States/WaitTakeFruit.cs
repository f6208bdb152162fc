/*
 * A per-player state tagged WaitTake that has no handlers and only passes playerIndex to its base.
 */
using FruitSlots._SRC.Data;
using ZalmeNo;
using ZalmeNo.FSM;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    [State("WaitTake")]
    public class SPWaitTakeFruit : AStatePlayerBaseFruit
    {
      
        public SPWaitTakeFruit(int playerIndex) : base(playerIndex)
        {

        }
    }
}
