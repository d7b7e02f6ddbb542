using System;
using System.Collections.Generic;
using SELMELIO.Utilities;
using Xunit;

namespace TeacherSpace.Tests
{
    /// <summary>The reader's toasts and SDK commands travel over MessageBus by message type and token.</summary>
    public class MessageBusTests
    {
        [Fact]
        public void SendReachesOnlyReceiversOfTheSameTypeAndToken()
        {
            var bus = new MessageBus();
            var innerBook = new List<string>();
            var noToken = new List<string>();
            var numbers = new List<int>();
            object reader = new object();
            bus.Register<string>(reader, "INNERBOOK", innerBook.Add);
            bus.Register<string>(reader, noToken.Add);
            bus.Register<int>(reader, numbers.Add);

            bus.Send("saved", "INNERBOOK");
            bus.Send("login");
            bus.Send("other", "MYTEXTBOOK");

            Assert.Equal(new[] { "saved" }, innerBook);
            Assert.Equal(new[] { "login" }, noToken);
            Assert.Empty(numbers);
            GC.KeepAlive(reader);
        }

        [Fact]
        public void UnregisterStopsDelivery()
        {
            var bus = new MessageBus();
            var received = new List<string>();
            object reader = new object();
            bus.Unregister<string>(reader, "INNERBOOK");
            bus.Register<string>(reader, "INNERBOOK", received.Add);
            bus.Send("first", "INNERBOOK");
            bus.Unregister<string>(reader, "INNERBOOK");
            bus.Send("second", "INNERBOOK");

            Assert.Equal(new[] { "first" }, received);
            GC.KeepAlive(reader);
        }
    }
}
