/*
 * Drives one player's panel: it binds to that player's model fields and events, and turns their
 * changes into balance, bet and error text, popups and state changes for child views.
 * UpdateDeviceData sets the player index and binds to the fields keyed by it.
 * OnPlayerStatusChanged, OnJackpotShowChanged and ShowWinAnim all route through SetState, which
 * pushes the status to every child IPlayerStateSubscriber and the timer. While a jackpot is shown,
 * incoming statuses are held back and restored afterwards. During a win the visible balance is
 * frozen and then counted up to the real one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Internal.Proto.QuadaNia;
using log4net;
using CyroTro.Game;
using CyroTro.Popup;
using CyroTro.Tools;
using CyroTro.UI.State;
using SolreTec;
using SolreTec.Common.Device;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Text;
using ZalmeNo.Tools;
using ZalmeNo.Tools.Anims.VFX;
using ZalmeNo.Utils;
using TMPro;
using UnityEngine;

namespace CyroTro.UI.Players
{
	public class RocketPlayer : ARocketStateBehaviour
	{
		[SerializeField] private RocketPlayerTimer timer;
		[SerializeField] private RocketPlayerInputAnim inputAnim;
		[SerializeField] private PlayerPopupController popups;
		[SerializeField] private Animator winAnimRings;
		[SerializeField] private TMP_Text tError;
		[SerializeField] private TMP_Text tBet;
		[SerializeField] private TMP_Text tKf;
		[SerializeField] private TMP_Text tWin;
		[SerializeField] private TMP_Text tDisconnectDeviceMessage;
		[SerializeField] private GameObject goDisconnect;
		[SerializeField] private GameObject goError;
		[SerializeField] private TextMPCacheSetter tBalance;
		[SerializeField] private RocketTextAnimCounterMP tBalanceAnim;
		[SerializeField] private WinSumEffectAnim winSumEffectAnim;
		[SerializeField] private RocketPlayerBorders _playerBorders ;
		[SerializeField] private AxAnim _animBalanceBack;
		[SerializeField] private AxAnim _animBetBack;

		/// <summary>
		/// Latest balance from the model; _balanceDisplayed is what the panel shows, and it lags
		/// behind while a win animation holds the text.
		/// </summary>
		private long _balance;
		private long _balanceDisplayed;
		private bool _disconnected;
		private EPilotPlayerStateType _pilotStatus;
		private EPilotPlayerStateType _cacheStatus;
		/// <summary>
		/// True while a jackpot is shown; status changes then only update _cacheStatus.
		/// </summary>
		bool _isCachingStatus;
		List<IPlayerDeviceSubscriber> _playerDeviceSubscribers;
		List<IPlayerStateSubscriber> _playerStateSubscribers;

		public bool DisconnectVisible => _disconnected;
		private ILog Log { get; set; }

		public int Index { get; private set; } = -1;
		public DateTime DisconnectedTime { get; protected set; } = DateTime.Now;

		long Balance => Model.GetLong(Index.Field("Balance"));
		int Bet => Model.GetInt(Index.Field("Bet"));

		PPilotBet PilotBet => Model.Get<PPilotBet>(Index.Field("PilotBet"), null);
		private string Currency => Model.GetString(Index.Field("Currency"), default);

		bool WinEffect => winSumEffectAnim != null;

		[OnAwake]
		void AwakeThis()
		{
			// Subscribers are collected once, including inactive children, so children added later
			// are not notified.
			_playerDeviceSubscribers = GetComponentsInChildren<IPlayerDeviceSubscriber>(true).ToList();
			_playerStateSubscribers = GetComponentsInChildren<IPlayerStateSubscriber>(true).ToList();
			OnErrorVisibleChanged(false);
			SetDisconnect(false);
			// Runs with Index still -1, before any device has assigned a real index.
			OnPlayerStatusChanged();
		}

		[OnStart]
		protected void _StartThis()
		{
			OnBetChanged();
			OnBalanceChanged();
		}

		#region AH_CORRECTION
		[Bind("OnFormatRefresh")]
		protected void OnFormatRefresh()
		{
			OnBalanceChanged();
			// Re-raises BetIndex so that its listeners redraw with the new format.
			Model.Refresh(Index.Field("BetIndex"));
		}

		#endregion
		
		#region AH_CORRECTION

		[Bind]
		protected void OnPilotEvent(PPilotEvent ev)
		{
			PilotEvent(ev);
		}

		#endregion

		public virtual void UpdateDeviceData(int index, APlayerDevice device)
		{
			// Rebinding happens only when the index changes; the connection flag is updated on
			// every call.
			if (index != Index)
			{
				// UnBind must run while Index still holds the old value, because it removes the
				// actions keyed by that index; after the index is set, Bind adds them under the
				// new keys.
				UnBind();
				tDisconnectDeviceMessage.text = Text.Get("app.game.unplugged", index);
				Index = index;
				Log = LogManager.GetLogger(string.Format("Player{0}", index));
				_playerDeviceSubscribers?.ForEach(t => t.PlayerDeviceUpdate(device));
				Bind();
				SetIndexToComponents();
			}

			SetDisconnect(!device.IsConnected);
		}

		public void OnPlayerStatusChanged()
		{
			// The status is read from the model rather than taken as an argument, so repeated
			// calls see the current value.
			EPilotPlayerStateType pilotPlayerStateType = Model.Get<EPilotPlayerStateType>(Index.Field("Status"));
			if (_isCachingStatus)
			{
				_cacheStatus = pilotPlayerStateType;
				return;
			}
			
			switch (pilotPlayerStateType)
			{
				case EPilotPlayerStateType.Ready:
					// Ready is forced with hard = true, so subscribers are told again even when
					// the status is already Ready.
					SetState(pilotPlayerStateType, true);
					break;
				case EPilotPlayerStateType.Win:
					// The win animation starts only on the change into Win, not on a repeated Win.
					if(_pilotStatus!= EPilotPlayerStateType.Win)
						ShowWinAnim();
					break;
				default:
					SetState(pilotPlayerStateType);
					break;
			}
		}

		public void ShowWinAnim()
		{
		
			PPilotBet pilotBet = PilotBet;
			// Without a bet whose status is Win there is nothing to show, so the panel falls back
			// to Ready and logs the mismatch.
			if (pilotBet == null || pilotBet.Status != PPilotBetStatus.Win)
			{
				SetState(EPilotPlayerStateType.Ready);
				Log.Error($"Player {Index} win event fail. NULL={pilotBet == null}, Status={pilotBet?.Status}");
				return;
			}
			Model.EventManager.Invoke("OnSoundManagerPlay", "you_win");
			SetState(EPilotPlayerStateType.Win);
			// From here OnBalanceChanged keeps updating _balance but leaves _balanceDisplayed at
			// the pre-win value, which is the start of the count-up below.
			tBalance.BlockSetText = true;
			tKf.text = Text.Get("app.values.format.kf", (long) pilotBet.Kf);
			tWin.text = GameUtils.GetFormattedValueString((long) pilotBet.Win, Currency);
			float timeTextAnim = RocketCfg.GetTimeCounterFromValue(pilotBet.Win);
			Path = CPath.Create();

			// When an effect component is set, the plain win text is hidden and the effect plays
			// the same string instead.
			if (WinEffect)
			{
				tWin.enabled = false;
				winSumEffectAnim.Play(tWin.text);
			}
			
			// Timeline from the start: rings at 0.25 s, Status set to WinInfo at 1.25 s, balance
			// count-up at 2.75 s, cleanup at 2.75 s + timeTextAnim.
			Path
				.Wait(0.25f)
				.Action(()=> {winAnimRings.SetBool("Show", true);})
				.Wait(1f)
				.Action(()=> {Model.Set(Index.Field("Status"), EPilotPlayerStateType.WinInfo); })
				.Wait(1.5f)
				.Action(() =>
				{
					tBalanceAnim.SetHardText(_balanceDisplayed);
					tBalanceAnim.SetTextAnim(timeTextAnim, _balance, Currency);
					_animBalanceBack.Play();
					tBalanceAnim.ColorAnim(timeTextAnim);
					// The scale phases take 20%, 20% and 60% of the count time, with 1.1 as the
					// scale factor; for timeTextAnim = 2 that is 0.4 s, 0.4 s and 1.2 s.
					tBalanceAnim.ScaleAnim(timeTextAnim * 0.2f, timeTextAnim * 0.2f, timeTextAnim * 0.6f, 1.1f);
				})
				.Wait(timeTextAnim)
				.Action(()=>
				{
					winAnimRings.SetBool("Show", false);
					tBalance.BlockSetText = false;
					// The unblock and the sync of _balanceDisplayed happen after the count-up, so
					// a balance that arrived during the animation is now taken as shown.
					_balanceDisplayed = _balance;
				});
		}
		
		public void SetBorderSettings(int playerAll, int indexThis)
		{
			_playerBorders.SetBorderSettings(playerAll, indexThis);
		}

		#region UI EVENTS

		protected void OnDeviceEvent(ECustomInputCode code, bool down)
		{
			ClickEvent(code);
		}

		protected void OnBalanceChanged()
		{
			var balance = Balance;
			_balance = balance;
			if (!tBalance.BlockSetText)
			{
				_balanceDisplayed = balance;
			}
			tBalance.SetText(GameUtils.GetFormattedValueString(balance, Currency));
			// A zero or negative balance is drawn at 0.8 alpha.
			tBalance.SetColor(balance > 0 ? Color.white : Color.white.SetA(0.8f));
		}

		protected void OnErrorChanged(string text)
		{
			tError.text = text.Replace("PILOT", "ROCKET");
		}

		protected void OnErrorVisibleChanged(bool errorVisible)
		{
			// The argument is ignored; visibility is read from the model key built from Index.
			goError.SetActive(Model.GetBool($"P{Index}ErrorVisible"));
		}

		private void OnPilotBetChanged()
		{
			var pilotBet = Model.Get<PPilotBet>(Index.Field("PilotBet"));
			if (pilotBet != null)
			{
				Log.Info($"player {Index} BET={pilotBet}");
			}
		}

		protected virtual void SetDisconnect(bool active)
		{
			// The time is stamped only while connected, so DisconnectedTime keeps the moment the
			// current disconnect began and later calls during it leave it alone.
			if (!_disconnected)
			{
				DisconnectedTime = DateTime.Now;
			}

			_disconnected = active;
			goDisconnect.SetActive(active);
		}

		private void OnBetChanged()
		{
			var betValue = GameUtils.GetFormattedValueString(Bet, Currency);
			tBet.text = betValue;
		}

		private void OnBetAnim()
		{
			_animBetBack.Play();
		}

		#endregion

		#region LOGIC

		private void ClickEvent(ECustomInputCode code)
		{
			if (inputAnim != null)
			{
				inputAnim.Show();
			}
		}

		private void SetIndexToComponents()
		{
			var comps = GetComponentsInChildren(typeof(IIndexed));
			foreach (var component in comps)
			{
				var indexedComponent = component as IIndexed;
				if (indexedComponent != null)
				{
					indexedComponent.Index = Index;
				}
			}
		}

		private void SetState(EPilotPlayerStateType playerState, bool hard = false)
		{
			// A repeated status is dropped unless hard is set.
			if (_pilotStatus == playerState && !hard)
				return;
			
			_pilotStatus = playerState;
			_playerStateSubscribers.ForEach(p=>p.SetState(_pilotStatus));
			timer.SetSkin(playerState);
		}

		private void OnJackpotShowChanged(bool show)
		{
			// The flag is set before SetState, so a Status change raised during the switch is
			// cached.
			_isCachingStatus = show;
			if (show)
			{
				// The current status is saved, and OnPlayerStatusChanged may replace it while the
				// jackpot is up; hiding then restores the latest status.
				_cacheStatus = _pilotStatus;
				SetState(EPilotPlayerStateType.Jp);
			}
			else
			{
				SetState(_cacheStatus);
			}
		}

		private void PilotEvent(PPilotEvent ev)
		{
			// Each event part is handled only when its Place equals this player's index; one event
			// can raise several popups.
			if (ev.BalanceEvent != null && ev.BalanceEvent.Place == Index)
			{
				if (ev.BalanceEvent.Amount > 0)
				{
					popups.Show(EPilotPopupType.CashIn, Text.Get("app.game.cash_in"), ev.BalanceEvent.Amount, "cash_in");
				}
				else if (ev.BalanceEvent.Amount < 0)
				{
					// A negative amount is a cash-out, shown as a positive value; an amount of
					// zero shows no popup.
					popups.Show(EPilotPopupType.CashOut, Text.Get("app.game.cash_out"),
						Math.Abs(ev.BalanceEvent.Amount), "cash_out");
				}
			}

			if (ev.JackpotEvent != null && ev.JackpotEvent.Place == Index)
			{
				var data = ev.JackpotEvent;
				popups.Show(EPilotPopupType.Jackpot, data.Jackpot.JackpotName, data.Amount, "jackpot");
			}

			if (ev.FinalBonus != null && ev.FinalBonus.Place == Index)
			{
				var data = ev.FinalBonus;
				popups.Show(EPilotPopupType.FinalBonus, Text.Get("app.game.final_bonus"), data.Amount, "final_bonus");
			}
		}

		#region AH_CORRECTION

		/// <summary>
		/// Must mirror UnBind key for key, with the same delegate casts; the casts pick the typed
		/// overloads so that the removals match.
		/// </summary>
		protected virtual void Bind()
		{
			Model.EventManager.AddAction(Constants.OnChanged(Index.Field("Status")), OnPlayerStatusChanged);
			Model.EventManager.AddAction(Constants.OnChanged(Index.Field("PilotBet")), OnPilotBetChanged);
			Model.EventManager.AddAction(Constants.OnChanged(Index.Field("Balance")), OnBalanceChanged);
			Model.EventManager.AddAction(Constants.OnChanged(Index.Field("Bet")), OnBetChanged);
			Model.EventManager.AddAction(Constants.OnChanged(Index.Field("JackpotShow")), (DEventMethod<bool>) OnJackpotShowChanged);
			Model.EventManager.AddAction(Constants.OnChanged(Index.Field("Error")), (DEventMethod<string>) OnErrorChanged);
			Model.EventManager.AddAction(Constants.OnChanged(Index.Field("ErrorVisible")), (DEventMethod<bool>) OnErrorVisibleChanged);
			Model.EventManager.AddAction(Index.Field("OnBetAnim"), OnBetAnim);
			Model.EventManager.AddAction(Index.Event("DeviceBtn"), (DEventMethod<ECustomInputCode, bool>)OnDeviceEvent);
		}

		/// <summary>
		/// Also runs when the object is destroyed, taking the handlers for the current index off
		/// the model's event manager.
		/// </summary>
		[OnDestroy]
		protected virtual void UnBind()
		{
			Model.EventManager.RemoveAction(Constants.OnChanged(Index.Field("Status")), OnPlayerStatusChanged);
			Model.EventManager.RemoveAction(Constants.OnChanged(Index.Field("PilotBet")), OnPilotBetChanged);
			Model.EventManager.RemoveAction(Constants.OnChanged(Index.Field("Balance")), OnBalanceChanged);
			Model.EventManager.RemoveAction(Constants.OnChanged(Index.Field("Bet")), OnBetChanged);
			Model.EventManager.RemoveAction(Constants.OnChanged(Index.Field("JackpotShow")), (DEventMethod<bool>) OnJackpotShowChanged);
			Model.EventManager.RemoveAction(Constants.OnChanged(Index.Field("Error")), (DEventMethod<string>) OnErrorChanged);
			Model.EventManager.RemoveAction(Constants.OnChanged(Index.Field("ErrorVisible")), (DEventMethod<bool>) OnErrorVisibleChanged);
			Model.EventManager.RemoveAction(Index.Field("OnBetAnim"), OnBetAnim);
			Model.EventManager.RemoveAction(Index.Event("DeviceBtn"), (DEventMethod<ECustomInputCode, bool>)OnDeviceEvent);
		}

		#endregion

		/// <summary>
		/// The three phase hooks do nothing for this panel; its state comes from the model Status
		/// field.
		/// </summary>
		protected override void SetBetStatus()
		{
		}

		protected override void SetPlayStatus()
		{
		}

		protected override void SetLoseStatus()
		{
		}

		#endregion
	}
}
