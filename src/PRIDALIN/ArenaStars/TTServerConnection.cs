using System;
using System.Collections.Generic;
using System.Diagnostics;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The client's ENet connection to the match servers. One peer at a time: the current
    /// ConnectionState decides what to connect to and what to send, and Tick hands it every
    /// event of that peer. Events of a peer that was replaced are dropped.
    /// </summary>
    public partial class TTServerConnection
    {
        /// <summary>
        /// Version of the NetMessage layout; a server expecting another answers VersionMismatch.
        /// </summary>
        public const uint MESSAGE_VERSION = 1;
        private const int MAX_PEERS = 4;
        private const int DEFAULT_CHANNEL_LIMIT = (int)NetReservedChannelIndex.UnreliableSequenced + 1;

        /// <summary>
        /// The keys both ends use until the handshake hands over the player's own keys.
        /// </summary>
        private static readonly byte[] DEFAULT_WRITE_KEY = new byte[MBedCrypto.CHACHA20POLY1305_KEYSIZE];

        private ENetHost _host;
        private bool _peerConnected;
        /// <summary>
        /// Messages sent while the peer is still connecting, sent once it connects.
        /// </summary>
        private readonly List<KeyValuePair<int, byte[]>> _pendingSends = new List<KeyValuePair<int, byte[]>>();
        private readonly Stopwatch _localClock = Stopwatch.StartNew();

        public ENetPeer clientPeer;
        public ConnectionState state;
        public List<ServerSettings> ServerList = new List<ServerSettings>();
        public int bestServerIndex = -1;
        public bool pingInProgress;
        public readonly NetMessageHandler MessageHandler = new NetMessageHandler();

        public byte[] clientWriteKey = new byte[MBedCrypto.CHACHA20POLY1305_KEYSIZE];
        public byte[] serverWriteKey = new byte[MBedCrypto.CHACHA20POLY1305_KEYSIZE];
        /// <summary>
        /// Messages sent since the last connection request; each is sealed under its number.
        /// </summary>
        public uint messageSequence;

        // Match-making choices and the room the match server reserved for the battle server.
        public string roomName = string.Empty;
        public bool hasReservedRoom;
        public ulong matchingId;
        public ulong roomId;
        public ulong handoffId;
        public string multiServerAddress;
        public ushort multiServerPort;

        public event Action<eServerConnectionEvent, ConnectionState> OnServerEvent;
        /// <summary>
        /// (new state, old state)
        /// </summary>
        public event Action<ConnectionState, ConnectionState> OnStateChange;

        public TTServerConnection()
        {
            SetState(new NullServerState());
        }

        /// <summary>
        /// Pings every server in the list and sets bestServerIndex. The list is kept and shared:
        /// servers that cannot be reached are removed from it.
        /// </summary>
        public void FindBestServerFromPing(List<ServerSettings> servers)
        {
            ServerList = servers;
            bestServerIndex = -1;
            SetState(new PingServersState());
        }

        /// <summary>
        /// Leaves the current state, whose OnLeaveState runs first. Listeners hear of the change
        /// before the new state's OnEnterState, so a state that moves on at once is reported
        /// after this one.
        /// </summary>
        public void SetState(ConnectionState newState)
        {
            ConnectionState oldState = state;
            if (oldState != null)
            {
                oldState.OnLeaveState();
            }

            state = newState;
            newState.serverConnection = this;

            if (OnStateChange != null)
            {
                OnStateChange(newState, oldState);
            }

            newState.OnEnterState();
        }

        public void RaiseEvent(eServerConnectionEvent e, ConnectionState fromState)
        {
            if (OnServerEvent != null)
            {
                OnServerEvent(e, fromState);
            }
        }

        /// <summary>
        /// Starts connecting to one server; the state hears CONNECT, or DISCONNECT when it fails.
        /// An address that cannot be used fails at once through the state's OnFailedToConnect.
        /// A peer still held is asked to disconnect first, and its later events are dropped.
        /// </summary>
        public void ConnectToAddress(string address, int port, int channelCount)
        {
            DropPeer(true);

            if (_host == null)
            {
                _host = ENetHost.CreateClient(MAX_PEERS, Math.Max(DEFAULT_CHANNEL_LIMIT, channelCount));
            }

            try
            {
                clientPeer = _host.Connect(address, (ushort)port, Math.Max(1, channelCount));
            }
            catch (ArgumentException)
            {
                clientPeer = null;
            }

            if (clientPeer == null)
            {
                state.OnFailedToConnect(null);
            }
        }

        /// <summary>
        /// Services the host, handing the current peer's events to the state, then ticks the
        /// state (where connection, ping and leave time-outs run).
        /// </summary>
        public void Tick(float dt)
        {
            ENetEvent e;
            while (_host != null && _host.Service(0, out e))
            {
                if (clientPeer == null || e.peer == null || e.peer.native != clientPeer.native)
                {
                    continue;
                }

                if (e.type == ENetEventType.CONNECT)
                {
                    _peerConnected = true;
                    for (int i = 0; i < _pendingSends.Count; i++)
                    {
                        clientPeer.Send((byte)_pendingSends[i].Key, _pendingSends[i].Value, ENetPacketFlags.Reliable);
                    }
                    _pendingSends.Clear();
                }
                else if (e.type == ENetEventType.DISCONNECT)
                {
                    // The library may reuse the peer's slot from here on.
                    clientPeer = null;
                    _peerConnected = false;
                    _pendingSends.Clear();
                }

                state.HandleEvent(e);
            }

            state.Tick(dt);
        }

        /// <summary>
        /// Seals a finished NetMessage under the client write key and sends it to the current peer
        /// on a channel. While the peer is still connecting it is held (and then sent reliably);
        /// with no peer it is dropped.
        /// </summary>
        public void Send(byte[] message, int channel, bool reliable)
        {
            if (clientPeer == null)
            {
                return;
            }

            byte[] data = MBedCrypto.Seal(clientWriteKey, messageSequence++, message);
            if (!_peerConnected)
            {
                _pendingSends.Add(new KeyValuePair<int, byte[]>(channel, data));
                return;
            }

            clientPeer.Send((byte)channel, data, reliable ? ENetPacketFlags.Reliable : ENetPacketFlags.None);
            _host.Flush();
        }

        /// <summary>
        /// The first message on a new connection: a NetMessage with no tables, carrying only the
        /// timestamp and the message version. The server answers with a challenge, or with a
        /// VersionMismatch error.
        /// </summary>
        public void SendConnectionRequest()
        {
            var builder = new FlatBufferBuilder(64);
            VectorOffset messageVector = NetMessage.CreateMessageVector(builder, new Offset<NetMessageTable>[0]);
            Offset<NetMessage> netMessage = NetMessage.CreateNetMessage(builder, GetLocalTimeStamp(), GetMessageVersion(), messageVector);
            builder.Finish(netMessage.Value);
            Send(builder.SizedByteArray(), (int)NetReservedChannelIndex.Reliable, true);
        }

        /// <summary>
        /// Opens a received packet under the server write key and hands each table of its
        /// NetMessage on: an error to the state's OnFailedToConnect, a game update's frame packet
        /// to the state's OnNetPacket, and any other type to the handler the state registered for
        /// it. Unregistered types, and packets not sealed under the key, are dropped.
        /// </summary>
        public void HandleNetMesage(byte[] packet)
        {
            byte[] opened = MBedCrypto.Open(serverWriteKey, packet);
            if (opened == null)
            {
                return;
            }

            NetMessage message = NetMessage.GetRootAsNetMessage(new ByteBuffer(opened));
            for (int i = 0, iEnd = message.MessageLength; i < iEnd; i++)
            {
                NetMessageTable? table = message.Message(i);
                if (!table.HasValue)
                {
                    continue;
                }

                switch (table.Value.MessageType)
                {
                    case NetMessageType.NetMatchErrorResponse:
                        state.OnFailedToConnect(table.Value.Message<NetMatchErrorResponse>());
                        break;
                    case NetMessageType.GameUpdate:
                        GameUpdate? update = table.Value.Message<GameUpdate>();
                        if (update.HasValue)
                        {
                            state.OnNetPacket(update.Value.GetPacketArray());
                        }
                        break;
                    default:
                        MessageHandler.Handle(table.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Drops a packet that arrives while tearing a connection down (it may be sealed under
        /// keys this side has already let go of).
        /// </summary>
        public void IgnoreNetMessage(byte[] packet)
        {
        }

        /// <summary>
        /// Asks the server to close the connection; the state hears the DISCONNECT that follows.
        /// </summary>
        public void Disconnect()
        {
            if (clientPeer != null)
            {
                clientPeer.Disconnect();
            }
        }

        /// <summary>
        /// Leaving on purpose: the state marks itself Disconnecting, so the DISCONNECT (or its
        /// own time-out) ends it.
        /// </summary>
        public void ForceDisconnect()
        {
            state.ForceDisconnect();
            Disconnect();
        }

        /// <summary>
        /// The connection is over: the peer is dropped, the connection goes idle and listeners
        /// hear Disconnect (a listener may start a new state, e.g. to rejoin).
        /// </summary>
        public void Disconnected()
        {
            ConnectionState oldState = state;
            DropPeer(false);
            SetState(new NullServerState());
            RaiseEvent(eServerConnectionEvent.Disconnect, oldState);
        }

        public void DefaultWriteKeys()
        {
            Array.Copy(DEFAULT_WRITE_KEY, clientWriteKey, MBedCrypto.CHACHA20POLY1305_KEYSIZE);
            Array.Copy(DEFAULT_WRITE_KEY, serverWriteKey, MBedCrypto.CHACHA20POLY1305_KEYSIZE);
        }

        /// <summary>
        /// Wall-clock milliseconds (Unix time); ping replies echo it back to measure round trips.
        /// </summary>
        public ulong GetTimeStampInMS()
        {
            return (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Milliseconds since this connection object was made, stamped on every NetMessage.
        /// </summary>
        public ulong GetLocalTimeStamp()
        {
            return (ulong)_localClock.ElapsedMilliseconds;
        }

        public uint GetMessageVersion()
        {
            return MESSAGE_VERSION;
        }

        /// <summary>
        /// Lets go of the current peer: politely when it is connected (the server hears a
        /// disconnect), else at once.
        /// </summary>
        private void DropPeer(bool polite)
        {
            bool wasConnected = _peerConnected;
            _peerConnected = false;
            _pendingSends.Clear();
            if (clientPeer == null)
            {
                return;
            }

            if (polite && wasConnected)
            {
                clientPeer.Disconnect();
            }
            else
            {
                clientPeer.Reset();
            }
            clientPeer = null;
        }
    }
}
