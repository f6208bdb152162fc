/*
 * Shows a tier label, gradient and sound as the round's multiplier climbs through a fixed table of
 * thresholds. Each bet phase resets to level 0. In the play state, every ApplyState moves up at
 * most one level once the value reaches the current tier's MaxKf. RefreshLevel redraws only on a
 * real level change.
 */
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Internal.Proto.QuadaNia;
using CyroTro.PilotCommon.UI;
using ZalmeNo.Base;
using ZalmeNo.Model;
using ZalmeNo.Text;
using ZalmeNo.Tools;
using ZalmeNo.Tools.Anims.VFX;
using ZalmeNo.Utils;
using TMPro;
using UnityEngine;

namespace CyroTro.UI.State
{
	public class KfStatus : ARocketStateBehaviour
	{
		[SerializeField] private GameObject[] gradients;
		[SerializeField] private TMP_Text tLabel;
		[SerializeField] private AxAnim upStateAnim;

		/// <summary>
		/// Thresholds rise with level; Gradient is an index into gradients, and -1 means no
		/// gradient.
		/// </summary>
		List<KfStatusData> _statusDatas = new List<KfStatusData>
		{
			new KfStatusData { Level = 0, Gradient = -1, Kf = 0 },
			new KfStatusData { Level = 1, Gradient = 0, Kf = 300 },
			new KfStatusData { Level = 2, Gradient = 1, Kf = 600 },
			new KfStatusData { Level = 3, Gradient = 1, Kf = 1200 },
			new KfStatusData { Level = 4, Gradient = 2, Kf = 2000 },
			new KfStatusData { Level = 5, Gradient = 2, Kf = 5000 },
			new KfStatusData { Level = 6, Gradient = 2, Kf = 10000 },
			new KfStatusData { Level = 7, Gradient = 2, Kf = 20000 },
			new KfStatusData { Level = 8, Gradient = 2, Kf = 50000 }
		};

		int _level = -1;

		KfStatusData _currentKfStatus;

		[OnStart]
		void StartThis()
		{
			SetKfStatusData(0);
			for (int i = 0; i < _statusDatas.Count; i++)
			{
				// MaxKf is the next entry's Kf, and 9999999 for the last: level 1 spans 300 up to
				// 600.
				_statusDatas[i].MaxKf = i + 1 < _statusDatas.Count ? _statusDatas[i + 1].Kf : 9999999;
			}
		}

		protected override void SetBetStatus()
		{
			SetKfStatusData(0);
		}

		protected override void SetPlayStatus()
		{
			
		}

		protected override void SetLoseStatus()
		{
			
		}

		protected override void ApplyState(PPilotState state)
		{
			base.ApplyState(state);

			if (state.GameState != PEventGameState.Play)
				return;
			
			// One step per update: level 0 getting 700 goes to level 1 now and to level 2 on the
			// next update at or above 600.
			if (state.Value >= _currentKfStatus.MaxKf)
			{
				SetKfStatusData(_currentKfStatus.Level + 1);
			}
		}

		void SetKfStatusData(int index)
		{
			// Indices past the end clamp to the top level, so the highest tier stays put.
			if (index >= _statusDatas.Count)
				index = _statusDatas.Count - 1;
			
			_currentKfStatus = _statusDatas[index];
			RefreshLevel();
		}

		void RefreshLevel()
		{
			if(_level == _currentKfStatus.Level)
				return;
			
			// The animation and sound play only when the level rises above 0, not on a reset to 0.
			if (_currentKfStatus.Level > _level && _currentKfStatus.Level > 0)
			{
				upStateAnim.Play();
				switch (_currentKfStatus.Gradient)
				{
					case 0:
						Model.EventManager.Invoke("OnSoundManagerPlay", "popup_good");
						break;
					case 1:
						Model.EventManager.Invoke("OnSoundManagerPlay", "popup_awesome");
						break;
					case 2:
						Model.EventManager.Invoke("OnSoundManagerPlay", "popup_outstanding");
						break;
				}
			}

			_level = _currentKfStatus.Level;
			tLabel.text = _level > 0 ? Text.Get(string.Format("app.game.kf_status.level_{0}", _level)) : "";
			// All gradients are cleared first, so at most one is active afterwards.
			gradients.ForEach(g => g.SetActive(false));

			if (_currentKfStatus.Gradient >= 0)
			{
				gradients[_currentKfStatus.Gradient].SetActive(true);
			}
		}

		private class KfStatusData
		{
			public int Level;
			public int Gradient;
			public ulong Kf;
			public ulong MaxKf;
		}
	}
}
