using System.Collections.Generic;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using Xunit;

namespace ArenaStars.Tests.Net {
    public class PingServersTests {
        static List<ServerSettings> Servers(params string[] addresses) {
            var list = new List<ServerSettings>();
            for (int i = 0; i < addresses.Length; i++) {
                list.Add(new ServerSettings { serverAddress = addresses[i], serverPort = 47190 + i });
            }
            return list;
        }

        // A ping reply as a server sends it: the request's timestamp echoed back, sealed under the connection's key.
        static byte[] PingReply(TTServerConnection conn, ulong echoedTimestamp) {
            var b = new FlatBufferBuilder(64);
            var reply = NetMatchPingResponse.CreateNetMatchPingResponse(b, true, echoedTimestamp);
            var table = NetMessageTable.CreateNetMessageTable(b, NetMessageType.NetMatchPingResponse, reply.Value);
            var msg = NetMessage.CreateNetMessage(b, 0, TTServerConnection.MESSAGE_VERSION, NetMessage.CreateMessageVector(b, new[] { table }));
            b.Finish(msg.Value);
            return MBedCrypto.Seal(conn.serverWriteKey, 0, b.SizedByteArray());
        }

        // Servers are pinged in turn (each for up to 10 s); the lowest round trip wins, not the first.
        [Fact]
        public void PicksTheServerWithTheLowestRoundTrip() {
            var conn = new TTServerConnection();
            conn.FindBestServerFromPing(Servers("127.0.0.1", "127.0.0.1"));
            Assert.True(conn.pingInProgress);

            conn.HandleNetMesage(PingReply(conn, conn.GetTimeStampInMS() - 300));
            conn.Tick(11f);
            conn.HandleNetMesage(PingReply(conn, conn.GetTimeStampInMS() - 30));
            conn.Tick(11f);

            Assert.Equal(1, conn.bestServerIndex);
            Assert.False(conn.pingInProgress);
            Assert.IsType<NullServerState>(conn.state);
        }

        // A server that answers each of its three pings is left at once, without waiting out the 10 s.
        [Fact]
        public void AServerThatAnswersEveryPingIsLeftAtOnce() {
            var conn = new TTServerConnection();
            conn.FindBestServerFromPing(Servers("127.0.0.1", "127.0.0.1"));

            for (int server = 0; server < 2; server++) {
                for (int ping = 0; ping < 3; ping++) {
                    conn.Tick(0.1f);
                    conn.HandleNetMesage(PingReply(conn, conn.GetTimeStampInMS() - 30));
                }
                conn.Tick(0.1f);
            }

            Assert.False(conn.pingInProgress);
        }

        // The ping PingServersState builds (sent once the peer connects), as a server opens and reads it.
        [Fact]
        public void PingRequestReachesTheServerWithVersionAndTimestamp() {
            using (var server = ENetHost.CreateServer("127.0.0.1", 47210, 4, 2)) {
                var conn = new TTServerConnection();
                var servers = Servers("127.0.0.1", "127.0.0.1");
                servers.ForEach(s => s.serverPort = 47210);
                conn.FindBestServerFromPing(servers);

                byte[] packet = null;
                for (int i = 0; i < 200 && packet == null; i++) {
                    conn.Tick(0.01f);
                    ENetEvent e;
                    while (server.Service(5, out e)) {
                        if (e.type == ENetEventType.RECEIVE) packet = e.packet;
                    }
                }

                var msg = NetMessage.GetRootAsNetMessage(new ByteBuffer(MBedCrypto.Open(conn.clientWriteKey, packet)));
                Assert.Equal(TTServerConnection.MESSAGE_VERSION, msg.Version);
                Assert.Equal(NetMessageType.NetMatchPingRequest, msg.Message(0).Value.MessageType);
                var ping = msg.Message(0).Value.Message<NetMatchPingRequest>().Value;
                Assert.Equal("TITONv0.10.3", ping.Version);
                Assert.InRange(conn.GetTimeStampInMS() - ping.Timestamp, 0UL, 5000UL);
            }
        }

        // Servers that cannot be connected to are dropped from the shared list; none left is a failure.
        [Fact]
        public void NoReachableServerRaisesFailedToConnect() {
            var conn = new TTServerConnection();
            var events = new List<eServerConnectionEvent>();
            conn.OnServerEvent += (e, s) => events.Add(e);
            var servers = Servers("999.1.1.1", "not a host");

            conn.FindBestServerFromPing(servers);

            Assert.Empty(servers);
            Assert.Equal(new[] { eServerConnectionEvent.FailedToConnect }, events);
        }
    }
}
