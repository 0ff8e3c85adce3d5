/*
 * Tests EventBus delivery: listeners by event type, child buses receiving what the master fires,
 * one-shot and removed listeners, and listeners tied to a GameObject being dropped once it is
 * destroyed.
 */
using System.Collections.Generic;
using pelvotro.eventbus;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Bus
{
    public class EventBusTests
    {
        struct Scored { public int points; }

        readonly List<string> heard = new List<string>();

        [Fact]
        public void ListenersAndChildBusesGetWhatIsFired()
        {
            var master = new EventBus("Master");
            var child = new EventBus("Profile");
            master.AddListener<Scored>(e => heard.Add("master " + e.points));
            child.AddListener<Scored>(e => heard.Add("child " + e.points));
            master.AddChildBusListener(child);
            // Adding the same child twice is expected to deliver once, so "child 3" appears a
            // single time.
            master.AddChildBusListener(child);

            master.Fire(new Scored { points = 3 });

            Assert.Equal(new[] { "master 3", "child 3" }, heard);
        }

        [Fact]
        public void AOneShotListenerFiresOnceAndARemovedOneNotAtAll()
        {
            var bus = new EventBus();
            System.Action<Scored> removed = e => heard.Add("removed");
            bus.AddListener(removed);
            bus.AddOneShotListener<Scored>(e => heard.Add("once " + e.points));
            // The one-shot is heard on the first Fire only; the removed listener is never heard.
            bus.RemoveListener(removed);

            bus.Fire(new Scored { points = 1 });
            bus.Fire(new Scored { points = 2 });

            Assert.Equal(new[] { "once 1" }, heard);
        }

        [Fact]
        public void AListenerTiedToAGameObjectIsDetachedWhenItIsDestroyed()
        {
            EngineLoop.Reset();
            var bus = new EventBus();
            var screen = new GameObject("Screen");
            bus.AddListener<Scored>(e => heard.Add("screen " + e.points), screen);
            bus.Fire(new Scored { points = 1 });

            Object.Destroy(screen);
            // Unity's Destroy takes effect at the end of the frame, so a step must run before the
            // second Fire.
            EngineLoop.Step();
            bus.Fire(new Scored { points = 2 });

            Assert.Equal(new[] { "screen 1" }, heard);
        }
    }
}
