/*
 * Serializes a chest that holds one derived prize and one base prize to JSON, reads it back, and
 * checks that each element keeps its concrete type and fields, and that copying keeps the derived
 * type too.
 */
using valvivex;
using Xunit;

namespace Pangolin.Tests.Valvivex
{
    public class ValvivexJsonTests
    {
        public class Prize : ValvivexItem, DerivedValvivexItem
        {
            public string id = "";
            /// <summary>
            /// Reading skips every key and writing emits nothing, so only JSON carries these fields
            /// here.
            /// </summary>
            protected override void ReadKey(int key, ProtoInput input) { input.Skip(); }
            public override void Write(ProtoOutput output) { }
        }

        public class CoinPrize : Prize
        {
            public int coins;
        }

        public class Chest
        {
            public Prize[] prizes;
        }

        [Fact]
        public void ADerivedItemComesBackAsItsConcreteType()
        {
            var json = ValvivexJson.Serialize(new Chest { prizes = new Prize[] { new CoinPrize { id = "c", coins = 50 }, new Prize { id = "p" } } });

            var back = ValvivexJson.Deserialize<Chest>(json);

            var coins = Assert.IsType<CoinPrize>(back.prizes[0]);
            Assert.Equal(("c", 50), (coins.id, coins.coins));
            // Assert.IsType checks the exact type, so this fails if the base prize comes back as a
            // CoinPrize.
            Assert.IsType<Prize>(back.prizes[1]);
            Assert.IsType<CoinPrize>(ValvivexJson.Copy(coins));
        }
    }
}
