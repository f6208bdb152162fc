using System.Collections.Generic;
using FruitSlots._SRC.Data;
using Google.Protobuf;
using Xunit;
using ZalmeNo.FSM;
using ZalmeNo.Internal.Proto.QuadaNia;
using ZalmeNo.Model;

namespace FruitSlots.Tests
{
    public class FrameworkTests : Scene
    {
        [Fact]
        public void EventsDescriptorBuildsAndItsMessagesRoundTrip()
        {
            var descriptor = QuadaniaEventsReflection.Descriptor;
            Assert.Equal(33, descriptor.MessageTypes.Count);
            Assert.Equal("PEventJackpot", PGameEventJackpot.Descriptor.FindFieldByName("jackpot").MessageType.Name);

            var message = new PGameEvent { Jackpot = new PGameEventJackpot { Amount = 1500, Place = 3, Jackpot = new PEventJackpot { JackpotName = "Gold" } } };
            var parsed = PGameEvent.Parser.ParseFrom(message.ToByteArray());
            Assert.Equal(message, parsed);
            Assert.Equal("Gold", parsed.Jackpot.Jackpot.JackpotName);
        }

        [Fact]
        public void ModelChangeEventCarriesTheValueAndGetFallsBackOnAnotherType()
        {
            var heard = new List<object>();
            Model.EventManager.AddAction<long>("OnP1BalanceChanged", v => heard.Add(v));
            Model.EventManager.AddAction("OnP1BalanceChanged", () => heard.Add("no args"));

            Model.Set("P1Balance", 250L);

            Assert.Equal(new object[] { 250L, "no args" }, heard);
            Assert.Equal(7, Model.Get("P1Balance", 7));
            Assert.Equal(EFruitGameStatus.Unknown, Model.Get("Missing", EFruitGameStatus.Unknown));
        }

        [Fact]
        public void EventArgumentsAreConvertedToTheHandlersTypes()
        {
            long win = -1;
            EFruitGameStatus status = EFruitGameStatus.Unknown;
            Model.EventManager.AddAction<long>("OnP1WinChanged", v => win = v);
            Model.EventManager.AddAction<EFruitGameStatus>("Status", v => status = v);

            Model.EventManager.Invoke("OnP1WinChanged", 0);
            Model.EventManager.Invoke("Status", 2);

            Assert.Equal(0L, win);
            Assert.Equal(EFruitGameStatus.Play, status);
        }

        [State("A")]
        private class StateA : FSMState
        {
            public readonly List<string> Calls = new List<string>();

            [Enter]
            private void EnterThis() => Calls.Add("enter A");

            [Exit]
            private void ExitThis() => Calls.Add("exit A");

            [One(1f)]
            private void Later() => Calls.Add("one A");

            [Bind]
            public virtual void OnPing(long value) => Calls.Add($"ping A {value}");
        }

        [State("B")]
        private class StateB : StateA
        {
            [Enter]
            private void EnterB() => Calls.Add("enter B");

            [Bind]
            public override void OnPing(long value) => Calls.Add($"ping B {value}");
        }

        [Fact]
        public void StateEnterExitOneShotAndBoundMethodsRunWhenTheyShould()
        {
            var fsm = new FSM();
            var a = new StateA();
            var b = new StateB();
            fsm.Add(a);
            fsm.Add(b);

            fsm.Start("A");
            fsm.Invoke("OnPing", 5);
            fsm.Update(0.5f);
            Assert.Equal(new[] { "enter A", "ping A 5" }, a.Calls);
            fsm.Update(0.6f);
            fsm.Update(5f);
            Assert.Equal(new[] { "enter A", "ping A 5", "one A" }, a.Calls);

            fsm.Change("B");
            fsm.Invoke("OnPing", 6);
            fsm.Invoke("Unknown");
            Assert.Equal(new[] { "enter A", "ping A 5", "one A", "exit A" }, a.Calls);
            Assert.Equal(new[] { "enter A", "enter B", "ping B 6" }, b.Calls);

            fsm.Change("A");
            fsm.Update(0.5f);
            Assert.Equal("exit A", b.Calls[^1]);
        }
    }
}
