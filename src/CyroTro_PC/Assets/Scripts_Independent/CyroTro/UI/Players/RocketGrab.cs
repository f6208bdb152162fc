/*
 * Shows a player's potential winnings during play as the bet times the current multiplier, put
 * into a localized text. It refreshes when the model's multiplier changes while enabled, when the
 * state changes, and when the device's player index changes. The text is left unchanged unless the
 * state is Play and a bet exists for that index.
 */
using System;
using CyroTro.Game;
using CyroTro.PilotCommon.UI;
using SolreTec.Common.Device;
using ZalmeNo.Base;
using ZalmeNo.Tools;
using SolreTec;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;
using ZalmeNo.Text;
using ZalmeNo.Utils;
using UnityEngine;

namespace CyroTro.UI.Players
{
	public class RocketGrab : MonoBehaviourLight, IPlayerStateSubscriber, IPlayerDeviceSubscriber
	{
		[SerializeField]
		private TextAutoSizer _textAutoSizer;
		int _index;
		EPilotPlayerStateType _stateCurrent;
		
		PPilotBet PilotBet => Model.Get<PPilotBet>(_index.Field("PilotBet"), null);

		private void OnEnable()
		{
			Model.EventManager.AddAction(Constants.OnChanged("MainKfView"), RefreshThis);
			RefreshThis();
		}

		private void OnDisable()
		{
			Model.EventManager.RemoveAction(Constants.OnChanged("MainKfView"), RefreshThis);
		}

		void RefreshThis()
		{
			if (_stateCurrent != EPilotPlayerStateType.Play || PilotBet == null)
				return;

			// The multiplier is read as a percentage and clamped to at least 100, so a bet of 50
			// at 250 yields 125.
			long kf = Math.Max(100, Model.GetLong("MainKfView", 100));
			string win = GameUtils.FormatValue((long) PilotBet.Bet * kf / 100);
			_textAutoSizer.SetText(Text.Get("app.game.grab", GameUtils.FormatMonospace(win, (int) (_textAutoSizer.PreferredSize * 0.66f))));
		}
		
		#region IPlayerStateSubscriber
		public void SetState(EPilotPlayerStateType state)
		{
			_stateCurrent = state;
			RefreshThis();
		}

		#endregion

		#region IPlayerDeviceSubscriber

		public void PlayerDeviceUpdate(APlayerDevice device)
		{
			_index = device?.PlayerIndex ?? -1;
			RefreshThis();
		}
		#endregion

	}
}
