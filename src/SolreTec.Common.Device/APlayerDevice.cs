using ZalmeNo;
using ZalmeNo.Model;

namespace SolreTec.Common.Device
{
    /// <summary>A player's device: two buttons and a scroll wheel.</summary>
    public enum ECustomInputCode
    {
        FirstButton,
        SecondButton,
        ScrollMoveUp,
        ScrollMoveDown
    }

    /// <summary>A part of a player's panel that follows the device it belongs to.</summary>
    public interface IPlayerDeviceSubscriber
    {
        void PlayerDeviceUpdate(APlayerDevice device);
    }

    /// <summary>A player's device (the hardware): its player index (1-based), whether it is plugged in, and its input,
    /// which reaches the player as OnP{index}DeviceBtn(code, down).</summary>
    public abstract class APlayerDevice
    {
        public abstract int PlayerIndex { get; }
        public abstract bool IsConnected { get; }

        protected void SendInput(ECustomInputCode code, bool down)
        {
            Settings.Model.EventManager.Invoke(PlayerIndex.Event("DeviceBtn"), code, down);
        }
    }
}
