/*
 * Shows the round's multiplier as a number that eases toward each new value the state reports, and
 * mirrors it into the model key MainKfView. The bet phase resets it to 100 and hides it, the play
 * phase opens it, and a loss freezes it on the final state value. The easing length comes from the
 * TickTime model value.
 */
using System;
using ZalmeNo.Internal.Proto.QuadaNia;
using CyroTro.PilotCommon.UI;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Path;
using ZalmeNo.Text;
using ZalmeNo.Tools.Anims.VFX;
using ZalmeNo.Utils;
using TMPro;
using UnityEngine;

namespace CyroTro.UI.State
{
	public class MainKf : ARocketStateBehaviour
	{
		[SerializeField]
		private TMP_Text _tbKf;
		[SerializeField]
		private float _mSpaceRate = 0.66f;
		[SerializeField]
		private AxAnim _changePosWithStatus;
		[SerializeField]
		private AxAnim _openKf;

		private float _tickTime = 0.1f;
		private bool _posChanged;
		/// <summary>
		/// 0 after start and after each bet reset, so the first play value always differs and
		/// starts an easing.
		/// </summary>
		private long _currentTargetValue = 100;
		private long _currentValue = 100;

		long CurrentValue
		{
			get => _currentValue;
			set
			{
				_currentValue = value;
				Model.Set("MainKfView", value);
			}
		}


		[OnStart]
		protected void StartInit()
		{
			SetTextKf("");
			_currentTargetValue = 0;
		}

		#region AH_CORRECTION
		[Bind("OnTickTimeChanged")]
		public void OnTickTimeChanged()
		{
			// Converts TickTime from thousandths to seconds, defaulting to 200, that is 0.2 s.
			_tickTime = Model.GetLong("TickTime", 200) / 1000f;
		}

		#endregion

		protected override void ApplyState(PPilotState state)
		{
			base.ApplyState(state);
			
			if (state.GameState != PEventGameState.Play)
				return;

			// The position animation plays once per round, at the first value of at least 300;
			// SetBetStatus clears _posChanged.
			if (!_posChanged && state.Value >= 300)
			{
				_posChanged = true;
				_changePosWithStatus.Play();
			}

			TickIntervals((long) state.Value);
		}

		protected override void SetBetStatus()
		{
			CurrentValue = 100;
			_currentTargetValue = 0;
			Path = null;
			SetTextKf("");
			_posChanged = false;
			_changePosWithStatus.ResetThis();
			_openKf.ResetThis();
		}

		protected override void SetPlayStatus()
		{
			_openKf.Play();
		}

		protected override void SetLoseStatus()
		{
			Path = null;
			SetTextKf(Text.Get("app.values.format.kf", (long) StateCurrent.Value));
		}

		void TickIntervals(long targetValue)
		{
			// An unchanged target keeps the running path; a new one replaces Path with an ease
			// from the shown value over _tickTime.
			if (_currentTargetValue == targetValue)
				return;

			_currentTargetValue = targetValue;
			long lastValue = CurrentValue;
			Path = EasingPath.EasingLinear(CPath.Create(), _tickTime, lastValue, targetValue,
				f =>
				{
					// Values below 100 are clamped to 100 on every step.
					CurrentValue = Math.Max((long) f, 100);
					SetTextKf(Text.Get("app.values.format.kf", CurrentValue));
				});
		}

		void SetTextKf(string text)
		{
			bool active = !string.IsNullOrEmpty(text);
			_tbKf.gameObject.SetActive(active);
			if (active)
			{
				// Uses TextMeshPro mspace tags to give digits a fixed width of fontSize times
				// _mSpaceRate, with the tag closed around each dot so it keeps its own width; 40 ×
				// 0.66 gives 26.4.
				string s = text.Replace(".", $"</mspace>.<mspace={_tbKf.fontSize * _mSpaceRate}>");
				s = $"<mspace={_tbKf.fontSize * _mSpaceRate}>{s}</mspace>";
				_tbKf.text = s;
			}
		}
	}
}
