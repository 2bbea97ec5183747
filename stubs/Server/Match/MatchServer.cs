// Part of the stand-in game server: the match side, over ENet with the game's fb messages (ping, match-making against an opponent it plays itself, rooms).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace StandInServer.Match
{
	/// <summary>
	/// One ENet host on 127.0.0.1 plays both servers the client knows: the match-making server
	/// (pings, the challenge, the search) and the battle server the reserved room is on (join,
	/// rejoin, inputs, frames). All of it runs on one background thread. Messages are sealed as
	/// the client's MBedCrypto seals them: under the default (zero) keys until the player is
	/// known (from the challenge answer, or from the room a join names), then under the
	/// player's own write keys.
	/// </summary>
	public class MatchServer
	{
		/// <summary>The NetMessage version the client stamps (TTServerConnection.MESSAGE_VERSION).</summary>
		public const uint MESSAGE_VERSION = 1;
		/// <summary>The version string the client's pings carry.</summary>
		public const string PING_VERSION = "TITONv0.10.3";
		public const string ADDRESS = "127.0.0.1";
		public const int TICK_RATE = 10;
		public const float TICK_SECONDS = 1f / TICK_RATE;
		/// <summary>How long a search waits before the server's own opponent takes the seat.</summary>
		public const float SEARCH_SECONDS = 2f;
		const float NUM_SEARCHING_INTERVAL = 1f;
		const int MAX_PEERS = 64;
		const int CHANNELS = 2;
		const int KEY_SIZE = 32, TAG_SIZE = 16, SEQUENCE_SIZE = 8;

		readonly ENetHost _host;
		readonly ushort _port;
		readonly Dictionary<IntPtr, Conn> _conns = new Dictionary<IntPtr, Conn>();
		readonly List<Room> _rooms = new List<Room>();
		readonly Random _random = new Random();
		ulong _nextId = 1;
		volatile bool _stopped;

		/// <summary>A connected client.</summary>
		class Conn
		{
			public ENetPeer peer;
			public byte[] clientKey = new byte[KEY_SIZE];
			public byte[] serverKey = new byte[KEY_SIZE];
			public ulong sequence;
			public uint playerId;
			public bool searching;
			public float searchTime;
			public float numSearchingTimer;
			public Room room;
		}

		/// <summary>
		/// Binds 127.0.0.1:port now (so a port in use fails here) and serves it on a background
		/// thread for the life of the process, or until Stop.
		/// </summary>
		public static MatchServer Start(int port)
		{
			var server = new MatchServer(port);
			var thread = new Thread(server.Run) { IsBackground = true, Name = "match server" };
			thread.Start();
			return server;
		}

		/// <summary>The match side goes as a stopped server goes: its host closes without a word to its peers.</summary>
		public void Stop()
		{
			_stopped = true;
		}

		MatchServer(int port)
		{
			_port = (ushort)port;
			_host = ENetHost.CreateServer(ADDRESS, _port, MAX_PEERS, CHANNELS);
		}

		void Run()
		{
			var clock = Stopwatch.StartNew();
			double nextTick = 0;
			while (!_stopped)
			{
				ENetEvent e;
				while (_host.Service(5, out e))
				{
					try
					{
						OnEvent(e);
					}
					catch (Exception ex)
					{
						Console.Error.WriteLine("[match] " + ex);
					}
				}

				while (clock.Elapsed.TotalSeconds >= nextTick)
				{
					Tick(TICK_SECONDS);
					nextTick += TICK_SECONDS;
				}
			}
			_host.Dispose();
		}

		void OnEvent(ENetEvent e)
		{
			Conn conn;
			switch (e.type)
			{
				case ENetEventType.CONNECT:
					_conns[e.peer.native] = new Conn { peer = e.peer };
					break;
				case ENetEventType.DISCONNECT:
					if (_conns.TryGetValue(e.peer.native, out conn))
					{
						_conns.Remove(e.peer.native);
						if (conn.room != null)
						{
							conn.room.Leave(conn.peer);
						}
					}
					break;
				case ENetEventType.RECEIVE:
					byte[] opened;
					if (_conns.TryGetValue(e.peer.native, out conn) && (opened = Open(conn.clientKey, e.packet)) != null)
					{
						OnMessage(conn, NetMessage.GetRootAsNetMessage(new ByteBuffer(opened)));
					}
					break;
			}
		}

		void OnMessage(Conn conn, NetMessage msg)
		{
			if (msg.Version != MESSAGE_VERSION)
			{
				SendError(conn, NMatchError.VersionMismatch);
				return;
			}

			// The connection request is a message with no tables: answer it with the challenge.
			if (msg.MessageLength == 0)
			{
				Send(conn, NetMessageType.NetMatchChallengeRequest, b => { NetMatchChallengeRequest.StartNetMatchChallengeRequest(b); return NetMatchChallengeRequest.EndNetMatchChallengeRequest(b).Value; });
				return;
			}

			for (int i = 0; i < msg.MessageLength; i++)
			{
				NetMessageTable? table = msg.Message(i);
				if (table.HasValue)
				{
					OnTable(conn, table.Value);
				}
			}
		}

		void OnTable(Conn conn, NetMessageTable table)
		{
			switch (table.MessageType)
			{
				case NetMessageType.NetMatchPingRequest:
					{
						var ping = table.Message<NetMatchPingRequest>().Value;
						bool ok = ping.Version == PING_VERSION;
						ulong stamp = ping.Timestamp;
						Send(conn, NetMessageType.NetMatchPingResponse, b => NetMatchPingResponse.CreateNetMatchPingResponse(b, ok, stamp).Value);
						break;
					}
				case NetMessageType.NetMatchChallengeResponse:
					{
						var answer = table.Message<NetMatchChallengeResponse>().Value;
						// Player 0 is a battle-server connection: the join request names the room.
						if (answer.PlayerId != 0 && !KnownPlayer(answer.PlayerId, answer.AuthToken))
						{
							SendError(conn, NMatchError.Handshake);
							return;
						}
						conn.playerId = answer.PlayerId;
						if (conn.playerId != 0)
						{
							UsePlayerKeys(conn, conn.playerId);
						}
						Send(conn, NetMessageType.NetMatchConnectionAccepted, b => { NetMatchConnectionAccepted.StartNetMatchConnectionAccepted(b); return NetMatchConnectionAccepted.EndNetMatchConnectionAccepted(b).Value; });
						break;
					}
				case NetMessageType.NetMatchMatchMakingCriteria:
					if (conn.playerId != 0 && conn.room == null)
					{
						conn.searching = true;
						conn.searchTime = 0f;
						conn.numSearchingTimer = 0f;
						SendNumSearching();
					}
					break;
				case NetMessageType.NetMatchStartAiMatchRequest:
					if (conn.searching)
					{
						ReserveRoom(conn, Room.DeckOf(conn.playerId), eGameMode.Regular);
					}
					break;
				case NetMessageType.NetMatchPracticeRequest:
					{
						var practice = table.Message<NetMatchPracticeRequest>().Value;
						if (conn.playerId == 0 || conn.room != null)
						{
							break;
						}
						// Deck index -1 plays the account's current team; any other sends the deck
						// to try out.
						bool testDeck = practice.DeckIndex != -1 && practice.PrincessCard.HasValue;
						ReserveRoom(conn, testDeck ? Room.DeckOf(practice) : Room.DeckOf(conn.playerId), testDeck ? eGameMode.TestDeck : eGameMode.Regular);
						break;
					}
				case NetMessageType.NetMatchLeaveMatchMakingRequest:
					{
						bool wasSearching = conn.searching;
						conn.searching = false;
						Send(conn, NetMessageType.NetMatchLeaveMatchMakingResponse, b => NetMatchLeaveMatchMakingResponse.CreateNetMatchLeaveMatchMakingResponse(b, wasSearching).Value);
						SendNumSearching();
						break;
					}
				case NetMessageType.NetMultiJoinRoomRequest:
					{
						var join = table.Message<NetMultiJoinRoomRequest>().Value;
						Room room = FindRoom(join.MatchingId, join.RoomId, join.HandoffId);
						if (room == null)
						{
							SendError(conn, NMatchError.Join);
							return;
						}
						conn.room = room;
						room.Join(conn.peer);
						// The client takes its own keys once the join request is out; a rejoin stays on
						// the default ones.
						UsePlayerKeys(conn, room.playerId);
						Send(conn, NetMessageType.NetMultiJoinRoomResponse, b => room.CreateJoinRoomResponse(b, TICK_RATE));
						break;
					}
				case NetMessageType.NetMultiRejoinRoomRequest:
					{
						var rejoin = table.Message<NetMultiRejoinRoomRequest>().Value;
						Room room = FindRoom(rejoin.MatchingId, rejoin.RoomId, rejoin.HandoffId);
						if (room == null)
						{
							SendError(conn, NMatchError.Join);
							return;
						}
						conn.room = room;
						room.Join(conn.peer);
						Send(conn, NetMessageType.NetMultiRejoinRoomResponse, b => { NetMultiRejoinRoomResponse.StartNetMultiRejoinRoomResponse(b); return NetMultiRejoinRoomResponse.EndNetMultiRejoinRoomResponse(b).Value; });
						break;
					}
				case NetMessageType.ClientReadyRequest:
					if (conn.room != null)
					{
						conn.room.Ready(conn.peer);
					}
					break;
				case NetMessageType.GameInput:
					if (conn.room != null)
					{
						var input = table.Message<GameInput>().Value;
						int summoned = conn.room.Input(conn.peer, input);
						if (summoned >= 0)
						{
							Send(conn, NetMessageType.SummonTeamFighterResponse, b => SummonTeamFighterResponse.CreateSummonTeamFighterResponse(b, summoned, true).Value);
						}
					}
					break;
			}
		}

		static void UsePlayerKeys(Conn conn, uint playerId)
		{
			Players players = Players.current;
			if (players == null)
			{
				return;
			}
			lock (players.sync)
			{
				Player p = players.ById(playerId);
				if (p != null)
				{
					conn.clientKey = Convert.FromBase64String(p.data.clientWriteKeyEncoded);
					conn.serverKey = Convert.FromBase64String(p.data.serverWriteKeyEncoded);
				}
			}
		}

		static bool KnownPlayer(uint playerId, string authToken)
		{
			Players players = Players.current;
			if (players == null)
			{
				return false;
			}
			lock (players.sync)
			{
				Player p = players.ById(playerId);
				return p != null && p.data.authToken == authToken;
			}
		}

		Room FindRoom(ulong matchingId, ulong roomId, ulong handoffId)
		{
			return _rooms.FirstOrDefault(r => r.matchingId == matchingId && r.roomId == roomId && r.handoffId == handoffId);
		}

		/// <summary>
		/// Seats the player against the server's own opponent and sends the room to join; the
		/// client then leaves this connection for the battle one.
		/// </summary>
		void ReserveRoom(Conn conn, Room.Deck deck, eGameMode mode)
		{
			conn.searching = false;
			// One match at a time: the one the player left for this one ends now, before this room takes their trophies.
			foreach (Room left in _rooms.Where(r => r.playerId == conn.playerId))
			{
				left.Forfeit();
			}
			var room = new Room(_nextId++, _nextId++, (ulong)_random.Next(1, int.MaxValue), mode, conn.playerId, deck);
			_rooms.Add(room);
			Send(conn, NetMessageType.NetMatchJoinReservedRoomRequest, b =>
			{
				StringOffset address = b.CreateString(ADDRESS);
				return NetMatchJoinReservedRoomRequest.CreateNetMatchJoinReservedRoomRequest(b, room.matchingId, room.roomId, address, _port, room.handoffId).Value;
			});
			SendNumSearching();
		}

		void SendNumSearching()
		{
			var searching = _conns.Values.Where(c => c.searching).ToList();
			foreach (Conn c in searching)
			{
				c.numSearchingTimer = 0f;
				Send(c, NetMessageType.NetMatchNumSearchingUpdate, b => NetMatchNumSearchingUpdate.CreateNetMatchNumSearchingUpdate(b, searching.Count).Value);
			}
		}

		void Tick(float dt)
		{
			foreach (Conn conn in _conns.Values.Where(c => c.searching).ToList())
			{
				conn.searchTime += dt;
				conn.numSearchingTimer += dt;
				if (conn.searchTime >= SEARCH_SECONDS)
				{
					ReserveRoom(conn, Room.DeckOf(conn.playerId), eGameMode.Regular);
				}
				else if (conn.numSearchingTimer >= NUM_SEARCHING_INTERVAL)
				{
					SendNumSearching();
				}
			}

			for (int i = _rooms.Count - 1; i >= 0; i--)
			{
				Room room = _rooms[i];
				byte[] frame = room.Tick(dt);
				if (frame != null)
				{
					foreach (Conn c in _conns.Values.Where(c => c.room == room && room.Peers.Any(p => p.native == c.peer.native)))
					{
						Send(c, NetMessageType.GameUpdate, b => GameUpdate.CreateGameUpdate(b, GameUpdate.CreatePacketVector(b, frame)).Value);
					}
				}
				if (room.Closed)
				{
					foreach (Conn c in _conns.Values.Where(c => c.room == room))
					{
						c.room = null;
					}
					_rooms.RemoveAt(i);
				}
			}
			_host.Flush();
		}

		void SendError(Conn conn, NMatchError code)
		{
			Send(conn, NetMessageType.NetMatchErrorResponse, b => NetMatchErrorResponse.CreateNetMatchErrorResponse(b, code).Value);
		}

		/// <summary>Sends one table, built by build (which answers its offset), in a sealed NetMessage.</summary>
		static void Send(Conn conn, NetMessageType type, Func<FlatBufferBuilder, int> build)
		{
			var b = new FlatBufferBuilder(256);
			int offset = build(b);
			var table = NetMessageTable.CreateNetMessageTable(b, type, offset);
			var vector = NetMessage.CreateMessageVector(b, new[] { table });
			var msg = NetMessage.CreateNetMessage(b, (ulong)Environment.TickCount64, MESSAGE_VERSION, vector);
			b.Finish(msg.Value);
			conn.peer.Send(0, Seal(conn.serverKey, conn.sequence++, b.SizedByteArray()), ENetPacketFlags.Reliable);
		}

		/// <summary>ChaCha20-Poly1305: sequence (8 bytes, little-endian, the nonce's start), ciphertext, tag.</summary>
		static byte[] Seal(byte[] key, ulong sequence, byte[] message)
		{
			byte[] packet = new byte[SEQUENCE_SIZE + message.Length + TAG_SIZE];
			BinaryPrimitives.WriteUInt64LittleEndian(packet, sequence);
			using (var cipher = new ChaCha20Poly1305(key))
			{
				cipher.Encrypt(Nonce(packet), message, new Span<byte>(packet, SEQUENCE_SIZE, message.Length), new Span<byte>(packet, SEQUENCE_SIZE + message.Length, TAG_SIZE));
			}
			return packet;
		}

		/// <summary>The message of a sealed packet, or null when it was not sealed under this key.</summary>
		static byte[] Open(byte[] key, byte[] packet)
		{
			int length = packet.Length - SEQUENCE_SIZE - TAG_SIZE;
			if (length < 0)
			{
				return null;
			}
			byte[] message = new byte[length];
			try
			{
				using (var cipher = new ChaCha20Poly1305(key))
				{
					cipher.Decrypt(Nonce(packet), new ReadOnlySpan<byte>(packet, SEQUENCE_SIZE, length), new ReadOnlySpan<byte>(packet, SEQUENCE_SIZE + length, TAG_SIZE), message);
				}
			}
			catch (CryptographicException)
			{
				return null;
			}
			return message;
		}

		static byte[] Nonce(byte[] packet)
		{
			byte[] nonce = new byte[12];
			Array.Copy(packet, nonce, SEQUENCE_SIZE);
			return nonce;
		}
	}
}
