// Part of the stand-in game server: the web API endpoints the game sends, each answer computed from the request and the player's state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer
{
	public class WebApi
	{
		public const string SERVER_VERSION = "0.10.3";
		public const int TROPHIES_PER_WIN = 30;
		public const int TROPHIES_PER_LOSS = 20;

		/// <summary>
		/// Real-money purchases (android/verifyPurchase) are refused unless this says the payment
		/// went through. Nothing reachable from the game sets it; only a test's own code in-process.
		/// </summary>
		public static Func<string, string, bool> billingApproves = (json, signature) => false;

		/// <summary>The client version the server requires: ARENA_REQUIRED_VERSION where that is set.</summary>
		static string RequiredVersion
		{
			get { return Environment.GetEnvironmentVariable("ARENA_REQUIRED_VERSION") ?? SERVER_VERSION; }
		}

		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

		readonly Players _players;
		readonly int _matchPort;
		readonly string _staticUrl;
		readonly Dictionary<string, Func<JsonObject, Player, JsonObject>> _routes;

		public WebApi(Players players, int webPort, int matchPort)
		{
			_players = players;
			_matchPort = matchPort;
			players.applyMatchResult = ApplyMatchResult;
			_staticUrl = "http://127.0.0.1:" + webPort + "/static";
			_routes = new Dictionary<string, Func<JsonObject, Player, JsonObject>>
			{
				["player/setCurrentTeam"] = SetCurrentTeam,
				["player/saveTeam"] = SaveTeam,
				["player/upgradeCard"] = UpgradeCard,
				["player/checkMatchResults"] = CheckMatchResults,
				["player/abandonChest"] = AbandonChest,
				["player/openChest"] = (req, p) => OpenChest(p, Long(req, "chestId"), Flag(req, "purchasedOpen"), false),
				["player/rushChest"] = (req, p) => OpenChest(p, Long(req, "chestId"), true, true),
				["player/unlockChest"] = UnlockChest,
				["player/openAllChests"] = OpenAllChests,
				["player/collectDailyCrownsReward"] = CollectDailyCrownsReward,
				["player/collectQuestReward"] = CollectQuestReward,
				["player/equipSkin"] = EquipSkin,
				["player/setSettingValue"] = SetSettingValue,
				["player/saveSettings"] = SaveSettings,
				["player/trackTabClick"] = (req, p) => Ok(null),
				["game/timeSync"] = (req, p) => Ok(null),
				["store/purchaseGoldItem"] = PurchaseGoldItem,
				["store/purchaseIapChest"] = PurchaseIapChest,
				["store/purchaseDailyItem"] = PurchaseDailyItem,
				["store/purchaseDailySkin"] = PurchaseDailySkin,
				["rewardedAds/getRewardedAdData"] = (req, p) => Ok(new { ourEntry = p.data.currentAdData }),
				["rewardedAds/watchedAd"] = WatchedAd,
				["rewardedAds/collectChest"] = CollectAdChest,
				["android/linkAccount"] = LinkAccount,
				["android/unlinkAccount"] = UnlinkAccount,
			};
		}

		#region wire
		/// <summary>
		/// One HTTP request: the version check at the root, the API under /v{version}/, and the
		/// static data under /static/v{version}/data.tar.gz. Answers (status, content type, body).
		/// </summary>
		public (int, string, byte[]) Handle(string path, string body)
		{
			if (path.EndsWith("/data.tar.gz") && path.StartsWith("/static/v"))
				return (200, "application/gzip", _players.defs.dataTarGz);

			JsonObject req = null;
			try { req = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body) as JsonObject; } catch (JsonException) { }
			if (req == null)
				return Text(400, Error("bad request body"));

			JsonObject res;
			lock (_players.sync)
			{
				if (path == "/version.php")
				{
					res = VersionMismatch(Str(req, "version")) ?? Ok(new { currentServerVersion = RequiredVersion });
				}
				else if (path.StartsWith("/v") && path.IndexOf('/', 1) > 0)
				{
					int slash = path.IndexOf('/', 1);
					string endpoint = path.Substring(slash + 1).TrimEnd('/');
					res = VersionMismatch(path.Substring(2, slash - 2)) ?? Dispatch(endpoint, req);
					if (res == null)
						return Text(404, Error("unknown endpoint " + endpoint));
				}
				else
				{
					return Text(404, Error("not found"));
				}
			}
			return Text(200, res);
		}

		static (int, string, byte[]) Text(int status, JsonObject obj)
		{
			return (status, "application/json", Encoding.UTF8.GetBytes(obj.ToJsonString()));
		}

		JsonObject VersionMismatch(string version)
		{
			string required = RequiredVersion;
			return version == required ? null : Base(new JsonObject { ["versionMismatch"] = true, ["currentServerVersion"] = required }, false);
		}

		JsonObject Dispatch(string endpoint, JsonObject req)
		{
			// Before sign-in: no session needed.
			switch (endpoint)
			{
				case "game/getServers": return GetServers();
				case "game/startTutorial": return Ok(new { tutorialId = _players.NewTutorialId() });
				case "android/checkForAccount": return CheckForAccount(req);
				case "android/createPlayer":
				case "editor/createPlayer": return CreatePlayer(req);
				case "android/login":
				case "editor/login": return Login(req);
				case "android/verifyPurchase": return VerifyPurchase(req);
			}
			// The signed-in player's endpoints: the session must match.
			Func<JsonObject, Player, JsonObject> handler;
			if (!_routes.TryGetValue(endpoint, out handler))
				return null;
			Player p = _players.ById((uint)Long(req, "playerId"));
			if (p == null || p.data.authToken != Str(req, "authToken"))
				return Base(new JsonObject { ["invalidSession"] = true }, false);
			_players.RefreshTimers(p);
			return handler(req, p);
		}

		/// <summary>The fields every answer holds (BaseServerResponse); -1 means nothing is scheduled.</summary>
		JsonObject Base(JsonObject obj, bool success)
		{
			obj["success"] = success;
			obj["serverTime"] = _players.Now;
			obj["newAuthToken"] = string.Empty;
			obj["maintenanceStartUnixTime"] = -1;
			obj["newVersionStartUnixTime"] = -1;
			return obj;
		}

		JsonObject Ok(object payload)
		{
			JsonObject obj = payload == null ? new JsonObject() : JsonSerializer.SerializeToNode(payload, Json).AsObject();
			return Base(obj, true);
		}

		/// <summary>A request the rules refuse (not enough gems, no such chest…): success false.</summary>
		JsonObject Fail(string message)
		{
			return Base(new JsonObject { ["message"] = message }, false);
		}

		JsonObject Error(string message)
		{
			return Base(new JsonObject { ["error"] = true, ["message"] = message, ["localizedMessage"] = string.Empty }, false);
		}

		static string Str(JsonObject req, string key)
		{
			return req[key] is JsonValue v && v.TryGetValue(out string s) ? s : null;
		}

		static long Long(JsonObject req, string key, long def = -1)
		{
			return Defs.AsLong(req[key], def);
		}

		static int Int(JsonObject req, string key, int def = -1)
		{
			return (int)Long(req, key, def);
		}

		static bool Flag(JsonObject req, string key)
		{
			return req[key] is JsonValue v && v.TryGetValue(out bool b) && b;
		}
		#endregion

		#region game and accounts
		JsonObject GetServers()
		{
			return Ok(new
			{
				serverData = new
				{
					matchMakingServers = new[] { new { serverAddress = "127.0.0.1", serverPort = _matchPort } },
					staticUrls = new[] { _staticUrl }
				}
			});
		}

		JsonObject CheckForAccount(JsonObject req)
		{
			// Google Play ids are taken as sent; the stand-in never verifies them.
			Player p = _players.ByGooglePlayId(Str(req, "googlePlayId"));
			if (p != null) _players.RefreshTimers(p);
			return Ok(new { foundAccount = p != null, guid = p?.guid ?? string.Empty, playerData = p?.data });
		}

		JsonObject CreatePlayer(JsonObject req)
		{
			string guid = Str(req, "guid");
			if (string.IsNullOrEmpty(guid))
				return Fail("no guid");
			Player existing = _players.ByGuid(guid) ?? _players.ByGooglePlayId(Str(req, "googlePlayId"));
			if (existing != null)
				return Ok(new { alreadyExists = true, guid = existing.guid, nameErrorToken = string.Empty });
			JsonObject settings = req["settings"] as JsonObject;
			Player p = _players.Create(guid, Str(req, "googlePlayId"), Str(req, "name"), settings?.DeepClone().AsObject());
			return Ok(new { alreadyExists = false, guid = p.guid, playerData = p.data, nameErrorToken = string.Empty });
		}

		JsonObject Login(JsonObject req)
		{
			Player p = _players.ByGuid(Str(req, "guid"));
			if (p == null)
				return Ok(new { notFound = true });
			_players.RefreshTimers(p);
			p.toldHighestTier = p.data.highestTier;
			return Delivered(p.data, Ok(new { notFound = false, playerData = p.data }));
		}

		JsonObject LinkAccount(JsonObject req, Player p)
		{
			string gid = Str(req, "googlePlayId");
			Player other = _players.ByGooglePlayId(gid);
			if (string.IsNullOrEmpty(gid) || (other != null && other != p))
				return Base(new JsonObject { ["platformIdInUse"] = other != null }, false);
			p.googlePlayId = gid;
			p.data.connectedWithPlatform = true;
			return Ok(new { platformIdInUse = false });
		}

		JsonObject UnlinkAccount(JsonObject req, Player p)
		{
			p.googlePlayId = null;
			p.data.connectedWithPlatform = false;
			return Ok(null);
		}

		/// <summary>
		/// Real-money purchases: refused unless billingApproves says paid; then the star-shard item
		/// whose identifier the receipt names is credited.
		/// </summary>
		JsonObject VerifyPurchase(JsonObject req)
		{
			Player p = _players.ById((uint)Int(req, "pId", 0));
			string json = Str(req, "json") ?? string.Empty;
			if (p == null || !billingApproves(json, Str(req, "signature")))
				return Fail("purchase not verified");
			string productId = null;
			try { productId = Str(JsonNode.Parse(json) as JsonObject ?? new JsonObject(), "productId"); } catch (JsonException) { }
			JsonObject item = _players.defs.List("shop", "starShardItems").FirstOrDefault(d => d["identifier"] is JsonValue v && v.TryGetValue(out string s) && s == productId);
			if (item == null)
				return Fail("unknown product");
			var r = new RewardData();
			_players.Grant(p.data, new RewardInst { rewardType = E.RewardHard, amount = (int)Defs.Int(item, "amount", 0) }, r);
			p.data.purchases.Add(new PlayerPurchaseData { identifier = productId });
			return Ok(new { purchaseResult = new { identifier = productId, rewardData = r } });
		}
		#endregion

		#region team, cards, settings, skins
		JsonObject SetCurrentTeam(JsonObject req, Player p)
		{
			int index = Int(req, "teamIndex");
			if (!p.data.teams.Any(t => t.teamIndex == index))
				return Fail("no such team");
			p.data.teamId = index;
			return Ok(null);
		}

		JsonObject SaveTeam(JsonObject req, Player p)
		{
			int index = Int(req, "teamIndex");
			int[] equipped = (req["equippedCardsDefIds"] as JsonArray)?.Select(n => (int)Defs.AsLong(n, -1)).ToArray() ?? new int[0];
			var team = new TeamInst { teamIndex = index, princessCardDefId = Int(req, "princessCardDefId"), engineCardDefId = Int(req, "engineCardDefId"), equippedCardsDefIds = equipped };
			// Every card owned and in its place: the hero as princess, an engine, troops and spells.
			Func<int, int, bool> owns = (id, type) => p.data.cards.Any(c => c.cardDefId == id) && Defs.Int(_players.CardDef(id), "cardType", -1) == type;
			Func<int, bool> fighter = id => owns(id, E.CardTroop) || owns(id, E.CardSpell);
			if (index < 0 || index >= Players.TEAM_COUNT || !owns(team.princessCardDefId, E.CardHero) || (team.engineCardDefId != -1 && !owns(team.engineCardDefId, E.CardEngine))
				|| !equipped.All(fighter) || equipped.Distinct().Count() != equipped.Length)
				return Fail("invalid team");
			p.data.teams.RemoveAll(t => t.teamIndex == index);
			p.data.teams.Add(team);
			p.data.teams.Sort((a, b) => a.teamIndex.CompareTo(b.teamIndex));
			return Ok(new { team });
		}

		/// <summary>
		/// The upgrade out of level for a card of this rarity (unit progressions): spare copies
		/// needed (amount), gold (cost) and player xp. Null at max level.
		/// </summary>
		JsonObject ProgressionRow(int level, int rarity)
		{
			JsonObject prog = _players.defs.List("unitProgressions", "rarityProgressions").FirstOrDefault(r => Defs.Int(r, "rarity", 0) == rarity);
			JsonArray levels = Defs.Get(prog, "levels") as JsonArray;
			return levels != null && level >= 1 && level - 1 < levels.Count ? levels[level - 1] as JsonObject : null;
		}

		JsonObject UpgradeCard(JsonObject req, Player p)
		{
			CardInst card = p.data.cards.FirstOrDefault(c => c.cardDefId == Int(req, "cardDefId"));
			JsonObject def = card != null ? _players.CardDef(card.cardDefId) : null;
			JsonObject row = def != null ? ProgressionRow(card.level, (int)Defs.Int(def, "rarity", 0)) : null;
			if (row == null)
				return Fail("card cannot be upgraded");
			int amount = (int)Defs.Int(row, "amount", 0), cost = (int)Defs.Int(row, "cost", 0), xp = (int)Defs.Int(row, "xp", 0);
			if (card.progress < amount || p.data.softCurrency < cost)
				return Fail("not enough cards or gold");
			card.progress -= amount;
			card.level++;
			var quests = _players.Count(p.data, E.StatCardsUpgraded, 1);
			p.data.softCurrency -= cost;
			p.data.xp += (ulong)xp;
			return Ok(new { card, newSoftCurrencyBalance = p.data.softCurrency, newLevel = p.data.level, newXp = p.data.xp, stats = p.data.stats, quests });
		}

		JsonObject SetSettingValue(JsonObject req, Player p)
		{
			var changed = new List<SettingsInst>();
			foreach (JsonObject s in (req["settings"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
			{
				var inst = new SettingsInst { settingId = Int(s, "settingId"), selectedIndex = Int(s, "selectedIndex", 0) };
				p.data.settingInsts.RemoveAll(x => x.settingId == inst.settingId);
				p.data.settingInsts.Add(inst);
				changed.Add(inst);
			}
			return Ok(new { settings = changed });
		}

		JsonObject SaveSettings(JsonObject req, Player p)
		{
			foreach (string key in new[] { "musicEnabled", "soundEnabled", "enableTapFx", "notificationsDisabled", "initialLanguageSelected", "language", "preferLeftSide" })
			{
				if (req[key] != null)
					p.data.settings[key] = req[key].DeepClone();
			}
			return Ok(null);
		}

		JsonObject EquipSkin(JsonObject req, Player p)
		{
			int cardDefId = Int(req, "cardDefId"), skinDefId = Int(req, "skinDefId");
			JsonObject skin = skinDefId == -1 ? null : _players.SkinDef(skinDefId);
			if (!p.data.cards.Any(c => c.cardDefId == cardDefId)
				|| (skinDefId != -1 && (!p.data.skins.Any(s => s.defId == skinDefId) || (skin != null && Defs.Int(skin, "heroCardId", cardDefId) != cardDefId))))
				return Fail("cannot equip that skin");
			CardSkinEquip equip = p.data.skinsEquipped.FirstOrDefault(e => e.cardDefId == cardDefId);
			if (equip == null) p.data.skinsEquipped.Add(equip = new CardSkinEquip { cardDefId = cardDefId });
			equip.skinDefId = skinDefId;
			return Ok(new { equippedSkins = new[] { equip } });
		}
		#endregion

		#region chests
		ChestInst ReadyChest(Player p, long id)
		{
			return p.data.chests.FirstOrDefault(c => c.id == id);
		}

		JsonObject UnlockChest(JsonObject req, Player p)
		{
			ChestInst chest = ReadyChest(p, Long(req, "chestId"));
			int now = _players.Now;
			// One chest unlocks at a time; a chest's timer starts once.
			if (chest == null || chest.openedAfterUnixTime != 0 || p.data.chests.Any(c => c.openedAfterUnixTime > now))
				return Fail("chest cannot start unlocking");
			JsonObject def = _players.ChestDef(chest.chestDefId);
			chest.openedAfterUnixTime = now + (int)Defs.Int(def, "unlockSeconds", 0);
			return Ok(new { chests = p.data.chests });
		}

		/// <summary>
		/// Opens a chest whose timer has run out for free; with purchasedOpen (or a rush) a chest
		/// still locked or unlocking opens for its gem cost. A rush needs a chest not yet unlocked.
		/// </summary>
		JsonObject OpenChest(Player p, long chestId, bool purchasedOpen, bool rush)
		{
			ChestInst chest = ReadyChest(p, chestId);
			if (chest == null)
				return Fail("no such chest");
			int now = _players.Now;
			bool ready = chest.openedAfterUnixTime != 0 && chest.openedAfterUnixTime <= now;
			if (rush && ready)
				return Fail("chest is already unlocked");
			int cost = ready ? 0 : _players.OpenNowGemCost(chest);
			if (!ready && !purchasedOpen)
				return Fail("chest is still locked");
			if (p.data.hardCurrency < cost)
				return Fail("not enough gems");
			p.data.hardCurrency -= cost;
			p.data.chests.Remove(chest);
			RewardData rewards = _players.OpenChestRewards(p.data, chest.chestDefId, chest.tier);
			return Ok(new { chests = p.data.chests, rewardData = rewards, hardCurrencyBalance = cost > 0 ? p.data.hardCurrency : -1 });
		}

		/// <summary>
		/// Opens every chest in the slots, as the game then empties them: a ready one for no gems,
		/// the others for their open-now cost.
		/// </summary>
		JsonObject OpenAllChests(JsonObject req, Player p)
		{
			int now = _players.Now;
			var slots = p.data.chests.Take(Players.MAX_CHEST_SLOTS).ToList();
			int cost = slots.Where(c => c.openedAfterUnixTime == 0 || c.openedAfterUnixTime > now).Sum(c => _players.OpenNowGemCost(c));
			if (slots.Count == 0 || p.data.hardCurrency < cost)
				return Fail("nothing to open or not enough gems");
			p.data.hardCurrency -= cost;
			var data = new List<OpenChestData>();
			foreach (ChestInst chest in slots)
			{
				p.data.chests.Remove(chest);
				data.Add(new OpenChestData { chestDefId = chest.chestDefId, rewardData = _players.OpenChestRewards(p.data, chest.chestDefId, chest.tier) });
			}
			return Ok(new { data, newHardCurrencyBalance = p.data.hardCurrency });
		}

		JsonObject AbandonChest(JsonObject req, Player p)
		{
			if (p.data.chests.Count <= Players.MAX_CHEST_SLOTS)
				return Fail("no extra chests");
			p.data.chests.RemoveRange(Players.MAX_CHEST_SLOTS, p.data.chests.Count - Players.MAX_CHEST_SLOTS);
			return Ok(new { chests = p.data.chests });
		}
		#endregion

		#region matches, quests, crowns
		/// <summary>
		/// The results of the match the player just played, once; notReady until one has ended
		/// since the last check.
		/// </summary>
		JsonObject CheckMatchResults(JsonObject req, Player p)
		{
			JsonObject res = p.lastResult;
			p.lastResult = null;
			return res ?? Base(new JsonObject { ["notReady"] = true }, false);
		}

		/// <summary>
		/// Applies a match the match side reports as it ends: trophies, gold, a chest in a free slot
		/// for a win, win/loss counts, crowns and quest progress. Answers what checkMatchResults tells.
		/// </summary>
		JsonObject ApplyMatchResult(Player p, MatchResult result)
		{
			PlayerClientData d = p.data;
			int highestTier = p.toldHighestTier;
			var arenas = _players.defs.List("arenas", "arenas").OrderBy(a => Defs.Int(a, "tierNumber", 0)).ToList();
			JsonObject arena = arenas.FirstOrDefault(a => Defs.Int(a, "tierNumber", 0) == d.tier);
			long newChestId = -1, gold = 0;
			var quests = new List<PlayerQuestInst>();
			if (result.outcome > 0)
			{
				d.wins++;
				bool training = d.tier == 0;
				if (training) d.trainingBattlesWon++;
				// The first training win gives the tutorial chest; a training win after it (or with no
				// such chest in the defs) moves the player on to the first arena.
				bool tutorialChest = training && d.trainingBattlesWon == 1 && _players.ChestDef(Players.FIRST_CHEST_DEF_ID) != null;
				if (training && !tutorialChest)
					_players.LeaveTraining(d);
				gold = _players.random.Next((int)Defs.Int(arena, "goldWinMin", 0), (int)Defs.Int(arena, "goldWinMax", 0) + 1);
				d.softCurrency += gold;
				d.trophies += TROPHIES_PER_WIN;
				// A win earns the next chest of the cycle (the chests not sold in the store) when a slot is free.
				var cycle = _players.ChestDefs.Where(c => Defs.Int(c, "cost", 0) == 0 && Defs.Int(c, "id", 0) != Players.FIRST_CHEST_DEF_ID && Defs.Int(c, "id", 0) != _players.CrownsChestDefId).ToList();
				if (d.chests.Count < Players.MAX_CHEST_SLOTS && (cycle.Count > 0 || tutorialChest))
				{
					int chestDefId = tutorialChest ? Players.FIRST_CHEST_DEF_ID : (int)Defs.Int(cycle[(d.wins - 1) % cycle.Count], "id", 0);
					var chest = new ChestInst { id = _players.NewChestId(), chestDefId = chestDefId, tier = d.tier };
					d.chests.Add(chest);
					newChestId = chest.id;
				}
				quests.AddRange(_players.Count(d, E.StatWins, 1));
				if (d.tier >= 1) quests.AddRange(_players.Count(d, E.StatArena1PlusWins, 1));
			}
			else if (result.outcome < 0)
			{
				d.losses++;
				d.trophies = Math.Max(0, d.trophies - TROPHIES_PER_LOSS);
				quests.AddRange(_players.Count(d, E.StatLosses, 1));
			}
			else
			{
				d.draws++;
				quests.AddRange(_players.Count(d, E.StatDraws, 1));
			}
			if (!d.dailyCrownsData.collected)
				d.dailyCrownsData.currentCrowns = Math.Min(d.dailyCrownsData.requiredCrowns, d.dailyCrownsData.currentCrowns + result.crowns);
			d.highestTrophies = Math.Max(d.highestTrophies, d.trophies);
			// Out of training, the tier is the highest arena whose trophy floor the player has reached.
			if (d.tier > 0)
			{
				foreach (JsonObject a in arenas)
				{
					if (Defs.Int(a, "tierNumber", 0) > 0 && d.trophies >= Defs.Int(a, "trophyLowerLimit", 0))
						d.tier = (int)Defs.Int(a, "tierNumber", 0);
				}
			}
			d.highestTier = Math.Max(d.highestTier, d.tier);
			_players.Count(d, E.StatTrophies, (int)(d.trophies - (d.stats.FirstOrDefault(s => s.stat == E.StatTrophies)?.value ?? 0)));
			// A new arena is shown first, and the new-tier bundles only after it (the next answer),
			// whichever request moved the tier (this match, or the tutorial chest before it).
			p.toldHighestTier = d.highestTier;
			JsonObject answer = Ok(new
			{
				notReady = false, newChestId, softCurrency = gold, newSoftCurrencyBalance = d.softCurrency,
				newTier = d.tier, newTrophyAmount = d.trophies, newHighestTrophies = d.highestTrophies,
				newWins = d.wins, newLosses = d.losses, newDraws = d.draws, maxGoldReached = false, trainingBattlesWon = d.trainingBattlesWon,
				chests = d.chests, offerData = d.offerData, packageData = d.packageData, dailyCrownsData = d.dailyCrownsData,
				stats = d.stats, quests = quests.Distinct()
			});
			return d.highestTier > highestTier ? answer : Delivered(d, answer);
		}

		/// <summary>An answer that carries the player's offers: their new-tier bundles are now shown.</summary>
		static JsonObject Delivered(PlayerClientData d, JsonObject answer)
		{
			d.offerData.ForEach(o => o.newTierBundle = false);
			return answer;
		}

		/// <summary>A reward entry of the defs (a RewardInst, or one nested as "reward") as the server's RewardInst.</summary>
		static RewardInst ReadReward(JsonNode node)
		{
			JsonNode r = Defs.Get(node, "reward") ?? node;
			return new RewardInst { rewardType = (int)Defs.Int(r, "rewardType", E.RewardNone), defId = (int)Defs.Int(r, "defId", -1), amount = (int)Defs.Int(r, "amount", -1), tier = (int)Defs.Int(r, "tier", -1) };
		}

		JsonObject CollectQuestReward(JsonObject req, Player p)
		{
			long id = Long(req, "questId");
			PlayerQuestInst q = p.data.quests.FirstOrDefault(x => x.id == id);
			var levels = q != null ? _players.QuestLevels(q) : null;
			if (q == null || q.collected || q.level == 0 || levels.Count == 0)
				return Fail("no reward to collect");
			var r = new RewardData();
			_players.Grant(p.data, ReadReward(levels[Math.Min(q.level, levels.Count) - 1]), r);
			q.collected = true;
			r.quests.Add(q);
			return Ok(new { rewardData = r });
		}

		JsonObject CollectDailyCrownsReward(JsonObject req, Player p)
		{
			PlayerDailyCrownData crowns = p.data.dailyCrownsData;
			if (crowns.collected || crowns.currentCrowns < crowns.requiredCrowns)
				return Fail("crown tower not complete");
			// The tower's chest: the one globalGameDefs' dailyCrownsDef names.
			int chestDefId = _players.CrownsChestDefId;
			if (_players.ChestDef(chestDefId) == null)
				return Fail("no chest");
			var r = new RewardData();
			_players.Grant(p.data, new RewardInst { rewardType = E.RewardChest, defId = chestDefId, tier = p.data.tier }, r);
			crowns.collected = true;
			return Ok(new { dailyCrownsData = crowns, rewardData = r });
		}
		#endregion

		#region store and ads
		JsonObject ShopDef(string listKey, int id)
		{
			return _players.defs.Find("shop", listKey, id);
		}

		bool Pay(PlayerClientData d, int currencyType, long cost)
		{
			if (currencyType == E.CurrencySoft) { if (d.softCurrency < cost) return false; d.softCurrency -= cost; }
			else if (currencyType == E.CurrencyHard) { if (d.hardCurrency < cost) return false; d.hardCurrency -= cost; }
			return true;
		}

		JsonObject PurchaseGoldItem(JsonObject req, Player p)
		{
			JsonObject item = ShopDef("goldItems", Int(req, "id"));
			if (item == null || !Pay(p.data, E.CurrencyHard, Defs.Int(item, "starShardCost", 0)))
				return Fail("cannot buy");
			p.data.softCurrency += Defs.Int(item, "amount", 0);
			return Ok(new { newHardCurrencyBalance = p.data.hardCurrency, newSoftCurrencyBalance = p.data.softCurrency });
		}

		JsonObject PurchaseIapChest(JsonObject req, Player p)
		{
			JsonObject item = ShopDef("chests", Int(req, "iapChestDefId"));
			int chestDefId = (int)Defs.Int(item, "chestDefId", -1);
			JsonObject chest = _players.ChestDef(chestDefId);
			if (chest == null || !Pay(p.data, (int)Defs.Int(chest, "currencyType", E.CurrencyHard), Defs.Int(chest, "cost", 0)))
				return Fail("cannot buy");
			return Ok(new { rewardData = _players.OpenChestRewards(p.data, chestDefId, p.data.tier) });
		}

		JsonObject PurchaseDailyItem(JsonObject req, Player p)
		{
			int slot = Int(req, "slotIndex");
			PlayerDailyStoreItem[] items = p.data.dailyStoreData.items;
			JsonArray unlockTiers = Defs.Get(_players.defs.File("shop"), "slotUnlockTiers") as JsonArray;
			if (slot < 0 || slot >= items.Length)
				return Fail("no such item");
			PlayerDailyStoreItem item = items[slot];
			long unlockTier = unlockTiers != null && unlockTiers.Count > 0 ? Defs.AsLong(unlockTiers[Math.Min(slot, unlockTiers.Count - 1)], 0) : 0;
			if (p.data.tier < unlockTier || (item.stockLimited && item.stockRemaining <= 0) || !Pay(p.data, item.currencyType, item.cost))
				return Fail("cannot buy");
			if (item.stockLimited) item.stockRemaining--;
			var r = new RewardData();
			_players.Grant(p.data, item.reward, r);
			return Ok(new { rewardData = r, dailyStoreData = p.data.dailyStoreData });
		}

		JsonObject PurchaseDailySkin(JsonObject req, Player p)
		{
			int slot = Int(req, "slotIndex");
			PlayerSkinsForSale[] skins = p.data.dailyStoreData.skins;
			JsonObject def = slot >= 0 && slot < skins.Length ? _players.SkinDef(skins[slot].skinDefId) : null;
			if (def == null || p.data.skins.Any(s => s.defId == skins[slot].skinDefId)
				|| !Pay(p.data, (int)Defs.Int(def, "costType", E.CurrencyHard), Defs.Int(def, "cost", 0)))
				return Fail("cannot buy");
			var r = new RewardData();
			_players.Grant(p.data, new RewardInst { rewardType = E.RewardSkin, defId = skins[slot].skinDefId, amount = 1 }, r);
			return Ok(new { rewardData = r });
		}

		/// <summary>One watched ad: the day's next reward, the cooldown, one step of the ad chest.</summary>
		JsonObject WatchedAd(JsonObject req, Player p)
		{
			AdData ad = p.data.currentAdData;
			var rewards = _players.AdRewards();
			if (ad.rewardsLeft <= 0 || ad.nextDatetimeUNIX > _players.Now || rewards.Count == 0)
				return Fail("no ad reward available");
			JsonObject reward = rewards[Math.Min(ad.rewardIndex, rewards.Count - 1)];
			int currency = (int)Defs.Int(reward, "currency", E.CurrencySoft);
			var r = new RewardData();
			_players.Grant(p.data, new RewardInst { rewardType = currency == E.CurrencyHard ? E.RewardHard : E.RewardSoft, amount = (int)(Defs.Int(reward, "amount", 0) + Defs.Int(reward, "growthPerTier", 0) * Math.Max(0, p.data.tier)) }, r);
			ad.rewardIndex++;
			ad.rewardsLeft--;
			ad.nextDatetimeUNIX = _players.Now;
			ad.RACAdWatches = Math.Min(ad.RACAdGoal, ad.RACAdWatches + 1);
			return Ok(new { ourEntry = ad, rewardData = r });
		}

		JsonObject CollectAdChest(JsonObject req, Player p)
		{
			AdData ad = p.data.currentAdData;
			var chests = _players.AdChests();
			if (chests.Count == 0 || ad.RACAdGoal == 0 || ad.RACAdWatches != ad.RACAdGoal)
				return Fail("ad chest not ready");
			int chestDefId = (int)Defs.Int(chests[Math.Min(ad.RACIndex, chests.Count - 1)], "chestDefId", -1);
			RewardData r = _players.OpenChestRewards(p.data, chestDefId, p.data.tier);
			ad.RACIndex++;
			ad.RACAdWatches = 0;
			ad.RACAdGoal = _players.AdChestGoal();
			return Ok(new { ourEntry = ad, chestRewardData = r });
		}
		#endregion
	}
}
