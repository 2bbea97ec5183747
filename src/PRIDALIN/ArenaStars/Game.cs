/*
 * Runs one networked match on the client. Raw server packets are parsed into MatchUpdate frames,
 * kept in a buffer sorted by packet id, and each Tick interpolates unit, projectile and prop
 * avatars between the two oldest frames while also driving the camera, effects, emotes and player
 * input. The constructor copies the join-room data into player records and wires the connection
 * callbacks; Load must then flip the view and build the arena before frames arrive, and Cleanup
 * tears everything down. A change of game state in an incoming frame starts the pre-match music,
 * overtime, or one of the end-of-match coroutines. Player actions are encoded as FlatBuffers
 * GameInput messages and sent over the stored connection. The static avatar lists and the static
 * instance field share match state with other code.
 */
using Google.FlatBuffers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;
using Unit = PRIDALIN.ArenaStars.MatchUpdate.Unit;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Holds all client state for a single match. Several members are static, so the most recently
	/// constructed Game is the one that other code reaches through instance and the static lists.
	/// </summary>
	public class Game
	{
		public const float UPDATE_FRAME_BUFFER_LENGTH = 0.1f;
		/// <summary>
		/// Advances by dt on every Tick and is reset to zero when the mouse goes down outside the
		/// UI. ClickCheck compares it with holdToForceMoveTime to decide when a held press becomes
		/// a force-move.
		/// </summary>
		public float clickNHoldTimer;
		public float holdToForceMoveTime;
		/// <summary>
		/// Set when a press starts outside the UI. Cleared on mouse-up, or as soon as a hold fires,
		/// so one press can trigger at most one force-move.
		/// </summary>
		public bool clickHeld;

		public static bool nextMatchIsPracticeMatch;
		public static int nextMatchDeckIndex;
		public TutorialUnit tutorialUnitPrefab;
		public UnitAvatar unitPrefab;
		public EngineAvatar enginePrefab;
		public ProjectileAvatar projectilePrefab;
		public PropAvatar propPrefab;
		public Arena arenaPrefab;
		public GameDef gameDef;
		/// <summary>
		/// Id of the newest packet read in OnNetGameUpdate. It is overwritten for every packet
		/// received, not for every frame consumed.
		/// </summary>
		public ushort packetId;
		/// <summary>
		/// Changed only by ChangeGameState when an incoming frame carries a different state, or
		/// reset to NotInitialized when the connection is lost. Tick and ReceiveServerGameUpdate
		/// branch on it.
		/// </summary>
		public eGameState gameState;
		/// <summary>
		/// Set from the older frame of each interpolation pair and reset to zero on entering
		/// Overtime. Outside Match and Overtime, a frame is applied directly only when its
		/// stateTime is greater than this value.
		/// </summary>
		public float stateTime;
		/// <summary>
		/// Team of the local player, taken from the player record chosen in CreateInitialState.
		/// TheirTeamId treats the teams as 0 and 1.
		/// </summary>
		private int _myTeamId;
		/// <summary>
		/// Assigned in CreateUnit when a princess of the matching team is created. Camera tracking,
		/// click handling, emotes and the final-KO sequence all read these.
		/// </summary>
		public static UnitAvatar currentPrincessAvatar;
		public static UnitAvatar opponentPrincessAvatar;
		/// <summary>
		/// Advances by dt during Match and Overtime and snaps back to the older frame's stateTime
		/// on each BeginNextLerp. It drifts between frames and is corrected once per frame; the
		/// round checks in Tick compare against it.
		/// </summary>
		private float _localMatchTimer;
		/// <summary>
		/// Time elapsed since the current interpolation pair began. TimeSinceLastUpdate exposes it,
		/// and BeginNextLerp trims it by the previous pair's span.
		/// </summary>
		private float _deltaTimer;
		private GenEffect _genEffectPrefab;
		private ParticleSystem _unitDeathParticlePrefab;
		/// <summary>
		/// Older frame of the pair currently being interpolated; _nextFrame is the newer one.
		/// </summary>
		public MatchUpdate lastFrame;
		private MatchUpdate _nextFrame;
		private bool _bufferComplete;
		/// <summary>
		/// Time span between the two frames of the current pair, as reported by
		/// MatchUpdate.GetTimeDifference.
		/// </summary>
		private float _currentBufferDelta;
		public Vector3 princessOneSpawn;
		public Vector3 princessTwoSpawn;
		public static bool ourPrincessIsAttacking;
		private GenEffect _tapGroundEffect;
		public GenEffectDef tapGroundEffectDef;
		public CmpEmote teamOneEmote;
		public CmpEmote teamTwoEmote;
		private TTServerConnection _connection;
		/// <summary>
		/// Copied from the first frame that carries matchEndData and never replaced afterwards. The
		/// end-of-match coroutines read winningTeam, finalKO and the team KO data from it.
		/// </summary>
		public MatchUpdate.MatchEndData results;
		private Arena _arena;
		public PrincessRoomData roomData;
		public List<PrincessPlayerData> playerData;
		public PrincessPlayerData myPlayerData;
		public PrincessPlayerData theirPlayerData;

		/// <summary>
		/// Set by the constructor. Static helpers such as TimeSinceLastUpdate read match state
		/// through it.
		/// </summary>
		public static Game instance;
		public bool emotesEnabled = true;
		/// <summary>
		/// Buffer of received frames, kept sorted by ascending packetId so index 0 is the oldest.
		/// Tick consumes one frame whenever at least two are buffered.
		/// </summary>
		public List<MatchUpdate> matchUpdates = new List<MatchUpdate>();
		/// <summary>
		/// Every engine avatar created by CreateUnit is appended here.
		/// </summary>
		public List<EngineAvatar> engines = new List<EngineAvatar>();
		/// <summary>
		/// Primary sort key when ordering units for HP bar depth; lower values come first. Every
		/// UnitType that appears in _unitLookup needs an entry, because the indexer throws
		/// KeyNotFoundException for a missing key.
		/// </summary>
		private static readonly Dictionary<UnitType, int> _unitVisualSortOrder = new Dictionary<UnitType, int>
		{
			{ UnitType.Manakin, 0 },
			{ UnitType.Minion, 1 },
			{ UnitType.TeamFighter, 2 },
			{ UnitType.Engine, 3 },
			{ UnitType.Princess, 4 }
		};
		public const float MAX_ERROR_SNAP_DISTANCE = 2;
		public const float OFFSET_ERROR_RELAX_RATE = 1;
		public const float SQR_CLICK_DISTANCE = 0.1f;
		public const float LAST_CLICK_TIMEOUT = 1f;
		private float timeSinceLastClick = float.MaxValue;
		private Vector3 lastClickPos = new Vector3(0f, 0f, 0f);
		/// <summary>
		/// -1 means no targeted spell is armed. Any other value makes the next ground click cast
		/// the spell through that card button instead of moving the princess.
		/// </summary>
		public int usingTargettedSpellButtonIndex = -1;

		/// <summary>
		/// Unit avatars keyed by unit id. The static currentUnits list mirrors it, and CreateUnit
		/// and DestroyUnit keep both in step.
		/// </summary>
		private Dictionary<uint, UnitAvatar> _unitLookup = new Dictionary<uint, UnitAvatar>();
		private Dictionary<uint, ProjectileAvatar> _projLookup = new Dictionary<uint, ProjectileAvatar>();
		private Dictionary<uint, PropAvatar> _propLookup = new Dictionary<uint, PropAvatar>();
		/// <summary>
		/// Ids of units removed through DestroyUnit. CreateUnit refuses these ids, so a late or
		/// repeated create frame cannot bring a destroyed unit back.
		/// </summary>
		private HashSet<uint> _deadUnits = new HashSet<uint>();
		/// <summary>
		/// Effects live in these lists until their Tick reports them finished, or until the Cleanup
		/// methods despawn them all.
		/// </summary>
		private List<GenEffect> _activeGenEffects = new List<GenEffect>();
		private List<PrefabEffect> _activePrefabEffects = new List<PrefabEffect>();
		private List<TracerEffect> _activeTracerEffects = new List<TracerEffect>();
		private List<ParticleSystem> _activeParticleSystems = new List<ParticleSystem>();
		private List<SpineBoneParticleJunction> _particleJunctions = new List<SpineBoneParticleJunction>();

		/// <summary>
		/// Static mirrors of the lookup dictionaries. Tick iterates these lists rather than the
		/// dictionaries.
		/// </summary>
		public static List<UnitAvatar> currentUnits = new List<UnitAvatar>();
		public static List<ProjectileAvatar> currentProjs = new List<ProjectileAvatar>();
		public static List<PropAvatar> currentProps = new List<PropAvatar>();

		/// <summary>
		/// The order of steps matters here. The connection and callbacks come first, then prefab
		/// loading, then CreateInitialState, which fills myPlayerData before Load reads it. The
		/// server event subscription added here is removed again in Cleanup.
		/// </summary>
		public Game(TTServerConnection connection, NetMultiJoinRoomResponse joinRoomMsg)
		{
			_targetCameraPos = Vector3.zero;
			_currentCameraPos = Vector3.zero;
			SetConnection(connection);
			// The room's tick rate is kept as the input send frequency.
			packetSendFrequency = joinRoomMsg.TickRate;
			instance = this;
			// The generic effect prefab and the death sparkle prefab are loaded once per match and
			// then pooled through TinyObjectPooling.
			_genEffectPrefab = TinyRes.LoadRes<GenEffect>("GenEffect");
			GenEffectDef.LoadAndCacheGenEffectDef(eGenEffectType.GETapGroundEffect, ref tapGroundEffectDef);
			var unitDeathParticles = TinyRes.LoadResFromBundle<GameObject>(eAssetBundleType.fx, "SparklesParticles_Sys");
			_unitDeathParticlePrefab = unitDeathParticles.GetComponent<ParticleSystem>();
			CreateInitialState(joinRoomMsg);

			if (ArenaStars.instance != null)
			{
				ArenaStars.instance.OnServerEvent += OnServerEvent;
			}
			currentRound = null;
			onLastRound = false;

			// Read once per match, so a change to the player's setting takes effect at the next
			// match.
			holdToForceMoveTime = PlayerManager.HoldToForceMoveTime();
		}

		public TTServerConnection Connection { get { return _connection; } }

		#region Debug Flags
		public bool visuallyFlip = false;
		public bool debugInit = false;
		public bool debugCheck = false;
		#endregion

		#region Private Data
		private bool _attemptingReconnect;
		private bool _rejoinedRoom;
		[HideInInspector]
		public int packetSendFrequency;

		/// <summary>
		/// Both team color properties come straight from gameDef, so gameDef must be assigned
		/// before they are read.
		/// </summary>
		public TeamColorDef OurTeamColor
		{
			get { return gameDef.ourColors; }
		}

		/// <summary>
		/// Maps 0 to 1 and any other id to 0.
		/// </summary>
		public int TheirTeamId
		{
			get
			{
				return (_myTeamId == 0 ? 1 : 0);
			}
		}

		public int OurTeamId
		{
			get { return _myTeamId; }
		}

		public TeamColorDef TheirTeamColor
		{
			get { return gameDef.theirColors; }
		}

		/// <summary>
		/// Any id other than ours gets the opponent colors.
		/// </summary>
		public TeamColorDef GetTeamColor(int teamId)
		{
			return (teamId == _myTeamId ? OurTeamColor : TheirTeamColor);
		}

		public float MatchTime { get { return _localMatchTimer; } }

		Vector3 _initialCameraOffset;

		public bool aIDisabled;
		public bool princessGodMode;
		public bool engineGodMode;
		public bool teamFighterGodMode;
		public bool infiniteMana;
		public bool noCoolDown;
		public bool noTimeLimit;
		public bool noKillLimit;
		public bool noRespawn;
		private Bounds _camGroundBounds;
		private Vector3 _targetCameraPos;
		private Vector3 _currentCameraPos;
		public MatchRoundData currentRound;
		public bool onLastRound;
		private bool _sentLeaveTestDeck;

		/// <summary>
		/// Works as a small reconnect state machine. The first Disconnect starts one reconnect
		/// attempt, and Connect clears the flag. While an attempt is running, a timeout, a failure,
		/// or a further Disconnect gives up: the reconnect overlay is hidden and the match is
		/// abandoned. For example, Disconnect followed by ConnectTimeout ends the match, while
		/// Disconnect followed by Connect resumes play.
		/// </summary>
		private void OnServerEvent(eServerConnectionEvent e, ConnectionState state)
		{
			if (e == eServerConnectionEvent.Connect)
			{
				_attemptingReconnect = false;
			}
			else if ((e == eServerConnectionEvent.Disconnect) && !_attemptingReconnect)
			{
				_attemptingReconnect = true;
				ArenaStars.instance.ReconnectToMultiServer();
			}
			else if (_attemptingReconnect && (e == eServerConnectionEvent.ConnectTimeout || e == eServerConnectionEvent.FailedToConnect || e == eServerConnectionEvent.Disconnect))
			{
				ScreenOverlay.instance.ReconnectContainer_Transform.SetActive(false);
				OnGamePlayLostConnection();
			}
		}

		// Have to do it this way, the client peer is impossible to access otherwise??
		public void SetConnection(TTServerConnection connection)
		{
			// Listeners are cleared from the old connection's state before the swap, so that state
			// no longer calls into this game.
			RemoveConnectionListeners();
			_connection = connection;
			HookupConnectionListeners();
		}

		/// <summary>
		/// gameState is set to NotInitialized first so that Tick stops match processing. After
		/// that, buttons and the game are cleaned up, the home screen is shown and a localized
		/// popup is queued.
		/// </summary>
		public void OnGamePlayLostConnection()
		{
			gameState = eGameState.NotInitialized;
			ScreenGame.instance.CleanupButtons();
			ArenaStars.instance.CleanupGame();
			ArenaStars.instance.ShowMainScreen(eMainSelectionType.Home);
			ArenaStars.QueuePopupDialogue(new PopupDialogueContent
			{
				title = TinyLoc.GetText("ui_connection_lost_title"),
				message = TinyLoc.GetText("ui_connection_lost_message"),
				buttonText = TinyLoc.GetText("ui_common_ok")
			});
		}

		/// <summary>
		/// Flips the view when team 0 prefers the left side or team 1 prefers the right. A flipped
		/// view keeps the camera at non-negative z with a yaw of 180; an unflipped view keeps it at
		/// non-positive z with a yaw of 0. For example, team 0 with left preferred and the camera
		/// at z -10 becomes z 10 with yaw 180. The resulting position is stored as
		/// _initialCameraOffset, and all later camera placement is relative to it.
		/// </summary>
		public void SetVisuallyFlipped(int myTeamId)
		{
			bool preferLeft = PlayerManager.PreferLeftSide();
			visuallyFlip = false;
			if ((myTeamId == 0 && preferLeft) ||
				(myTeamId == 1 && !preferLeft))
			{
				visuallyFlip = true;
			}

			Camera battleCam = ArenaStars.BattleCamera;
			bool flip = visuallyFlip
				? battleCam.transform.position.z < 0
				: battleCam.transform.position.z > 0;

			if (flip)
			{
				battleCam.transform.position = battleCam.transform.position.SetZ(battleCam.transform.position.z * -1);
			}

			float yRot = visuallyFlip ? 180 : 0;
			battleCam.transform.rotation = Quaternion.Euler(battleCam.transform.rotation.eulerAngles.x, yRot, 0);
			_initialCameraOffset = battleCam.transform.position;
		}


		/// <summary>
		/// Copies the FlatBuffers room and player tables into PrincessPlayerData records: hero
		/// card, equipped cards, card buttons and ability buttons for each player. It then picks
		/// the local record. In a scripted tutorial battle that is the first entry; otherwise it is
		/// the entry whose id matches the logged-in player. Every other entry is written to
		/// theirPlayerData, so with more than two players the last non-local one remains.
		/// </summary>
		private void CreateInitialState(NetMultiJoinRoomResponse msg)
		{
			// Setup game and players data
			roomData = new PrincessRoomData(msg.GameData.Value.RoomData.Value);
			playerData = new List<PrincessPlayerData>();
			for (int i = 0, iEnd = msg.GameData.Value.PlayerDataLength; i < iEnd; i++)
			{
				var thisPlayerData = msg.GameData.Value.PlayerData(i).Value;
				PrincessPlayerData newPlayerData = new PrincessPlayerData(DefManager.battleDefsFile.playerDef);
				newPlayerData.playerId = thisPlayerData.Id;
				newPlayerData.team = thisPlayerData.Team;
				newPlayerData.name = thisPlayerData.Name;
				newPlayerData.trophies = thisPlayerData.Trophies;
				newPlayerData.playerLevel = thisPlayerData.PlayerLevel;
				newPlayerData.profileIconId = thisPlayerData.ProfileIconId;

				// Hero card
				newPlayerData.heroCard = new CardInst();
				newPlayerData.heroCard.cardDefId = thisPlayerData.HeroCardInst.Value.CardDefId;
				newPlayerData.heroCard.level = thisPlayerData.HeroCardInst.Value.Level;

				// Equipped cards
				newPlayerData.equippedCards = new List<CardInst>();
				for (int j = 0, jEnd = thisPlayerData.EquippedCardsLength; j < jEnd; j++)
				{
					CardInst newEquippedCard = new CardInst();
					var thisEquippedCard = thisPlayerData.EquippedCards(j).Value;
					newEquippedCard.cardDefId = thisEquippedCard.CardDefId;
					newEquippedCard.level = thisEquippedCard.Level;
					newPlayerData.equippedCards.Add(newEquippedCard);
				}

				// Card Buttons
				newPlayerData.cardButtons = new List<ArenaStarCardButtonData>();
				for (int j = 0, jEnd = thisPlayerData.CardButtonsLength; j < jEnd; j++)
				{
					var newCardButton = new ArenaStarCardButtonData();
					var thisCardButtonData = thisPlayerData.CardButtons(j).Value;
					newCardButton.cardDefId = thisCardButtonData.CardDefId;
					newCardButton.slotIndex = thisCardButtonData.SlotIndex;
					newCardButton.cooldown = thisCardButtonData.Cooldown;
					// Card buttons start unusable whatever the server sent, while ability buttons
					// take the server's CanUse value.
					newCardButton.canUse = false;
					newPlayerData.cardButtons.Add(newCardButton);
				}

				// Ability Buttons
				newPlayerData.abilityButtons = new List<PrincessAbilityButtonData>();
				for (int j = 0, jEnd = thisPlayerData.AbilityButtonsLength; j < jEnd; j++)
				{
					var newAbilityButton = new PrincessAbilityButtonData();
					var thisAbilityButtonData = thisPlayerData.AbilityButtons(j).Value;
					newAbilityButton.abilityDefId = thisAbilityButtonData.AbilityDefId;
					newAbilityButton.slotIndex = thisAbilityButtonData.SlotIndex;
					newAbilityButton.cooldown = thisAbilityButtonData.Cooldown;
					newAbilityButton.canUse = thisAbilityButtonData.CanUse;
					newPlayerData.abilityButtons.Add(newAbilityButton);
				}
				playerData.Add(newPlayerData);
			}

			for (int i = 0; i < playerData.Count; i++)
			{ 
				var thisPlayerData = playerData[i];
				bool amIDeterminant = false;

				if (TutorialManager.InScriptedBattle)
				{
					amIDeterminant = (i == 0);
				}
				else
				{
					amIDeterminant = (thisPlayerData.playerId == PlayerManager.playerData.id);
				}

				if (amIDeterminant)
				{
					myPlayerData = thisPlayerData;
					_myTeamId = thisPlayerData.team;
				}
				else
				{
					theirPlayerData = thisPlayerData;
				}
			}
		}

		/// <summary>
		/// Team 0 gets princessOneSpawn and any other id gets princessTwoSpawn. Both are filled
		/// when the arena is created.
		/// </summary>
		public Vector3 PrincessSpawnPos(int teamId)
		{
			return teamId == 0 ? princessOneSpawn : princessTwoSpawn;
		}

		/// <summary>
		/// Wires callbacks only when the connection's state is a JoinMultiServerState; otherwise
		/// packets never reach OnNetPacket. Assignment replaces any handlers set earlier instead of
		/// adding to them.
		/// </summary>
		public void HookupConnectionListeners()
		{
			if (_connection != null && _connection.state is JoinMultiServerState)
			{
				JoinMultiServerState state = _connection.state as JoinMultiServerState;
				state.OnReceiveNetPacket = OnNetPacket;
				state.OnRejoinedRoom = OnRejoinedRoom;
				state.OnSummonTeamFighter = OnSummonTeamFighter;
			}
		}

		public void RemoveConnectionListeners()
		{
			if (_connection != null && _connection.state is JoinMultiServerState)
			{
				JoinMultiServerState state = _connection.state as JoinMultiServerState;
				state.OnReceiveNetPacket = null;
				state.OnRejoinedRoom = null;
				state.OnSummonTeamFighter = null;
			}
		}
		#endregion

		/// <summary>
		/// SetVisuallyFlipped must run before CreateArena, because the arena reads visuallyFlip
		/// when it is built. The camera bounds are centred on the origin and sized by the arena
		/// definition.
		/// </summary>
		public void Load()
		{
			SetVisuallyFlipped(myPlayerData.team);
			CreateArena((int)roomData.arenaId);
			_camGroundBounds = new Bounds(Vector3.zero, _arena.arenaDef.cameraBounds);
			MatchUpdate.PreCacheAll();
		}

		/// <summary>
		/// Builds an empty ClientReadyRequest, wraps it in a NetMessageTable and a NetMessage
		/// stamped with the local timestamp and message version, and sends the finished bytes with
		/// the same arguments used for game inputs.
		/// </summary>
		public void SendClientLoaded()
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);

			ClientReadyRequest.StartClientReadyRequest(builder);
			var endSpawn = ClientReadyRequest.EndClientReadyRequest(builder);

			builder.Finish(endSpawn.Value);

			var netMsgTableOffset = NetMessageTable.CreateNetMessageTable(
				builder,
				NetMessageType.ClientReadyRequest,
				endSpawn.Value);
			var msgVector = NetMessage.CreateMessageVector(builder, new[] { netMsgTableOffset });
			var netMsgOffset = NetMessage.CreateNetMessage(
				builder,
				_connection.GetLocalTimeStamp(),
				_connection.GetMessageVersion(),
				msgVector);
			builder.Finish(netMsgOffset.Value);

			if (_connection != null)
			{
				var buffer = builder.SizedByteArray();

				_connection.Send(buffer, 0, true);
			}
		}

		/// <summary>
		/// Only the opponent's icons change here. CreateEmote still shows our own emotes while
		/// muted.
		/// </summary>
		public void ToggleEmoteMute()
		{
			emotesEnabled = !emotesEnabled;
			ScreenOverlay.instance.theirMuteIcon.SetActive(!emotesEnabled);
			ScreenOverlay.instance.theirHeroIcon.color = (emotesEnabled ? Color.white : Colors.DISABLED_COLOR);

			if (!emotesEnabled)
			{
				ScreenOverlay.instance.ShowScrollingText(
					TinyLoc.GetText("ui_player_muted"),
					ScreenOverlay.instance.theirHeroIcon.transform.position,
					eLabelColorType.White,
					ScreenOverlay.instance.theirHeroIcon.transform,
					20);
			}
		}

		public void Disconnect()
		{
			_connection.ForceDisconnect();
		}

		/// <summary>
		/// The flag is consumed by the next Match or Overtime frame, which then removes units that
		/// frame no longer lists.
		/// </summary>
		private void OnRejoinedRoom()
		{
			_rejoinedRoom = true;
		}

		private void OnSummonTeamFighter(SummonTeamFighterResponse msg)
		{
			if (ScreenGame.instance != null)
			{
				ScreenGame.instance.HandleSummonTeamFighterResponse(msg);
			}
		}

		/// <summary>
		/// Decides whether a frame should stay out of the buffer. The first frame is always
		/// accepted, and a packetId already in the buffer is rejected. A frame older than the
		/// oldest buffered one is rejected too, but its create-frame projectiles and units are
		/// copied into its creation lists first, so the caller can still spawn them through
		/// DoCreateUnits. For example, with 12 and 13 buffered, packet 11 is rejected and packet 14
		/// is accepted.
		/// </summary>
		private bool ShouldIgnoreGameUpdate(MatchUpdate gameUpdate)
		{
			// Just accept it
			if (matchUpdates.Count == 0)
			{
				return false;
			}

			// Ignore the packet if we already have it in our list
			if (matchUpdates.Contains(a => a.packetId == gameUpdate.packetId))
			{
				Debug.LogWarning("Packet duplication detected");
				return true;
			}

			// Only accept packets with packet ids at least the minimum of the list if we don't have one in our list
			if (gameUpdate.packetId < matchUpdates[0].packetId)
			{
				// In the scenario we're accepting an updates out of order, we need to check and 
				// process the creation projectile and creation units bits
				foreach (var p in gameUpdate.projectiles)
				{
					if (p.createFrame)
					{
						Debug.Log("OUT OF ORDER CREATE FRAME!!");
						gameUpdate.creationProjectiles.Add(p);
					}
				}

				foreach (var u in gameUpdate.units)
				{
					if (u.serializedState.createFrame)
					{
						Debug.Log("OUT OF ORDER CREATE FRAME!!");
						gameUpdate.creationUnits.Add(u);
					}
				}
			}

			return (gameUpdate.packetId < matchUpdates[0].packetId);
		}

		public void ReceiveServerGameUpdate(MatchUpdate gameUpdate)
		{
			// The state change is applied before anything else, so the new state decides which
			// branch handles this frame.
			if (gameState != gameUpdate.gameState)
			{
				ChangeGameState(gameUpdate);
			}

			if (gameState == eGameState.Match || gameState == eGameState.Overtime)
			{
				var ignoreUpdate = ShouldIgnoreGameUpdate(gameUpdate);

				if (!ignoreUpdate)
				{
					matchUpdates.Add(gameUpdate);

					// Sorting by packetId keeps the oldest frame at index 0, even when packets
					// arrive out of order.
					if (matchUpdates.Count > 1)
						matchUpdates.Sort((a, b) => (int)a.packetId - (int)b.packetId);
				}
				else
				{
					// Even if we ignore a gameUpdate packet because it's already part of our list, 
					// we STILL need to worry about processing those create frames for the units 
					// and projectiles. The game state will deal with the rest of the updates
					DoCreateUnits(gameUpdate);
				}

				// Only the unit list of this one frame is compared with the lookup; projectiles
				// and props are left alone.
				if (_rejoinedRoom)
				{
					_rejoinedRoom = false;
					// Let's go through our current friendlies and remove any that don't appear in the update packet
					// This will clean up nasty zombies that didn't get properly cleaned up when we disconnected
					// Copy our list first, if it's modified as we iterate through our current list, we run into problems
					Dictionary<uint, UnitAvatar> notUpdatedFriendlyUnits = new Dictionary<uint, UnitAvatar>(_unitLookup);
					// This check is to see if we have that unit on our client, let's go through the unit lookup table
					for (int i = 0, iEnd = gameUpdate.units.Count; i < iEnd; ++i)
					{
						var updatedUnit = gameUpdate.units[i];
						// Check if it contains the key, if so, remove it
						if (notUpdatedFriendlyUnits.ContainsKey(updatedUnit.unitId))
						{
							notUpdatedFriendlyUnits.Remove(updatedUnit.unitId);
						}
					}
					// At this point, our dictionary has units that were not updated meaning we should remove them
					foreach (var unit in notUpdatedFriendlyUnits.Values)
					{
						// We should remove it
						unit.PlayDeathAnimation(false);
					}
				}
			}
			else if (gameUpdate.stateTime > stateTime)
			{
				UpdatePlayerData(gameUpdate);

				for (int j = 0; j < gameUpdate.units.Count; j++)
				{
					var unitData = gameUpdate.units[j];
					UnitAvatar unit = null;

					if (!_unitLookup.TryGetValue(unitData.unitId, out unit))
					{
						if (unitData.serializedState.createFrame && unitData.deathTimestamp <= 0)
						{
							CreateUnit(unitData, gameUpdate.packetId);
						}
					}
					else
					{
						unit.DirectUpdate(unitData, gameUpdate.packetId);
					}
				}

				for (int j = 0; j < gameUpdate.projectiles.Count; j++)
				{
					var projData = gameUpdate.projectiles[j];
					ProjectileAvatar projectile = null;

					if (!_projLookup.TryGetValue(projData.id, out projectile))
					{
						if (projData.createFrame)
						{
							projectile = CreateProjectile(projData);
							_projLookup.Add(projData.id, projectile);
							currentProjs.Add(projectile);
						}
					}
					else
					{
						projectile.DirectUpdate(projData);
					}
				}

				for (int j = 0; j < gameUpdate.props.Count; j++)
				{
					var propData = gameUpdate.props[j];
					PropAvatar prop = null;

					if (!_propLookup.TryGetValue(propData.id, out prop))
					{
						prop = CreateProp(propData);
						_propLookup.Add(propData.id, prop);
						currentProps.Add(prop);
					}
					else
					{
						prop.DirectUpdate(propData);
					}
				}
			}
		}

		/// <summary>
		/// After the type byte, the packet holds a ushort packet id, a byte game state and a float
		/// state time, read little-endian by BinaryReader. MatchUpdate.Serialize reads the rest
		/// into a frame taken from the cache list.
		/// </summary>
		private void OnNetGameUpdate(BinaryReader readerStream)
		{
			packetId = readerStream.ReadUInt16();

			eGameState newState = (eGameState)readerStream.ReadByte();
			float newStateTime = readerStream.ReadSingle();

			MatchUpdate gameUpdate = MatchUpdate.GetFromCacheList(ref MatchUpdate.cachedMatchUpdates);
			gameUpdate.packetId = packetId;
			gameUpdate.gameState = newState;
			gameUpdate.stateTime = newStateTime;
			gameUpdate.Serialize(readerStream);

			// Only the first end-of-match data is kept; later copies are ignored.
			if (gameUpdate.matchEndData != null && results == null)
			{
				results = new MatchUpdate.MatchEndData(gameUpdate.matchEndData);
			}

			ReceiveServerGameUpdate(gameUpdate);
		}

		/// <summary>
		/// The first byte selects the packet type. Only GameUpdate is handled, and any other type
		/// is dropped without a reply.
		/// </summary>
		private void OnNetPacket(byte[] buffer)
		{
			BinaryReader readerStream = new BinaryReader(new MemoryStream(buffer));
			ePacketTypes pktType = (ePacketTypes)readerStream.ReadByte();

			switch (pktType)
			{
				case ePacketTypes.GameUpdate:
					{
						OnNetGameUpdate(readerStream);
						break;
					}
				default:
					{
						break;
					}
			}
		}

		/// <summary>
		/// Reads visuallyFlip, so SetVisuallyFlipped must already have run.
		/// </summary>
		public void CreateArena(int arenaId)
		{
			var arenaDef = TinyDefinition.LookupDefinition<ArenaDefinition>(arenaId);
			_arena = CreateArena(arenaDef);
			_arena.SetFlip(visuallyFlip);
			arenaDef.ApplyRenderSettings(_arena);
		}

		/// <summary>
		/// Effects, tracers, emotes and the hold timer advance in every state. The remaining work
		/// depends on gameState: PreMatch ticks units, Match and Overtime run the full simulation,
		/// and PostMatch and Ended only advance damage timers.
		/// </summary>
		public void Tick(float dt)
		{
			// Continue updating a few things even during gameState
			TickGenEffects(dt);
			TickUnitDeathParticles(dt);
			TickPrefabEffects(dt);
			TickTracers(dt);
			TickEmotes(dt);
			clickNHoldTimer += dt;

			switch (gameState)
			{
				case eGameState.NotInitialized:
					{
						break;
					}
				case eGameState.LoadingMatch:
					{
						break;
					}
				case eGameState.PreMatch:
					{
						foreach (var unit in _unitLookup.Values)
						{
							unit.PreMatchTick(dt);
						}
					}
					break;
				case eGameState.Match:
				case eGameState.Overtime:
					{
						ClickCheck();
						_localMatchTimer += dt;
						_deltaTimer += dt;
						timeSinceLastClick += dt;

						// Check if we're on the last round or not
						for (int i = 0; i < DefManager.battleDefsFile.roundData.Count; ++i)
						{
							var data = DefManager.battleDefsFile.roundData[i];
							if (_localMatchTimer > data.roundTime && currentRound != data)
							{
								// We should show that we're on the next round
								currentRound = data;
								onLastRound = (i == (DefManager.battleDefsFile.roundData.Count - 1));

								// If it's the last round, run the animation
								if (onLastRound)
								{
									if (!ScreenGame.instance.shownIncreasedManaEffect)
									{
										ScreenGame.instance.shownIncreasedManaEffect = true;

										var spineY = ScreenGame.instance.SpineAnim_Transform.LocalYRelativeTo(ScreenOverlay.instance.TimerLabel_Transform);
										PlaySound(eSoundFXType.ExtraManaBell);
										GAME.RunCR(ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_increased_mana"), spineY - 180, eSoundFXType.UI_Ready));
									}
								}
							}
						}

						UpdateCamera(dt);

						float diff = dt;
						bool updateFrame = false;
						// At most one frame is consumed per Tick, and only while two are buffered.
						// With buffer 5, 6, 7, interpolation begins from 5 toward 6 and the buffer
						// becomes 6, 7. With only one frame, avatars keep ticking but no new
						// interpolation starts. diff becomes the new pair's span and is used only
						// when a frame was consumed.
						if (matchUpdates.Count > 1)
						{
							BeginNextLerp(matchUpdates[0], matchUpdates[1]);
							matchUpdates.RemoveAt(0);
							updateFrame = true;
							diff = MatchUpdate.GetTimeDifference(_nextFrame, lastFrame);
						}

						for (int i = 0; i < currentUnits.Count; i++)
						{
							UnitAvatar unit = currentUnits[i];
							unit.Tick(dt);
							if (updateFrame)
							{
								unit.LerpUpdates(diff);
							}

							if(unit.removeForNoRecentUpdates)
							{
								unit.CleanupForNotUpdated();
							}
						}

						for (int i = 0; i < currentProjs.Count; i++)
						{
							ProjectileAvatar proj = currentProjs[i];
							proj.Tick(dt);
							if (updateFrame)
							{
								proj.LerpUpdates(diff);
							}
						}

						// Disposed props are collected first and removed after the loop, so
						// currentProps is never changed while it is being iterated.
						List<PropAvatar> propsToRemove = new List<PropAvatar>();
						for (int i = 0; i < currentProps.Count; i++)
						{
							PropAvatar prop = currentProps[i];
							prop.Tick(dt);
							if (updateFrame)
							{
								prop.LerpUpdates(diff);
							}

							if (prop.disposed)
							{
								propsToRemove.Add(prop);
							}
						}

						for (int i = 0; i < propsToRemove.Count; i++)
						{
							_propLookup.Remove(propsToRemove[i].propId);
							currentProps.Remove(propsToRemove[i]);
						}

						// now we resort the units and their orders
						List<UnitAvatar> units = new List<UnitAvatar>(_unitLookup.Values);
						units = units.OrderBy(u => _unitVisualSortOrder[u.UnitType]).ThenByDescending(u => u.transform.position.z).ThenBy(u => u.UnitId).ToList();

						int hpBarDepth = 0;
						for (int i = 0; i < units.Count; i++)
						{
							var u = units[i];
							u.SetHpBarDepth(ref hpBarDepth);
						}

						// Tick player data last
						for (int i = 0; i < playerData.Count; i++)
						{
							playerData[i].Tick(dt);
						}
					}
					break;
				case eGameState.PostMatch:
				case eGameState.Ended:
					{
                        // Tick damage numbers
                        foreach (var unit in currentUnits)
                        {
                            unit.TickDamageTimer(dt);
                        }
                    }
					break;
			}
		}

		/// <summary>
		/// The target is the midpoint of both princesses while both are alive, our princess alone
		/// once the opponent's avatar is disposed, and otherwise the arena position. It is clamped
		/// to the ground bounds, and then a fraction battleCameraSpeed times dt of the remaining
		/// gap is closed. For example, a speed of 2 at dt 0.05 closes 10 percent per frame. The
		/// camera sits at that point plus _initialCameraOffset.
		/// </summary>
		private void UpdateCamera(float dt)
		{
			if (currentPrincessAvatar != null && !currentPrincessAvatar.Disposed &&
				opponentPrincessAvatar != null && !opponentPrincessAvatar.Disposed)
			{
				_targetCameraPos = (currentPrincessAvatar.transform.position + opponentPrincessAvatar.transform.position) / 2f;
			}
			else if (currentPrincessAvatar != null && !currentPrincessAvatar.Disposed &&
					(opponentPrincessAvatar != null && opponentPrincessAvatar.Disposed))
			{
				_targetCameraPos = currentPrincessAvatar.transform.position;
			}
			else
			{
				_targetCameraPos = _arena.transform.position;
			}

			_targetCameraPos = _camGroundBounds.ClampedPositionInBounds(_targetCameraPos);
			Vector3 deltaMove = _targetCameraPos - _currentCameraPos;
			_currentCameraPos += deltaMove * gameDef.battleCameraSpeed * dt;
			ArenaStars.BattleCamera.transform.position = _currentCameraPos + _initialCameraOffset;
		}

		#region Public Functions
		/// <summary>
		/// Returns null for an unknown id.
		/// </summary>
		public UnitAvatar GetUnit(uint id)
		{
			UnitAvatar unit = null;
			_unitLookup.TryGetValue(id, out unit);
			return unit;
		}

		public bool TryGetUnit(uint id, out UnitAvatar unit)
		{
			return _unitLookup.TryGetValue(id, out unit);
		}

		/// <summary>
		/// Returns a new list each call, so callers may modify it freely.
		/// </summary>
		public List<UnitAvatar> GetUnits()
		{
			return _unitLookup.Values.ToList();
		}

		/// <summary>
		/// Each projectile runs its own cleanup, then both the lookup and the static list are
		/// emptied.
		/// </summary>
		private void CleanupAllProjectiles()
		{
			foreach (var p in _projLookup.Values)
				p.Cleanup();

			_projLookup.Clear();
			currentProjs.Clear();
		}

		/// <summary>
		/// Puts the camera back to its initial offset, clears every effect list, and then removes
		/// the arena, units, projectiles and props before unsubscribing from server events.
		/// </summary>
		public void Cleanup()
		{
			// Reset cam to initial
			ArenaStars.BattleCamera.transform.position = _initialCameraOffset;

			GenEffect.Kill(ref _tapGroundEffect);
			CleanupPrefabEffects();
			CleanupGenEffects();
			CleanupTracers();
			CleanupUnitDeathParticles();

			if (_arena != null)
			{
				_arena.Cleanup();
				_arena = null;
			}

			foreach (var unit in _unitLookup.Values)
			{
				unit.Cleanup();
			}
			_unitLookup.Clear();
			currentUnits.Clear();

			CleanupAllProjectiles();

			foreach (var prop in _propLookup.Values)
				prop.Cleanup();
			_propLookup.Clear();
			currentProps.Clear();

			ArenaStars.instance.OnServerEvent -= OnServerEvent;
		}

		public void AddSpineParticleJunction(SpineBoneParticleJunction spineParticles)
		{
			_particleJunctions.Add(spineParticles);
		}

		public void RemoveSpineParticleJunction(SpineBoneParticleJunction spineParticles)
		{
			_particleJunctions.Remove(spineParticles);
		}

		/// <summary>
		/// The system is despawned to its pool and also dropped from tracking, so
		/// TickUnitDeathParticles does not despawn it a second time.
		/// </summary>
		public void RemoveParticleSystem(ParticleSystem system)
		{
			TinyObjectPooling.Despawn(system);
			_activeParticleSystems.Remove(system);
		}

		/// <summary>
		/// Reads through the static instance, so a Game must have been constructed first.
		/// </summary>
		public static float TimeSinceLastUpdate()
		{
			return instance._deltaTimer;
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// The new state is stored first, then state-specific work runs. Any state without a case,
		/// such as LoadingMatch or Ended, only changes the field.
		/// </summary>
		private void ChangeGameState(MatchUpdate gameUpdate)
		{
			gameState = gameUpdate.gameState;

			switch (gameState)
			{
				case eGameState.PreMatch:
					{
						ScreenGame.instance.OnGameReady();
						MonoBehaviorUtility.StartCR(PlayBattleStartMusic());
					}
					break;
				case eGameState.Match:
					{
						foreach (var unit in _unitLookup.Values)
						{
							unit.OnMatchStart();
						}
						if (roomData.gameMode == eGameMode.TestDeck)
						{
							ScreenGame.instance.ShowLeaveTestDeckButton(true);
						}
					}
					break;
				case eGameState.Overtime:
					{
						ScreenGame.instance.ShowOvertime();
						// Resetting stateTime to zero lets any later direct updates compare
						// against the overtime clock.
						stateTime = 0;
						TinyAudio.PlayMusic((int)eMusicType.Overtime, true, 0.5f, true, 1f, false, null, (int)eMusicType.None, false, false);
					}
					break;
				case eGameState.PostMatch:
					{
						// The final frame's player data is applied before the end sequence, and
						// projectiles are cleared at once so none linger during it.
						UpdatePlayerData(gameUpdate);
						foreach (var unit in _unitLookup.Values)
						{
							unit.OnPostMatch();
						}
						CleanupAllProjectiles();
						ScreenGame.instance.ShowLeaveTestDeckButton(false);
						MonoBehaviorUtility.StartCR(GameFinishedCR(gameUpdate));
					}
					break;
			}
		}

		/// <summary>
		/// If a test deck match was left on purpose, units go idle and there is a short pause.
		/// Otherwise winningTeam -1 plays the draw sequence, finalKO plays the KO zoom, and
		/// anything else plays the times-up sequence, each followed by a two-second wait. Every
		/// path ends in the screen's finish coroutine.
		/// </summary>
		private IEnumerator GameFinishedCR(MatchUpdate gameUpdate)
		{
			if (roomData.gameMode == eGameMode.TestDeck && _sentLeaveTestDeck)
			{
				foreach (var unit in _unitLookup.Values)
				{
					if (!unit.Disposed)
					{
						unit.SetAnimation(eSpineAnimationType.Idle, 0f, 1f, unit.FacingDirection());
					}
				}
				// Just have a delay...
				yield return new WaitForSeconds(2.0f);
			}
			else
			{
				if (results.winningTeam == -1)
				{
					yield return GameDrawSequenceCR();
				}
				else if (results.finalKO)
				{
					yield return ShowFinalKOSequenceCR(gameUpdate);
				}
				else
				{
					yield return ShowTimesUpSequenceCR();
				}

				yield return new WaitForSeconds(2);
			}

			yield return ScreenGame.instance.OnGameFinishCR();
		}

		/// <summary>
		/// Units go idle, two banners play one after the other, and then all living units switch to
		/// the defeat animation under the defeat music.
		/// </summary>
		private IEnumerator GameDrawSequenceCR()
		{
			foreach (var unit in _unitLookup.Values)
			{
				if (!unit.Disposed)
				{
					unit.SetAnimation(eSpineAnimationType.Idle, 0f, 1f, unit.FacingDirection());
				}
			}

			PlaySound(eSoundFXType.TimesUp);
			yield return ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_battle_times_up"));

			PlaySound(eSoundFXType.UI_Ready);
			yield return ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_battle_draw"));

			StopMusic();
			PlayMusic(eMusicType.DefeatLoop);

			foreach (var unit in _unitLookup.Values)
			{
				if (!unit.Disposed)
				{
					unit.SetAnimation(eSpineAnimationType.Defeat, 0f, 1f, unit.FacingDirection());
				}
			}
		}

		/// <summary>
		/// Shows the times-up banner, then a star for our win or a banner for a loss, and then
		/// picks the end music. In a scripted tutorial battle the victory fanfare always plays and
		/// hands off to the victory loop; otherwise the loop matches our result. Each living unit
		/// gets the victory or defeat animation after its own random delay between the two gameDef
		/// bounds, and our princess also speaks a victory or final-KO line.
		/// </summary>
		private IEnumerator ShowTimesUpSequenceCR()
		{
			foreach (var unit in _unitLookup.Values)
			{
				if (!unit.Disposed)
				{
					unit.SetAnimation(eSpineAnimationType.Idle, 0f, 1f, unit.FacingDirection());
				}
			}

			PlaySound(eSoundFXType.TimesUp);
			yield return ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_battle_times_up"));

			PlaySound(eSoundFXType.UI_Ready);
			if (results.winningTeam == myPlayerData.team)
			{
				yield return ScreenGame.instance.ShowStarCR(TinyLoc.GetText("ui_screen_game_victory"));
			}
			else
			{
				yield return ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_screen_game_defeat"));
			}

			StopMusic();
			eMusicType endMusic = eMusicType.None;
			if (TutorialManager.InScriptedBattle)
			{
				endMusic = eMusicType.VictoryFanFare;
			}
			else
			{
				if (results.winningTeam == -1)
				{
					endMusic = eMusicType.DefeatLoop;
				}
				else
				{
					endMusic = results.winningTeam == _myTeamId ? eMusicType.VictoryLoop : eMusicType.DefeatLoop;
				}
			}

			if (endMusic == eMusicType.VictoryFanFare)
			{
				PlayMusic(endMusic, null, eMusicType.MusicVictoryLoopActual, false, false, true);
			}
			else
			{
				PlayMusic(endMusic, null, eMusicType.None, false, false, false);
			}

			foreach (var unit in _unitLookup.Values)
			{
				if (!unit.Disposed)
				{
					var anim = unit.TeamId == results.winningTeam ? eSpineAnimationType.Victory : eSpineAnimationType.Defeat;
					if (unit.princessDef != null && _myTeamId == unit.TeamId)
					{
						if (_myTeamId == results.winningTeam)
						{
							unit.princessDef.PlayVoice(PrincessVoiceType.Victory);
						}
						else
						{
							unit.princessDef.PlayVoice(PrincessVoiceType.FinalKO);
						}
					}

					var delay = UnityEngine.Random.Range(gameDef.gameOverAnimationMinDelay, gameDef.gameOverAnimationMaxDelay);
					MonoBehaviorUtility.StartCR(unit.PlayDelayedAnimation(anim, delay));
				}
			}
		}

		/// <summary>
		/// Only the Mana and Timer bits are cleared from the current overlay mask, so other visible
		/// elements stay visible. The slowed time scale lasts until PlayLastKOZoomInEffect sets it
		/// back to 1.
		/// </summary>
		public void HideUIAndSetTimeScale()
		{
			var lastKOData = gameDef.lastKOData;
			OverlayElementType mask = ScreenOverlay.currentMask;
			mask &= ~OverlayElementType.Mana;
			mask &= ~OverlayElementType.Timer;
			
			GAME.ShowOverlayBits(mask);
			
			Time.timeScale = lastKOData.slowMoTimeScale;
		}

		/// <summary>
		/// The dying princess is the one on the losing side. The damage it took is looked up in the
		/// frame's dead unit list and must be read before its death animation starts. That damage
		/// drives the HP bar shake, scaled between the gameDef minimum and maximum and clamped to
		/// 0..1, and a damage number whose last argument is 1 for our team and 2 for theirs.
		/// </summary>
		private IEnumerator ShowFinalKOSequenceCR(MatchUpdate gameUpdate)
		{
			HideUIAndSetTimeScale();

			var dyingPrincess = (results.winningTeam == myPlayerData.team) ? opponentPrincessAvatar : currentPrincessAvatar;

			int damage = 0;
			for (int i = 0; i < gameUpdate.deadUnits.Count; ++i)
			{
				MatchUpdate.DeadUnitInfo unitInfo = gameUpdate.deadUnits[i];
				if (unitInfo.unitId == dyingPrincess.UnitId)
				{
					damage = unitInfo.damageTaken;
					break;
				}
			}

			if (damage > 0)
			{
				float shakeFactor = Mathf.Clamp01((damage - gameDef.minTroopDmgHpShake) / (gameDef.maxTroopDmgHpShake - gameDef.minTroopDmgHpShake));

				ScreenGame.ShakePrincessHPBar(dyingPrincess, shakeFactor);
				GAME.DamageNumber(damage, Color.black, dyingPrincess.transform, dyingPrincess.TeamId == OurTeamId ? 1 : 2);
			}

			// Play animation after we record the damage, or damage will be reported as 0
			dyingPrincess.PlayDeathAnimation(true);

			yield return PlayLastKOZoomInEffect(dyingPrincess.transform.position, dyingPrincess.TeamId);
		}

		/// <summary>
		/// Zooms the camera toward the target plus the initial offset scaled by zoomInFactor, then
		/// pauses. The pause uses WaitForSecondsRealtime, so the slow-motion time scale does not
		/// stretch it. Next, the losing side's remaining units die in order of distance from the
		/// target. The camera then returns to its initial offset, normal time resumes, the end
		/// music plays, and the winning side's non-engine units celebrate.
		/// </summary>
		public IEnumerator PlayLastKOZoomInEffect(Vector3 targetPosition, int dyingTeamId)
		{
			var lastKOData = gameDef.lastKOData;

			Vector3 startCameraPos = ArenaStars.BattleCamera.transform.position;
			Vector3 cameraOffset = _initialCameraOffset * lastKOData.zoomInFactor;
			Vector3 endCameraPos = targetPosition + cameraOffset;

			yield return TinyCR.Move(
				ArenaStars.BattleCamera.transform,
				startCameraPos,
				endCameraPos,
				lastKOData.zoomInTime,
				TinyUI.CurrentSettings.curves.reallyFastToSlow
			);

			yield return new WaitForSecondsRealtime(lastKOData.zoomInPauseTime);

			// Find ALL other units on the dying princess's team and make them die!
			List<UnitAvatar> dyingTeamUnits = new List<UnitAvatar>();
			foreach (var teamMember in _unitLookup.Values)
			{
				if (teamMember.TeamId == dyingTeamId &&
					teamMember.UnitType != UnitType.Princess &&
					teamMember.UnitType != UnitType.Engine &&
					!teamMember.Disposed)
				{
					dyingTeamUnits.Add(teamMember);
				}
			}

			// Sorted nearest first, so the deaths spread outward from the fallen princess.
			dyingTeamUnits.Sort((a, b) =>
			{
				float distA = (a.transform.position - targetPosition).magnitude;
				float distB = (b.transform.position - targetPosition).magnitude;

				if (distA < distB)
				{
					return -1;
				}
				else
					if (distA > distB)
					{
						return 1;
					}
					else
					{
						return 0;
					}
			});

			for (int i = 0; i < dyingTeamUnits.Count; ++i)
			{
				var unit = dyingTeamUnits[i];
				// Each death is delayed by its position in the sorted list. For example, with a
				// delay of 0.1 the nearest unit dies at once, the next after 0.1 and the third
				// after 0.2.
				var runningDelay = i * lastKOData.losingTeamDeathDelay;
				MonoBehaviorUtility.StartCR(unit.PlayEndGameDeathAnimationCR(runningDelay));
			}

			yield return TinyCR.Move(
				ArenaStars.BattleCamera.transform,
				endCameraPos,
				_initialCameraOffset,
				lastKOData.zoomOutTime,
				TinyUI.CurrentSettings.curves.reallyFastToSlow
			);

			Time.timeScale = 1f;

			foreach (var unit in _unitLookup.Values)
			{
				if (!unit.Disposed)
				{
					unit.SetAnimation(eSpineAnimationType.Idle, 0f, 1f, unit.FacingDirection());
				}
			}

			StopMusic();
			eMusicType endMusic = eMusicType.None;
			if (TutorialManager.InScriptedBattle)
			{
				endMusic = eMusicType.VictoryFanFare;
			}
			else
			{
				if (results.winningTeam == -1)
				{
					endMusic = eMusicType.DefeatLoop;
				}
				else
				{
					endMusic = results.winningTeam == _myTeamId ? eMusicType.VictoryLoop : eMusicType.DefeatLoop;
				}
			}

			if (endMusic == eMusicType.VictoryFanFare)
			{
				PlayMusic(endMusic, null, eMusicType.MusicVictoryLoopActual, false, false, true);
			}
			else
			{
				PlayMusic(endMusic, null, eMusicType.None, false, false, false);
			}

			foreach (var unit in _unitLookup.Values)
			{
				if (results != null && unit.TeamId == results.winningTeam)
				{
					if (!unit.Disposed && !(unit is EngineAvatar))
					{
						PlayVictoryAnimation(unit);
					}
				}
			}
		}

		/// <summary>
		/// The celebration starts after a random delay between the two gameDef bounds. When our
		/// team wins and its team data shows three hero KOs against none, the stellar victory
		/// banner and announcer voice replace the princess's usual victory line. For example, our
		/// team as Team0 with HeroKOs 3 while Team1 has 0 gets the stellar banner.
		/// </summary>
		public void PlayVictoryAnimation(UnitAvatar winningUnit)
		{
			var delay = UnityEngine.Random.Range(gameDef.gameOverAnimationMinDelay, gameDef.gameOverAnimationMaxDelay);
			MonoBehaviorUtility.StartCR(winningUnit.PlayDelayedAnimation(eSpineAnimationType.Victory, delay));

			if (winningUnit.princessDef != null)
			{
				if (results != null && results.winningTeam == OurTeamId)
                {
					// Our team won!, who won?
					if ((results.Team0Data.Team == OurTeamId && results.Team0Data.HeroKOs == 3u && results.Team1Data.HeroKOs == 0u) ||
						(results.Team1Data.Team == OurTeamId && results.Team1Data.HeroKOs == 3u && results.Team0Data.HeroKOs == 0u))
                    {
						GAME.RunCR(ScreenGame.instance.ShowStellarVictoryCR(TinyLoc.GetText("ui_stellar_victory")));

						PlayVoice(eSoundFXType.ArenaMaster_StellarVictory);
					}
					else
                    {
						winningUnit.princessDef.PlayVoice(PrincessVoiceType.Victory);
					}
				}
				else
				{
					winningUnit.princessDef.PlayVoice(PrincessVoiceType.Victory);
				}
			}
		}

		/// <summary>
		/// The value PlayMusic returns is used as the wait before the arena's own track begins.
		/// WaitForSeconds follows the game time scale.
		/// </summary>
		private IEnumerator PlayBattleStartMusic()
		{
			StopMusic();

			float musicTime = PlayMusic(eMusicType.battle_start, null, eMusicType.None);
			yield return new WaitForSeconds(musicTime);
			PlayMusic(_arena.arenaDef.musicTrack, null, eMusicType.None);
		}

		/// <summary>
		/// Each player info updates the record with the same team and player id, and only the first
		/// match is used. Setting mana and oldMana to the same value before Update leaves no gap
		/// between an old and a new mana value.
		/// </summary>
		private void UpdatePlayerData(MatchUpdate update)
		{
			for (int i = 0; i < update.playerInfos.Count; i++)
			{
				var info = update.playerInfos[i];
				for (int j = 0; j < playerData.Count; j++)
				{
					PrincessPlayerData player = playerData[j];

					if (player.team == info.teamId && player.playerId == info.playerId)
					{
						// Initial set
						player.mana = info.mana;
						player.oldMana = info.mana;

						player.Update(info);

						break;
					}
				}
			}
		}

		/// <summary>
		/// Requires at least two spawnInfo entries: index 0 is team 0's princess spawn and index 1
		/// is the other team's.
		/// </summary>
		private Arena CreateArena(ArenaDefinition arenaDef)
		{
			Arena arena = UnityEngine.Object.Instantiate<Arena>(arenaPrefab, Vector3.zero, Quaternion.identity);
			arena.SetContent(arenaDef);

			princessOneSpawn = arenaDef.spawnInfo[0].princessPosition;
			princessTwoSpawn = arenaDef.spawnInfo[1].princessPosition;

			return arena;
		}

		/// <summary>
		/// Spawns entities from the creation lists that ShouldIgnoreGameUpdate collected for a
		/// rejected frame. Units that already carry a death timestamp are skipped, and CreateUnit
		/// returns null for destroyed ids. Each spawned unit moves straight to its create-frame
		/// state.
		/// </summary>
		private void DoCreateUnits(MatchUpdate matchUpdate)
		{
			if (!matchUpdate.creationUnits.IsEmpty())
			{
				foreach (var data in matchUpdate.creationUnits)
				{
					if (data.deathTimestamp <= 0)
					{
						var unitAvatar = CreateUnit(data, matchUpdate.packetId);

						if (unitAvatar != null)
						{
							unitAvatar.MoveToNewUpdate(data, matchUpdate.packetId);
							unitAvatar.lastFrame = data;
						}
					}
				}
				matchUpdate.creationUnits.Clear();
			}

			if (!matchUpdate.creationProjectiles.IsEmpty())
			{
				foreach (var data in matchUpdate.creationProjectiles)
				{
					var projectileAvatar = CreateProjectile(data);
					if (projectileAvatar != null)
					{
						_projLookup.Add(data.id, projectileAvatar);
						currentProjs.Add(projectileAvatar);
						projectileAvatar.lastFrame = data;
					}
				}
			}
		}

		/// <summary>
		/// Moves interpolation on to the pair of oldUpdate and newUpdate. Units and projectiles in
		/// the older frame are created if needed and snapped to that frame, and units get the newer
		/// frame as their target. Projectiles killed in the newer frame are removed now. Props are
		/// created, disposed, or removed when the older frame no longer lists them. Tracers and
		/// emotes from the older frame fire here, once each, because each frame becomes the older
		/// one only once.
		/// </summary>
		private void BeginNextLerp(MatchUpdate oldUpdate, MatchUpdate newUpdate)
		{
			// We're supposed to do this instead of just doing gameUpdate.stateTime for singleplayer matches
			_deltaTimer = Mathf.Max(0f, _deltaTimer - _currentBufferDelta);
			stateTime = oldUpdate.stateTime;
			_localMatchTimer = stateTime;

			lastFrame = oldUpdate;
			_nextFrame = newUpdate;
			_currentBufferDelta = MatchUpdate.GetTimeDifference(newUpdate, oldUpdate);

			for (int i = 0; i < oldUpdate.units.Count; ++i)
			{
				var unitData = oldUpdate.units[i];

				UnitAvatar unit = null;

				if (!_unitLookup.TryGetValue(unitData.unitId, out unit))
				{
					// A unit missing from the lookup is created only from its create frame;
					// otherwise it is skipped until one arrives.
					if (unitData.serializedState.createFrame)
					{
						unit = CreateUnit(unitData, oldUpdate.packetId);
					}
				}

				if (unit != null)
				{
					unit.MoveToNewUpdate(unitData, oldUpdate.packetId);
					unit.lastFrame = unitData;
				}
			}

			for (int i = 0; i < newUpdate.units.Count; i++)
			{
				var newUnitFrame = newUpdate.units[i];

				UnitAvatar unit = null;
				if (_unitLookup.TryGetValue(newUnitFrame.unitId, out unit))
				{
					unit.nextFrame = newUnitFrame;
				}
			}

			for (int i = 0; i < oldUpdate.projectiles.Count; i++)
			{
				var projData = oldUpdate.projectiles[i];

				ProjectileAvatar projectile = null;

				if (!_projLookup.TryGetValue(projData.id, out projectile) && projData.createFrame)
				{
					projectile = CreateProjectile(projData);
					_projLookup.Add(projData.id, projectile);
					currentProjs.Add(projectile);
				}

				if (projectile != null)
				{
					projectile.lastFrame = projData;
				}
			}

			// Projectiles that die in the newer frame are moved to their death position and
			// removed as soon as the pair leading to that frame begins.
			foreach (var removalPair in newUpdate.projectileDeathPositions)
			{
				var id = removalPair.Key;

				ProjectileAvatar projectile = null;
				if (_projLookup.TryGetValue(id, out projectile))
				{
					projectile.transform.position = removalPair.Value;
					projectile.OnDeath(false);

					currentProjs.Remove(projectile);
					_projLookup.Remove(id);
				}
			}

			for (int i = 0; i < newUpdate.projectiles.Count; i++)
			{
				var newProjFrame = newUpdate.projectiles[i];

				ProjectileAvatar projectile = null;
				if (_projLookup.TryGetValue(newProjFrame.id, out projectile))
				{
					projectile.nextFrame = newProjFrame;
					// just check we got the update
					projectile.notUpdated = 0;
				}
			}

			// Collects the ids of props still alive in the older frame; any tracked prop not
			// listed there is removed below.
			List<uint> oldPropIds = new List<uint>();
			for (int i = 0; i < oldUpdate.props.Count; i++)
			{
				var propData = oldUpdate.props[i];
				PropAvatar prop = null;

				if (!_propLookup.TryGetValue(propData.id, out prop) && !propData.disposed)
				{
					prop = CreateProp(propData);
					_propLookup.Add(propData.id, prop);
					currentProps.Add(prop);
				}

				if (propData.disposed && prop != null)
				{
					prop.OnDeath();
					_propLookup.Remove(propData.id);
					currentProps.Remove(prop);
				}
				else if (prop != null)
				{
					oldPropIds.Add(propData.id);
					prop.lastFrame = propData;
				}
			}

			// Let's remove any propAvatars that we didn't have update from!
			List<uint> propIdsToRemove = new List<uint>();
			List<uint> currentPropAvatars = new List<uint>(_propLookup.Keys);
			foreach (uint id in currentPropAvatars)
			{
				if (!oldPropIds.Contains(id))
				{
					propIdsToRemove.Add(id);
				}
			}

			foreach (uint propId in propIdsToRemove)
			{
				PropAvatar prop = null;
				if (_propLookup.TryGetValue(propId, out prop))
				{
					prop.OnDeath();
				}

				_propLookup.Remove(propId);

				if (prop != null)
				{
					currentProps.Remove(prop);
				}
			}

			// Each trace entry holds an attacker id and a defender id.
			for (int i = 0; i < oldUpdate.traces.Count; i++)
			{
				CreateTracer(oldUpdate.traces[i][0], oldUpdate.traces[i][1]);
			}

			// Each emote entry holds a team id and an emote id.
			for (int i = 0; i < oldUpdate.emotes.Count; ++i)
			{
				CreateEmote(oldUpdate.emotes[i][0], oldUpdate.emotes[i][1]);
			}

			// Player infos are paired by index, so the newer frame must list at least as many
			// entries, in the same order.
			for (int i = 0; i < oldUpdate.playerInfos.Count; i++)
			{
				MatchUpdate.PlayerInfo oldInfo = oldUpdate.playerInfos[i];
				MatchUpdate.PlayerInfo newInfo = newUpdate.playerInfos[i];

				for (int j = 0; j < playerData.Count; j++)
				{
					PrincessPlayerData player = playerData[j];

					if (player.team == oldInfo.teamId && player.playerId == oldInfo.playerId)
					{
						var deltaTime = MatchUpdate.GetTimeDifference(newUpdate, oldUpdate);

						player.BeginNextLerp(deltaTime, oldInfo, newInfo);
						break;
					}
				}
			}
		}

		public void CancelTargettedSpell()
        {
			if (ScreenGame.instance != null)
			{
				ScreenGame.instance.CancelTargettedSpells();
			}
		}

		/// <summary>
		/// On a press outside the UI, the hold timer starts. If our princess is alive, the click is
		/// raycast up to 400 units and the hit point is kept within the arena's radial bound. It
		/// then either casts the armed targeted spell or sends a throttled move with a local
		/// predicted step. While the button stays held past holdToForceMoveTime, one force-move
		/// fires, but only if the pointer is still within SQR_CLICK_DISTANCE of the last sent
		/// click, so dragging away cancels it.
		/// </summary>
		private void ClickCheck()
		{
			if (Input.GetMouseButtonDown(0) && !TinyUI.DidClickUiElement())
			{
				clickHeld = true;
				clickNHoldTimer = 0f;

				// Ignore clicks while our princess is dead
				if (currentPrincessAvatar == null || currentPrincessAvatar.Disposed)
				{
					return;
				}

				Vector3 mousePos = Input.mousePosition;
				Ray ray = Camera.main.ScreenPointToRay(mousePos);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, 400f))
				{
					Vector3 clickPos = _arena.KeepRadiallyBound(hit.point);
					
					if(usingTargettedSpellButtonIndex != -1)
					{
						var button = ScreenGame.instance.GetCardButton(usingTargettedSpellButtonIndex);

						button.SendCastSpell(clickPos);
					}
					else
					{
						GenEffect.Kill(ref _tapGroundEffect);
						// Any previous tap marker is killed first, so only one ground marker shows
						// at a time.
						_tapGroundEffect = instance.CreateGenEffect(tapGroundEffectDef, clickPos);

						// A new move is only sent once the last click is over LAST_CLICK_TIMEOUT
						// seconds old, or lies more than about 0.32 units away, since
						// SQR_CLICK_DISTANCE is a squared distance. Repeated taps on the same spot
						// are throttled this way. timeSinceLastClick starts at float.MaxValue, so the
						// first click always passes.
						if (timeSinceLastClick > LAST_CLICK_TIMEOUT || (clickPos - lastClickPos).sqrMagnitude > SQR_CLICK_DISTANCE)
						{
							lastClickPos = clickPos;
							timeSinceLastClick = 0f;

							PrincessDef princessDef = TinyDefinition.LookupDefinition<PrincessDef>(PlayerManager.CurrentPrincessCardDef.typeDefId);

							SendClickData(clickPos, false);

							// Don't let princess go to dead spot for 1 tick
							Vector3 currentPos = currentPrincessAvatar.transform.position;
							Vector3 dir = clickPos - currentPos;
							// A click exactly on the princess gives a zero direction, so no
							// predicted step is taken.
							if (dir.sqrMagnitude > 0f)
							{
								dir.Normalize();
								currentPrincessAvatar.PredictionMove(dir);
							}
						}
					}
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				clickHeld = false;
			}

			if (Input.GetMouseButton(0) && clickHeld)
			{
				if (clickNHoldTimer >= holdToForceMoveTime)
				{
					clickHeld = false;
                    Vector3 mousePos = Input.mousePosition;
					Ray ray = Camera.main.ScreenPointToRay(mousePos);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit, 400f))
					{
						Vector3 clickPos = _arena.KeepRadiallyBound(hit.point);
						GenEffect.Kill(ref _tapGroundEffect);
						_tapGroundEffect = instance.CreateGenEffect(tapGroundEffectDef, clickPos);

						// The force-move is sent only when the held point is near the last sent
						// click.
						if ((clickPos - lastClickPos).sqrMagnitude <= SQR_CLICK_DISTANCE)
						{
							lastClickPos = clickPos;
							timeSinceLastClick = 0f;
							SendClickData(clickPos, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Destroyed ids return null. The avatar comes from the engine or unit cache and is named
		/// from team, id and type; team 0, id 42 of type Minion gives "UT1-42-Minion". A princess
		/// is also stored in the static avatar for its side. Callers check the lookup first,
		/// because Dictionary.Add throws on an existing key.
		/// </summary>
		public UnitAvatar CreateUnit(MatchUpdate.Unit unitData, ulong packetId)
		{
			// If the unit is known to have already been destroyed, don't start it back up again.
			if (_deadUnits.Contains(unitData.unitId))
			{
				return null;
			}

			string name = (unitData.teamId == 0 ? "UT1-" : "UT2-");
			name += unitData.unitId + "-" + unitData.unitType;

			UnitAvatar unit;

			if (unitData.unitType == UnitType.Engine)
			{
				var engine = ArenaStars.instance.GetCachedEngine();
				engines.Add(engine);
				unit = engine;
			}
			else
			{
				unit = ArenaStars.instance.GetCachedUnit();
			}

			if (unitData.unitType == UnitType.Princess)
			{
				if (unitData.teamId == _myTeamId)
				{
					currentPrincessAvatar = unit;
				}
				else
				{
					opponentPrincessAvatar = unit;
				}
			}

			unit.SetContent(unitData, packetId);
			unit.gameObject.SetActive(true);
			unit.name = name;

			_unitLookup.Add(unit.UnitId, unit);
			currentUnits.Add(unit);

			return unit;
		}

		/// <summary>
		/// Null is ignored. The id is recorded as dead for the rest of the match, the avatar is
		/// deactivated and removed from both collections, and it goes back to the cache that
		/// matches its type.
		/// </summary>
		public void DestroyUnit(UnitAvatar unit)
		{
			if (unit == null)
			{
				return;
			}

			unit.gameObject.SetActive(false);
			_deadUnits.Add(unit.UnitId);

			_unitLookup.Remove(unit.UnitId);
			currentUnits.Remove(unit);

			if (unit is EngineAvatar)
			{
				ArenaStars.instance.ReturnEngineToCache(unit as EngineAvatar);
			}
			else
			{
				ArenaStars.instance.ReturnUnitToCache(unit);
			}
		}

		/// <summary>
		/// Spawns a pooled avatar at the frame position, named from team, id and definition id;
		/// team 0, id 7, definition 3 gives "PJ-T1-7-3".
		/// </summary>
		private ProjectileAvatar CreateProjectile(MatchUpdate.Projectile projData)
		{
			string name = (projData.teamId == 0 ? "PJ-T1-" : "PJ-T2-");
			name += projData.id + "-" + projData.defId;

			ProjectileAvatar avatar = TinyObjectPooling.Spawn(projectilePrefab.gameObject, name, projData.position).GetComponent<ProjectileAvatar>();
			avatar.SetContent(projData);

			return avatar;
		}

		private PropAvatar CreateProp(MatchUpdate.Prop propData)
		{
			string name = (propData.teamId == 0 ? "PROP-T1-" : "PROP-T2-");
			name += propData.id + "-" + propData.defId;

			PropAvatar avatar = TinyObjectPooling.Spawn(propPrefab.gameObject, name, propData.position).GetComponent<PropAvatar>();
			avatar.SetContent(propData);

			return avatar;
		}

		/// <summary>
		/// Also stops and despawns systems from CreateParticleSystem, since both kinds share
		/// _activeParticleSystems.
		/// </summary>
		public void CleanupUnitDeathParticles()
		{
			for (int i = 0; i < _activeParticleSystems.Count; i++)
			{
				var system = _activeParticleSystems[i];
				system.Stop();
				TinyObjectPooling.Despawn(system);
			}
			_activeParticleSystems.Clear();
		}

		public static void SetRendererTintColor(Renderer renderer, Color c)
		{
			// Since _TintColor is not a real material property we need to check that we're actually playing the 
			// game first because without it we'd get the dreaded c.a property exception error - usually thrown 
			// when working with the editor.
			if (Application.isPlaying)
				renderer.material.SetColor("_TintColor", c);
		}

		/// <summary>
		/// The pooled sparkles are tinted with the team's death color and tracked until they stop
		/// being alive.
		/// </summary>
		public void CreateUnitDeathParticles(Vector3 position, TeamColorDef teamColors)
		{
			var spawned = TinyObjectPooling.Spawn<ParticleSystem>(_unitDeathParticlePrefab, position, Quaternion.identity);
			var particleRenderer = spawned.transform.GetComponent<ParticleSystemRenderer>();
			SetRendererTintColor(particleRenderer, teamColors.unitDeathSparklesColor);
			_activeParticleSystems.Add(spawned);
		}

		/// <summary>
		/// The prefab and its rotation both come from the gameDef entry for the particle type; the
		/// system is tinted and tracked like the death sparkles.
		/// </summary>
		public ParticleSystem CreateParticleSystem(eParticleSystemType particleType, Vector3 position, Color color)
		{
			ParticleSystemLookupEntry particleSystemEntry = gameDef.ParticleSystemPrefab(particleType);
			var spawned = TinyObjectPooling.Spawn<ParticleSystem>(particleSystemEntry.particleSystemPrefab.GetComponent<ParticleSystem>(), position,
				Quaternion.Euler(particleSystemEntry.rotation.x, particleSystemEntry.rotation.y, particleSystemEntry.rotation.z));
			var particleRenderer = spawned.transform.GetComponent<ParticleSystemRenderer>();
			SetRendererTintColor(particleRenderer, color);
			_activeParticleSystems.Add(spawned);

			return spawned;
		}

		/// <summary>
		/// A finished system is despawned and removed at its index, and the index steps back so the
		/// next element is not skipped.
		/// </summary>
		public void TickUnitDeathParticles(float dt)
		{
			for (int i = 0; i < _activeParticleSystems.Count; i++)
			{
				var spawned = _activeParticleSystems[i];
				if (!spawned.IsAlive())
				{
					TinyObjectPooling.Despawn(spawned);
					_activeParticleSystems.RemoveAt(i);
					--i;
				}
			}
		}

		/// <summary>
		/// The pooled effect is tracked in _activeGenEffects and ticked by TickGenEffects until it
		/// reports dead.
		/// </summary>
		public GenEffect CreateGenEffect(GenEffectDef effectDef,
										 Vector3 position,
										 GenEffectSpineData spineData = null,
										 GenEffectScriptData scriptData = null,
										 IDirectional directionalOwner = null)
		{
			GenEffect ret = TinyObjectPooling.Spawn(_genEffectPrefab, position, Quaternion.identity);
			ret.SetContent(effectDef, spineData, scriptData, directionalOwner);
			_activeGenEffects.Add(ret);
			return ret;
		}

		/// <summary>
		/// The rotation built from the arguments is used only when overrideEulers is set; otherwise
		/// the prefab's own eulers apply, and xFlipped then matters only for billboard scale. With
		/// override, yRot 30 and xFlipped gives a yaw of 210. A teamId other than ours picks the
		/// opponent's prefab variant. Billboarded effects get an x scale of 1 when flipped and -1
		/// otherwise.
		/// </summary>
		public PrefabEffect CreatePrefabEffect(ePrefabEffectType effectType, Vector3 position, bool xFlipped = false, float xRot = 0, float yRot = 0, float zRot = 0, bool overrideEulers = false, int teamId = 0, bool billboard = false)
		{
			Vector3 eulers = new Vector3(xRot, yRot + (xFlipped ? 180f : 0f), zRot);

			PrefabEffects defData = gameDef.GetEffectDef(effectType);
			var gameDefPrefab = gameDef.GetEffectPrefab(effectType, teamId != OurTeamId).GetComponent<PrefabEffect>();
			if (!overrideEulers)
			{
				eulers = gameDefPrefab.eulers;
			}

			PrefabEffect ret = TinyObjectPooling.Spawn(gameDefPrefab, position);
			ret.SetContent(defData);
			ret.Eulers = eulers;

			if (billboard)
			{
				ret.transform.localScale = new Vector3(xFlipped ? 1 : -1, ret.transform.localScale.y, ret.transform.localScale.z);
			}
			ret.BillBoard = billboard;

			_activePrefabEffects.Add(ret);
			return ret;
		}

		/// <summary>
		/// Spawns PrefabEffects and then despawn after a frame. 
		/// Should allow isAPreloading to reach cache changing method calls before despawn us.
		/// Let this run before you start loading the game :)
		/// </summary>
		/// <param name="effectDef">Effect type.</param>
		/// <param name="count">Number of instances to preload.</param>
		public static void PreloadPrefabEffect(ePrefabEffectType effectDef, int count = 1)
		{
			GameDef gd = ArenaStars.GameDefinition;
			PrefabEffect effectPrefab = gd.GetEffectPrefab(effectDef);
			PrefabEffect redPrefab = gd.GetEffectPrefab(effectDef, true);
			Stack<PrefabEffect> newPrefs = new Stack<PrefabEffect>();
			for (int i = 0; i < count; ++i)
			{
				// Copies are spawned far away at x 10000, then deactivated, despawned and killed
				// in reverse order. Only the base variant is marked isAPreloading.
				PrefabEffect newEffect = TinyObjectPooling.Spawn<PrefabEffect>(effectPrefab, new Vector3(10000f, 0f), Quaternion.identity);
				newEffect.isAPreloading = true;

				newPrefs.Push(newEffect);

				if (redPrefab != null)
				{
					newPrefs.Push(TinyObjectPooling.Spawn<PrefabEffect>(redPrefab, new Vector3(10000f, 0f), Quaternion.identity));
				}
			}

			// since this is instant, iterate through and disable immediately
			while (newPrefs.Count > 0)
			{
				PrefabEffect prefab = newPrefs.Pop();
				prefab.gameObject.SetActive(false);
				TinyObjectPooling.Despawn(prefab);
				PrefabEffect.Kill(ref prefab);
			}
		}

		/// <summary>
		/// Nothing happens if either unit is unknown. The start point is the configured bone, or
		/// the unit root when the bone is Root, plus the tracer offset with x mirrored when the
		/// attacker faces left.
		/// </summary>
		public void CreateTracer(uint attackerId, uint defenderId)
		{
			UnitAvatar attacker = instance.GetUnit(attackerId);
			UnitAvatar defender = instance.GetUnit(defenderId);
			if (attacker != null && defender != null)
			{
				Vector3 offset = attacker.FacingDirection() == eSpineFacingDirection.Right ? attacker.UnitDef.tracerOffset : new Vector3(attacker.UnitDef.tracerOffset.x * -1, attacker.UnitDef.tracerOffset.y, attacker.UnitDef.tracerOffset.z);
				Vector3 startPos = attacker.UnitDef.tracerBone != eSpineBoneName.Root ? attacker.GetBonePosition(attacker.UnitDef.tracerBone) + offset : attacker.transform.position + offset;

				TracerEffect tracerEffect = TinyObjectPooling.Spawn(gameDef.tracerPrefab, startPos, Quaternion.identity);
				tracerEffect.SetContent(attacker.TeamId, defender);
				_activeTracerEffects.Add(tracerEffect);
			}
		}

		public void CreateEmote(uint teamId, uint emoteId)
		{
			// Our own emotes are always shown, the opponent's only while emotes are enabled
			if (this.emotesEnabled || (this.emotesEnabled == false && teamId == OurTeamId))
			{
				UnitAvatar princessAvatar = (teamId == _myTeamId) ? currentPrincessAvatar : opponentPrincessAvatar;

				CmpEmote emote = null;
				// Each team reuses one emote component, spawned on first use under the overlay.
				// Team 0 uses the first slot and any other id uses the second.
				if (teamId == 0)
				{
					if (teamOneEmote == null)
					{
						teamOneEmote = CmpEmote.Spawn(ScreenOverlay.instance.transform);
					}
					emote = teamOneEmote;
				}
				else
				{
					if (teamTwoEmote == null)
					{
						teamTwoEmote = CmpEmote.Spawn(ScreenOverlay.instance.transform);
					}
					emote = teamTwoEmote;
				}

				emote.SetContent((int)emoteId, (int)teamId, princessAvatar);
			}
		}

		/// <summary>
		/// A tracer whose Tick returns true is despawned and removed at its index, with the index
		/// stepped back.
		/// </summary>
		private void TickTracers(float dt)
		{
			for (int i = 0; i < _activeTracerEffects.Count; i++)
			{
				var tracer = _activeTracerEffects[i];
				if (tracer.Tick(dt))
				{
					TinyObjectPooling.Despawn(tracer);
					_activeTracerEffects.RemoveAt(i);
					--i;
				}
			}
		}

		private void TickEmotes(float dt)
		{
			if (teamOneEmote != null)
			{
				teamOneEmote.Tick(dt);
			}
			if (teamTwoEmote != null)
			{
				teamTwoEmote.Tick(dt);
			}
		}

		/// <summary>
		/// Follows the same pattern as the tracers: Tick returning true means the effect is
		/// finished and is despawned.
		/// </summary>
		public void TickPrefabEffects(float dt)
		{
			for (int i = 0; i < _activePrefabEffects.Count; i++)
			{
				var prefabEffect = _activePrefabEffects[i];
				if (prefabEffect.Tick(dt))
				{
					TinyObjectPooling.Despawn(prefabEffect);
					_activePrefabEffects.RemoveAt(i);
					--i;
				}
			}
		}

		public void CleanupPrefabEffects()
		{
			for (int i = 0; i < _activePrefabEffects.Count; i++)
			{
				var prefabEffect = _activePrefabEffects[i];
				TinyObjectPooling.Despawn(prefabEffect);
			}
			_activePrefabEffects.Clear();
		}

		private void CleanupTracers()
		{
			for (int i = 0; i < _activeTracerEffects.Count; i++)
			{
				var effect = _activeTracerEffects[i];
				TinyObjectPooling.Despawn(effect);
			}
			_activeTracerEffects.Clear();
		}

		/// <summary>
		/// An effect is ticked while alive and removed on the first call after it is marked dead,
		/// so it is cleaned up one frame after dying.
		/// </summary>
		public void TickGenEffects(float dt)
		{
			for (int i = 0; i < _activeGenEffects.Count; i++)
			{
				var effect = _activeGenEffects[i];
				if (effect.dead)
				{
					effect.Cleanup();
					TinyObjectPooling.Despawn(effect);
					_activeGenEffects.RemoveAt(i);
					--i;
				}
				else
				{
					effect.Tick(dt);
				}
			}
		}

		/// <summary>
		/// Also clears the GenEffectDef cache, so definitions are loaded again the next time they
		/// are needed.
		/// </summary>
		public void CleanupGenEffects()
		{
			for (int i = 0; i < _activeGenEffects.Count; i++)
			{
				var item = _activeGenEffects[i];
				item.Cleanup();
				TinyObjectPooling.Despawn(item);
			}

			_activeGenEffects.Clear();
			GenEffectDef.Cleanup();
		}
		#endregion

		#region Static Functions
		/// <summary>
		/// Returns 0 without playing for None; otherwise it returns whatever TinyAudio.PlaySound
		/// reports.
		/// </summary>
		public static float PlaySound(eSoundFXType soundEffect, Func<float, bool> loopCondition = null, int loopCount = -1)
		{
			float ret = 0f;
			if (soundEffect != eSoundFXType.None)
			{
				ret = TinyAudio.PlaySound(TinyAudio.LookupSound, (int)soundEffect, 0f, 0f, 0f, loopCondition, null, null, null, loopCount);
			}
			return ret;
		}

		public static float PlayVoice(eSoundFXType soundEffect)
		{
			float ret = 0f;
			if (soundEffect != eSoundFXType.None)
			{
				ret = TinyAudio.PlaySound(TinyAudio.LookupVoice, (int)soundEffect);
			}

			return ret;
		}

		/// <summary>
		/// Chest uses the medium shake settings from gameDef directly on the battle camera, and
		/// None does nothing.
		/// </summary>
		public static void ScreenShake(eScreenShake type)
		{
			switch (type)
			{
				case eScreenShake.Small:
					GAME.SmallCamShake();
					break;

				case eScreenShake.Medium:
					GAME.MedCamShake();
					break;

				case eScreenShake.Large:
					GAME.LargeCamShake();
					break;

				case eScreenShake.Chest:
					GAME.Shake(ArenaStars.instance.battleCamera.transform, ArenaStars.GameDefinition.mediumCamShake);
					break;

				case eScreenShake.None:
				default:
					break;
			}
		}

		/// <summary>
		/// Returns 0 for None. Otherwise it returns the value TinyAudio gives back, which
		/// PlayBattleStartMusic treats as the track length to wait before the next track.
		/// </summary>
		public static float PlayMusic(eMusicType music, AudioClip loadedClip = null, eMusicType nextMusic = eMusicType.None, bool crossFade = false, bool crossFadeNext = false, bool fadeOutCurrent = false)
		{
			float ret = 0f;
			if (music != eMusicType.None)
			{
				ret = TinyAudio.PlayMusic((int)music, crossFade, -1f, true, 1f, false, loadedClip, (int)nextMusic, crossFadeNext, fadeOutCurrent);
			}
			return ret;
		}

		public static void StopMusic()
		{
			TinyAudio.StopMusic();
		}

		/// <summary>
		/// Returns false for a null widget and hides the widget when there is no client peer.
		/// Otherwise the warning is on when the round-trip time reaches warningPing and
		/// additionalBool is true, and alpha eases toward 1 or 0 through SmoothTo. For example,
		/// with warningPing 250 a round-trip time of 300 shows it and 200 fades it out.
		/// </summary>
		public static bool TryShowConnectionWarning(UIWidget w, ref float alphaV, bool additionalBool = true)
		{
			bool ret = false;

			if (w == null)
			{
				return false;
			}

			if (ArenaStars.instance.serverConnection != null && ArenaStars.instance.serverConnection.clientPeer != null)
			{
				w.gameObject.SetActiveIfNot(true);

				// show warnings
				int rtt = ArenaStars.instance.serverConnection.clientPeer.roundTripTime;
				float packetLoss = ArenaStars.instance.serverConnection.clientPeer.packetLoss / 65536f; // will be around 0 to 65535

				float warnRtt = ArenaStars.GameDefinition.warningPing;
				ret = (rtt >= warnRtt && additionalBool);

				var desiredAlpha = ret ? 1.0f : 0.0f;
				w.alpha = w.alpha.SmoothTo(desiredAlpha, ref alphaV, 0.3f);
			}
			else
			{
				w.gameObject.SetActiveIfNot(false);
				w.alpha = 0f;
			}

			return ret;
		}
		#endregion

		#region Send Commands
		/// <summary>
		/// Only x and z of the raycast point are sent, so height is dropped.
		/// </summary>
		private void SendClickData(Vector3 vec, bool forceMove)
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			GameInput.StartGameInput(builder);
			GameInput.AddClickPos(builder, vec2.Createvec2(builder, vec.x, vec.z));
			GameInput.AddInputType(builder, eGameInputType.Click);
			GameInput.AddForceMove(builder, forceMove);
			SendGameInput(builder);
		}

		/// <summary>
		/// Shares the UseCard type and the card index field with SendSummonData; only this method
		/// also carries a position.
		/// </summary>
		public void SendSpellData(int cardIndex, Vector3 position)
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			GameInput.StartGameInput(builder);
			GameInput.AddTeamFighterIndex(builder, cardIndex);
			GameInput.AddInputType(builder, eGameInputType.UseCard);
			var clickPos = vec2.Createvec2(builder, position.x, position.z);
			GameInput.AddClickPos(builder, clickPos);
			SendGameInput(builder);
		}

		public void SendSummonData(int summonIndex)
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			GameInput.StartGameInput(builder);
			GameInput.AddTeamFighterIndex(builder, summonIndex);
			GameInput.AddInputType(builder, eGameInputType.UseCard);
			SendGameInput(builder);
		}

		public void SendAbilityData(int abilityIndex)
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			GameInput.StartGameInput(builder);
			GameInput.AddAbilityIndex(builder, abilityIndex);
			GameInput.AddInputType(builder, eGameInputType.UseAbility);
			SendGameInput(builder);
		}

		public void SendEmoteData(int emoteId)
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			GameInput.StartGameInput(builder);
			GameInput.AddEmoteId(builder, emoteId);
			GameInput.AddInputType(builder, eGameInputType.Emote);
			SendGameInput(builder);
		}

		/// <summary>
		/// Callers must already have started a GameInput table and added its fields. This method
		/// closes the table, wraps it in a NetMessageTable and a NetMessage with the local
		/// timestamp and message version, and sends the bytes.
		/// </summary>
		private void SendGameInput(FlatBufferBuilder builder)
		{
			var inputOffset = GameInput.EndGameInput(builder);
			builder.Finish(inputOffset.Value);
			var netMsgTableOffset = NetMessageTable.CreateNetMessageTable(builder, NetMessageType.GameInput, inputOffset.Value);
			var msgVector = NetMessage.CreateMessageVector(builder, new[] { netMsgTableOffset });
			var netMsgOffset = NetMessage.CreateNetMessage(builder, _connection.GetLocalTimeStamp(), _connection.GetMessageVersion(), msgVector);
			builder.Finish(netMsgOffset.Value);
			if (_connection != null)
			{
				var buffer = builder.SizedByteArray();
				_connection.Send(buffer, 0, true);
			}
		}

		/// <summary>
		/// Sends at most once per Game. The flag set here also makes GameFinishedCR skip the result
		/// sequences in favour of a short idle pause.
		/// </summary>
		public void SendLeaveTestDeck()
		{
			if (_sentLeaveTestDeck)
			{
				return;
			}

			_sentLeaveTestDeck = true;

			FlatBufferBuilder builder2 = new FlatBufferBuilder(1024);
		    GameInput.StartGameInput(builder2);
		    GameInput.AddInputType(builder2, eGameInputType.LeaveTestDeck);
		    var inputOffset = GameInput.EndGameInput(builder2);
		    builder2.Finish(inputOffset.Value);
		    var netMsgTableOffset = NetMessageTable.CreateNetMessageTable(builder2, NetMessageType.GameInput, inputOffset.Value);
		    var msgVector = NetMessage.CreateMessageVector(builder2, new[] { netMsgTableOffset });
		    var netMsgOffset = NetMessage.CreateNetMessage(builder2, _connection.GetLocalTimeStamp(), _connection.GetMessageVersion(), msgVector);
		    builder2.Finish(netMsgOffset.Value);
		    if (_connection != null)
		    {
		        var buffer = builder2.SizedByteArray();
		        _connection.Send(buffer, 0, true);
		    }
		}
		#endregion
	}
}
