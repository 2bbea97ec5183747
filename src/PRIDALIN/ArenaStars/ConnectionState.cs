/*
 * Defines the states a TTServerConnection runs through, and a state that picks the server with the
 * lowest latency. PingServersState connects to each listed server in turn and sends up to three
 * timestamped pings per server. It keeps each server's lowest round-trip time and drops servers
 * that fail to connect or reject the ping. When it runs past the list, it disconnects and writes
 * the chosen index to bestServerIndex. It then calls SetState with a NullServerState, whose
 * overrides do nothing.
 */
using System.Collections.Generic;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Base for connection states; each derived state reacts to connect failures, forced
    /// disconnects, per-frame ticks and ENet events while it is active.
    /// </summary>
    public abstract class ConnectionState
    {
        /// <summary>
        /// Connection this state drives; PingServersState dereferences it from OnEnterState on, so
        /// it has to be set before the state is entered.
        /// </summary>
        public TTServerConnection serverConnection;

        public abstract void OnFailedToConnect(NetMatchErrorResponse? msg);

        public abstract void ForceDisconnect();

        public abstract void OnEnterState();

        public abstract void OnLeaveState();

        public abstract void Tick(float dt);

        public abstract void HandleEvent(ENetEvent e);

        /// <summary>
        /// Raw packets are optional to handle: the default ignores them, and neither state here
        /// overrides it.
        /// </summary>
        public virtual void OnNetPacket(byte[] buffer)
        {
        }
    }

    /// <summary>
    /// Idle state that ignores every call; PingServersState switches to it once it has a result or
    /// nothing to ping.
    /// </summary>
    public class NullServerState : ConnectionState
    {
        public override void OnFailedToConnect(NetMatchErrorResponse? msg)
        {
        }

        public override void ForceDisconnect()
        {
        }

        public override void OnEnterState()
        {
        }

        public override void OnLeaveState()
        {
        }

        public override void Tick(float dt)
        {
        }

        public override void HandleEvent(ENetEvent e)
        {
        }
    }

    public class PingServersState : ConnectionState
    {
        /// <summary>
        /// Seconds a server may take, counted in ticks spent on it, before pinging moves on to the
        /// next server.
        /// </summary>
        private const float PING_ATTEMPT_TIMEOUT_SECONDS = 10.0f;
        /// <summary>
        /// Pings sent to each server; a server that has answered as many is left at once.
        /// </summary>
        private const int MAX_PING_ATTEMPTS = 3;

        /// <summary>
        /// Per-server ping progress. It is a struct stored in a List, so reading an element gives a
        /// copy and every change has to be written back by index.
        /// </summary>
        struct PingServerResults
        {
            /// <summary>
            /// Pings sent; pingCount below counts the ones answered successfully.
            /// </summary>
            public int sentPings;
            public int pingCount;
            public int serverIndex;
            /// <summary>
            /// Starts at double.MaxValue, so a server that never answers loses to any server that
            /// did.
            /// </summary>
            public double lowestRoundTripTime;
            public float pingTimeoutTimer;
        }

        //list of server ping times
        private List<PingServerResults> _pingServerResults;
        /// <summary>
        /// Same List instance as serverConnection.ServerList, so removing an entry here also
        /// removes it from the connection's list and keeps bestServerIndex valid for that list.
        /// </summary>
        private List<ServerSettings> _serverSettings;

        /// <summary>
        /// Index into both lists; they stay aligned because every removal is made on both at the
        /// same position.
        /// </summary>
        private int _currentPingServerIndex;

        public PingServersState()
        {
        }

        /// <summary>
        /// Drops the server being pinged and steps the index back one, so the increment in
        /// SwitchToNextPingServer lands on the entry that moved into its slot. For example, failing
        /// at index 1 of three entries leaves two; the index goes to 0 and then 1, which is the old
        /// third server.
        /// </summary>
        public override void OnFailedToConnect(NetMatchErrorResponse? msg)
        {
            _serverSettings.RemoveAt(_currentPingServerIndex);
            _pingServerResults.RemoveAt(_currentPingServerIndex);
            _currentPingServerIndex--;
            SwitchToNextPingServer();
        }

        public override void ForceDisconnect()
        {
            //don't care, this will succeed in leaving
        }

        /// <summary>
        /// Abandons pinging from outside: listeners are told the player left matchmaking, then the
        /// connection is dropped.
        /// </summary>
        public void CancelPing()
        {
            serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
            serverConnection.Disconnect();
        }

        public override void OnEnterState()
        {
            // Flags the pass as running; OnLeaveState clears it again.
            serverConnection.pingInProgress = true;
            serverConnection.DefaultWriteKeys();

            // With no servers nothing can be chosen, so -1 is recorded and the state ends at once.
            if (serverConnection.ServerList.Count == 0)
            {
                serverConnection.bestServerIndex = -1;
                serverConnection.SetState(new NullServerState());
                return;
            }

            // A single server needs no comparison, so index 0 is chosen without connecting.
            if (serverConnection.ServerList.Count == 1)
            {
                serverConnection.bestServerIndex = 0;
                serverConnection.SetState(new NullServerState());
                return;
            }

            // Ping responses are routed to OnHandlePingResponse only in the multi-server pass;
            // OnLeaveState removes the registration.
            serverConnection
                .MessageHandler
                .RegisterMessage<NetMatchPingResponse>(NetMessageType.NetMatchPingResponse, OnHandlePingResponse);

            _currentPingServerIndex = 0;

            _serverSettings = serverConnection.ServerList;

            // One result per server, in list order, so result i describes _serverSettings[i].
            _pingServerResults = new List<PingServerResults>(_serverSettings.Count);
            for (int i = 0; i < _serverSettings.Count; i++)
            {
                PingServerResults pingResults;
                pingResults = new PingServerResults();
                pingResults.serverIndex = i;
                pingResults.pingCount = 0;
                pingResults.lowestRoundTripTime = double.MaxValue;
                pingResults.pingTimeoutTimer = 0.0f;
                _pingServerResults.Add(pingResults);
            }

            // Connects to the first server over the unreliable sequenced channel; pings are then
            // sent from Tick.
            serverConnection.ConnectToAddress(_serverSettings[_currentPingServerIndex].serverAddress,
                _serverSettings[_currentPingServerIndex].serverPort, (int)NetReservedChannelIndex.UnreliableSequenced);
        }

        public override void OnLeaveState()
        {
            // Clears the flag and the ping-response handler whichever way the state is left.
            serverConnection.pingInProgress = false;
            serverConnection.MessageHandler.UnRegisterMessage(NetMessageType.NetMatchPingResponse);
        }

        /// <summary>
        /// A failed response removes the server just as a connection failure does; a successful one
        /// records a round-trip sample.
        /// </summary>
        private void OnHandlePingResponse(NetMatchPingResponse msg)
        {
            if (!msg.Success)
            {
                _pingServerResults.RemoveAt(_currentPingServerIndex);
                _serverSettings.RemoveAt(_currentPingServerIndex);
                _currentPingServerIndex--;
                SwitchToNextPingServer();
                return;
            }

            // The round trip is the current GetTimeStampInMS value minus the response's Timestamp;
            // SendPing puts the same clock's value in the request. For example, 5042 − 5000 gives
            // 42 ms, which is kept only if it is below earlier samples.
            var currentTimeMS = (double)serverConnection.GetTimeStampInMS();
            var pingResult = _pingServerResults[_currentPingServerIndex];
            pingResult.lowestRoundTripTime = System.Math.Min(pingResult.lowestRoundTripTime, currentTimeMS - msg.Timestamp);
            pingResult.pingCount++;
            
            // Writes the modified copy back; without this the struct change would be lost.
            _pingServerResults[_currentPingServerIndex] = pingResult;
        }

        /// <summary>
        /// Counts the ping and sends one NetMatchPingRequest carrying a version string and the
        /// current millisecond timestamp.
        /// </summary>
        private void SendPing()
        {
            //increment the sent pings
            var pingResult = _pingServerResults[_currentPingServerIndex];
            pingResult.sentPings++;
            _pingServerResults[_currentPingServerIndex] = pingResult;

            // The request is nested: the ping table goes into a NetMessageTable tagged
            // NetMatchPingRequest, then into a one-element vector inside a NetMessage with the
            // local timestamp and message version. Finish closes the buffer, and SizedByteArray
            // returns only the used bytes.
            FlatBufferBuilder fbb = new FlatBufferBuilder(1024);
            var pingVersionString = fbb.CreateString("TITONv0.10.3");
            var pingRequestOff =
                NetMatchPingRequest.CreateNetMatchPingRequest(
                    fbb, pingVersionString, serverConnection.GetTimeStampInMS());
            var netMessageTable =
                NetMessageTable.CreateNetMessageTable(fbb, NetMessageType.NetMatchPingRequest, pingRequestOff.Value);
            var netMessageVec = NetMessage.CreateMessageVector(fbb, new[] { netMessageTable });
            var netMsg = NetMessage.CreateNetMessage(
                fbb, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), netMessageVec);
            fbb.Finish(netMsg.Value);
            serverConnection.Send(fbb.SizedByteArray(), 0, true);
        }

        public override void Tick(float dt)
        {
            // After the last server the index runs past the list, so ticks that arrive before the
            // state changes do nothing.
            if (_currentPingServerIndex >= _pingServerResults.Count)
            {
                return;
            }

            // The timeout grows only while this server is current; SwitchToNextPingServer resets
            // the next server's timer to zero.
            var pingResult = _pingServerResults[_currentPingServerIndex];
            pingResult.pingTimeoutTimer += dt;
            _pingServerResults[_currentPingServerIndex] = pingResult;

            // Move on after 10 s without finishing or once every sent ping has been answered. At
            // most 3 pings are sent per server, one per tick until that limit.
            if (pingResult.pingTimeoutTimer > PING_ATTEMPT_TIMEOUT_SECONDS ||
                _pingServerResults[_currentPingServerIndex].pingCount >= MAX_PING_ATTEMPTS)
            {
                SwitchToNextPingServer();
            }
            else if(_pingServerResults[_currentPingServerIndex].sentPings < MAX_PING_ATTEMPTS)
            {
                SendPing();
            }
        }

        /// <summary>
        /// Received packets go to the connection's message handling, where registered ping
        /// responses reach OnHandlePingResponse; a disconnect moves on to the next server.
        /// </summary>
        public override void HandleEvent(ENetEvent e)
        {
            switch (e.type)
            {
                case ENetEventType.ENET_EVENT_TYPE_CONNECT:
                    break;
                case ENetEventType.ENET_EVENT_TYPE_RECEIVE:
                    serverConnection.HandleNetMesage(e.packet);
                    break;
                case ENetEventType.ENET_EVENT_TYPE_DISCONNECT:
                    SwitchToNextPingServer();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Advances to the next server or, past the end, disconnects and picks the best one. The
        /// failure paths also reach it after they step the index back.
        /// </summary>
        private void SwitchToNextPingServer()
        {
            _currentPingServerIndex++;
            if (_currentPingServerIndex >= _pingServerResults.Count)
            {
                //wrap it up now
                serverConnection.Disconnect();
                // The disconnect happens first; FindBestServer then moves to the null state or
                // raises FailedToConnect.
                FindBestServer();
            }
            else
            {
                var pingResult = _pingServerResults[_currentPingServerIndex];
                pingResult.pingTimeoutTimer = 0;
                _pingServerResults[_currentPingServerIndex] = pingResult;
                serverConnection.ConnectToAddress(_serverSettings[_currentPingServerIndex].serverAddress,
                    _serverSettings[_currentPingServerIndex].serverPort, (int)NetReservedChannelIndex.UnreliableSequenced);
            }
        }

        private void FindBestServer()
        {
            // Failures removed every server, so FailedToConnect is raised and bestServerIndex is
            // not written.
            if (_serverSettings.Count == 0)
            {
                serverConnection.RaiseEvent(eServerConnectionEvent.FailedToConnect, this);
                return;
            }

            // Linear scan for the smallest lowest round-trip time, where ties keep the earlier
            // server: times 80, 42, 42 pick index 1. If no server answered, all are MaxValue and
            // index 0 wins.
            int bestServer = 0;
            double lowestRoundTripTimeMS = _pingServerResults[bestServer].lowestRoundTripTime;
            for (int i = 1; i < _pingServerResults.Count; i++)
            {
                if (_pingServerResults[i].lowestRoundTripTime < lowestRoundTripTimeMS)
                {
                    bestServer = i;
                    lowestRoundTripTimeMS = _pingServerResults[i].lowestRoundTripTime;
                }
            }
            
            // The index refers to the connection's server list as trimmed during pinging.
            serverConnection.bestServerIndex = bestServer;

            serverConnection.SetState(new NullServerState());
        }
    }
}
