/*
 * Tests SALocker's retain count: the lock callback fires on the first Retain and the release
 * callback only when the last holder releases.
 */
using System.Collections.Generic;
using Xunit;

namespace Pangolin.Tests.Core
{
    public class LockTests
    {
        [Fact]
        public void TheLockStaysOnUntilTheLastHolderLetsGo()
        {
            var heard = new List<string>();
            var locker = new SALocker(() => heard.Add("locked"), () => heard.Add("released"));

            var dialog = locker.Retain();
            var transition = locker.Retain();
            dialog.Release();
            // A repeated Release by the same holder must not count, or the lock would open while
            // transition still holds it.
            dialog.Release();
            Assert.False(locker.Unlocked);

            transition.Release();
            Assert.True(locker.Unlocked);
            Assert.True(transition.IsReleased);

            locker.Retain();
            Assert.Equal(new[] { "locked", "released", "locked" }, heard);
        }
    }
}
