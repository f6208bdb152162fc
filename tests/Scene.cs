using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FruitSlots.Host;
using SolreTec.Common.Device;
using UnityEngine;
using Xunit;
using ZalmeNo;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FruitSlots.Tests
{
    /// <summary>A fresh engine, model and client for each test; the game's scene with its devices where a test asks.</summary>
    public abstract class Scene : IDisposable
    {
        protected readonly List<TypedDevice> Devices = new List<TypedDevice>();

        protected Scene()
        {
            // The engine and Settings are static and shared, so each test starts from a reset;
            // that is also why tests never run in parallel.
            Engine.Reset();
            Settings.PlayerFsms.Clear();
            Settings.Model = new ZalmeNo.Model.Model();
            Settings.GlobalModel = new ZalmeNo.Model.Model();
            Settings.Fsm = null;
        }

        protected ZalmeNo.Model.Model Model => Settings.Model;

        /// <summary>The host's scene with players 1..count plugged in.</summary>
        protected void StartGame(int players)
        {
            GameScene.Build();
            Devices.AddRange(Enumerable.Range(1, players).Select(i => new TypedDevice(i)));
            RefreshDevices();
        }

        /// <summary>
        /// Publishes a new list built from Devices; call it again after changing Devices, or the
        /// game keeps the old set.
        /// </summary>
        protected void RefreshDevices() => Settings.GlobalModel.Set("PlayersDevices", Devices.Cast<APlayerDevice>().ToList());

        protected static void Run(float seconds) => Engine.Run(seconds);

        /// <summary>Moves the local server's clock (real time) on to the end of the open round, and runs a frame.</summary>
        protected static void CloseRound()
        {
            // First throws when no server is active, so call this only after StartGame.
            var server = Engine.ActiveObjects().Select(o => o.GetComponent<FruitSlots.LocalServer.LocalServerFruitSlot>()).First(s => s != null);
            var field = typeof(FruitSlots.LocalServer.LocalServerFruitSlot).GetField("_startTime", BindingFlags.Instance | BindingFlags.NonPublic);
            // The server times rounds by wall-clock time, so simulated frames alone never end a
            // round; pushing the start 15 seconds back does.
            field.SetValue(server, ((DateTime)field.GetValue(server)).AddSeconds(-15));
            Engine.Frame(0.02f);
        }

        /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 20f)
        {
            // Time is counted in simulated frames: 20 seconds is 1000 frames of 0.02. A condition
            // already true runs no frame.
            for (var t = 0f; !condition(); t += 0.02f)
            {
                Assert.True(t < seconds, "timed out");
                Engine.Frame(0.02f);
            }
        }

        protected void Press(int player, ECustomInputCode code, int times = 1)
        {
            for (var i = 0; i < times; i++)
            {
                // Players are numbered from 1; all presses land before the single frame below.
                Devices[player - 1].Input(code);
            }
            Engine.Frame(0.02f);
        }

        /// <summary>The texts an active object of this name shows (under any parent).</summary>
        protected static string TextOf(string path) =>
            Engine.ActiveObjects().Select(o => o.GetComponent<TMPro.TMP_Text>())
                .Where(t => t != null && PathOf(t.transform).EndsWith(path)).Select(t => t.text).FirstOrDefault();

        /// <summary>The text of an active object under player n's panel, by its path inside the panel.</summary>
        protected static string PanelText(int player, string path)
        {
            var panel = Engine.ActiveObjects().Select(o => o.GetComponent<FruitSlots._SRC.FSM_PlayerFruit.FruitsPlayerFSM>()).First(p => p != null && p.Index == player);
            return panel.GetComponentsInChildren<TMPro.TMP_Text>().Where(t => PathOf(t.transform).EndsWith(path)).Select(t => t.text).FirstOrDefault();
        }

        protected static string PathOf(Transform t) => Program.PathOf(t);

        public void Dispose()
        {
            Engine.Reset();
        }
    }
}
