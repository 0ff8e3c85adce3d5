/*
 * Checks the wire pieces under the RPC client. Message headers go through HeaderExternalizer's
 * GetBytes and Parse and come back equal, and an empty payload parses to default values. The
 * 4-byte length prefix has a fixed byte order, and Compress and Decompress reverse each other for
 * both byte arrays and strings.
 */
using System.Linq;
using pelvotro.network;
using pelvotro.network.proto;
using pelvotro.pangolin.model;
using Xunit;

namespace Pangolin.Tests.Network
{
    public class NetworkFramingTests
    {
        [Fact]
        public void HeadersRoundTripThroughTheExternalizer()
        {
            var externalizer = new HeaderExternalizer();
            var request = new ClientServerMessageHeader
            {
                version = "1.2", service = "user", tokenid = "7-1234", authentication = "ticket",
                supportsCompression = true, platform = Platform.UNITY, shard = -3, clide = "c1",
            };
            var reply = new ServerClientMessageHeader
            {
                version = "1.2", timestamp = 1700000000000L, tokenid = "7-1234", status = GatewayStatus.GW_MAINTENANCE,
                newversion = new VersionInfoTO { latestVersion = "2.0", forcedUpgrade = true },
                messages = new[] { new SystemMessageTO { text = "down soon", expiry = 5 }, new SystemMessageTO { text = "back" } },
                compressed = true, redirectHost = "localhost", redirectPort = 9000,
            };

            // Each header is parsed as the type it was written as, one for requests and one for
            // replies.
            var req = externalizer.Parse<ClientServerMessageHeader>(externalizer.GetBytes(request));
            var rep = externalizer.Parse<ServerClientMessageHeader>(externalizer.GetBytes(reply));

            // The negative shard and the Platform enum must survive the round trip along with the
            // strings.
            Assert.Equal(("1.2", "user", "7-1234", "ticket", true, Platform.UNITY, -3, "c1"),
                (req.version, req.service, req.tokenid, req.authentication, req.supportsCompression, req.platform, req.shard, req.clide));
            Assert.Equal((1700000000000L, GatewayStatus.GW_MAINTENANCE, "2.0", true, true, "localhost", 9000),
                (rep.timestamp, rep.status, rep.newversion.latestVersion, rep.newversion.forcedUpgrade, rep.compressed, rep.redirectHost, rep.redirectPort));
            // Both system messages come back in order, including the second one that has no
            // expiry.
            Assert.Equal(new[] { "down soon", "back" }, rep.messages.Select(m => m.text));
        }

        [Fact]
        public void AnEmptyPayloadGivesTheDefaults()
        {
            var rep = new HeaderExternalizer().Parse<ServerClientMessageHeader>(new byte[0]);

            // Messages comes back as an empty array, not null, while the absent newversion stays
            // null.
            Assert.Equal((GatewayStatus.GW_OK, null, 0), (rep.status, rep.newversion, rep.messages.Length));
        }

        [Fact]
        public void TheLengthPrefixIsFourBytesBigEndianAndRoundTrips()
        {
            var prefix = NetworkUtils.intToByteArray(-300);

            // -300 is 0xFFFFFED4 in two's complement, written with the most significant byte
            // first.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFE, 0xD4 }, prefix);
            Assert.Equal(-300, NetworkUtils.byteArrayToInt(prefix));
        }

        [Fact]
        public void GzipCompressesAndDecompresses()
        {
            // 500 copies of a 20-character line make 10,000 characters, so the packed form must
            // come in under 1,000 bytes.
            var text = string.Concat(Enumerable.Repeat("the same line again ", 500));

            var packed = NetworkUtils.Compress(System.Text.Encoding.UTF8.GetBytes(text));

            Assert.True(packed.Length < text.Length / 10);
            Assert.Equal(text, System.Text.Encoding.UTF8.GetString(NetworkUtils.Decompress(packed)));
            // The string overloads must give the same text back as the byte-array path.
            Assert.Equal(text, NetworkUtils.Decompress(NetworkUtils.Compress(text)));
        }
    }
}
