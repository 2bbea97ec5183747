using System.Collections.Generic;
using System.IO;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One frame of the match as the battle server sent it: every unit, projectile and prop, the
	/// players' state, and the events of the frame (traces, emotes, deaths, the match end).
	/// Game reads the frame packet's header (packet id, state, state time) and Serialize reads
	/// the rest, in this order:
	/// units, projectiles, projectile deaths, props, traces, emotes, player infos, dead units,
	/// then a flag and, when set, the match end as a length-prefixed GameResult table.
	/// Counts are ushorts for units, projectiles and props, bytes for the rest.
	/// </summary>
	public class MatchUpdate
	{
		public const int PRE_CACHE_COUNT = 32;

		public static List<MatchUpdate> cachedMatchUpdates = new List<MatchUpdate>();

		public ushort packetId;
		public eGameState gameState;
		public float stateTime;

		public List<Unit> units = new List<Unit>();
		public List<Projectile> projectiles = new List<Projectile>();
		public Dictionary<uint, Vector3> projectileDeathPositions = new Dictionary<uint, Vector3>();
		public List<Prop> props = new List<Prop>();
		/// <summary>
		/// Pairs of (attacker id, target id): a ranged hit to draw a tracer for.
		/// </summary>
		public List<uint[]> traces = new List<uint[]>();
		/// <summary>
		/// Pairs of (team id, emote id).
		/// </summary>
		public List<uint[]> emotes = new List<uint[]>();
		public List<PlayerInfo> playerInfos = new List<PlayerInfo>();
		public List<DeadUnitInfo> deadUnits = new List<DeadUnitInfo>();
		public MatchEndData matchEndData;

		/// <summary>
		/// Filled by Game, not by Serialize: create frames of an update that arrived out of order.
		/// </summary>
		public List<Unit> creationUnits = new List<Unit>();
		public List<Projectile> creationProjectiles = new List<Projectile>();

		#region Nested types
		/// <summary>
		/// Which of a unit's values changed in this frame (one bit each on the wire).
		/// </summary>
		public struct SerializedState
		{
			public bool createFrame;
			public bool positionChanged;
			public bool animChanged;
			public bool curHealthChanged;
			public bool maxHealthChanged;

			public static SerializedState FromByte(byte bits)
			{
				return new SerializedState
				{
					createFrame = (bits & 1) != 0,
					positionChanged = (bits & 2) != 0,
					animChanged = (bits & 4) != 0,
					curHealthChanged = (bits & 8) != 0,
					maxHealthChanged = (bits & 16) != 0
				};
			}
		}

		public class StatusEffectInst
		{
			public int defId;
			public StatusEffectDef def;
		}

		public class Unit
		{
			public uint unitId;
			public SerializedState serializedState;
			public int teamId;
			public UnitType unitType;
			/// <summary>
			/// The id of the unit's own def (princess, fighter, engine…), not of its card.
			/// </summary>
			public int unitDefID;
			public int skinDefId;
			public int level;
			public bool transmutated;
			public bool visible;
			public Vector3 position;
			public Vector3 velocity;
			public float curHealth;
			public float maxHealth;
			public int damageTaken;
			public int damageHealed;
			public int attackerId;
			public eUnitFacingDirection facing;
			public eSpineAnimationType animationId;
			public float animationTimestamp;
			public float animationSpeed;
			/// <summary>
			/// Above zero once the unit has died (the state time of its death).
			/// </summary>
			public float deathTimestamp;
			public bool isDead;
			public float timeUntilNextSpawn;
			public bool hitFrame;
			public bool teamOnePrincessTarget;
			public bool teamTwoPrincessTarget;
			public bool princessMovingTowardsDestination;
			public Vector3 princessDestination;
			public List<StatusEffectInst> statusEffects = new List<StatusEffectInst>();
		}

		public class Projectile
		{
			public uint id;
			public int defId;
			public int teamId;
			public Vector3 position;
			public bool createFrame;
		}

		public class Prop
		{
			public uint id;
			public int defId;
			public int teamId;
			public Vector3 position;
			public bool disposed;
		}

		public class PlayerInfo
		{
			public uint playerId;
			public int teamId;
			public float mana;
			public float maxMana;
			public int heroLives;
			public int xp;
			/// <summary>
			/// -1 when the deck has no next card.
			/// </summary>
			public int nextCardDefId = -1;
			public List<ButtonState> cardButtons = new List<ButtonState>();
			public List<ButtonState> abilityButtons = new List<ButtonState>();
		}

		/// <summary>
		/// A card or ability button by slot: the card (or ability) it holds now, seconds of
		/// cooldown left and whether it can be used.
		/// </summary>
		public struct ButtonState
		{
			public int defId;
			public float cooldown;
			public bool canUse;
		}

		public class DeadUnitInfo
		{
			public uint unitId;
			/// <summary>
			/// The damage of the blow that killed it.
			/// </summary>
			public int damageTaken;
		}

		/// <summary>
		/// How the match ended, from the GameResult table. winningTeam is -1 for a draw.
		/// </summary>
		public class MatchEndData
		{
			public int winningTeam;
			public bool finalKO;
			public TeamResultData Team0Data;
			public TeamResultData Team1Data;

			public MatchEndData(GameResult result)
			{
				winningTeam = result.WinningTeam;
				finalKO = result.FinalKO;
				Team0Data = result.Team0Data.GetValueOrDefault();
				Team1Data = result.Team1Data.GetValueOrDefault();
			}

			public MatchEndData(MatchEndData other)
			{
				winningTeam = other.winningTeam;
				finalKO = other.finalKO;
				Team0Data = other.Team0Data;
				Team1Data = other.Team1Data;
			}
		}
		#endregion

		/// <summary>
		/// Fills the cache so the first frames of a match allocate no updates.
		/// </summary>
		public static void PreCacheAll()
		{
			while (cachedMatchUpdates.Count < PRE_CACHE_COUNT)
			{
				cachedMatchUpdates.Add(new MatchUpdate());
			}
		}

		/// <summary>
		/// Takes an update out of the list, or makes one when it is empty.
		/// </summary>
		public static MatchUpdate GetFromCacheList(ref List<MatchUpdate> cache)
		{
			if (cache == null || cache.Count == 0)
			{
				return new MatchUpdate();
			}

			MatchUpdate update = cache[cache.Count - 1];
			cache.RemoveAt(cache.Count - 1);
			update.Clear();
			return update;
		}

		/// <summary>
		/// Seconds from older to newer. State time restarts with each game state, so across a state
		/// change this is newer's time into its state.
		/// </summary>
		public static float GetTimeDifference(MatchUpdate newer, MatchUpdate older)
		{
			if (newer.gameState != older.gameState)
			{
				return newer.stateTime;
			}

			return newer.stateTime - older.stateTime;
		}

		public void Clear()
		{
			units.Clear();
			projectiles.Clear();
			projectileDeathPositions.Clear();
			props.Clear();
			traces.Clear();
			emotes.Clear();
			playerInfos.Clear();
			deadUnits.Clear();
			creationUnits.Clear();
			creationProjectiles.Clear();
			matchEndData = null;
		}

		/// <summary>
		/// Reads the body of a frame packet (after its header). Units, projectiles and the rest are
		/// new objects, since avatars keep the frames they were given.
		/// </summary>
		public void Serialize(BinaryReader reader)
		{
			Clear();

			int unitCount = reader.ReadUInt16();
			for (int i = 0; i < unitCount; i++)
			{
				units.Add(ReadUnit(reader));
			}

			int projectileCount = reader.ReadUInt16();
			for (int i = 0; i < projectileCount; i++)
			{
				projectiles.Add(new Projectile
				{
					id = reader.ReadUInt32(),
					defId = reader.ReadInt32(),
					teamId = reader.ReadSByte(),
					position = ReadVector3(reader),
					createFrame = reader.ReadBoolean()
				});
			}

			int projectileDeathCount = reader.ReadUInt16();
			for (int i = 0; i < projectileDeathCount; i++)
			{
				uint id = reader.ReadUInt32();
				projectileDeathPositions[id] = ReadVector3(reader);
			}

			int propCount = reader.ReadUInt16();
			for (int i = 0; i < propCount; i++)
			{
				props.Add(new Prop
				{
					id = reader.ReadUInt32(),
					defId = reader.ReadInt32(),
					teamId = reader.ReadSByte(),
					position = ReadVector3(reader),
					disposed = reader.ReadBoolean()
				});
			}

			int traceCount = reader.ReadByte();
			for (int i = 0; i < traceCount; i++)
			{
				traces.Add(new uint[] { reader.ReadUInt32(), reader.ReadUInt32() });
			}

			int emoteCount = reader.ReadByte();
			for (int i = 0; i < emoteCount; i++)
			{
				emotes.Add(new uint[] { reader.ReadUInt32(), reader.ReadUInt32() });
			}

			int playerCount = reader.ReadByte();
			for (int i = 0; i < playerCount; i++)
			{
				playerInfos.Add(ReadPlayerInfo(reader));
			}

			int deadCount = reader.ReadByte();
			for (int i = 0; i < deadCount; i++)
			{
				deadUnits.Add(new DeadUnitInfo { unitId = reader.ReadUInt32(), damageTaken = reader.ReadInt32() });
			}

			if (reader.ReadBoolean())
			{
				int length = reader.ReadInt32();
				byte[] table = reader.ReadBytes(length);
				matchEndData = new MatchEndData(GameResult.GetRootAsGameResult(new ByteBuffer(table)));
			}
		}

		private static Unit ReadUnit(BinaryReader reader)
		{
			Unit unit = new Unit();
			unit.unitId = reader.ReadUInt32();
			unit.serializedState = SerializedState.FromByte(reader.ReadByte());
			unit.teamId = reader.ReadSByte();
			unit.unitType = (UnitType)reader.ReadByte();
			unit.unitDefID = reader.ReadInt32();
			unit.skinDefId = reader.ReadInt32();
			unit.level = reader.ReadByte();
			unit.transmutated = reader.ReadBoolean();
			unit.visible = reader.ReadBoolean();
			unit.position = ReadVector3(reader);
			unit.velocity = ReadVector3(reader);
			unit.curHealth = reader.ReadSingle();
			unit.maxHealth = reader.ReadSingle();
			unit.damageTaken = reader.ReadInt32();
			unit.damageHealed = reader.ReadInt32();
			unit.attackerId = reader.ReadInt32();
			unit.facing = (eUnitFacingDirection)reader.ReadByte();
			unit.animationId = (eSpineAnimationType)reader.ReadByte();
			unit.animationTimestamp = reader.ReadSingle();
			unit.animationSpeed = reader.ReadSingle();
			unit.deathTimestamp = reader.ReadSingle();
			unit.isDead = reader.ReadBoolean();
			unit.timeUntilNextSpawn = reader.ReadSingle();
			unit.hitFrame = reader.ReadBoolean();
			unit.teamOnePrincessTarget = reader.ReadBoolean();
			unit.teamTwoPrincessTarget = reader.ReadBoolean();
			unit.princessMovingTowardsDestination = reader.ReadBoolean();
			unit.princessDestination = ReadVector3(reader);

			int effectCount = reader.ReadByte();
			for (int i = 0; i < effectCount; i++)
			{
				int defId = reader.ReadInt32();
				unit.statusEffects.Add(new StatusEffectInst
				{
					defId = defId,
					def = TinyDefinition.LookupDefinition<StatusEffectDef>(defId)
				});
			}

			return unit;
		}

		private static PlayerInfo ReadPlayerInfo(BinaryReader reader)
		{
			PlayerInfo info = new PlayerInfo();
			info.playerId = reader.ReadUInt32();
			info.teamId = reader.ReadSByte();
			info.mana = reader.ReadSingle();
			info.maxMana = reader.ReadSingle();
			info.heroLives = reader.ReadByte();
			info.xp = reader.ReadInt32();
			info.nextCardDefId = reader.ReadInt32();

			int cardCount = reader.ReadByte();
			for (int i = 0; i < cardCount; i++)
			{
				info.cardButtons.Add(ReadButtonState(reader));
			}

			int abilityCount = reader.ReadByte();
			for (int i = 0; i < abilityCount; i++)
			{
				info.abilityButtons.Add(ReadButtonState(reader));
			}

			return info;
		}

		private static ButtonState ReadButtonState(BinaryReader reader)
		{
			return new ButtonState { defId = reader.ReadInt32(), cooldown = reader.ReadSingle(), canUse = reader.ReadBoolean() };
		}

		private static Vector3 ReadVector3(BinaryReader reader)
		{
			return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
	}
}
