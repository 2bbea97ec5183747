// Part of the stand-in game server: a reserved room, the match played in it against the server's own opponent, and its frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace StandInServer.Match
{
	/// <summary>
	/// Two seats (the player on team 0, the server's own opponent on team 1), their princesses
	/// and engines, and the fighters they summon. Plain rules: fighters and princesses walk to
	/// the nearest enemy and hit it (a fighter whose def names a projectile shoots one, which
	/// hits when it reaches its target); a princess knocked out loses a life and comes back; the
	/// match ends when a team has no lives left or the time is up, or with the teams level at
	/// time, on the next KO of an overtime or as a draw at its end. The props of the defs stand
	/// on the field's centre while the match is on. Each tick makes one frame.
	/// </summary>
	public class Room
	{
		// Values of the game's enums, as bytes on the wire.
		const byte UNIT_TEAM_FIGHTER = 2, UNIT_ENGINE = 3, UNIT_PRINCESS = 4;
		const byte ANIM_IDLE = 1, ANIM_MOVE = 2, ANIM_ATTACK = 3, ANIM_DEATH = 4, ANIM_ABILITY1_START = 10;
		const int CARD_TROOP = 0, CARD_SPELL = 1, CARD_HERO = 2, CARD_ENGINE = 3;
		const byte PACKET_GAME_UPDATE = 1;

		// Long enough for the client's intro (engines, princesses, Ready, Fight!) before cards can be played.
		const float PRE_MATCH_SECONDS = 6f;
		const float POST_MATCH_SECONDS = 3f;
		const float CLOSE_AFTER_END_SECONDS = 30f;
		const float AI_SUMMON_INTERVAL = 4f;
		const float SPELL_RADIUS = 2.5f;
		const float SPELL_DAMAGE = 300f;
		const float ABILITY_POWER_FACTOR = 2f;
		const float PROJECTILE_SPEED = 10f;
		const float ARENA_HALF_WIDTH = 12f, ARENA_HALF_DEPTH = 6f;
		const int HAND_SIZE = 3;

		public readonly ulong roomId;
		public readonly ulong matchingId;
		public readonly ulong handoffId;
		public readonly eGameMode mode;
		public bool Closed { get; private set; }

		readonly Seat[] _seats = new Seat[2];
		readonly List<Unit> _units = new List<Unit>();
		readonly List<uint[]> _traces = new List<uint[]>();
		readonly List<uint[]> _emotes = new List<uint[]>();
		readonly List<KeyValuePair<uint, int>> _dead = new List<KeyValuePair<uint, int>>();
		readonly List<Projectile> _projectiles = new List<Projectile>();
		readonly List<Projectile> _projectileDeaths = new List<Projectile>();
		readonly List<int> _propDefIds;
		readonly Random _random = new Random();
		readonly int _arenaId;
		readonly float[] _spawnX = new float[2];
		readonly float[] _spawnZ = new float[2];
		readonly float _matchLength, _overtimeLength, _respawnSeconds, _maxMana, _manaPerSecond;
		readonly List<KeyValuePair<float, float>> _rounds = new List<KeyValuePair<float, float>>();
		uint _nextUnitId = 1, _nextProjectileId = 1;
		eGameState _state = eGameState.LoadingMatch;
		float _stateTime;
		ushort _packetId;
		byte[] _result;

		#region Decks and seats
		public class Card
		{
			public int cardDefId;
			public int level = 1;
		}

		public class Deck
		{
			public Card hero;
			public Card engine;
			public List<Card> equipped = new List<Card>();
		}

		class Seat
		{
			public int team;
			public uint playerId;
			public bool ai;
			public string name;
			public ulong trophies;
			public uint level;
			public int profileIconId;
			public int skinDefId = -1;
			public Deck deck;
			public ENetPeer peer;
			public bool ready;
			public float mana;
			public int heroLives;
			public int kos;
			public readonly int[] hand = new int[HAND_SIZE];
			public readonly Queue<int> queue = new Queue<int>();
			public int[] abilityIds = new int[0];
			public float[] abilityCooldowns = new float[0];
			public Unit princess;
			public Unit engine;
			public float respawnTimer;
			public float aiTimer;
		}

		/// <summary>The player's current team and card levels, from the account.</summary>
		public static Deck DeckOf(uint playerId)
		{
			var deck = new Deck();
			Players players = Players.current;
			if (players == null)
			{
				return deck;
			}
			lock (players.sync)
			{
				Player p = players.ById(playerId);
				if (p == null)
				{
					return deck;
				}
				TeamInst team = p.data.teams.FirstOrDefault(t => t.teamIndex == p.data.teamId) ?? p.data.teams.FirstOrDefault();
				if (team == null)
				{
					return deck;
				}
				Func<int, Card> card = id => new Card { cardDefId = id, level = p.data.cards.FirstOrDefault(c => c.cardDefId == id)?.level ?? 1 };
				deck.hero = card(team.princessCardDefId);
				deck.engine = team.engineCardDefId >= 0 ? card(team.engineCardDefId) : null;
				deck.equipped = team.equippedCardsDefIds.Select(card).ToList();
			}
			return deck;
		}

		/// <summary>The deck a practice request brings along.</summary>
		public static Deck DeckOf(NetMatchPracticeRequest request)
		{
			var deck = new Deck();
			Func<PRIDALIN.ArenaStars.fb.CardInst?, Card> card = c => c.HasValue ? new Card { cardDefId = c.Value.CardDefId, level = Math.Max(1, c.Value.Level) } : null;
			deck.hero = card(request.PrincessCard);
			deck.engine = card(request.EngineCard);
			for (int i = 0; i < request.EquippedCardsLength; i++)
			{
				deck.equipped.Add(card(request.EquippedCards(i)));
			}
			return deck;
		}
		#endregion

		/// <summary>The match is on (in its time or its overtime): cards, abilities and fighters act.</summary>
		bool Playing
		{
			get { return _state == eGameState.Match || _state == eGameState.Overtime; }
		}

		public Room(ulong roomId, ulong matchingId, ulong handoffId, eGameMode mode, uint playerId, Deck deck)
		{
			this.roomId = roomId;
			this.matchingId = matchingId;
			this.handoffId = handoffId;
			this.mode = mode;

			Defs defs = Players.current?.defs;
			lock (Players.current != null ? Players.current.sync : new object())
			{
				JsonNode battle = defs?.Battle();
				JsonNode playerDef = Defs.Get(battle, "playerDef");
				_matchLength = (float)Defs.Num(battle, "matchLength", 180);
				_overtimeLength = (float)Defs.Num(battle, "overtimeLength", 60);
				_propDefIds = defs?.List("props", "props").Select(p => (int)Defs.Int(p, "id", 0)).ToList() ?? new List<int>();
				_respawnSeconds = (float)Defs.Num(battle, "princessRespawn", 5);
				_maxMana = (float)Defs.Num(playerDef, "maxMana", 10);
				_manaPerSecond = (float)Defs.Num(playerDef, "manaPerSecond", 0.5);
				float startMana = (float)Defs.Num(playerDef, "startMana", 5);
				int heroLives = (int)Defs.Int(playerDef, "heroLives", 3);
				foreach (JsonNode round in (Defs.Get(battle, "roundData") as JsonArray) ?? new JsonArray())
				{
					_rounds.Add(new KeyValuePair<float, float>((float)Defs.Num(round, "roundTime", 0), (float)Defs.Num(round, "manaMultiplier", 1)));
				}

				Player player = Players.current?.ById(playerId);
				int tier = player != null ? player.data.tier : 0;
				JsonObject arena = defs?.List("arenas", "arenas").FirstOrDefault(a => Defs.Int(a, "tierNumber", 0) == tier);
				_arenaId = arena != null ? (int)Defs.Int(arena, "id", 0) : 0;
				JsonArray spawns = Defs.Get(arena, "spawnInfo") as JsonArray;
				for (int team = 0; team < 2; team++)
				{
					JsonNode pos = spawns != null && spawns.Count > team ? Defs.Get(spawns[team], "princessPosition") : null;
					_spawnX[team] = (float)Defs.Num(pos, "x", team == 0 ? -6 : 6);
					_spawnZ[team] = (float)Defs.Num(pos, "y", 0);
				}

				_seats[0] = new Seat
				{
					team = 0,
					playerId = playerId,
					name = player?.data.name ?? string.Empty,
					trophies = (ulong)Math.Max(0, player?.data.trophies ?? 0),
					level = player?.data.level ?? 1,
					profileIconId = player?.data.profileIconId ?? 0,
					skinDefId = player?.data.skinsEquipped.FirstOrDefault(s => s.cardDefId == deck.hero?.cardDefId)?.skinDefId ?? -1,
					deck = deck
				};
				_seats[1] = new Seat { team = 1, ai = true, name = "Rival", level = 1, deck = OpponentDeck(defs, deck) };

				foreach (Seat seat in _seats)
				{
					seat.mana = startMana;
					seat.heroLives = heroLives;
					for (int i = 0; i < seat.deck.equipped.Count; i++)
					{
						if (i < HAND_SIZE) seat.hand[i] = seat.deck.equipped[i].cardDefId;
						else seat.queue.Enqueue(seat.deck.equipped[i].cardDefId);
					}
					for (int i = seat.deck.equipped.Count; i < HAND_SIZE; i++)
					{
						seat.hand[i] = -1;
					}
					JsonObject princessDef = UnitDef(defs, seat.deck.hero, out _);
					seat.abilityIds = ((Defs.Get(princessDef, "abilityDefIds") as JsonArray) ?? new JsonArray()).Select(n => (int)n.GetValue<double>()).ToArray();
					seat.abilityCooldowns = new float[seat.abilityIds.Length];
				}
			}
		}

		/// <summary>The server's own team: another princess where there is one, the first engine and fighters.</summary>
		static Deck OpponentDeck(Defs defs, Deck against)
		{
			var deck = new Deck();
			var cards = defs?.List("cards", "cards").Where(c => Defs.Bool(c, "enabled", true)).ToList() ?? new List<JsonObject>();
			Func<JsonObject, Card> card = c => c == null ? null : new Card { cardDefId = (int)Defs.Int(c, "id", 0) };
			var heroes = cards.Where(c => Defs.Int(c, "cardType", 0) == CARD_HERO).ToList();
			deck.hero = card(heroes.FirstOrDefault(c => Defs.Int(c, "id", 0) != against.hero?.cardDefId) ?? heroes.FirstOrDefault());
			deck.engine = card(cards.FirstOrDefault(c => Defs.Int(c, "cardType", 0) == CARD_ENGINE));
			deck.equipped = cards.Where(c => Defs.Int(c, "cardType", 0) == CARD_TROOP).Take(4).Select(card).ToList();
			return deck;
		}

		/// <summary>The player the room was reserved for.</summary>
		public uint playerId
		{
			get { return _seats[0].playerId; }
		}

		public IEnumerable<ENetPeer> Peers
		{
			get { return _seats.Where(s => s.peer != null).Select(s => s.peer); }
		}

		/// <summary>The player's connection joins (or rejoins) the room.</summary>
		public void Join(ENetPeer peer)
		{
			_seats[0].peer = peer;
			// A rejoining client may have missed units made meanwhile: the next frame makes them all.
			foreach (Unit unit in _units)
			{
				unit.created = true;
			}
		}

		public void Leave(ENetPeer peer)
		{
			foreach (Seat seat in _seats.Where(s => s.peer != null && s.peer.native == peer.native))
			{
				seat.peer = null;
			}
		}

		/// <summary>The player took a new room: a match still under way here ends now, lost to the server's opponent.</summary>
		public void Forfeit()
		{
			if (_state == eGameState.PreMatch || Playing)
			{
				EndMatch(1, false);
			}
		}

		public void Ready(ENetPeer peer)
		{
			Seat seat = SeatOf(peer);
			if (seat != null)
			{
				seat.ready = true;
			}
		}

		Seat SeatOf(ENetPeer peer)
		{
			return _seats.FirstOrDefault(s => s.peer != null && s.peer.native == peer.native);
		}

		#region Join response
		/// <summary>NetMultiJoinRoomResponse: the room and both players, as the client sets the match up.</summary>
		public int CreateJoinRoomResponse(FlatBufferBuilder b, int tickRate)
		{
			var players = new Offset<PlayerData>[_seats.Length];
			for (int i = 0; i < _seats.Length; i++)
			{
				players[i] = CreatePlayerData(b, _seats[i]);
			}
			VectorOffset playerVector = GameData.CreatePlayerDataVector(b, players);
			var roomData = RoomData.CreateRoomData(b, (ushort)_arenaId, mode);
			var gameData = GameData.CreateGameData(b, roomData, playerVector);
			return NetMultiJoinRoomResponse.CreateNetMultiJoinRoomResponse(b, gameData, tickRate).Value;
		}

		Offset<PlayerData> CreatePlayerData(FlatBufferBuilder b, Seat seat)
		{
			Func<Card, Offset<PRIDALIN.ArenaStars.fb.CardInst>> card = c => c == null ? default(Offset<PRIDALIN.ArenaStars.fb.CardInst>)
				: PRIDALIN.ArenaStars.fb.CardInst.CreateCardInst(b, c.cardDefId, c.level, 0);
			var name = b.CreateString(seat.name);
			var hero = card(seat.deck.hero);
			var engine = card(seat.deck.engine);
			var equipped = PlayerData.CreateEquippedCardsVector(b, seat.deck.equipped.Select(card).ToArray());
			var cardButtons = new Offset<CardButtonData>[HAND_SIZE];
			for (int i = 0; i < HAND_SIZE; i++)
			{
				cardButtons[i] = CardButtonData.CreateCardButtonData(b, (sbyte)i, seat.hand[i], 0f);
			}
			var abilityButtons = new Offset<AbilityButtonData>[seat.abilityIds.Length];
			for (int i = 0; i < seat.abilityIds.Length; i++)
			{
				abilityButtons[i] = AbilityButtonData.CreateAbilityButtonData(b, (sbyte)i, seat.abilityIds[i], 0f, false);
			}
			return PlayerData.CreatePlayerData(b, seat.playerId, (sbyte)seat.team, name, hero, seat.deck.engine?.cardDefId ?? -1, engine, equipped,
				seat.trophies, seat.skinDefId, seat.profileIconId, seat.level, seat.ai ? ePlayerType.AI : ePlayerType.Player, false, 0,
				eAIPlayStyleType.None, 0, PlayerData.CreateCardButtonsVector(b, cardButtons), PlayerData.CreateAbilityButtonsVector(b, abilityButtons));
		}
		#endregion

		#region Inputs
		/// <summary>Applies an input of the seat's player; answers the card slot summoned, or -1.</summary>
		public int Input(ENetPeer peer, GameInput input)
		{
			Seat seat = SeatOf(peer);
			if (seat == null)
			{
				return -1;
			}

			switch (input.InputType)
			{
				case eGameInputType.Click:
					if (input.ClickPos.HasValue && seat.princess != null)
					{
						seat.princess.hasDest = true;
						seat.princess.destX = input.ClickPos.Value.X;
						seat.princess.destZ = input.ClickPos.Value.Y;
					}
					return -1;
				case eGameInputType.UseCard:
					{
						vec2? at = input.ClickPos;
						return PlayCard(seat, input.TeamFighterIndex, at.HasValue ? at.Value.X : (float?)null, at.HasValue ? at.Value.Y : 0f) ? input.TeamFighterIndex : -1;
					}
				case eGameInputType.UseAbility:
					UseAbility(seat, input.AbilityIndex);
					return -1;
				case eGameInputType.Emote:
					_emotes.Add(new uint[] { (uint)seat.team, (uint)input.EmoteId });
					return -1;
				case eGameInputType.LeaveTestDeck:
					if (mode == eGameMode.TestDeck && Playing)
					{
						EndMatch(-1, false);
					}
					return -1;
			}
			return -1;
		}

		/// <summary>
		/// Plays the card in a hand slot: a fighter appears beside the princess, a spell hits
		/// around the position. The slot then takes the next card of the deck.
		/// </summary>
		bool PlayCard(Seat seat, int slot, float? x, float z)
		{
			// Cards cannot be played once the team's engine is down.
			if (!Playing || slot < 0 || slot >= HAND_SIZE || seat.hand[slot] < 0 || (seat.engine != null && !seat.engine.Alive))
			{
				return false;
			}

			int cardDefId = seat.hand[slot];
			Card card = seat.deck.equipped.FirstOrDefault(c => c.cardDefId == cardDefId);
			JsonObject cardDef = Players.current?.CardDef(cardDefId);
			float cost = (float)Defs.Num(cardDef, "manaCost", 0);
			int cardType = (int)Defs.Int(cardDef, "cardType", CARD_TROOP);
			if (seat.mana < cost)
			{
				return false;
			}

			if (cardType == CARD_SPELL)
			{
				if (!x.HasValue)
				{
					return false;
				}
				foreach (Unit target in _units.Where(u => u.team != seat.team && u.Alive && Dist(u, x.Value, z) <= SPELL_RADIUS).ToList())
				{
					Hit(null, target, SPELL_DAMAGE);
				}
			}
			else
			{
				float side = seat.team == 0 ? 1f : -1f;
				Unit from = seat.princess ?? seat.engine;
				float fromX = from != null ? from.x : _spawnX[seat.team], fromZ = from != null ? from.z : _spawnZ[seat.team];
				Spawn(seat, card, fromX + 1.5f * side, fromZ + (float)(_random.NextDouble() * 4 - 2));
			}

			seat.mana -= cost;
			seat.queue.Enqueue(cardDefId);
			seat.hand[slot] = seat.queue.Dequeue();
			return true;
		}

		void UseAbility(Seat seat, int index)
		{
			if (!Playing || index < 0 || index >= seat.abilityIds.Length || seat.abilityCooldowns[index] > 0 || seat.princess == null || !seat.princess.Alive)
			{
				return;
			}

			JsonObject def = Players.current?.defs.Find("abilities", "abilities", seat.abilityIds[index]);
			seat.abilityCooldowns[index] = (float)Defs.Num(def, "coolDown", 10);
			Unit princess = seat.princess;
			SetAnim(princess, (byte)(ANIM_ABILITY1_START + 3 * Math.Min(index, 2)));
			foreach (Unit target in _units.Where(u => u.team != seat.team && u.Alive && Dist(u, princess.x, princess.z) <= princess.range + 1f).ToList())
			{
				Hit(princess, target, princess.power * ABILITY_POWER_FACTOR);
			}
		}
		#endregion

		#region Units
		class Unit
		{
			public uint id;
			public int team;
			public byte type;
			public int defId;
			public int skinDefId;
			public int level;
			public Seat owner;
			public float x, z, lastX, lastZ;
			public float health, maxHealth, lastHealth, lastMaxHealth;
			public float power, speed, attackRate, range;
			public float attackTimer;
			public byte anim, lastAnim;
			public float animStart;
			public bool facingLeft;
			public bool created = true;
			public float deathTime;
			public int damageTaken, damageHealed, attackerId;
			public bool hitFrame;
			public bool hasDest;
			public float destX, destZ;
			public int projectileDefId = -1;

			public bool Alive { get { return deathTime <= 0; } }
		}

		/// <summary>A shot on its way from its attacker to its target.</summary>
		class Projectile
		{
			public uint id;
			public int defId;
			public Unit attacker, target;
			public float x, z;
			public bool created = true;
		}

		/// <summary>The def of a card's unit (princess, engine or fighter) and the unit type it makes.</summary>
		static JsonObject UnitDef(Defs defs, Card card, out byte unitType)
		{
			unitType = UNIT_TEAM_FIGHTER;
			if (defs == null || card == null)
			{
				return null;
			}
			JsonObject cardDef = defs.Find("cards", "cards", card.cardDefId);
			int typeDefId = (int)Defs.Int(cardDef, "typeDefId", 0);
			switch ((int)Defs.Int(cardDef, "cardType", CARD_TROOP))
			{
				case CARD_HERO:
					unitType = UNIT_PRINCESS;
					return defs.Find("units/princesses", "princesses", typeDefId);
				case CARD_ENGINE:
					unitType = UNIT_ENGINE;
					return defs.Find("units/engines", "engines", typeDefId);
				default:
					return defs.Find("units/teamFighters", "teamFighters", typeDefId);
			}
		}

		static float Attrib(JsonObject def, int attrib, int level, float fallback)
		{
			JsonNode entry = ((Defs.Get(def, "attribs") as JsonArray) ?? new JsonArray()).FirstOrDefault(a => Defs.Int(a, "attrib", -1) == attrib);
			if (entry == null)
			{
				return fallback;
			}
			return (float)(Defs.Num(entry, "baseValue", fallback) + Defs.Num(entry, "growth", 0) * (level - 1));
		}

		Unit Spawn(Seat seat, Card card, float x, float z)
		{
			byte unitType;
			JsonObject def = UnitDef(Players.current?.defs, card, out unitType);
			int level = card?.level ?? 1;
			float range;
			switch ((int)Defs.Int(def, "rangeType", 0))
			{
				case 1: range = 3.5f; break;
				case 2: range = 2.5f; break;
				case 3: range = 6f; break;
				default: range = 1.2f; break;
			}
			var unit = new Unit
			{
				id = _nextUnitId++,
				team = seat.team,
				type = unitType,
				defId = (int)Defs.Int(def, "id", 0),
				skinDefId = unitType == UNIT_PRINCESS ? seat.skinDefId : -1,
				level = level,
				owner = seat,
				x = x, z = z, lastX = x, lastZ = z,
				maxHealth = Attrib(def, 0, level, 100),
				power = Attrib(def, 1, level, 10),
				speed = Attrib(def, 2, level, 1),
				attackRate = Math.Max(0.1f, Attrib(def, 4, level, 1)),
				range = unitType == UNIT_ENGINE ? 4f : range,
				anim = ANIM_IDLE,
				animStart = _stateTime,
				facingLeft = seat.team == 1,
				projectileDefId = (int)Defs.Int(def, "projectileDefId", -1)
			};
			unit.health = unit.maxHealth;
			_units.Add(unit);
			return unit;
		}

		void SpawnPrincess(Seat seat)
		{
			seat.princess = Spawn(seat, seat.deck.hero, _spawnX[seat.team], _spawnZ[seat.team]);
		}

		static float Dist(Unit u, float x, float z)
		{
			float dx = u.x - x, dz = u.z - z;
			return (float)Math.Sqrt(dx * dx + dz * dz);
		}

		static void SetAnim(Unit unit, byte anim, float at)
		{
			if (unit.anim != anim)
			{
				unit.anim = anim;
				unit.animStart = at;
			}
		}

		void SetAnim(Unit unit, byte anim)
		{
			SetAnim(unit, anim, _stateTime);
		}

		void Hit(Unit attacker, Unit target, float damage)
		{
			target.health -= damage;
			target.damageTaken += (int)damage;
			target.hitFrame = true;
			if (attacker != null)
			{
				target.attackerId = (int)attacker.id;
			}

			if (target.health > 0)
			{
				return;
			}

			target.health = 0;
			target.deathTime = Math.Max(_stateTime, 0.01f);
			SetAnim(target, ANIM_DEATH);
			_dead.Add(new KeyValuePair<uint, int>(target.id, (int)damage));

			Seat owner = target.owner;
			if (target == owner.princess)
			{
				owner.princess = null;
				owner.heroLives--;
				_seats[1 - owner.team].kos++;
				if (owner.heroLives <= 0 || _state == eGameState.Overtime)
				{
					EndMatch(1 - owner.team, true);
				}
				else
				{
					owner.respawnTimer = _respawnSeconds;
				}
			}
		}

		/// <summary>Walks a unit towards (x, z) at its speed, stopping short by stopAt.</summary>
		void MoveTowards(Unit unit, float x, float z, float stopAt, float dt)
		{
			float d = Dist(unit, x, z);
			if (d <= stopAt || unit.speed <= 0)
			{
				return;
			}
			float step = Math.Min(unit.speed * dt, d - stopAt);
			unit.x += (x - unit.x) / d * step;
			unit.z += (z - unit.z) / d * step;
			unit.x = Math.Clamp(unit.x, -ARENA_HALF_WIDTH, ARENA_HALF_WIDTH);
			unit.z = Math.Clamp(unit.z, -ARENA_HALF_DEPTH, ARENA_HALF_DEPTH);
			unit.facingLeft = x < unit.x;
			SetAnim(unit, ANIM_MOVE);
		}

		void Act(Unit unit, float dt)
		{
			unit.attackTimer -= dt;

			// The player's princess goes where she was sent before she fights.
			if (unit.hasDest)
			{
				MoveTowards(unit, unit.destX, unit.destZ, 0.05f, dt);
				if (Dist(unit, unit.destX, unit.destZ) <= 0.05f)
				{
					unit.hasDest = false;
					SetAnim(unit, ANIM_IDLE);
				}
				return;
			}

			Unit target = _units.Where(u => u.team != unit.team && u.Alive).OrderBy(u => Dist(u, unit.x, unit.z)).FirstOrDefault();
			if (target == null)
			{
				SetAnim(unit, ANIM_IDLE);
				return;
			}

			float d = Dist(target, unit.x, unit.z);
			bool chases = !(unit == unit.owner.princess && !unit.owner.ai);
			if (d > unit.range)
			{
				if (chases)
				{
					MoveTowards(unit, target.x, target.z, unit.range * 0.9f, dt);
				}
				else
				{
					SetAnim(unit, ANIM_IDLE);
				}
				return;
			}

			unit.facingLeft = target.x < unit.x;
			if (unit.attackTimer <= 0)
			{
				unit.attackTimer = 1f / unit.attackRate;
				unit.animStart = _stateTime;
				unit.anim = ANIM_ATTACK;
				if (unit.projectileDefId >= 0)
				{
					_projectiles.Add(new Projectile { id = _nextProjectileId++, defId = unit.projectileDefId, attacker = unit, target = target, x = unit.x, z = unit.z });
					return;
				}
				if (unit.range > 2f)
				{
					_traces.Add(new uint[] { unit.id, target.id });
				}
				Hit(unit, target, unit.power);
			}
		}

		/// <summary>
		/// Flies a projectile towards its target; where it reaches it, it hits (a target still
		/// alive) and is gone.
		/// </summary>
		void Fly(Projectile p, float dt)
		{
			float d = Dist(p.target, p.x, p.z);
			if (d > PROJECTILE_SPEED * dt)
			{
				p.x += (p.target.x - p.x) / d * PROJECTILE_SPEED * dt;
				p.z += (p.target.z - p.z) / d * PROJECTILE_SPEED * dt;
				return;
			}
			p.x = p.target.x;
			p.z = p.target.z;
			_projectiles.Remove(p);
			_projectileDeaths.Add(p);
			if (p.target.Alive)
			{
				Hit(p.attacker, p.target, p.attacker.power);
			}
		}
		#endregion

		#region Match
		/// <summary>Runs one tick and answers its frame.</summary>
		public byte[] Tick(float dt)
		{
			switch (_state)
			{
				case eGameState.LoadingMatch:
					if (_seats.Where(s => !s.ai).All(s => s.ready))
					{
						foreach (Seat seat in _seats)
						{
							SpawnPrincess(seat);
							if (seat.deck.engine != null)
							{
								float side = seat.team == 0 ? -1f : 1f;
								seat.engine = Spawn(seat, seat.deck.engine, _spawnX[seat.team] + 3f * side, _spawnZ[seat.team]);
							}
						}
						ChangeState(eGameState.PreMatch);
					}
					break;
				case eGameState.PreMatch:
					if (_stateTime >= PRE_MATCH_SECONDS)
					{
						ChangeState(eGameState.Match);
					}
					break;
				case eGameState.Match:
				case eGameState.Overtime:
					TickMatch(dt);
					break;
				case eGameState.PostMatch:
					if (_stateTime >= POST_MATCH_SECONDS)
					{
						ChangeState(eGameState.Ended);
					}
					break;
				case eGameState.Ended:
					if (_stateTime >= CLOSE_AFTER_END_SECONDS || !Peers.Any())
					{
						Closed = true;
					}
					break;
			}

			// Time runs on after a state change, so no frame of a state is stamped 0.
			_stateTime += dt;
			byte[] frame = WriteFrame(dt);

			// A frame reports each change once; the dead are sent in one frame and dropped.
			_units.RemoveAll(u => !u.Alive);
			foreach (Unit unit in _units)
			{
				unit.created = false;
				unit.hitFrame = false;
				unit.damageTaken = 0;
				unit.damageHealed = 0;
				unit.lastX = unit.x;
				unit.lastZ = unit.z;
				unit.lastAnim = unit.anim;
				unit.lastHealth = unit.health;
				unit.lastMaxHealth = unit.maxHealth;
			}
			foreach (Projectile p in _projectiles)
			{
				p.created = false;
			}
			_projectileDeaths.Clear();
			_traces.Clear();
			_emotes.Clear();
			_dead.Clear();
			return frame;
		}

		void ChangeState(eGameState state)
		{
			_state = state;
			_stateTime = 0f;
		}

		void TickMatch(float dt)
		{
			float multiplier = 1f;
			float played = _state == eGameState.Overtime ? _matchLength + _stateTime : _stateTime;
			foreach (var round in _rounds.Where(r => played >= r.Key))
			{
				multiplier = round.Value;
			}

			foreach (Seat seat in _seats)
			{
				if (seat.engine != null && seat.engine.Alive)
				{
					seat.mana = Math.Min(_maxMana, seat.mana + _manaPerSecond * multiplier * dt);
				}
				for (int i = 0; i < seat.abilityCooldowns.Length; i++)
				{
					seat.abilityCooldowns[i] = Math.Max(0f, seat.abilityCooldowns[i] - dt);
				}
				if (seat.princess == null && seat.heroLives > 0)
				{
					seat.respawnTimer -= dt;
					if (seat.respawnTimer <= 0)
					{
						SpawnPrincess(seat);
					}
				}
				if (seat.ai)
				{
					seat.aiTimer += dt;
					if (seat.aiTimer >= AI_SUMMON_INTERVAL)
					{
						seat.aiTimer = 0f;
						int slot = _random.Next(HAND_SIZE);
						PlayCard(seat, slot, null, 0f);
					}
				}
			}

			if (Playing)
			{
				foreach (Projectile p in _projectiles.ToList())
				{
					Fly(p, dt);
				}
			}

			foreach (Unit unit in _units.Where(u => u.Alive).ToList())
			{
				if (Playing && unit.Alive)
				{
					Act(unit, dt);
				}
			}

			if (_state == eGameState.Match && _stateTime >= _matchLength)
			{
				if (_seats[0].heroLives == _seats[1].heroLives)
				{
					ChangeState(eGameState.Overtime);
				}
				else
				{
					EndMatch(_seats[0].heroLives > _seats[1].heroLives ? 0 : 1, false);
				}
			}
			else if (_state == eGameState.Overtime && _stateTime >= _overtimeLength)
			{
				EndMatch(-1, false);
			}
		}

		/// <summary>
		/// Ends the match with the result every later frame carries, and reports it to the web
		/// side for the player's next checkMatchResults (a test deck counts for nothing).
		/// </summary>
		void EndMatch(int winningTeam, bool finalKO)
		{
			var b = new FlatBufferBuilder(64);
			var team0 = TeamResultData.CreateTeamResultData(b, 0, (uint)_seats[0].kos);
			var team1 = TeamResultData.CreateTeamResultData(b, 1, (uint)_seats[1].kos);
			b.Finish(GameResult.CreateGameResult(b, winningTeam, finalKO, team0, team1).Value);
			_result = b.SizedByteArray();

			foreach (Unit unit in _units.Where(u => u.Alive))
			{
				unit.hasDest = false;
				SetAnim(unit, ANIM_IDLE, 0f);
			}
			ChangeState(eGameState.PostMatch);

			if (mode != eGameMode.TestDeck)
			{
				foreach (Seat seat in _seats.Where(s => !s.ai))
				{
					int outcome = winningTeam == -1 ? 0 : (winningTeam == seat.team ? 1 : -1);
					Players.ReportMatchResult(seat.playerId, outcome, seat.kos);
				}
			}
		}
		#endregion

		#region Frame
		/// <summary>
		/// The frame packet MatchUpdate reads: type, packet id, state, state time, then the units,
		/// projectiles, projectile deaths, props, traces, emotes, players, dead units and the result.
		/// </summary>
		byte[] WriteFrame(float dt)
		{
			var stream = new MemoryStream();
			var w = new BinaryWriter(stream);
			w.Write(PACKET_GAME_UPDATE);
			w.Write(_packetId++);
			w.Write((byte)_state);
			w.Write(_stateTime);

			w.Write((ushort)_units.Count);
			foreach (Unit u in _units)
			{
				bool moved = u.x != u.lastX || u.z != u.lastZ;
				byte bits = (byte)((u.created ? 1 : 0) | (u.created || moved ? 2 : 0) | (u.created || u.anim != u.lastAnim ? 4 : 0)
					| (u.created || u.health != u.lastHealth ? 8 : 0) | (u.created || u.maxHealth != u.lastMaxHealth ? 16 : 0));
				w.Write(u.id);
				w.Write(bits);
				w.Write((sbyte)u.team);
				w.Write(u.type);
				w.Write(u.defId);
				w.Write(u.skinDefId);
				w.Write((byte)u.level);
				w.Write(false);
				w.Write(true);
				WriteVector(w, u.x, u.z);
				WriteVector(w, (u.x - u.lastX) / dt, (u.z - u.lastZ) / dt);
				w.Write(u.health);
				w.Write(u.maxHealth);
				w.Write(u.damageTaken);
				w.Write(u.damageHealed);
				w.Write(u.attackerId);
				w.Write((byte)(u.facingLeft ? 1 : 0));
				w.Write(u.anim);
				w.Write(u.animStart);
				w.Write(1f);
				w.Write(u.deathTime);
				w.Write(false);
				w.Write(u.owner.princess == null && u.type == UNIT_PRINCESS ? u.owner.respawnTimer : 0f);
				w.Write(u.hitFrame);
				w.Write(false);
				w.Write(false);
				w.Write(u.hasDest);
				WriteVector(w, u.destX, u.destZ);
				w.Write((byte)0);
			}

			w.Write((ushort)_projectiles.Count);
			foreach (Projectile p in _projectiles)
			{
				w.Write(p.id);
				w.Write(p.defId);
				w.Write((sbyte)p.attacker.team);
				WriteVector(w, p.x, p.z);
				w.Write(p.created);
			}

			w.Write((ushort)_projectileDeaths.Count);
			foreach (Projectile p in _projectileDeaths)
			{
				w.Write(p.id);
				WriteVector(w, p.x, p.z);
			}

			// The props stand on the field's centre for no team, from when the princesses come out
			// until the match is over.
			int props = _state == eGameState.PreMatch || Playing ? _propDefIds.Count : 0;
			w.Write((ushort)props);
			for (int i = 0; i < props; i++)
			{
				w.Write((uint)(i + 1));
				w.Write(_propDefIds[i]);
				w.Write((sbyte)-1);
				WriteVector(w, 0f, 0f);
				w.Write(false);
			}

			w.Write((byte)_traces.Count);
			foreach (uint[] trace in _traces)
			{
				w.Write(trace[0]);
				w.Write(trace[1]);
			}

			w.Write((byte)_emotes.Count);
			foreach (uint[] emote in _emotes)
			{
				w.Write(emote[0]);
				w.Write(emote[1]);
			}

			w.Write((byte)_seats.Length);
			foreach (Seat seat in _seats)
			{
				bool playing = Playing;
				bool engineUp = seat.engine == null || seat.engine.Alive;
				w.Write(seat.playerId);
				w.Write((sbyte)seat.team);
				w.Write(seat.mana);
				w.Write(_maxMana);
				w.Write((byte)Math.Max(0, seat.heroLives));
				w.Write(0);
				w.Write(seat.queue.Count > 0 ? seat.queue.Peek() : -1);
				w.Write((byte)HAND_SIZE);
				for (int i = 0; i < HAND_SIZE; i++)
				{
					JsonObject cardDef = seat.hand[i] >= 0 ? Players.current?.CardDef(seat.hand[i]) : null;
					w.Write(seat.hand[i]);
					w.Write(0f);
					w.Write(playing && engineUp && seat.hand[i] >= 0 && seat.mana >= Defs.Num(cardDef, "manaCost", 0));
				}
				w.Write((byte)seat.abilityIds.Length);
				for (int i = 0; i < seat.abilityIds.Length; i++)
				{
					w.Write(seat.abilityIds[i]);
					w.Write(seat.abilityCooldowns[i]);
					w.Write(playing && seat.princess != null && seat.abilityCooldowns[i] <= 0);
				}
			}

			w.Write((byte)_dead.Count);
			foreach (var dead in _dead)
			{
				w.Write(dead.Key);
				w.Write(dead.Value);
			}

			w.Write(_result != null);
			if (_result != null)
			{
				w.Write(_result.Length);
				w.Write(_result);
			}

			w.Flush();
			return stream.ToArray();
		}

		static void WriteVector(BinaryWriter w, float x, float z)
		{
			w.Write(x);
			w.Write(0f);
			w.Write(z);
		}
		#endregion
	}
}
