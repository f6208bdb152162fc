using System;

namespace CyroTro.Game
{
    /// <summary>A Rocket player's status (P{i}Status), as its panel shows it.</summary>
    public enum EPilotPlayerStateType
    {
        Ready,
        WaitPlay,
        Play,
        Win,
        WinInfo,
        Lose,
        Jp
    }

    /// <summary>A part of a player's panel that follows the player's status.</summary>
    public interface IPlayerStateSubscriber
    {
        void SetState(EPilotPlayerStateType state);
    }

    public static class RocketCfg
    {
        /// <summary>How long a counter takes to count up to a value: longer for larger values, from 1 to 3 seconds.</summary>
        public static float GetTimeCounterFromValue(ulong value) => (float)Math.Clamp(Math.Log10(Math.Max(value, 1UL)) / 2, 1, 3);
    }
}
