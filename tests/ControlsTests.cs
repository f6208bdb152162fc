using System.Collections.Generic;
using System.Linq;
using CyroTro.Game;
using CyroTro.PilotCommon.UI;
using FruitSlots.Examples.Controls;
using FruitSlots.Host;
using TMPro;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.QuadaNia;

namespace FruitSlots.Tests
{
    /// <summary>The Rocket controls and the keyboard, in the example's scene, driven as their game would.</summary>
    public class ControlsTests : Scene
    {
        private readonly ControlsScene _scene;

        public ControlsTests()
        {
            _scene = new ControlsScene();
            _scene.Player.UpdateDeviceData(1, new TypedDevice(1));
            Model.Set("P1Balance", 5000L);
            Engine.Frame(0.02f);
        }

        private static void Round(PEventGameState state, ulong kf)
        {
            ZalmeNo.Settings.Model.Set("State", new PPilotState { GameState = state, Value = kf, EndTime = 9000 });
            Engine.Run(0.3f);
        }

        private static void Event(PPilotEvent ev) => ZalmeNo.Settings.Model.EventManager.Invoke("OnPilotEvent", ev);

        [Fact]
        public void ThePanelsWinAnimationEndsWithTheNewBalanceShown()
        {
            Model.Set("P1PilotBet", new PPilotBet { Bet = 100, Kf = 700, Win = 700, Status = PPilotBetStatus.Win });
            Model.Set("P1Status", EPilotPlayerStateType.Win);
            Model.Set("P1Balance", 5700L);
            Engine.Run(1.5f);

            Assert.Equal("x7.00", TextOf("Player/Kf"));
            Assert.Equal(EPilotPlayerStateType.WinInfo, Model.Get<EPilotPlayerStateType>("P1Status"));
            Assert.Equal("5 000", TextOf("Player/Balance"));
            Engine.Run(4f);
            Assert.Equal("5 700", TextOf("Player/Balance"));

            var counter = Engine.ActiveObjects().Single(o => o.name == "BalanceCounter").GetComponent<CyroTro.UI.RocketTextAnimCounterMP>();
            counter.SetTextAnim(1f, 9000);
            counter.SetHardText(5700);
            Assert.True(counter.AnimDone);
        }

        [Fact]
        public void CashInsWaitingTogetherMakeOnePopupWithTheirSumAndAJackpotGoesBeforeThem()
        {
            Event(new PPilotEvent { FinalBonus = new PGameEventFinalBonus { Place = 1, Amount = 200 } });
            Event(new PPilotEvent { BalanceEvent = new PGameEventBalance { Place = 1, Amount = 100 } });
            Event(new PPilotEvent { BalanceEvent = new PGameEventBalance { Place = 1, Amount = 50 } });
            Event(new PPilotEvent { JackpotEvent = new PGameEventJackpot { Place = 1, Amount = 1000, Jackpot = new PEventJackpot { JackpotName = "MEGA" } } });
            Event(new PPilotEvent { BalanceEvent = new PGameEventBalance { Place = 2, Amount = 70 } });

            var shown = new List<string>();
            var blocked = false;
            for (var i = 0; i < 500; i++)
            {
                Engine.Frame(0.02f);
                blocked |= Model.GetBool("P1BalanceBlock");
                var popup = $"{TextOf("Popup/Title")} {TextOf("Popup/Value")}";
                if (popup != " " && (shown.Count == 0 || shown[^1] != popup))
                {
                    shown.Add(popup);
                }
            }

            Assert.Equal(new[] { "FINAL BONUS 200", "MEGA 1 000", "CASH IN 150" }, shown);
            Assert.True(blocked);
            Assert.False(Model.GetBool("P1BalanceBlock"));
        }

        [Fact]
        public void KfStatusClimbsALevelAtATimeAndMainKfShowsTheKf()
        {
            Round(PEventGameState.Bet, 100);
            Round(PEventGameState.Play, 350);
            Assert.Equal("GOOD", TextOf("Round/KfLabel"));
            Round(PEventGameState.Play, 5000);
            Assert.Equal("GREAT", TextOf("Round/KfLabel"));
            Assert.Contains("x50</mspace>", TextOf("Round/MainKfText"));

            Round(PEventGameState.Lose, 5000);
            Assert.StartsWith("ROUND OVER", TextOf("Round/Phase"));
            Round(PEventGameState.Bet, 100);
            Assert.Equal("", TextOf("Round/KfLabel"));
            Assert.Null(TextOf("Round/MainKfText"));
        }

        [Fact]
        public void GameMessagesShowTheMessagesInTurnAtEachBetPhase()
        {
            Model.Set("Messages", new List<string> { "ONE", "TWO", "THREE" });
            var shown = new List<string>();
            for (var i = 0; i < 6; i++)
            {
                if (i == 5)
                {
                    Model.Set("Messages", new List<string> { "ONLY" });
                }
                Round(PEventGameState.Bet, 100);
                Engine.Run(0.5f);
                shown.Add(TextOf("Round/MessageText"));
                Round(PEventGameState.Play, 150);
            }

            Assert.Equal(new[] { "ONE", "TWO", "THREE", "ONE", "TWO", "ONLY" }, shown);
        }

        [Fact]
        public void ATextSizerShrinksTheFontForALongTextAndItsGroupFollows()
        {
            _scene.Sizer.SetText("SHORT");
            var font = _scene.Sizer.GetComponentsInChildren<TMP_Text>()[0];
            Assert.Equal(40f, font.fontSize);

            _scene.Sizer.SetText("A MUCH LONGER TEXT THAN THE BOX");
            Assert.Equal(200f / (31 * 20) * 40, font.fontSize, 3);
            Engine.Frame(0.02f);
            Engine.Frame(0.02f);
            var second = Engine.ActiveObjects().Single(o => o.name == "AutoSizer2");
            var other = second.GetComponentsInChildren<TMP_Text>()[0];
            Assert.Equal(font.fontSize, other.fontSize, 3);

            second.GetComponent<TextAutoSizer>().SetText("SHORT");
            Engine.Frame(0.02f);
            Engine.Frame(0.02f);
            Assert.Equal(200f / (31 * 20) * 40, font.fontSize, 3);
        }

        [Fact]
        public void ThePoolGivesBackAnInactiveItemBeforeMakingOneAndTheImageFollowsItsField()
        {
            Engine.Run(0.1f);
            Assert.Equal(0, _scene.Pool.CountActive());
            var items = new[] { _scene.Pool.GetItem(), _scene.Pool.GetItem() };
            Assert.Equal(2, _scene.Pool.GetListAll().Count);
            items[0].gameObject.SetActive(false);
            Assert.Same(items[0], _scene.Pool.GetItem());
            _scene.Pool.GetItem();
            Assert.Equal(3, _scene.Pool.GetListAll().Count);

            Assert.Equal("SoundOn", _scene.Sound.sprite.name);
            Model.Set("Sound", false);
            Assert.Equal("SoundOff", _scene.Sound.sprite.name);
        }

        [Fact]
        public void KeysPressedOnTheKeyboardAreTypedIntoTheInputFieldInOrder()
        {
            foreach (var key in new[] { "h", "e", "y", "Space", "y", "a", "Backspace", "o", "unknown" })
            {
                _scene.Keyboard.PressKey(key);
            }

            Assert.Equal("hey yo", _scene.Input.text);
            Assert.Equal("hey yo", _scene.Input.textComponent.text);
            Assert.Equal("⌫", _scene.KeysDisplay.GetKeyDisplay(new Assets.OnScreenKeyboard.Scripts.KeyDetails { value = "Backspace" }).Display);
        }
    }
}
