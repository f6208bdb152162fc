using System.Collections.Generic;

namespace ZalmeNo
{
    /// <summary>The game's shared parts: its model, the global model (devices, players count), the main FSM and the players' FSMs.</summary>
    public static class Settings
    {
        public static global::ZalmeNo.Model.Model Model { get; set; } = new global::ZalmeNo.Model.Model();
        public static global::ZalmeNo.Model.Model GlobalModel { get; set; } = new global::ZalmeNo.Model.Model();
        public static global::ZalmeNo.FSM.FSM Fsm { get; set; }
        public static readonly List<global::ZalmeNo.FSM.FSM> PlayerFsms = new List<global::ZalmeNo.FSM.FSM>();

        public static void Invoke(string name, params object[] args)
        {
            Model.EventManager.Invoke(name, args);
        }
    }
}
