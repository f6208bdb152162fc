using CyroTro.UI.Players;
using FruitSlots._SRC.FSM_PlayerFruit.MiniGame;
using SolreTec.Common.Device;
using UnityEngine;
using ZalmeNo;
using ZalmeNo.Base;
using ZalmeNo.FSM;
using ZalmeNo.Model;

namespace FruitSlots._SRC.FSM_PlayerFruit
{
    /// <summary>A player's panel that runs the player's FSM: its device's input and the game status reach the FSM, and
    /// the balance shown is the server's plus the offset that holds back a win until it is taken.</summary>
    public class FruitsPlayerFSM : RocketPlayer
    {
        [SerializeField] private TooltipController tooltip;
        [SerializeField] private RectTransform tooltipTarget;

        private FSM _fsm;

        public void Init(int index)
        {
            if (_fsm != null)
            {
                return;
            }

            _fsm = new FSM();
            _fsm.Add(new SPReadyFruit(index));
            _fsm.Add(new SPWaitBetFruit(index));
            _fsm.Add(new SPWaitGameOrCancelFruit(index));
            _fsm.Add(new SPWaitCancelBetFruit(index));
            _fsm.Add(new SPWaitNextRound(index));
            _fsm.Add(new SPPlayFruit(index));
            _fsm.Add(new SPWinFruit(index));
            _fsm.Add(new SPBigWinFruit(index));
            _fsm.Add(new SPLoseFruit(index));
            _fsm.Add(new SPFinalBonusFruit(index));
            _fsm.Add(new SPWaitTakeFruit(index));
            _fsm.Add(new SPErrorFruit(index));
            _fsm.Add(new SPReadyFruitHilo(index));
            _fsm.Add(new SPWaitRiskFruitHilo(index));
            _fsm.Add(new SPRiskResultFruitHilo(index));

            tooltip.Initialize(index, tooltipTarget);
            Settings.PlayerFsms.Add(_fsm);
        }

        /// <summary>Runs the player's FSM each frame; it starts in Ready at the first frame, once the panel's parts hear it.</summary>
        [OnUpdate]
        private void UpdateFsm()
        {
            if (_fsm?.Current == null)
            {
                _fsm?.Start("Ready");
                return;
            }
            _fsm.Update(Time.deltaTime);
        }

        protected override void Bind()
        {
            base.Bind();
            Model.EventManager.AddAction<ECustomInputCode, bool>(Index.Event("DeviceBtn"), OnDevice);
            Model.EventManager.AddAction(Index.Event("UpdateBalance"), UpdateBalance);
        }

        protected override void UnBind()
        {
            base.UnBind();
            Model.EventManager.RemoveAction<ECustomInputCode, bool>(Index.Event("DeviceBtn"), OnDevice);
            Model.EventManager.RemoveAction(Index.Event("UpdateBalance"), UpdateBalance);
        }

        [OnDestroy]
        private void RemoveFsm()
        {
            Settings.PlayerFsms.Remove(_fsm);
        }

        private void OnDevice(ECustomInputCode code, bool down)
        {
            _fsm?.Invoke("OnDeviceEvent", code, down);
        }

        private void UpdateBalance()
        {
            Model.Set(Index.Field("Balance"), Model.GetLong(Index.Field("BalanceReal")) + Model.GetLong(Index.Field("BalanceOffset")));
        }
    }
}
