using SolreTec.Common.Device;

namespace FruitSlots.Host
{
    /// <summary>Stand-in for a player's device (hardware): its scroll wheel and buttons are typed commands.</summary>
    public class TypedDevice : APlayerDevice
    {
        private readonly int _playerIndex;

        public TypedDevice(int playerIndex)
        {
            _playerIndex = playerIndex;
        }

        public override int PlayerIndex => _playerIndex;
        public override bool IsConnected => Connected;
        public bool Connected { get; set; } = true;

        /// <summary>Scrolls one step (the wheel reports a step as down then up), or presses and releases a button.</summary>
        public void Input(ECustomInputCode code)
        {
            SendInput(code, true);
            SendInput(code, false);
        }
    }
}
