/*
 * Win state: PerformChange, marked One(5f), switches back to Ready, and on exit the current
 * round's id becomes LastShowStateId, which Ready compares against.
 */
using FruitSlots._SRC.Data;
using UnityEngine;
using SolreTec;
using ZalmeNo.Base;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto;
using ZalmeNo.Model;
using ZalmeNo.Utils;

namespace FruitSlots._SRC.FSM_Fruit
{
    [State("Win", false)]
    public class SWinFruit : ASGameBaseFruit
    {
        public override EFruitGameStatus GameStatus => EFruitGameStatus.Win;

        [Enter]
        public void EnterThis()
        {
        }

        [One(5f)]
        void PerformChange()
        {
            Parent.Change("Ready");
        }
        
        [Exit]
        public void ExitThis()
        {
            LastShowStateId = State.Id;
        }
    }
}
