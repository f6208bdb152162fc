/*
 * Runs one scripted session against ControlsScene. It sets values in Settings.Model and fires
 * model events the way the Rocket game would, advances the engine by fixed spans, then prints the
 * texts on screen. Each step builds on the model state the earlier ones left, so their order
 * matters: the bet comes before the flight, the win after it, and the popups before auto-play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTro.Game;
using FruitSlots.Host;
using TMPro;
using UnityEngine;
using ZalmeNo;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace FruitSlots.Examples.Controls
{
    /// <summary>One short run of the controls: drives the model the way the Rocket game would and prints what they show.</summary>
    public static class Program
    {
        /// <summary>
        /// Lists every active object whose TMP text is not empty; unlike the host's Show, it does
        /// not skip disabled texts and prints names rather than paths.
        /// </summary>
        private static void Print(string step)
        {
            Console.WriteLine($"--- {step}");
            foreach (var text in Engine.ActiveObjects().Select(o => o.GetComponent<TMP_Text>()).Where(t => t != null && !string.IsNullOrEmpty(t.text)))
            {
                Console.WriteLine($"  {text.gameObject.name}: {text.text}");
            }
        }

        /// <summary>
        /// Publishes round 7 in the given phase with coefficient kf, where 100 stands for x1.00
        /// (1300 shows as x13.00), then lets 0.3 s pass so the views react.
        /// </summary>
        private static void Round(PEventGameState state, ulong kf)
        {
            Settings.Model.Set("State", new PPilotState { Id = 7, GameState = state, Value = kf, CurrentTime = 0, EndTime = 9000 });
            Engine.Run(0.3f);
        }

        public static void Main()
        {
            var model = Settings.Model;
            var scene = new ControlsScene();
            model.Set("Messages", new List<string> { "WELCOME", "GOOD LUCK" });
            // Binds player 1 to a connected device before any P1 values are set.
            scene.Player.UpdateDeviceData(1, new TypedDevice(1));
            model.Set("P1Balance", 5000L);
            model.Set("P1Bet", 100);
            Engine.Run(0.3f);
            Print("a player with a balance of 5 000 and a bet of 100");

            Round(PEventGameState.Bet, 100);
            Print("the round takes bets");
            model.Set("P1PilotBet", new PPilotBet { PlaceId = 1, Bet = 100, Status = PPilotBetStatus.Placed });
            model.Set("P1Status", EPilotPlayerStateType.Play);
            // Four flight steps, at x1.50, x3.50, x7.00 and x13.00.
            foreach (var kf in new ulong[] { 150, 350, 700, 1300 })
            {
                Round(PEventGameState.Play, kf);
            }
            Print("the rocket flies up to x13.00");

            // A win at Kf 700 on a bet of 100 pays 700, so the balance goes from 5000 to 5700. One
            // second later the win shows while the counter is still running.
            model.Set("P1PilotBet", new PPilotBet { PlaceId = 1, Bet = 100, Kf = 700, Win = 700, Status = PPilotBetStatus.Win });
            model.Set("P1Status", EPilotPlayerStateType.Win);
            model.Set("P1Balance", 5700L);
            Engine.Run(1f);
            Print("the player grabbed at x7.00: the win shows, the balance waits");
            Engine.Run(4f);
            Print("the balance has counted up");

            Round(PEventGameState.Lose, 1300);
            Print("the round is over");
            Round(PEventGameState.Bet, 100);
            Print("the next round shows the next message");

            // Each tuple is an amount and a kind. Kind 0 is a balance event, cash in when positive
            // and cash out when negative; kind 1 is a jackpot named MEGA; any other kind is a
            // final bonus. All of them go to place 1 through OnPilotEvent.
            foreach (var (amount, kind) in new[] { (100L, 0), (50L, 0), (-30L, 0), (1000L, 1), (200L, 2) })
            {
                var ev = new PPilotEvent();
                switch (kind)
                {
                    case 0:
                        ev.BalanceEvent = new PGameEventBalance { Place = 1, Amount = amount };
                        break;
                    case 1:
                        ev.JackpotEvent = new PGameEventJackpot { Place = 1, Amount = amount, Jackpot = new PEventJackpot { JackpotName = "MEGA" } };
                        break;
                    default:
                        ev.FinalBonus = new PGameEventFinalBonus { Place = 1, Amount = amount };
                        break;
                }
                model.EventManager.Invoke("OnPilotEvent", ev);
            }
            // Six one-second steps let the five queued popups be watched over time.
            for (var i = 1; i <= 6; i++)
            {
                Engine.Run(1f);
                Print($"popups, {i} s after cash in 100, 50, out 30, a jackpot and a final bonus");
            }

            // Sets the start progress to 1 first, then turns auto-play on, with half a second
            // after each.
            model.EventManager.Invoke("OnP1StartAutoPlayChanged", 1f);
            Engine.Run(0.5f);
            Print("auto-play starting");
            model.EventManager.Invoke("OnP1AutoPlayChanged", true);
            Engine.Run(0.5f);
            Print("auto-play on");

            scene.Sizer.SetText("SHORT");
            scene.RectSizer.SetText("A RATHER LONG LABEL");
            Engine.Run(0.1f);
            // The font size is read from the sizer's first TMP text child.
            Console.WriteLine($"--- text sizers: 'SHORT' at font {scene.Sizer.GetComponentsInChildren<TMP_Text>()[0].fontSize}, " +
                              $"the rect sizer's box {scene.Scalable.rect.width}");
            scene.Sizer.SetText("A MUCH LONGER TEXT THAN THE BOX");
            Console.WriteLine($"--- text sizer: a long text at font {scene.Sizer.GetComponentsInChildren<TMP_Text>()[0].fontSize}");

            model.Set("P1Error", "PILOT SERVER ERROR");
            model.Set("P1ErrorVisible", true);
            // A fresh device for player 1 with Connected false is what brings up the unplugged
            // message.
            scene.Player.UpdateDeviceData(1, new TypedDevice(1) { Connected = false });
            Print("the device is unplugged, and an error shows");

            Console.WriteLine($"--- sound toggle: {scene.Sound.sprite.name}");
            // The second print follows the Set with no engine step in between.
            model.Set("Sound", false);
            Console.WriteLine($"--- sound toggle off: {scene.Sound.sprite.name}");

            Engine.Run(0.1f);
            var star = scene.Pool.GetItem();
            var another = scene.Pool.GetItem();
            var third = scene.Pool.GetItem();
            // With two items made at start, taking three should leave 3 active and 3 made.
            Console.WriteLine($"--- pool: 3 taken from 2 made at start: {scene.Pool.CountActive()} active, {scene.Pool.GetListAll().Count} made");
            star.gameObject.SetActive(false);
            // Deactivating an item gives it back, and this checks that the next GetItem returns
            // that same star and that no fourth item is made.
            Console.WriteLine($"--- pool: one given back and taken again: same item {scene.Pool.GetItem() == star}, {scene.Pool.GetListAll().Count} made");

            // If Space types a space and Backspace deletes the last letter, these keys spell 'hey
            // yo'.
            foreach (var key in new[] { "h", "e", "y", "Space", "y", "a", "Backspace", "o" })
            {
                scene.Keyboard.PressKey(key);
            }
            Console.WriteLine($"--- keyboard typed: '{scene.Input.textComponent.text}'; Backspace shows as {scene.KeysDisplay.GetKeyDisplay(new Assets.OnScreenKeyboard.Scripts.KeyDetails { value = "Backspace" }).Display}");
        }
    }
}
