/*
 * Joins the battle server whose address, port and room identifiers the matchmaking state stored on
 * the shared connection, either as a fresh join or, when built with reconnect, as a rejoin.
 * OnEnterState registers handlers and connects. On the CONNECT event, SendConnectionRequest sends
 * a connection request or a rejoin request. The challenge is then answered, and the acceptance
 * triggers the join-room request, after which the write keys from PlayerManager are installed.
 * Join, rejoin and summon responses and raw packets are passed to the public delegates. Tick
 * enforces a 15 second connect timeout and a 3 second disconnect grace.
 */
using System;

using fb = PRIDALIN.ArenaStars.fb;
using Google.FlatBuffers;


namespace PRIDALIN.ArenaStars
{
    public class JoinMultiServerState : ConnectionState
    {
        private const float CONNECTION_TIMEOUT_SECONDS = 15f;
        private const float DISCONNECTION_TIMEOUT_SECONDS = 3f;

        /// <summary>
        /// Read once by SendConnectionRequest and cleared before the rejoin is sent, so any later
        /// connection made by this instance does a normal join.
        /// </summary>
        public bool reconnecting;



        private eServerConnectionState _connectionState;
        private float _connectTimer;
        private float _disconnectTimer;

        /// <summary>
        /// Each delegate is invoked through SafeInvoke: raw buffers from OnNetPacket, the join and
        /// rejoin results, and summon responses.
        /// </summary>
        public Action<byte[]> OnReceiveNetPacket;
        public Action<fb.NetMultiJoinRoomResponse> OnJoinedRoom;
        public Action OnRejoinedRoom;
        public Action<fb.SummonTeamFighterResponse> OnSummonTeamFighter;

        public JoinMultiServerState(bool reconnect = false)
        {
            this.reconnecting = reconnect;
        }

        /// <summary>
        /// Read-only view of the protocol step for callers outside this state.
        /// </summary>
        public eServerConnectionState ConnectionState
        {
            get { return _connectionState; }
        }

        /// <summary>
        /// In reconnect mode the rejoin request replaces the connection request and messageSequence
        /// keeps its value. Otherwise the sequence restarts at 0.
        /// </summary>
        private void SendConnectionRequest()
        {
            _connectionState = eServerConnectionState.ConnectionRequest;

            if (this.reconnecting == true)
            {
                this.reconnecting = false;
                this.SendRejoinMessage();
            }
            else
            {
                this.serverConnection.messageSequence = 0;
                this.serverConnection.SendConnectionRequest();
            }

        }

        public void OnHandleChallengeRequest(fb.NetMatchChallengeRequest msg)
        {
            // Messages that arrive after ForceDisconnect or a dropped link are ignored, so they
            // cannot pull the state back into the handshake.
            if (_connectionState == eServerConnectionState.Disconnected || _connectionState == eServerConnectionState.Disconnecting)
            {
                return;
            }

            _connectionState = eServerConnectionState.ChallengeResponse;

            var builder = new FlatBufferBuilder(1024);

            // Sends player id 0 and a default string offset, whereas ConnectToMatchServerState
            // sends the real id and auth token.
            Offset<fb.NetMatchChallengeResponse> messageTable = fb.NetMatchChallengeResponse.CreateNetMatchChallengeResponse(builder, 0, default(StringOffset));
            Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, fb.NetMessageType.NetMatchChallengeResponse, messageTable.Value);
            VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
            Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
            builder.Finish(netMessage.Value);

            serverConnection.Send(builder.SizedByteArray(), 0, true);
        }

        // @NOTE: Search request and connection accepted are sent simultaneously
        public void OnHandleNetMatchConnectionAccepted(fb.NetMatchConnectionAccepted msg)
        {
            if (_connectionState == eServerConnectionState.Disconnected || _connectionState == eServerConnectionState.Disconnecting)
            {
                return;
            }

            var builder = new FlatBufferBuilder(1024);

            // Setting indices 2 and 1 are used as they stand. Any nonzero visual value turns
            // emotes on, so 0 gives false and 1 gives true.
            float speedMultiplier = PlayerManager.GetSettingRealValue(2);
            int showEmotesValue = PlayerManager.GetSettingVisualValue(1);
            bool showEmotes = (showEmotesValue == 0) ? false : true;

            // matchingId, roomId and handoffId are the values OnHandleJoinReservedRoomRequest
            // stored before the matchmaking connection closed.
            Offset<fb.NetMultiJoinRoomRequest> messageTable = fb.NetMultiJoinRoomRequest.CreateNetMultiJoinRoomRequest(builder, serverConnection.matchingId, serverConnection.roomId, serverConnection.handoffId,
                                                                                                                        speedMultiplier, showEmotes);
            Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, fb.NetMessageType.NetMultiJoinRoomRequest, messageTable.Value);
            VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
            Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
            builder.Finish(netMessage.Value);

            serverConnection.Send(builder.SizedByteArray(), 0, true);
            _connectionState = eServerConnectionState.Connected;
            serverConnection.RaiseEvent(eServerConnectionEvent.Connect, this);

            // Copied after Send and the Connect event, so the join request is handed to Send
            // before the connection's write keys change.
            Array.Copy(PlayerManager.serverWriteKey, this.serverConnection.serverWriteKey, MBedCrypto.CHACHA20POLY1305_KEYSIZE);
            Array.Copy(PlayerManager.clientWriteKey, this.serverConnection.clientWriteKey, MBedCrypto.CHACHA20POLY1305_KEYSIZE);

        }


        // @NOTE: Callback should initialize battle when successful
        public void OnJoinRoomResponse(fb.NetMultiJoinRoomResponse msg)
        {
            // Canceled attempt to join...
            if (_connectionState == eServerConnectionState.Disconnected || _connectionState == eServerConnectionState.Disconnecting)
            {
                // A join response that arrives after disconnecting began counts as an abandoned
                // join. It reports LeftMatchMaking and disconnects instead of passing the result
                // on.
                serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
                serverConnection.Disconnect();
                return;
            }


            // Only a still-active join reaches subscribers, who get the response unchanged.
            this.OnJoinedRoom.SafeInvoke(msg);
        }

        /// <summary>
        /// Lets a caller abandon the join at any step. Unlike OnJoinRoomResponse, it does not check
        /// the current state.
        /// </summary>
        public void OnLeaveJoin()
        {
            serverConnection.RaiseEvent(eServerConnectionEvent.LeftMatchMaking, this);
            serverConnection.Disconnect();
        }

        /// <summary>
        /// Carries only the three stored room identifiers, and is sent from SendConnectionRequest
        /// in reconnect mode.
        /// </summary>
        public void SendRejoinMessage()
        {
            var builder = new FlatBufferBuilder(1024);

            Offset<fb.NetMultiRejoinRoomRequest> messageTable = fb.NetMultiRejoinRoomRequest.CreateNetMultiRejoinRoomRequest(builder, serverConnection.matchingId, serverConnection.roomId, serverConnection.handoffId);
            Offset<fb.NetMessageTable> netMessageTable = fb.NetMessageTable.CreateNetMessageTable(builder, fb.NetMessageType.NetMultiRejoinRoomRequest, messageTable.Value);
            VectorOffset messageVector = fb.NetMessage.CreateMessageVector(builder, new Offset<fb.NetMessageTable>[] { netMessageTable });
            Offset<fb.NetMessage> netMessage = fb.NetMessage.CreateNetMessage(builder, serverConnection.GetLocalTimeStamp(), serverConnection.GetMessageVersion(), messageVector);
            builder.Finish(netMessage.Value);

            serverConnection.Send(builder.SizedByteArray(), 0, true);
        }

        public void OnRejoinRoomResponse(fb.NetMultiRejoinRoomResponse msg)
        {
            // Has no state guard. A rejoin response sets Connected from any step and raises
            // Connect before the subscribers are told.
            _connectionState = eServerConnectionState.Connected;
            serverConnection.RaiseEvent(eServerConnectionEvent.Connect, this);
            this.OnRejoinedRoom.SafeInvoke();
        }

        public void OnSummonTeamFighterResponse(fb.SummonTeamFighterResponse msg)
        {
            this.OnSummonTeamFighter.SafeInvoke(msg);
        }

        public override void OnNetPacket(byte[] buffer)
        {
            // Raw buffers handed to this state go straight to OnReceiveNetPacket, with no parsing
            // here.
            this.OnReceiveNetPacket.SafeInvoke(buffer);
        }


        // ConnectionState
        public override void HandleEvent(ENetEvent e)
        {
            // Same dispatch as the matchmaking state. Here, though, Disconnected hands teardown to
            // serverConnection.Disconnected instead of choosing the next state.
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
                                    serverConnection.RaiseEvent(eServerConnectionEvent.Disconnect, this);

                                    break;
                                }
                        }

                        break;
                    }
            }
        }



        public override void OnEnterState()
        {
            // @NOTE: Default, not sure if this set connection keys?
            this.serverConnection.DefaultWriteKeys();
            
            // Registered before connecting, so the handshake and join messages passed to
            // HandleNetMesage find their handlers.
            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMatchChallengeRequest>(fb.NetMessageType.NetMatchChallengeRequest, OnHandleChallengeRequest);
            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMatchConnectionAccepted>(fb.NetMessageType.NetMatchConnectionAccepted, OnHandleNetMatchConnectionAccepted);
            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMultiJoinRoomResponse>(fb.NetMessageType.NetMultiJoinRoomResponse, OnJoinRoomResponse);
            this.serverConnection.MessageHandler.RegisterMessage<fb.NetMultiRejoinRoomResponse>(fb.NetMessageType.NetMultiRejoinRoomResponse, OnRejoinRoomResponse);
            this.serverConnection.MessageHandler.RegisterMessage<fb.SummonTeamFighterResponse>(fb.NetMessageType.SummonTeamFighterResponse, OnSummonTeamFighterResponse);
            
            _connectionState = eServerConnectionState.Disconnected; // Just getting started, treat as disconnected

            
            string serverAddress = this.serverConnection.multiServerAddress;
            ushort serverPort = this.serverConnection.multiServerPort;

            // No server search is needed, because the address and port come from the stored
            // fields. Connecting must be set before ConnectToAddress, since HandleEvent acts on
            // CONNECT only in that step.
            _connectionState = eServerConnectionState.Connecting;
            serverConnection.ConnectToAddress(serverAddress, serverPort, 1);
        }


        // @REVIEW: This is always called before exiting state
        public override void ForceDisconnect()
        {
            // Only marks Disconnecting. The guarded handlers then ignore late messages, and
            // HandleEvent or the 3 second timer in Tick finishes the teardown.
            _connectionState = eServerConnectionState.Disconnecting;
        }


        public override void OnFailedToConnect (fb.NetMatchErrorResponse? msg)
        {
            // Any error response is ignored, and the failure is reported only as FailedToConnect,
            // with no new server search from here.
            this._connectionState = eServerConnectionState.Disconnected;
            this.serverConnection.RaiseEvent(eServerConnectionEvent.FailedToConnect, this);
        }


        public override void OnLeaveState()
        {
            // Set first, so a handler call racing with the unregistering sees Disconnected and
            // takes its guarded path.
            _connectionState = eServerConnectionState.Disconnected;

            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMatchChallengeRequest);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMatchConnectionAccepted);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMultiJoinRoomResponse);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMultiRejoinRoomResponse);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.NetMatchLeaveMatchMakingResponse);
            serverConnection.MessageHandler.UnRegisterMessage(fb.NetMessageType.SummonTeamFighterResponse);
        }

        public override void Tick(float dt)
        {
            // With dt 0.02, a join stuck before Connected times out after about 750 ticks (15 s),
            // and a Disconnecting state is forced after about 150 ticks.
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
                    // Disconnected runs before the Disconnect event, in the same order HandleEvent
                    // uses.
                    Disconnected();
                    serverConnection.RaiseEvent(eServerConnectionEvent.Disconnect, this);
                }
            }
        }

        private void Disconnected()
        {
            // Sets only the state flag and leaves the rest of the teardown to
            // serverConnection.Disconnected; this state never picks its successor.
            _connectionState = eServerConnectionState.Disconnected;
            serverConnection.Disconnected();
        }
    }
}
