/*
 * Drives the client from connecting to a matchmaking server, through a match request, to a
 * hand-off once the server reserves a room. OnEnterState registers five message handlers and opens
 * an ENet connection to the server at bestServerIndex. HandleEvent and the handlers then move
 * _connectionState from Connecting through ConnectionRequest and ChallengeResponse to Connected,
 * as the CONNECT event, the challenge and the acceptance arrive. Tick enforces a connect timeout
 * and short fallbacks for leaving matchmaking and for disconnecting.
 * OnHandleJoinReservedRoomRequest stores the battle server details on the shared connection, and
 * Disconnected passes them on by installing JoinMultiServerState. OnLeaveState removes the same
 * five handlers.
 */
using Google.FlatBuffers;
using System;
using System.Collections.Generic;

using fb = PRIDALIN.ArenaStars.fb;


namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Keeps the protocol step and three timers of one connection attempt in its own fields.
    /// Anything that must reach the next state, such as the reserved-room fields and the write
    /// keys, is written to the inherited serverConnection instead.
    /// </summary>
    public class ConnectToMatchServerState : ConnectionState
    {
        /// <summary>
        /// The connect timer runs until Connected. With a 60 Hz tick (dt about 0.0167) this allows
        /// about 1800 ticks.
        /// </summary>
        private const float CONNECTION_TIMEOUT_SECONDS = 30f;
        /// <summary>
        /// Grace period in Disconnecting. If no DISCONNECT event arrives within it, Tick completes
        /// the teardown and raises Disconnect itself.
        /// </summary>
        private const float DISCONNECTION_TIMEOUT_SECONDS = 3f;
        /// <summary>
        /// Shared by both leave fallbacks in Tick: one after a leave request was sent, and one
        /// after a leave that happened before Connected.
        /// </summary>
        private const float LEAVE_MATCHMAKING_TIMEOUT_SECONDS = 3f;

        /// <summary>
        /// Protocol step. HandleEvent picks its handling from this value, and Tick compares it
        /// against the enum ordering to decide whether the connect timer runs.
        /// </summary>
        private eServerConnectionState _connectionState;
        /// <summary>
        /// Adds up dt while the attempt has not reached Connected, and is compared with
        /// CONNECTION_TIMEOUT_SECONDS.
        /// </summary>
        private float _connectTimer;
        private float _disconnectTimer;
        private float _leaveMatchMakingTimer;
        /// <summary>
        /// Set by SendLeaveMatchMaking and cleared only by a failed leave response. Disconnected
        /// reads it to decide whether a reserved room may still lead to the battle server.
        /// </summary>
        private bool _leftMatchMaking;
        /// <summary>
        /// This timer and _requestedDisconnect track a leave request that was actually sent.
        /// OnLeaveState resets both.
        /// </summary>
        private float _requestToDisconnectTimer;
        private bool _requestedDisconnect;

        /// <summary>
        /// Receives every player-count update the server pushes while the search runs.
        /// </summary>
        public System.Action<fb.NetMatchNumSearchingUpdate> OnNumSearchingUpdated;


        /// <summary>
        /// Called by HandleEvent on the CONNECT event while Connecting. The message sequence
        /// restarts at 0. hasReservedRoom is cleared because Disconnected branches on it, and a
        /// stale true would send a plain disconnect into JoinMultiServerState.
        /// </summary>
        private void SendConnectionRequest()
        {
            _connectionState = eServerConnectionState.ConnectionRequest;
            this.serverConnection.messageSequence = 0;
            this.serverConnection.hasReservedRoom = false; // reset every connection attempt
            this.serverConnection.SendConnectionRequest();
        }

        /// <summary>
        /// Answers the server challenge with the player id and auth token, and moves to
        /// ChallengeResponse.
        /// </summary>
        public void OnHandleChallengeRequest(fb.NetMatchChallengeRequest msg)
        {
            _connectionState = eServerConnectionState.ChallengeResponse;

            // FlatBuffers builds bottom-up, so each part must exist before the part that holds it.
            // The token string comes first, then the response table, the NetMessageTable wrapping
            // it, the one-element vector and the outer NetMessage. Every send in this class
            // repeats this envelope. 1024 is only the starting capacity, and the builder grows as
            // needed.
            var builder = new FlatBufferBuilder(1024);
            uint playerId = TinyApiServer.PlayerId;
            string authToken = TinyApiServer.AuthToken;
            StringOffset tokenOffset = builder.CreateString(authToken);

            Offset<fb.NetMatchChallengeResponse> messageTable = fb.NetMatchChallengeResponse.CreateNetMatchChallengeResponse(builder, playerId, tokenOffset);
            Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, fb.NetMessageType.NetMatchChallengeResponse, messageTable.Value);
            VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
            Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
            builder.Finish(netMessage.Value);

            serverConnection.Send(builder.SizedByteArray(), 0, true);
            // The write keys from PlayerManager are copied only after Send returns, so the
            // response is handed to Send while the connection still holds its earlier keys. Each
            // copy moves exactly the ChaCha20-Poly1305 key size in bytes.
            Array.Copy(PlayerManager.serverWriteKey, this.serverConnection.serverWriteKey, MBedCrypto.CHACHA20POLY1305_KEYSIZE);
            Array.Copy(PlayerManager.clientWriteKey, this.serverConnection.clientWriteKey, MBedCrypto.CHACHA20POLY1305_KEYSIZE);
        }


        // @NOTE: Search request and connection accepted are sent simultaneously
        public void OnHandleNetMatchConnectionAccepted(fb.NetMatchConnectionAccepted msg)
        {
            // @NOTE: Server doesn't care what you put inside the room name...just means the room isn't very interesting
            var builder = new FlatBufferBuilder(1024);
            // Sends one request and then marks the attempt Connected and raises Connect. Setting
            // Connected stops the connect timer and makes SendLeaveMatchMaking send a real leave
            // request.
            StringOffset roomOffset = builder.CreateString(this.serverConnection.roomName);

            Offset<fb.NetMatchMatchMakingCriteria> messageTable = fb.NetMatchMatchMakingCriteria.CreateNetMatchMatchMakingCriteria(builder, roomOffset);
            // Game.nextMatchIsPracticeMatch picks the message type. A practice request carries its
            // own room name and deck data, while the matchmaking criteria carry only the room
            // name.
            fb.NetMessageType messageType = (Game.nextMatchIsPracticeMatch) ? fb.NetMessageType.NetMatchPracticeRequest : fb.NetMessageType.NetMatchMatchMakingCriteria;

            // @NOTE: Server logic will use deck if index is -1, or will get values from initial params
            if (messageType == fb.NetMessageType.NetMatchPracticeRequest)
            {
                Offset<fb.NetMatchPracticeRequest> practiceRequest;

                // A value of -1 means no deck was chosen. Any other value indexes
                // PlayerManager.teams, and the princess, engine and equipped cards of that team
                // are sent with their def id, level and progress.
                if (Game.nextMatchDeckIndex != -1)
                {
                    TeamInst teamInst = PlayerManager.teams.GetInst(Game.nextMatchDeckIndex);
                    CardInst princessCardInst = PlayerManager.cards.GetInst(teamInst.princessCardDefId);
                    CardInst engineCardInst = PlayerManager.cards.GetInst(teamInst.engineCardDefId);

                    Offset<fb.CardInst> princessCardInstFB = fb.CardInst.CreateCardInst(builder, princessCardInst.cardDefId, princessCardInst.level, princessCardInst.progress);
                    Offset<fb.CardInst> engineCardInstFB = fb.CardInst.CreateCardInst(builder, engineCardInst.cardDefId, engineCardInst.level, engineCardInst.progress);

                    // The array has one entry per equipped def id, and an empty list yields an
                    // empty vector. For example, three equipped ids become three CardInst tables,
                    // each looked up by def id in PlayerManager.cards.
                    Offset<fb.CardInst>[] equippedCardInstFB = new Offset<fb.CardInst>[teamInst.equippedCardsDefIds.Length];

                    for (int i = 0; i < equippedCardInstFB.Length; i++)
                    {
                        int cardDefId = teamInst.equippedCardsDefIds[i];
                        CardInst card = PlayerManager.cards.GetInst(cardDefId);

                        equippedCardInstFB[i] = fb.CardInst.CreateCardInst(builder, card.cardDefId, card.level, card.progress);
                    }

                    // Built after every CardInst table exists, because a FlatBuffers vector of
                    // tables only stores offsets to tables that are already finished.
                    VectorOffset equippedCardsVector = fb.NetMatchPracticeRequest.CreateEquippedCardsVector(builder, equippedCardInstFB);

                    practiceRequest = fb.NetMatchPracticeRequest.CreateNetMatchPracticeRequest(builder, roomOffset, Game.nextMatchDeckIndex, princessCardInstFB, engineCardInstFB, equippedCardsVector);
                }
                else
                {
                    // With no deck, only the room name and the -1 index are written.
                    practiceRequest = fb.NetMatchPracticeRequest.CreateNetMatchPracticeRequest(builder, roomOffset, Game.nextMatchDeckIndex);
                }

                Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, messageType, practiceRequest.Value);
                VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
                Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
                builder.Finish(netMessage.Value);
            }
            else
            {
                Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, messageType, messageTable.Value);
                VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
                Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
                builder.Finish(netMessage.Value);
            }

            serverConnection.Send(builder.SizedByteArray(), 0, true);
            _connectionState = eServerConnectionState.Connected;
            serverConnection.RaiseEvent(eServerConnectionEvent.Connect, this);
        }


        /// <summary>
        /// Handles the server's notice that a battle is reserved. It acknowledges, stores where and
        /// how to join, then disconnects. When the DISCONNECT event reaches Disconnected,
        /// hasReservedRoom is true and, with no leave pending, JoinMultiServerState takes over.
        /// </summary>
        public void OnHandleJoinReservedRoomRequest(fb.NetMatchJoinReservedRoomRequest msg)
        {
            // Clears the next-match choices so they do not carry into a later match request.
            Game.nextMatchDeckIndex = -1; // reset
            Game.nextMatchIsPracticeMatch = false; // reset

            var builder = new FlatBufferBuilder(1024);


            // A table offset of 0 sends the response type with no payload table.
            Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, fb.NetMessageType.NetMatchJoinReservedRoomResponse, 0);
            VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
            Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
            builder.Finish(netMessage.Value);

            // @NOTE: Battle is reserved on server, switch to battle server
            serverConnection.Send(builder.SizedByteArray(), 0, true);
            // These fields must be set before Disconnect. Disconnected branches on
            // hasReservedRoom, and JoinMultiServerState reads the address, port, matchingId,
            // roomId and handoffId from the connection.
            serverConnection.hasReservedRoom = true;
            serverConnection.matchingId = msg.MatchingId;
            serverConnection.roomId = msg.RoomId;
            serverConnection.multiServerAddress = msg.ServerAddres;
            serverConnection.multiServerPort = msg.ServerPort;
            serverConnection.handoffId = msg.HandoffId;

            // @NOTE: Disconnect, but request battle all the same...
            serverConnection.Disconnect();
        }

        /// <summary>
        /// Marks the player as leaving. Before Connected it reports LeftMatchMaking and disconnects
        /// at once. Otherwise it sends a leave request and starts the fallback in Tick, which
        /// leaves anyway after 3 seconds without an answer.
        /// </summary>
        public void SendLeaveMatchMaking()
        {
            this._leftMatchMaking = true;

            if (_connectionState != eServerConnectionState.Connected)
            {
                // @NOTE: Not even connected, might as well disconnect immediately
                serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
                serverConnection.Disconnect();
                return;
            }

            var builder = new FlatBufferBuilder(1024);

            Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, fb.NetMessageType.NetMatchLeaveMatchMakingRequest, 0);
            VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
            Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
            builder.Finish(netMessage.Value);

            serverConnection.Send(builder.SizedByteArray(), 0, true);
            // Tick checks this flag before _leftMatchMaking, so once a request is sent only
            // _requestToDisconnectTimer counts.
            this._requestedDisconnect = true;
            this._requestToDisconnectTimer = 0f;
        }


        /// <summary>
        /// A success finishes the leave. A failure clears only _leftMatchMaking, and
        /// _requestedDisconnect stays set, so the fallback in Tick still leaves after its timeout.
        /// </summary>
        public void OnLeaveMatchMakingResponse(fb.NetMatchLeaveMatchMakingResponse msg)
        {
            if (msg.Success)
            {
                serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
                serverConnection.Disconnect();
            }
            else
            {
                // @NOTE: Was probably already left
                _leftMatchMaking = false;
            }
        }

        public void OnNumSearchingUpdate(fb.NetMatchNumSearchingUpdate msg)
        {
            OnNumSearchingUpdated.SafeInvoke(msg);
        }

        /// <summary>
        /// Asks the server to start a match against AI. The request body is empty and no local
        /// state changes.
        /// </summary>
        public void StartAiMatch()
        {
            var builder = new FlatBufferBuilder(1024);

            Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, fb.NetMessageType.NetMatchStartAiMatchRequest, 0);
            VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
            Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
            builder.Finish(netMessage.Value);

            serverConnection.Send(builder.SizedByteArray(), 0, true);
        }

        // ConnectionState
        public override void HandleEvent(ENetEvent e)
        {
            // Dispatches first by protocol step, then by ENet event type. While Connecting only
            // CONNECT matters. In the two handshake steps and Connected, packets go to
            // HandleNetMesage and a drop goes to Disconnected. While Disconnecting, packets are
            // discarded.
            switch (_connectionState)
            {
                case eServerConnectionState.Disconnected: { break; }
                case eServerConnectionState.Connecting:
                    {
                        if (e.type == ENetEventType.CONNECT)
                        {
                            SendConnectionRequest();
                        }
                        break;
                    }
                case eServerConnectionState.ConnectionRequest:
                case eServerConnectionState.ChallengeResponse:
                case eServerConnectionState.Connected:
                    {
                        switch (e.type)
                        {
                            case ENetEventType.RECEIVE:
                                {
                                    serverConnection.HandleNetMesage(e.packet);
                                    break;
                                }
                            case ENetEventType.DISCONNECT:
                                {
                                    Disconnected();
                                    break;
                                }
                        }

                        break;
                    }
                case eServerConnectionState.Disconnecting:
                    {
                        switch (e.type)
                        {
                            case ENetEventType.RECEIVE:
                                {
                                    // @HACK: Receive unencrypted message from match server, which is tearing down non-acknowledged connection...
                                    serverConnection.IgnoreNetMessage(e.packet);
                                    break;
                                }
                            case ENetEventType.DISCONNECT:
                                {
                                    Disconnected();
                                    // Raised after Disconnected has run, so listeners see the
                                    // state already set to Disconnected.
                                    serverConnection.RaiseEvent(eServerConnectionEvent.Disconnect, this);

                                    break;
                                }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Handlers are registered before ConnectToAddress, so messages that follow the CONNECT
        /// event find them. A bestServerIndex of -1 means no server was picked, and Disconnected
        /// runs at once instead of connecting.
        /// </summary>
        public override void OnEnterState()
        {
            // @NOTE: Default, not sure if this set connection keys?
            this.serverConnection.DefaultWriteKeys();

            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMatchChallengeRequest>(fb.NetMessageType.NetMatchChallengeRequest, OnHandleChallengeRequest);
            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMatchConnectionAccepted>(fb.NetMessageType.NetMatchConnectionAccepted, OnHandleNetMatchConnectionAccepted);
            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMatchJoinReservedRoomRequest>(fb.NetMessageType.NetMatchJoinReservedRoomRequest, OnHandleJoinReservedRoomRequest);
            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMatchLeaveMatchMakingResponse>(fb.NetMessageType.NetMatchLeaveMatchMakingResponse, OnLeaveMatchMakingResponse);
            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMatchNumSearchingUpdate>(fb.NetMessageType.NetMatchNumSearchingUpdate, OnNumSearchingUpdate);

            _connectionState = eServerConnectionState.Disconnected; // Just getting started, treat as disconnected
            List<ServerSettings> servers = this.serverConnection.ServerList;
            int serverIndex = this.serverConnection.bestServerIndex;

            if (serverIndex == -1)
            {
                Disconnected();
                return;
            }

            _connectionState = eServerConnectionState.Connecting;
            serverConnection.ConnectToAddress(servers[serverIndex].serverAddress, servers[serverIndex].serverPort, 1);
        }

        // @REVIEW: This is always called before exiting state
        public override void ForceDisconnect()
        {
            // Only marks Disconnecting. The DISCONNECT event in HandleEvent or the 3 second timer
            // in Tick completes the teardown, and incoming packets are ignored in the meantime.
            _connectionState = eServerConnectionState.Disconnecting;
        }

        /// <summary>
        /// msg may be null. Only a VersionMismatch code ends in NullServerState without a new
        /// search. Every other failure, including a missing response, raises FailedToConnect and
        /// asks for the best lobby server again.
        /// </summary>
        public override void OnFailedToConnect(fb.NetMatchErrorResponse? msg)
        {
            this._connectionState = eServerConnectionState.Disconnected;

            if (msg.HasValue == true)
            {
                if (msg.Value.Code == fb.NMatchError.VersionMismatch)
                {
                    // @NOTE: Special handling for mismatched versions
                    this.serverConnection.RaiseEvent(eServerConnectionEvent.VersionMismatch, this);
                    this.serverConnection.SetState(new NullServerState());
                    return;
                }
            }

            this.serverConnection.RaiseEvent(eServerConnectionEvent.FailedToConnect, this);
            ArenaStars.instance.FindBestLobbyServer();
        }

        /// <summary>
        /// Clears the sent-request flag and its timer, and removes the same five handlers that
        /// OnEnterState registered.
        /// </summary>
        public override void OnLeaveState()
        {
            this._requestedDisconnect = false;
            this._requestToDisconnectTimer = 0f;

            _connectionState = eServerConnectionState.Disconnected;
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMatchChallengeRequest);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMatchConnectionAccepted);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMatchJoinReservedRoomRequest);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMatchLeaveMatchMakingResponse);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMatchNumSearchingUpdate);
        }

        /// <summary>
        /// Runs three independent checks per frame. With dt 0.02, an attempt that never reaches
        /// Connected times out after about 1500 ticks, and either leave fallback fires after about
        /// 150.
        /// </summary>
        public override void Tick(float dt)
        {
            // The timer runs for states not above ChallengeResponse in the enum ordering, apart
            // from Disconnected.
            if (_connectionState != eServerConnectionState.Disconnected && _connectionState <= eServerConnectionState.ChallengeResponse)
            {
                _connectTimer += dt;

                // Time-out connection
                if (_connectTimer >= CONNECTION_TIMEOUT_SECONDS)
                {
                    serverConnection.RaiseEvent(eServerConnectionEvent.ConnectTimeout, this);
                    Disconnected();
                    return;
                }
            }

            if (_connectionState == eServerConnectionState.Disconnecting)
            {
                _disconnectTimer += dt;

                if (_disconnectTimer >= DISCONNECTION_TIMEOUT_SECONDS)
                {
                    Disconnected();
                    serverConnection.RaiseEvent(eServerConnectionEvent.Disconnect, this);
                }
            }

            // The else-if keeps the two leave fallbacks exclusive. A sent request uses
            // _requestToDisconnectTimer, and a leave before Connected uses _leaveMatchMakingTimer.
            if (this._requestedDisconnect)
            {
                this._requestToDisconnectTimer += dt;

                if (this._requestToDisconnectTimer >= LEAVE_MATCHMAKING_TIMEOUT_SECONDS)
                {
                    serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
                    serverConnection.Disconnect();
                    serverConnection.SetState(new NullServerState()); // SEEMINGLY NEEDED...
                }
            }
            else if (this._leftMatchMaking)
            {
                this._leaveMatchMakingTimer += dt;

                if (this._leaveMatchMakingTimer >= LEAVE_MATCHMAKING_TIMEOUT_SECONDS)
                {
                    serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
                    serverConnection.Disconnect();
                    serverConnection.SetState(new NullServerState()); // SEEMINGLY NEEDED...
                }
            }
        }

        /// <summary>
        /// Decides what follows a lost link. With no reserved room it raises Disconnect and stops.
        /// With a reserved room and no leave it switches to JoinMultiServerState. With a reserved
        /// room after a leave it only records Disconnected.
        /// </summary>
        private void Disconnected()
        {
            _connectionState = eServerConnectionState.Disconnected;

            if (this._leftMatchMaking == true || this.serverConnection.hasReservedRoom == false)
            {
                if (this.serverConnection.hasReservedRoom == false)
                {
                    // @NOTE: Human message, hasn't reserved a room yet
                    serverConnection.RaiseEvent(eServerConnectionEvent.Disconnect, this);
                    return; // No reserved room, just disconnect
                }
            }
            else
            {
                serverConnection.SetState(new JoinMultiServerState());
            }
        }
    }
}
