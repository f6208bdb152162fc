/*
 * Builds a phase caption with a mm:ss countdown from the current state's end and current times,
 * and passes it to SetTextStatus for subclasses to show. StatusTime divides the time gap by 1000;
 * 125 gives "02:05".
 */
using ZalmeNo.Internal.Proto.QuadaNia;
using CyroTro.PilotCommon.UI;
using ZalmeNo.Text;

namespace CyroTro.UI.State
{
	public class StateViewBinder : ARocketStateBehaviour
	{
		protected long StatusTime => (StateCurrent.EndTime - StateCurrent.CurrentTime) / 1000;

		protected override void SetPlayStatus()
		{
			SetTextStatus(Text.Get("app.game.phase_play", ""), StateCurrent.GameState);
		}

		protected override void SetBetStatus()
		{
			// The bet countdown appears only below 1000; otherwise the caption gets an empty
			// argument.
			SetTextStatus(StatusTime < 1000 ? Text.Get("app.game.phase_bet", $"{StatusTime / 60:D2}:{StatusTime % 60:D2}") : Text.Get("app.game.phase_bet", ""),
				StateCurrent.GameState);
		}

		protected override void SetLoseStatus()
		{
			SetTextStatus(Text.Get("app.game.phase_win", $"{StatusTime / 60:D2}:{StatusTime % 60:D2}"), StateCurrent.GameState);
		}

		protected virtual void SetTextStatus(string text, PEventGameState status)
		{
		}
	}
}
