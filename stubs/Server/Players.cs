// Part of the stand-in game server: each player's state in memory, with the field names the game's JsonUtility classes use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace StandInServer
{
	/// <summary>The game's enum values as numbers (JsonUtility writes enums as numbers).</summary>
	public static class E
	{
		// eRewardType
		public const int RewardNone = 0, RewardSoft = 1, RewardHard = 2, RewardCard = 3, RewardChest = 4, RewardRandomCardOfRarity = 5, RewardSkin = 6, RewardEmote = 7;
		// eCurrencyType
		public const int CurrencyNone = 0, CurrencySoft = 1, CurrencyHard = 2;
		// eCardType
		public const int CardTroop = 0, CardSpell = 1, CardHero = 2, CardEngine = 3;
		// ePlayerStatType
		public const int StatWins = 0, StatLosses = 1, StatDraws = 2, StatTrophies = 3, StatChestsOpened = 4, StatCardsUpgraded = 5, StatArena1PlusWins = 6;
		// eRarityType: the index into a chest's cardRewards
		public const int RarityCommon = 0, RarityRare = 1, RarityEpic = 2, RarityLegendary = 3, RarityHeroic = 4, RarityNull = 5;
	}

	public class CardInst { public int cardDefId; public int level = 1; public int progress; }
	public class TeamInst { public int teamIndex; public int princessCardDefId; public int engineCardDefId = -1; public int[] equippedCardsDefIds = new int[0]; }
	public class ChestInst { public long id; public int chestDefId; public int tier; public int openedAfterUnixTime; public int slotIndex = -1; }
	public class SettingsInst { public int settingId; public int selectedIndex; }
	public class SkinInst { public int defId; }
	public class EmoteInst { public int defId; public int slot = -1; }
	public class CardSkinEquip { public int cardDefId; public int skinDefId = -1; }
	public class PlayerStat { public int stat; public int value; public bool changed; }
	public class RewardInst { public int rewardType; public int defId = -1; public int amount = -1; public int tier = -1; }
	public class ChestRewardData { public int defId; public RewardData rewardData; }
	public class OpenChestData { public int chestDefId; public RewardData rewardData; }
	public class PlayerQuestInst { public long id; public int questDefId; public int styleDefId; public int level; public int progress; public int endTime; public bool collected; }
	public class PlayerDailyStoreItem { public int cost; public int currencyType; public RewardInst reward; public bool stockLimited; public int stockRemaining; }
	public class PlayerSkinsForSale { public int skinDefId; }
	public class PlayerDailyStoreData { public int expiresAtUnixTimestamp; public PlayerDailyStoreItem[] items = new PlayerDailyStoreItem[0]; public PlayerSkinsForSale[] skins = new PlayerSkinsForSale[0]; }
	public class AdData { public int rewardIndex; public int rewardsLeft; public int nextDatetimeUNIX; public int nextDayDatetimeUNIX; public int RACIndex; public int RACAdWatches; public int RACAdGoal; }
	public class PlayerDailyCrownData { public bool collected; public int currentCrowns; public int requiredCrowns; public int endUnixTimestamp; }
	public class PlayerOfferData { public int offerId; public int packageTier; public int purchasesLeft; public int visibleUntilUnixTimestamp; public int representUntilUnixTimestamp; public bool represent; public bool newTierBundle; }
	public class PlayerPackageData { public int packageId; public int purchasesLeft; }
	public class PlayerPurchaseData { public string identifier; }
	public class NextScheduledQuest { public int startTimeUnix; public string nameToken = string.Empty; }

	public class RewardData
	{
		public bool valid = true;
		public List<RewardInst> rewards = new List<RewardInst>();
		public List<ChestRewardData> chestRewards = new List<ChestRewardData>();
		public long serverSoftCurrencyBalance;
		public long serverHardCurrencyBalance;
		public long updatedSoftCurrencyBalance;
		public long updatedHardCurrencyBalance;
		public List<CardInst> updatedCards = new List<CardInst>();
		public List<SkinInst> skins = new List<SkinInst>();
		public List<EmoteInst> emotes = new List<EmoteInst>();
		public List<PlayerQuestInst> quests = new List<PlayerQuestInst>();
	}

	/// <summary>PlayerClientData as the game reads it (lists serialize as arrays).</summary>
	public class PlayerClientData
	{
		public uint id;
		public string authToken;
		public string clientWriteKeyEncoded;
		public string serverWriteKeyEncoded;
		public string playerCode;
		public bool connectedWithPlatform;
		public string name;
		public JsonObject settings;
		public int teamId;
		public int tier;
		public int highestTier;
		public long trophies;
		public long highestTrophies;
		public int trainingBattlesWon;
		public int firstTutorialChestStep;
		public uint level = 1;
		public ulong xp;
		public int wins;
		public int losses;
		public int draws;
		public int profileIconId;
		public List<int> ownedProfileIconIds = new List<int>();
		public long softCurrency;
		public long hardCurrency;
		public List<EmoteInst> emotes = new List<EmoteInst>();
		public List<SkinInst> skins = new List<SkinInst>();
		public List<CardSkinEquip> skinsEquipped = new List<CardSkinEquip>();
		public List<CardInst> cards = new List<CardInst>();
		public List<TeamInst> teams = new List<TeamInst>();
		public List<ChestInst> chests = new List<ChestInst>();
		public List<SettingsInst> settingInsts = new List<SettingsInst>();
		public List<PlayerPurchaseData> purchases = new List<PlayerPurchaseData>();
		public List<PlayerOfferData> offerData = new List<PlayerOfferData>();
		public List<PlayerPackageData> packageData = new List<PlayerPackageData>();
		public PlayerDailyStoreData dailyStoreData = new PlayerDailyStoreData();
		public AdData currentAdData = new AdData();
		public PlayerDailyCrownData dailyCrownsData = new PlayerDailyCrownData();
		public List<PlayerQuestInst> quests = new List<PlayerQuestInst>();
		public List<PlayerStat> stats = new List<PlayerStat>();
		public NextScheduledQuest nextQuest = new NextScheduledQuest();
		public bool resetLocalData;
	}

	/// <summary>A finished match the match side reports.</summary>
	public class MatchResult
	{
		/// <summary>1 won, 0 draw, -1 lost.</summary>
		public int outcome;
		/// <summary>Crowns (KOs) the player scored.</summary>
		public int crowns;
	}

	public class Player
	{
		public string guid;
		public string googlePlayId;
		public PlayerClientData data;
		/// <summary>What player/checkMatchResults answers for the match last played, until it is asked.</summary>
		public JsonObject lastResult;
		/// <summary>The highest tier the game has been told of (by the last login or match answer).</summary>
		public int toldHighestTier;
	}

	/// <summary>
	/// Every account in memory, and the game's rules that change them. Everything runs under the
	/// one lock, as the web side and the match side run on their own threads.
	/// </summary>
	public class Players
	{
		public const int MAX_CHEST_SLOTS = 4;
		public const int TEAM_COUNT = 4;
		public const int START_SOFT_CURRENCY = 1000;
		public const int START_HARD_CURRENCY = 100;
		/// <summary>Crowns that fill the daily crown tower (the defs name only the wins it needs to show).</summary>
		public const int DAILY_CROWNS = 10;
		/// <summary>The tutorial chest the first training win gives (TutorialManager's FIRST_CHEST_DEF_ID).</summary>
		public const int FIRST_CHEST_DEF_ID = 8;

		public static Players current;
		public readonly object sync = new object();
		public readonly Defs defs;
		public readonly Random random;
		public Func<int> clock = () => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		/// <summary>The web side's rules for a finished match (WebApi's ApplyMatchResult).</summary>
		public Func<Player, MatchResult, JsonObject> applyMatchResult;
		readonly Dictionary<uint, Player> _byId = new Dictionary<uint, Player>();
		uint _nextId = 1;
		long _nextChestId = 1;
		long _nextQuestId = 1;
		long _nextTutorialId = 1;

		public Players(Defs defs, int seed = 0)
		{
			this.defs = defs;
			random = seed != 0 ? new Random(seed) : new Random();
			current = this;
		}

		public int Now { get { return clock(); } }

		int NextDay { get { return (Now / 86400 + 1) * 86400; } }

		public Player ById(uint id) { Player p; return _byId.TryGetValue(id, out p) ? p : null; }
		public Player ByGuid(string guid) { return string.IsNullOrEmpty(guid) ? null : _byId.Values.FirstOrDefault(p => p.guid == guid); }
		public Player ByGooglePlayId(string gid) { return string.IsNullOrEmpty(gid) ? null : _byId.Values.FirstOrDefault(p => p.googlePlayId == gid); }

		public long NewChestId() { return _nextChestId++; }
		public long NewTutorialId() { return _nextTutorialId++; }

		/// <summary>
		/// Called by the match side when a match ends: the result is applied to the player at once
		/// and kept for their next player/checkMatchResults.
		/// </summary>
		public static void ReportMatchResult(uint playerId, int outcome, int crowns)
		{
			Players players = current;
			if (players == null) return;
			lock (players.sync)
			{
				Player p = players.ById(playerId);
				if (p != null) p.lastResult = players.applyMatchResult(p, new MatchResult { outcome = outcome, crowns = crowns });
			}
		}

		#region defs
		/// <summary>The enabled cards, in file order.</summary>
		public List<JsonObject> CardDefs { get { return defs.List("cards", "cards").Where(d => Defs.Bool(d, "enabled", true)).ToList(); } }
		public JsonObject CardDef(int id) { return CardDefs.FirstOrDefault(d => Defs.Int(d, "id", 0) == id); }
		public List<JsonObject> ChestDefs { get { return defs.List("chests", "chests"); } }
		public JsonObject ChestDef(int id) { return defs.Find("chests", "chests", id); }
		/// <summary>The chest the daily crowns earn (globalGameDefs' dailyCrownsDef).</summary>
		public int CrownsChestDefId { get { return (int)Defs.Int(Defs.Get(defs.File("globalGameDefs"), "dailyCrownsDef"), "chestDefId", 0); } }
		public JsonObject SkinDef(int id) { return defs.Find("skins", "skins", id); }

		/// <summary>
		/// Gems to finish a chest with secondsLeft to go: its openNowGemCost when the timer has not
		/// run, else that cost in proportion to the time left, at least 1 (ChestDef.GemCostForSecondsLeft).
		/// </summary>
		public int GemCost(JsonObject chestDef, double secondsLeft)
		{
			long unlock = Defs.Int(chestDef, "unlockSeconds", 0), full = Defs.Int(chestDef, "openNowGemCost", 0);
			if (secondsLeft <= 0) return 0;
			if (unlock <= 0 || secondsLeft >= unlock) return (int)full;
			return Math.Max(1, (int)Math.Ceiling((float)(full * secondsLeft / unlock)));
		}

		/// <summary>Gems to open a chest now, whether its timer has started or not.</summary>
		public int OpenNowGemCost(ChestInst chest)
		{
			JsonObject def = ChestDef(chest.chestDefId);
			return GemCost(def, chest.openedAfterUnixTime > 0 ? chest.openedAfterUnixTime - Now : Defs.Int(def, "unlockSeconds", 0));
		}
		#endregion

		#region accounts
		static string RandomKey(int bytes)
		{
			return Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes));
		}

		public static JsonObject DefaultSettings()
		{
			return new JsonObject { ["musicEnabled"] = true, ["soundEnabled"] = true, ["enableTapFx"] = true, ["notificationsDisabled"] = false, ["initialLanguageSelected"] = false, ["language"] = 0, ["enableShowPing"] = false };
		}

		/// <summary>
		/// A new account: currencies, the starting cards in every team, two chests in the slots,
		/// the quests, the daily store, the ad and crown timers.
		/// </summary>
		public Player Create(string guid, string googlePlayId, string name, JsonObject settings)
		{
			var d = new PlayerClientData();
			d.id = _nextId++;
			d.authToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			d.clientWriteKeyEncoded = RandomKey(32);
			d.serverWriteKeyEncoded = RandomKey(32);
			d.playerCode = "#" + (100000 + d.id * 7919 % 900000).ToString();
			d.name = string.IsNullOrWhiteSpace(name) ? "Player" + d.id : name.Trim();
			d.settings = settings ?? DefaultSettings();
			d.softCurrency = START_SOFT_CURRENCY;
			d.hardCurrency = START_HARD_CURRENCY;
			d.connectedWithPlatform = !string.IsNullOrEmpty(googlePlayId);

			// A new player starts in the training arena (tier 0), where the tutorial's battle is fought.
			d.tier = 0;

			var cards = CardDefs;
			JsonObject hero = cards.FirstOrDefault(c => Defs.Int(c, "cardType", 0) == E.CardHero);
			JsonObject engine = cards.FirstOrDefault(c => Defs.Int(c, "cardType", 0) == E.CardEngine);
			var fighters = cards.Where(c => Defs.Int(c, "cardType", 0) == E.CardTroop || Defs.Int(c, "cardType", 0) == E.CardSpell).Take(4).ToList();
			foreach (JsonObject c in new[] { hero, engine }.Concat(fighters).Where(c => c != null))
				d.cards.Add(new CardInst { cardDefId = (int)Defs.Int(c, "id", 0), level = 1, progress = 0 });
			for (int i = 0; i < TEAM_COUNT; i++)
			{
				d.teams.Add(new TeamInst
				{
					teamIndex = i,
					princessCardDefId = hero != null ? (int)Defs.Int(hero, "id", 0) : -1,
					engineCardDefId = engine != null ? (int)Defs.Int(engine, "id", 0) : -1,
					equippedCardsDefIds = fighters.Select(c => (int)Defs.Int(c, "id", 0)).ToArray()
				});
			}

			foreach (JsonObject chest in ChestDefs.Where(c => Defs.Int(c, "cost", 0) == 0 && Defs.Int(c, "id", 0) != FIRST_CHEST_DEF_ID).Take(2))
				d.chests.Add(new ChestInst { id = _nextChestId++, chestDefId = (int)Defs.Int(chest, "id", 0), tier = d.tier });

			var icon = defs.List("globalGameDefs", "profileIcons").FirstOrDefault();
			d.profileIconId = icon != null ? (int)Defs.Int(icon, "id", 0) : 0;
			d.ownedProfileIconIds.Add(d.profileIconId);
			int slot = 0;
			foreach (JsonObject emote in defs.List("emotes", "emotes").Take(3))
				d.emotes.Add(new EmoteInst { defId = (int)Defs.Int(emote, "id", 0), slot = slot++ });

			var p = new Player { guid = guid, googlePlayId = string.IsNullOrEmpty(googlePlayId) ? null : googlePlayId, data = d };
			_byId[d.id] = p;
			RefreshTimers(p);
			return p;
		}

		/// <summary>
		/// Rolls the day-bound parts over when their time has passed: quests, daily store, crown
		/// tower, rewarded ads. Runs before every answer that holds them.
		/// </summary>
		public void RefreshTimers(Player p)
		{
			PlayerClientData d = p.data;
			int now = Now;
			if (d.quests.Count == 0 || d.quests.All(q => q.collected || q.endTime <= now))
			{
				d.quests.RemoveAll(q => q.collected || q.endTime <= now);
				var styles = defs.List("quests", "styles");
				foreach (JsonObject quest in defs.List("quests", "quests").Take(3))
				{
					d.quests.Add(new PlayerQuestInst
					{
						id = _nextQuestId++,
						questDefId = (int)Defs.Int(quest, "id", 0),
						styleDefId = styles.Count > 0 ? (int)Defs.Int(styles[d.quests.Count % styles.Count], "id", 0) : 0,
						endTime = NextDay
					});
				}
			}
			if (d.dailyStoreData.expiresAtUnixTimestamp <= now)
				d.dailyStoreData = NewDailyStore(d);
			if (d.dailyCrownsData.endUnixTimestamp <= now)
			{
				d.dailyCrownsData = new PlayerDailyCrownData { requiredCrowns = DAILY_CROWNS, endUnixTimestamp = NextDay };
			}
			if (d.currentAdData.nextDayDatetimeUNIX <= now)
			{
				AdData ad = d.currentAdData;
				ad.rewardIndex = 0;
				ad.rewardsLeft = AdRewards().Count;
				ad.nextDatetimeUNIX = now;
				ad.nextDayDatetimeUNIX = NextDay;
				if (ad.RACAdGoal == 0)
					ad.RACAdGoal = AdChestGoal();
			}
		}

		/// <summary>
		/// A free gold pile, then cards the player owns for gold (commons by the ten), then the
		/// hero skins on sale.
		/// </summary>
		PlayerDailyStoreData NewDailyStore(PlayerClientData d)
		{
			var items = new List<PlayerDailyStoreItem>();
			items.Add(new PlayerDailyStoreItem { cost = 0, currencyType = E.CurrencyNone, reward = new RewardInst { rewardType = E.RewardSoft, amount = 50 }, stockLimited = true, stockRemaining = 1 });
			var owned = d.cards.Select(c => CardDef(c.cardDefId)).Where(c => c != null && Defs.Int(c, "cardType", 0) != E.CardHero && Defs.Int(c, "cardType", 0) != E.CardEngine).ToList();
			foreach (JsonObject card in owned.OrderBy(c => random.Next()).Take(2))
			{
				int rarity = (int)Defs.Int(card, "rarity", 0);
				int amount = rarity <= E.RarityCommon ? 10 : rarity == E.RarityRare ? 5 : 1;
				int price = rarity <= E.RarityCommon ? 20 : rarity == E.RarityRare ? 200 : 2000;
				items.Add(new PlayerDailyStoreItem { cost = amount * price, currencyType = E.CurrencySoft, reward = new RewardInst { rewardType = E.RewardCard, defId = (int)Defs.Int(card, "id", 0), amount = amount }, stockLimited = true, stockRemaining = 1 });
			}
			var skins = defs.List("skins", "skins").Take(2).Select(s => new PlayerSkinsForSale { skinDefId = (int)Defs.Int(s, "id", 0) }).ToArray();
			return new PlayerDailyStoreData { expiresAtUnixTimestamp = NextDay, items = items.ToArray(), skins = skins };
		}

		public List<JsonObject> AdRewards()
		{
			return defs.List("shop", "rewardedAdsConfig.adRewards");
		}

		public List<JsonObject> AdChests()
		{
			return defs.List("shop", "chestSequenceAds");
		}

		/// <summary>Ads to watch for the rewarded-ad chest: a day's ads (the defs name only the chests).</summary>
		public int AdChestGoal()
		{
			return AdChests().Count == 0 ? 0 : AdRewards().Count;
		}
		#endregion

		/// <summary>Moves a player out of the training arena into the first real one.</summary>
		public void LeaveTraining(PlayerClientData d)
		{
			if (d.tier != 0) return;
			var tiers = defs.List("arenas", "arenas").Select(a => (int)Defs.Int(a, "tierNumber", 0)).Where(t => t > 0).OrderBy(t => t).ToList();
			d.tier = tiers.Count > 0 ? tiers[0] : 0;
			d.highestTier = Math.Max(d.highestTier, d.tier);
			GiveOffers(d);
		}

		/// <summary>
		/// Gives the player each offer of the defs they do not hold yet, with its packages, as a
		/// bundle new to their tier (newTierBundle, until an answer has carried it to the game).
		/// </summary>
		public void GiveOffers(PlayerClientData d)
		{
			foreach (JsonObject offer in defs.List("shop", "offers"))
			{
				int id = (int)Defs.Int(offer, "id", 0);
				if (d.offerData.Any(o => o.offerId == id)) continue;
				int minutes = (int)Defs.Int(offer, "availableForMinutes", 0);
				d.offerData.Add(new PlayerOfferData { offerId = id, purchasesLeft = (int)Defs.Int(offer, "purchaseLimit", 0), visibleUntilUnixTimestamp = minutes > 0 ? Now + minutes * 60 : 0, newTierBundle = true });
				foreach (JsonNode tier in Defs.Get(offer, "packageSpendTiers") as JsonArray ?? new JsonArray())
				{
					foreach (JsonNode package in Defs.Get(tier, "packageIds") as JsonArray ?? new JsonArray())
					{
						int packageId = (int)Defs.AsLong(package, -1);
						if (!d.packageData.Any(k => k.packageId == packageId))
							d.packageData.Add(new PlayerPackageData { packageId = packageId, purchasesLeft = (int)Defs.Int(defs.Find("shop", "packages", packageId), "purchaseLimit", 0) });
					}
				}
			}
		}

		#region stats and quests
		public List<JsonObject> QuestLevels(PlayerQuestInst q)
		{
			return (Defs.Get(defs.Find("quests", "quests", q.questDefId), "rewards") as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
		}

		/// <summary>
		/// Raises a player stat, and the progress (and reached level) of the open quests that count
		/// it (QuestDef.goalType). Answers the quests that moved.
		/// </summary>
		public List<PlayerQuestInst> Count(PlayerClientData d, int statType, int amount)
		{
			PlayerStat stat = d.stats.FirstOrDefault(s => s.stat == statType);
			if (stat == null) d.stats.Add(stat = new PlayerStat { stat = statType });
			stat.value += amount;
			stat.changed = true;
			var moved = new List<PlayerQuestInst>();
			foreach (PlayerQuestInst q in d.quests.Where(q => !q.collected && q.endTime > Now))
			{
				if (Defs.Int(defs.Find("quests", "quests", q.questDefId), "goalType", E.StatWins) != statType || amount <= 0) continue;
				var levels = QuestLevels(q);
				q.progress += amount;
				while (q.level < levels.Count && q.progress >= Defs.Int(levels[q.level], "goal", long.MaxValue))
					q.level++;
				moved.Add(q);
			}
			return moved;
		}
		#endregion

		#region rewards
		RewardData Balances(PlayerClientData d, RewardData r)
		{
			r.serverSoftCurrencyBalance = r.updatedSoftCurrencyBalance = d.softCurrency;
			r.serverHardCurrencyBalance = r.updatedHardCurrencyBalance = d.hardCurrency;
			return r;
		}

		public CardInst AddCards(PlayerClientData d, int cardDefId, int amount)
		{
			CardInst card = d.cards.FirstOrDefault(c => c.cardDefId == cardDefId);
			if (card == null)
			{
				card = new CardInst { cardDefId = cardDefId, level = 1, progress = amount - 1 };
				d.cards.Add(card);
			}
			else
			{
				card.progress += amount;
			}
			return card;
		}

		/// <summary>Applies one reward to the account and lists it in r.</summary>
		public void Grant(PlayerClientData d, RewardInst reward, RewardData r)
		{
			switch (reward.rewardType)
			{
				case E.RewardSoft: d.softCurrency += reward.amount; break;
				case E.RewardHard: d.hardCurrency += reward.amount; break;
				case E.RewardCard:
				{
					CardInst card = AddCards(d, reward.defId, reward.amount);
					r.updatedCards.RemoveAll(c => c.cardDefId == card.cardDefId);
					r.updatedCards.Add(card);
					break;
				}
				case E.RewardRandomCardOfRarity:
				{
					JsonObject def = RandomCardOfRarity(reward.defId, d.tier);
					if (def == null) return;
					reward = new RewardInst { rewardType = E.RewardCard, defId = (int)Defs.Int(def, "id", 0), amount = reward.amount };
					Grant(d, reward, r);
					return;
				}
				case E.RewardSkin:
					if (!d.skins.Any(s => s.defId == reward.defId)) d.skins.Add(new SkinInst { defId = reward.defId });
					r.skins.Add(new SkinInst { defId = reward.defId });
					break;
				case E.RewardEmote:
					if (!d.emotes.Any(e => e.defId == reward.defId)) d.emotes.Add(new EmoteInst { defId = reward.defId });
					r.emotes.Add(d.emotes.First(e => e.defId == reward.defId));
					break;
				case E.RewardChest:
					r.chestRewards.Add(new ChestRewardData { defId = reward.defId, rewardData = OpenChestRewards(d, reward.defId, reward.tier >= 0 ? reward.tier : d.tier) });
					break;
				default: return;
			}
			r.rewards.Add(reward);
			Balances(d, r);
		}

		/// <summary>A random enabled card of this rarity whose arena (arenaUnlockId) tier has reached (no engines).</summary>
		JsonObject RandomCardOfRarity(int rarity, int tier)
		{
			var arenas = defs.List("arenas", "arenas");
			Func<JsonObject, long> unlockTier = c => Defs.Int(arenas.FirstOrDefault(a => Defs.Int(a, "id", 0) == Defs.Int(c, "arenaUnlockId", 0)), "tierNumber", 0);
			var pool = CardDefs.Where(c => Defs.Int(c, "rarity", 0) == rarity && Defs.Int(c, "cardType", 0) != E.CardEngine && unlockTier(c) <= tier).ToList();
			return pool.Count == 0 ? null : pool[random.Next(pool.Count)];
		}

		/// <summary>
		/// An amount from a chest's ChestRewardChance: none unless its chance comes up, else between
		/// min and max, each raised by perTier for every arena tier.
		/// </summary>
		int RollAmount(JsonNode entry, int tier)
		{
			double chance = Defs.Num(entry, "chance", 0);
			if (chance <= 0 || (chance < 1 && random.NextDouble() >= chance)) return 0;
			long perTier = Defs.Int(entry, "perTier", 0) * Math.Max(0, tier);
			long min = Defs.Int(entry, "min", 0) + perTier;
			long max = Math.Max(min, Defs.Int(entry, "max", 0) + perTier);
			return (int)(min + random.NextInt64(max - min + 1));
		}

		/// <summary>Opens a chest of def chestDefId for tier: gold, gems and cards by rarity, granted at once.</summary>
		public RewardData OpenChestRewards(PlayerClientData d, int chestDefId, int tier)
		{
			var r = new RewardData();
			r.quests.AddRange(Count(d, E.StatChestsOpened, 1));
			// Opening the tutorial chest ends the first-chest tutorial and the training arena.
			if (chestDefId == FIRST_CHEST_DEF_ID)
			{
				d.firstTutorialChestStep = 4;
				LeaveTraining(d);
			}
			JsonObject def = ChestDef(chestDefId);
			int gold = RollAmount(Defs.Get(def, "goldRewards"), tier);
			if (gold > 0) Grant(d, new RewardInst { rewardType = E.RewardSoft, amount = gold }, r);
			int gems = RollAmount(Defs.Get(def, "starShardRewards"), tier);
			if (gems > 0) Grant(d, new RewardInst { rewardType = E.RewardHard, amount = gems }, r);
			if (Defs.Get(def, "cardRewards") is JsonArray cardRewards)
			{
				// The index is the rarity; heroes do not come out of chests.
				for (int rarity = 0; rarity < cardRewards.Count; rarity++)
				{
					if (rarity == E.RarityNull || rarity == E.RarityHeroic) continue;
					int count = RollAmount(cardRewards[rarity], tier);
					JsonObject card = count > 0 ? RandomCardOfRarity(rarity, tier) : null;
					if (card != null)
						Grant(d, new RewardInst { rewardType = E.RewardCard, defId = (int)Defs.Int(card, "id", 0), amount = count }, r);
				}
			}
			return Balances(d, r);
		}
		#endregion
	}
}
