/*
 * Runs the game without an engine. It builds the scene and publishes one device per player, then
 * loops, advancing frames by the real time that has passed. A reader thread feeds console lines
 * into a queue, and the commands are drained and run on the main thread between frames. So scene
 * code is touched only from that thread, and each input, plug change or show takes effect before
 * the next frame.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Config;
using SolreTec.Common.Device;
using TMPro;
using UnityEngine;
using ZalmeNo;

namespace FruitSlots.Host
{
    /// <summary>Does the engine's part: loads the scene, plugs in N typed devices (players 1..N), runs frames in real time
    /// and reads one command a line: "n up|down|first|second", "unplug n", "plug n", "show", "quit".</summary>
    public static class Program
    {
        /// <summary>
        /// Devices keyed by player number, 1 to N; unplugging keeps the entry and only clears
        /// Connected.
        /// </summary>
        private static readonly Dictionary<int, TypedDevice> Devices = new Dictionary<int, TypedDevice>();

        public static void Main(string[] args)
        {
            BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));
            // The first argument sets the player count: for example, 3 gives players 1 to 3, and a
            // missing or non-numeric argument gives 2.
            var players = args.Length > 0 && int.TryParse(args[0], out var n) ? n : 2;
            GameScene.Build();
            for (var i = 1; i <= players; i++)
            {
                Devices[i] = new TypedDevice(i);
            }
            RefreshDevices();

            var commands = new BlockingCollection<string>();
            // The background reader blocks on ReadLine so the frame loop never waits for input; at
            // the end of input it queues quit so the loop stops.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.Add("quit");
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            var last = 0.0;
            while (true)
            {
                // Every queued command runs before the next frame, and quit returns from Main.
                while (commands.TryTake(out var command))
                {
                    if (!Execute(command.Trim()))
                    {
                        return;
                    }
                }
                // Each frame gets the real seconds since the one before; the first counts from the
                // stopwatch start. The 20 ms sleep holds the loop to about 50 frames a second at
                // most.
                var now = clock.Elapsed.TotalSeconds;
                Engine.Frame((float)(now - last));
                last = now;
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Republishes the whole list, connected or not, so a plug change reaches the game.
        /// </summary>
        private static void RefreshDevices()
        {
            Settings.GlobalModel.Set("PlayersDevices", Devices.Values.Cast<APlayerDevice>().ToList());
        }

        private static bool Execute(string command)
        {
            // Extra spaces are dropped, so "1  down" still splits into two words.
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 1 && words[0] == "quit")
            {
                return false;
            }
            if (words.Length == 1 && words[0] == "show")
            {
                Show();
                return true;
            }
            // Accepts plug or unplug only for a known player; an unknown number falls through to
            // the help line.
            if (words.Length == 2 && int.TryParse(words[1], out var plugged) && Devices.ContainsKey(plugged) && words[0] is "plug" or "unplug")
            {
                Devices[plugged].Connected = words[0] == "plug";
                RefreshDevices();
                return true;
            }
            var codes = new Dictionary<string, ECustomInputCode>
            {
                ["up"] = ECustomInputCode.ScrollMoveUp,
                ["down"] = ECustomInputCode.ScrollMoveDown,
                ["first"] = ECustomInputCode.FirstButton,
                ["second"] = ECustomInputCode.SecondButton
            };
            // The player number comes first: for example, "2 first" sends FirstButton to player
            // 2's device.
            if (words.Length == 2 && int.TryParse(words[0], out var player) && Devices.TryGetValue(player, out var device)
                && codes.TryGetValue(words[1], out var code))
            {
                device.Input(code);
                return true;
            }
            Console.WriteLine($"? {command}: try \"1 down\", \"1 first\", \"unplug 2\", \"plug 2\", \"show\" or \"quit\"");
            return true;
        }

        /// <summary>Prints every active object that shows a text, with the text.</summary>
        public static void Show()
        {
            // Unlike the examples' Print, this skips disabled texts and prefixes each line with
            // the object's path.
            foreach (var text in Engine.ActiveObjects().Select(o => o.GetComponent<TMP_Text>())
                         .Where(t => t != null && t.enabled && !string.IsNullOrEmpty(t.text)))
            {
                Console.WriteLine($"{PathOf(text.transform)}: {text.text}");
            }
        }

        /// <summary>
        /// Builds the full path from the root by recursion, for example Game/Players/Player/Bet.
        /// </summary>
        public static string PathOf(Transform t) => t.parent == null ? t.gameObject.name : $"{PathOf(t.parent)}/{t.gameObject.name}";
    }
}
