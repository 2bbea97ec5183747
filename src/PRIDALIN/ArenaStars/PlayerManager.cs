/*
 * Holds the local player's state in static fields and is the single point where server updates are
 * merged into it. Initialize must run first. It stores the PlayerClientData, builds keyed
 * InstWrapper collections and dictionaries from its arrays, syncs stats, numbers chest slots and
 * loads per-device data. Later server replies flow in through the Set…FromServer methods,
 * ProcessRewardData, UpdateQuests, SetChests and UpdatePurchaseData. Getters read the same
 * playerData object, so most of them assume Initialize has already run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace PRIDALIN.ArenaStars
{
    public static class PlayerManager
    {
        #region Constants
        /// <summary>
        /// Bounds the chest slot indices that SetChests assigns (0 to 3), and is the limit used by
        /// AreChestSlotsFull and TooManyChests.
        /// </summary>
        public const int MAX_CHEST_SLOTS = 4;
        public const string DEFAULT_SKIN_NAME = "Standard";
        #endregion

        #region Static Data
        /// <summary>
        /// Shared with every getter below. Most of them read it without a null check.
        /// </summary>
        public static PlayerClientData playerData;
        #endregion

        #region Static Instance Stuff

        public static InstWrapper<int, CardInst> cards;
        public static InstWrapper<int, TeamInst> teams;
        public static InstWrapper<int, PlayerOfferData> offerData;
        public static InstWrapper<int, PlayerPackageData> packageData;
        public static InstWrapper<int, SkinInst> skins;
        public static InstWrapper<int, CardSkinEquip> skinsEquipped;
        public static InstWrapper<int, EmoteInst> emotes;
        public static InstWrapper<int, SettingsInst> settings;
        /// <summary>
        /// Quests keyed by id. FilterAndGetQuests replaces this dictionary, so do not keep
        /// references to an old one.
        /// </summary>
        private static Dictionary<long, PlayerQuestInst> _quests;
        /// <summary>
        /// Purchases keyed by identifier. It is rebuilt by SetPurchaseData and upserted by
        /// UpdatePurchaseData.
        /// </summary>
        private static Dictionary<string, PlayerPurchaseData> _purchaseDataByIdentifier;
        /// <summary>
        /// Keeps one entry per stat type. The first occurrence wins when the server sends
        /// duplicates.
        /// </summary>
        public static Dictionary<ePlayerStatType, PlayerStat> currentStats;
        /// <summary>
        /// Both arrays are decoded from base64 strings in PlayerClientData during Initialize.
        /// </summary>
        public static byte[] clientWriteKey;
        public static byte[] serverWriteKey;
        /// <summary>
        /// Per-device state loaded from a local file. It tracks newly acquired items and
        /// notification category switches.
        /// </summary>
        public static DevicePersistentData persistentDeviceData;

        #endregion

        #region Initialization
        /// <summary>
        /// The order matters. Local files are deleted before the device file is loaded, collections
        /// are built before stats and the UI use them, and the UI refresh runs last.
        /// </summary>
        public static void Initialize (PlayerClientData playerData)
        {
            PlayerManager.playerData = playerData;
            // Deleting the device file here makes the load below fall back to a fresh
            // DevicePersistentData.
            if (playerData.resetLocalData)
            {
                ResetLocalFiles();
            }
            clientWriteKey = Convert.FromBase64String(playerData.clientWriteKeyEncoded);
            serverWriteKey = Convert.FromBase64String(playerData.serverWriteKeyEncoded);
            // Each wrapper is keyed by the selector given here, for example cards by cardDefId.
            // The matching OverwriteInst callback is passed along with it.
            cards = new InstWrapper<int, CardInst>(playerData.cards, (c) => c.cardDefId, CardInst.OverwriteInst);
            teams = new InstWrapper<int, TeamInst>(playerData.teams, (t) => t.teamIndex, TeamInst.OverwriteInst);
            offerData = new InstWrapper<int, PlayerOfferData>(playerData.offerData, (t) => t.offerId, PlayerOfferData.OverwriteInst);
            packageData = new InstWrapper<int, PlayerPackageData>(playerData.packageData, (t) => t.packageId, PlayerPackageData.OverwriteInst);
            skins = new InstWrapper<int, SkinInst>(playerData.skins, (t) => t.defId, SkinInst.OverwriteInst);
            emotes = new InstWrapper<int, EmoteInst>(playerData.emotes, (t) => t.defId, EmoteInst.OverwriteInst);
            skinsEquipped = new InstWrapper<int, CardSkinEquip>(playerData.skinsEquipped, (t) => t.cardDefId, CardSkinEquip.OverwriteInst);
            settings = new InstWrapper<int, SettingsInst>(playerData.settingInsts, (t) => t.settingId, SettingsInst.OverwriteInst);
            // Rewards are computed for each quest as it is stored. A duplicate quest id in
            // playerData.quests makes Dictionary.Add throw.
            _quests = new Dictionary<long, PlayerQuestInst>();
            for (int i = 0; i < playerData.quests.Length; i++)
            {
                PlayerQuestInst inst = playerData.quests[i];
                inst.UpdateRewards();
                _quests.Add(inst.id, inst);
            }
            SyncStats(playerData.stats);
            SetPurchaseData(playerData.purchases);
            // On load, each chest's slot is simply its position in the array. SetChests keeps
            // these slots for chests it already knows.
            for (int i = 0; i < playerData.chests.Length; i++)
            {
                playerData.chests[i].slotIndex = i;
            }
            var path = ArenaStars.GetDevicePersistentDataPath();
            // A missing or unreadable file gives null, which is replaced by a default instance so
            // later notification calls have an object to use.
            persistentDeviceData = TinyUtils.LoadDataFile<DevicePersistentData>(path, false);
            if (persistentDeviceData == null)
            {
                persistentDeviceData = new DevicePersistentData();
            }
            ScreenOverlay.instance.RefreshPlayerDataUI();
        }

        /// <summary>
        /// Deletes the local settings file and then reloads settings, so the game falls back to
        /// what LoadLocalSettings produces without a file. It also deletes the device data file.
        /// </summary>
        private static void ResetLocalFiles()
        {
            var localPath = ArenaStars.GetLocalSettingsFilePath();
            TinyUtils.DeleteDataFile(localPath);
            ArenaStars.instance.LoadLocalSettings();

            var devicePersistentPath = ArenaStars.GetDevicePersistentDataPath();
            TinyUtils.DeleteDataFile(devicePersistentPath);
        }

        /// <summary>
        /// An id with no TinyLocalNotifDef counts as enabled. Otherwise the answer comes from the
        /// device setting for its category.
        /// </summary>
        public static bool IsNotifEnabled(int id)
        {
            var def = TinyDefinition.LookupDefinition<TinyLocalNotifDef>(id);
            if (def == null)
            {
                return true;
            }
            return IsNotifCategoryEnabled(def.category);
        }

        public static bool IsNotifCategoryEnabled(eTinyLocalNotifCategoryType cat)
        {
            return persistentDeviceData.IsNotifGroupEnabled(cat);
        }

        public static void SetNotifCategoryDisabled(bool disabled, eTinyLocalNotifCategoryType cat)
        {
            persistentDeviceData.SetNotifGroupDisabled(disabled, cat);
        }

        /// <summary>
        /// Prunes _quests in place and returns a copy of what remains. A quest is dropped once
        /// collected, or once it is past endTime while still at level 0. Expired quests with a
        /// higher level are kept.
        /// </summary>
        public static List<PlayerQuestInst> FilterAndGetQuests()
        {
            int currentTimeStamp = TinyApiServer.CurrentUnixTime;
            Dictionary<long, PlayerQuestInst> validQuests = new Dictionary<long, PlayerQuestInst>();
            foreach(var quest in _quests.Values)
            {
                // For example, with the current time at 1000, a quest with endTime 900 and level 0
                // is removed, while the same quest at level 1 stays.
                if(quest.collected || (quest.endTime < currentTimeStamp && quest.level == 0))
                {
                    continue;
                }
                quest.UpdateRewards();
                validQuests.Add(quest.id, quest);
            }

            // The pruned set becomes the stored set, so GetNumQuests reflects the most recent
            // filter.
            _quests = validQuests;

            return new List<PlayerQuestInst>(_quests.Values);
        }

        /// <summary>
        /// Counts the stored quests, including any that have expired since the last
        /// FilterAndGetQuests call.
        /// </summary>
        public static int GetNumQuests()
        {
            return _quests.Count;
        }

        /// <summary>
        /// Null or empty input changes nothing. Known ids keep their stored object and take the new
        /// data through OverwriteInst. Unknown ids are added after their rewards are computed.
        /// </summary>
        public static void UpdateQuests(PlayerQuestInst[] updatedQuestInsts)
        {
            if (updatedQuestInsts == null || updatedQuestInsts.Length == 0)
            {
                return;
            }
            for (int i = 0; i < updatedQuestInsts.Length; ++i)
            {
                var quest = updatedQuestInsts[i];
                if (_quests.ContainsKey(quest.id))
                {
                    PlayerQuestInst.OverwriteInst(_quests[quest.id], quest);
                }
                else
                {
                    quest.UpdateRewards();
                    _quests.Add(quest.id, quest);
                }
            }
        }

        #endregion

        #region Settings
        /// <summary>
        /// These accessors pass fixed setting ids. The float ones convert the stored index through
        /// the SettingsDef. PreferLeftSide treats any nonzero index as true, including the -1
        /// returned when neither a stored setting nor a def exists.
        /// </summary>
        public static float HoldToForceMoveTime()
        {
            return GetSettingRealValue(4);
        }

        public static bool PreferLeftSide()
        {
            return GetSettingVisualValue(0) != 0;
        }

        public static float ButtonScale()
        {
            return GetSettingRealValue(3);
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Returns DEFAULT_SKIN_NAME when there is no equip record, when the record holds -1, or
        /// when the SkinDef is missing.
        /// </summary>
        public static string GetEquippedSkinNameForHeroCardDefId(int heroCardDefId)
        {
            CardSkinEquip equipped = skinsEquipped.GetInst(heroCardDefId);
            if (equipped != null && equipped.skinDefId != -1)
            {
                SkinDef def = TinyDefinition.LookupDefinition<SkinDef>(equipped.skinDefId);
                if (def != null)
                {
                    return def.SkinName;
                }
            }
            return DEFAULT_SKIN_NAME;
        }
        #endregion

        #region Properties
        public static bool IsConnectedWithPlatformAccount
        {
            get { return playerData.connectedWithPlatform; }
            set { playerData.connectedWithPlatform = value; }
        }
        /// <summary>
        /// PlayerId and PlayerCode return 0 or an empty string before Initialize. The other
        /// properties read playerData directly.
        /// </summary>
        public static uint PlayerId
        {
            get { return playerData != null ? playerData.id : 0; }
        }

        public static string PlayerCode
        {
            get { return playerData != null ? playerData.playerCode : string.Empty; }
        }

        public static string Name
        {
            get { return playerData.name; }
        }

        // Local C# trophy data getters/setters
        public static int ArenaTier
        {
            get { return playerData.tier; }
        }

        /// <summary>
        /// Tier 0 is treated as the training arena.
        /// </summary>
        public static bool InTrainingArena
        {
            get { return playerData.tier == 0; }
        }

        public static int HighestArenaTier
        {
            get { return playerData.highestTier; }
        }

        public static long Trophies
        {
            get { return playerData.trophies; }
        }

        /// <summary>
        /// The match total is a float, so the division below is floating point. For example, 3
        /// wins, 1 loss and 0 draws give 0.75. With no matches the ratio is 0 rather than a
        /// division by zero.
        /// </summary>
        public static float WinRatio
        {
            get
            {
                float match = (playerData.wins + playerData.losses + playerData.draws);
                if (match == 0)
                {
                    return 0;
                }
                else
                {
                    return Mathf.Max(0, playerData.wins / match);
                }
            }
        }

        /// <summary>
        /// Formats as a percentage with one decimal, then removes ".0". With a period as the
        /// decimal separator, 0.5 becomes "50.0 %" and then "50 %", while 0.755 keeps its decimal
        /// as "75.5 %".
        /// </summary>
        public static string WinRatioString
        {
            get
            {
                var winRateStr = string.Format("{0:P1}", WinRatio);
                return winRateStr.Replace(".0", string.Empty);
            }
        }

        //Local C# player level/xp data getters/setters
        public static void SetPlayerLevelAndXpFromServer(uint level, ulong xp)
        {
            playerData.level = level;
            playerData.xp = xp;
        }

        public static uint PlayerLevel
        {
            get { return playerData.level; }
        }

        public static ulong XP
        {
            get { return playerData.xp; }
        }

        public static int ProfileIconId
        {
            get { return playerData.profileIconId; }
        }

        /// <summary>
        /// highestTier never decreases. For example, a stored highest of 5 and a new tier of 3
        /// leave highestTier at 5.
        /// </summary>
        public static void SetArenaTierFromServer(int tier)
        {
            playerData.tier = tier;
            playerData.highestTier = Mathf.Max(playerData.highestTier, tier);
        }

        /// <summary>
        /// Both trophy values are replaced before TrophiesUpdated is called, so its listeners see a
        /// consistent pair.
        /// </summary>
        public static void SetTrophiesFromServer(long amount, long highestAmount)
        {
            playerData.trophies = amount;
            playerData.highestTrophies = highestAmount;
            playerData.TrophiesUpdated();
        }

        public static void SetPlayerProfileIdFromServer(int id)
        {
            playerData.profileIconId = id;
        }

        public static PlayerProfileIconDef PlayerProfileDef
        {
            get
            {
                PlayerProfileIconDef profileDef = TinyDefinition.LookupDefinition<PlayerProfileIconDef>(ProfileIconId);
                return profileDef;
            }
        }

        /// <summary>
        /// When the profile icon id has no definition, a fixed fallback sprite name is returned.
        /// </summary>
        public static string PlayerProfileIcon
        {
            get
            {
                PlayerProfileIconDef profileDef = PlayerProfileDef;
                return (profileDef != null) ? profileDef.SpriteName : "Icon_21";
            }
        }

        public static long SoftCurrency
        {
            get { return playerData.softCurrency; }
        }

        /// <summary>
        /// Adds a signed delta, so a negative amount spends. Affordability is checked separately by
        /// CanAffordSoftCurrencyCost.
        /// </summary>
        public static void ModifySoftCurrency(long amount)
        {
            playerData.softCurrency += amount;
            playerData.SoftCurrencyUpdated();
        }

        public static void SetSoftCurrencyFromServer(long amount)
        {
            playerData.softCurrency = amount;
            playerData.SoftCurrencyUpdated();
        }

        public static long HardCurrency
        {
            get { return playerData.hardCurrency; }
        }

        public static bool CanAffordHardCurrencyCost(long amount)
        {
            return playerData.hardCurrency >= amount;
        }

        public static bool CanAffordSoftCurrencyCost(long amount)
        {
            return playerData.softCurrency >= amount;
        }

        public static void ModifyHardCurrency(long amount)
        {
            playerData.hardCurrency += amount;
            playerData.HardCurrencyUpdated();
        }

        public static void SetHardCurrencyFromServer(long amount)
        {
            playerData.hardCurrency = amount;
            playerData.HardCurrencyUpdated();
        }

        /// <summary>
        /// Both balances are set before either update notification fires, so a listener never sees
        /// one balance changed and the other not.
        /// </summary>
        public static void SetSoftAndHardCurrencyFromServer(long softAmount, long hardAmount)
        {
            playerData.softCurrency = softAmount;
            playerData.hardCurrency = hardAmount;
            playerData.SoftCurrencyUpdated();
            playerData.HardCurrencyUpdated();
        }

        /// <summary>
        /// Resolves the active team from playerData.teamId. CurrentPrincessCardInst and
        /// CurrentPrincessCardDef build on this, so all three assume that team exists.
        /// </summary>
        public static TeamInst CurrentTeam
        {
            get { return teams.GetInst(playerData.teamId); }
        }

        public static CardInst CurrentPrincessCardInst
        {
            get { return cards.GetInst(CurrentTeam.princessCardDefId); }
        }

        public static CardDef CurrentPrincessCardDef
        {
            get { return CurrentPrincessCardInst.CardDef; }
        }

        /// <summary>
        /// Returns 0 when the team's princess card is not owned or its CardDef.typeDefId has no
        /// PrincessDef. Otherwise the value is read at the owned card's level.
        /// </summary>
        public static float GetCurrentPrincessAttribVal(Attrib attrib)
        {
            float val = 0;
            CardInst instance = CurrentPrincessCardInst;
            if (instance != null)
            {
                PrincessDef def = TinyDefinition.LookupDefinition<PrincessDef>(instance.CardDef.typeDefId);
                if (def != null)
                {
                    val = def.GetAttribVal(attrib, instance.level);
                }
            }
            return val;
        }

        public static float GetCurrentPrincessMaxAttribVal(Attrib attrib)
        {
            float val = 0;
            CardInst instance = CurrentPrincessCardInst;
            if (instance != null)
            {
                PrincessDef def = TinyDefinition.LookupDefinition<PrincessDef>(instance.CardDef.typeDefId);
                if (def != null)
                {
                    val = def.GetMaxAttribVal(attrib);
                }
            }
            return val;
        }

        /// <summary>
        /// Same lookup as above, but for any PrincessDef id and level, without going through the
        /// current team.
        /// </summary>
        public static float GetPrincessAttribVal(Attrib attrib, int defId, int level)
        {
            var val = 0f;
            var def = TinyDefinition.LookupDefinition<PrincessDef>(defId);
            if (def != null)
            {
                val = def.GetAttribVal(attrib, level);
            }
            return val;
        }

        public static float GetPrincessMaxAttribVal(Attrib attrib, int defId)
        {
            var val = 0f;
            var def = TinyDefinition.LookupDefinition<PrincessDef>(defId);
            if (def != null)
            {
                val = def.GetMaxAttribVal(attrib);
            }
            return val;
        }

        /// <summary>
        /// Generic form for any UnitDef subtype. It returns 0 when no definition of type T has that
        /// id.
        /// </summary>
        public static float GetAttribVal<T>(Attrib attrib, int defId, int level) where T : UnitDef
        {
            float val = 0;
            T def = TinyDefinition.LookupDefinition<T>(defId);
            if (def != null)
            {
                val = def.GetAttribVal(attrib, level);
            }
            return val;
        }

        public static float GetMaxAttribVal<T>(Attrib attrib, int defId, int level) where T : UnitDef
        {
            float val = 0;
            T def = TinyDefinition.LookupDefinition<T>(defId);
            if (def != null)
            {
                val = def.GetMaxAttribVal(attrib);
            }
            return val;
        }

        /// <summary>
        /// The Update…Instance methods below add or replace an entry in their wrapper, keyed as set
        /// up in Initialize.
        /// </summary>
        public static void UpdateCardInstance(CardInst cardInst)
        {
            cards.AddInst(cardInst, true);
        }

        public static void UpdateEmoteInstance(EmoteInst emote)
        {
            emotes.AddInst(emote, true);
        }

        public static void UpdateSkinInstance(SkinInst skinInst)
        {
            skins.AddInst(skinInst, true);
        }

        public static void UpdateCardSkinEquipInstance(CardSkinEquip cardEquipSkinInst)
        {
            skinsEquipped.AddInst(cardEquipSkinInst, true);
        }

        /// <summary>
        /// Copies the wrapper back into playerData.settingInsts because GetSettingVisualValue reads
        /// that array, not the wrapper.
        /// </summary>
        public static void UpdateSettingInst(SettingsInst setting)
        {
            settings.AddInst(setting, true);
            playerData.settingInsts = settings.GetList().ToArray();
        }

        public static void CreateUpdateTeamInstance(TeamInst team)
        {
            teams.AddInst(team, true);
        }

        /// <summary>
        /// Removes by teamIndex, the same key teams was built with.
        /// </summary>
        public static void DeleteTeam(TeamInst team)
        {
            teams.RemoveByKey(team.teamIndex);
        }

        /// <summary>
        /// Applies each server reward result in order. An entry with valid false ends processing,
        /// so later entries in the array are not applied.
        /// </summary>
        public static void ProcessRewardData(RewardData[] rewardData)
        {
            if (rewardData.IsNullOrEmpty())
            {
                return;
            }
            for (int i = 0; i < rewardData.Length; ++i)
            {
                RewardData data = rewardData[i];
                if (!data.valid)
                {
                    //data is not valid
                    return;
                }
                // The server balances replace the local ones outright, discarding any local
                // ModifySoftCurrency or ModifyHardCurrency changes made in between.
                SetSoftAndHardCurrencyFromServer(data.serverSoftCurrencyBalance, data.serverHardCurrencyBalance);
                for (int j = 0; j < data.updatedCards.Length; ++j)
                {
                    CardInst card = data.updatedCards[j];
                    // The ownership check must come before UpdateCardInstance. Once the card is
                    // stored it is no longer seen as new, and AddNewCard would not run. Skins and
                    // emotes below follow the same order.
                    if (cards.GetInst(card.cardDefId) == null)
                    {
                        persistentDeviceData.AddNewCard(card.cardDefId);
                    }
                    UpdateCardInstance(card);
                }
                for (int j = 0; j < data.skins.Length; ++j)
                {
                    SkinInst skin = data.skins[j];
                    if (skins.GetInst(skin.defId) == null)
                    {
                        persistentDeviceData.AddNewSkin(skin.defId);
                    }
                    UpdateSkinInstance(skin);
                }
                for (int j = 0; j < data.emotes.Length; ++j)
                {
                    EmoteInst emote = data.emotes[j];
                    if (emotes.GetInst(emote.defId) == null)
                    {
                        persistentDeviceData.AddNewEmote(emote.defId);
                    }
                    UpdateEmoteInstance(emote);
                }
                UpdateQuests(data.quests);
            }
        }

        /// <summary>
        /// Linear search by chest id. It returns null when the id is not present.
        /// </summary>
        public static ChestInst GetChest(long id)
        {
            for (int i = 0; i < playerData.chests.Length; ++i)
            {
                ChestInst chest = playerData.chests[i];
                if (chest.id == id)
                {
                    return chest;
                }
            }
            return null;
        }

        /// <summary>
        /// Works in two passes, then replaces playerData.chests. Chests already known by id keep
        /// their slot. Any remaining chest at -1 takes the lowest free slot. For example, with A in
        /// slot 0 and B in slot 2, the input [B, C, D] with C and D at -1 gives B 2, C 0 and D 1.
        /// </summary>
        public static void SetChests(ChestInst[] newChests)
        {
            List<int> availableSlots = Enumerable.Range(0, MAX_CHEST_SLOTS).ToList();
            for (int j = 0; j < newChests.Length; ++j)
            {
                ChestInst newChest = newChests[j];
                //if we already had data on this item, we may not want to get a new slot
                ChestInst storedChest = GetChest(newChest.id);

                // GetChest searches the old playerData.chests, which is why the array is only
                // replaced at the end.
                if (storedChest != null)
                {
                    newChest.slotIndex = storedChest.slotIndex;
                    availableSlots.Remove(newChest.slotIndex);
                }
            }
            // When there are more new chests than free slots, the extra ones keep slotIndex -1.
            for (int j = 0; j < newChests.Length; ++j)
            {
                ChestInst newChest = newChests[j];
                if (newChest.slotIndex == -1 && availableSlots.Count > 0)
                {
                    newChest.slotIndex = availableSlots[0];
                    availableSlots.RemoveAt(0);
                }
            }

            // Replaces the stored array with the caller's array itself, and these are the chest
            // objects whose slotIndex was set above.
            playerData.chests = newChests;
        }

        public static ChestInst GetChestBySlotIndex(int slot)
        {
            for (int i = 0; i < playerData.chests.Length; ++i)
            {
                ChestInst chest = playerData.chests[i];
                if (chest.slotIndex == slot)
                {
                    return chest;
                }
            }
            return null;
        }

        /// <summary>
        /// True if at least one chest is currently in the Unlocking state.
        /// </summary>
        public static bool ChestsUnlocking()
        {
            for (int i = 0; i < playerData.chests.Length; ++i)
            {
                if (playerData.chests[i].CurrentState == ChestState.Unlocking)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Full at four or more chests, counted by array length rather than by assigned slots.
        /// </summary>
        public static bool AreChestSlotsFull()
        {
            return playerData.chests.Length >= MAX_CHEST_SLOTS;
        }

        /// <summary>
        /// When there are more than four chests, it reports the entry at array index 4, the fifth
        /// one, as the extra chest.
        /// </summary>
        public static bool TooManyChests(out ChestInst extra)
        {
            extra = null;
            if (playerData.chests.Length > MAX_CHEST_SLOTS)
            {
                extra = playerData.chests[MAX_CHEST_SLOTS];
                return extra != null;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds currentStats from scratch, so a null input leaves it empty, not stale. It then
        /// reports progress for every enabled achievement whose goal stat is present.
        /// </summary>
        public static void SyncStats(PlayerStat[] statsIn)
        {
            currentStats = new Dictionary<ePlayerStatType, PlayerStat>();
            if (statsIn == null)
            {
                return;
            }
            for (int i = 0; i < statsIn.Length; ++i)
            {
                PlayerStat stat = statsIn[i];
                // A duplicate stat type is ignored after the first one.
                if (!currentStats.ContainsKey(stat.stat))
                {
                    currentStats.Add(stat.stat, stat);
                }
            }

            //achieves
            var achieves = TinyDefinition.GetDefs<AchievementDef>();
            // Achievements whose goal stat the player has not recorded are skipped and submit no
            // progress.
            if (achieves != null)
            {
                for (int i = 0; i < achieves.Count; ++i)
                {
                    PlayerStat stat = null;
                    if (achieves[i].enabled && currentStats.TryGetValue(achieves[i].goalType, out stat))
                    {
                        // Progress is clamped to the range 0 to 1. For example, a stat of 30
                        // against a goal of 40 submits 0.75.
                        float perc = Mathf.Clamp01((float)stat.value / achieves[i].goalAmount);
                        TinyPlatform.SubmitAchProgress(achieves[i], perc);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the stat is missing or SyncStats has not run yet.
        /// </summary>
        public static PlayerStat GetPlayerStat(ePlayerStatType statType)
        {
            PlayerStat stat = null;
            if (currentStats != null)
            {
                currentStats.TryGetValue(statType, out stat);
            }
            return stat;
        }

        /// <summary>
        /// Bounties are shown once the Arena1PlusWins stat reaches the configured
        /// requiredArea1Wins. A missing stat means false.
        /// </summary>
        public static bool CanShowBountys()
        {
            PlayerStat playerWonAreaOne = GetPlayerStat(ePlayerStatType.Arena1PlusWins);
            bool canShow = playerWonAreaOne != null && playerWonAreaOne.value >= DefManager.globalGameDefs.dailyCrownsDef.requiredArea1Wins;
            return canShow;
        }

        /// <summary>
        /// Returns the defId of the emote equipped in that slot. If no emote is in that slot, the
        /// slot index itself is returned.
        /// </summary>
        public static int EmoteDefIdAtSlotIndex(int index)
        {
            for (int i = 0; i < playerData.emotes.Length; ++i)
            {
                if (playerData.emotes[i].slot == index)
                {
                    return playerData.emotes[i].defId;
                }
            }
            return index;
        }

        /// <summary>
        /// The lookup falls through three levels: the player's stored selectedIndex, then the
        /// SettingsDef defaultIndex, then -1. Before Initialize only the def and -1 levels apply.
        /// </summary>
        public static int GetSettingVisualValue(int settingId)
        {
            if (playerData != null)
            {
                for (int i = 0; i < playerData.settingInsts.Length; ++i)
                {
                    if (playerData.settingInsts[i].settingId == settingId)
                    {
                        return playerData.settingInsts[i].selectedIndex;
                    }
                }
            }

            var settingDef = DefManager.globalGameDefs.GetSettingsDef(settingId);

            if (settingDef != null)
            {
                return settingDef.defaultIndex;
            }
            return -1;
        }

        /// <summary>
        /// Converts the visible index to a real value through the SettingsDef, so a SettingsDef
        /// must exist for the id.
        /// </summary>
        public static float GetSettingRealValue(int settingId)
        {
            SettingsDef def = DefManager.globalGameDefs.GetSettingsDef(settingId);
            return def.VisibleValueToReal(GetSettingVisualValue(settingId));
        }
        #endregion

        #region Purchases

        /// <summary>
        /// A null array gives an empty dictionary. A duplicate identifier makes Dictionary.Add
        /// throw.
        /// </summary>
        static void SetPurchaseData(PlayerPurchaseData[] purchases)
        {
            _purchaseDataByIdentifier = new Dictionary<string, PlayerPurchaseData>();
            if (purchases != null)
            {
                for (int i = 0; i < purchases.Length; ++i)
                {
                    PlayerPurchaseData purchase = purchases[i];
                    _purchaseDataByIdentifier.Add(purchase.identifier, purchase);
                }
            }
        }

        public static PlayerPurchaseData GetPurchaseDataForIdentifier(string identifier)
        {
            if (_purchaseDataByIdentifier.ContainsKey(identifier))
            {
                return _purchaseDataByIdentifier[identifier];
            }
            return null;
        }

        /// <summary>
        /// Acts as an upsert. Each update replaces any stored entry with the same identifier, and
        /// the last one wins when the input has duplicates.
        /// </summary>
        public static void UpdatePurchaseData(PlayerPurchaseData[] purchaseData)
        {
            for (int i = 0; i < purchaseData.Length; ++i)
            {
                PlayerPurchaseData update = purchaseData[i];
                if (_purchaseDataByIdentifier.ContainsKey(update.identifier))
                {
                    _purchaseDataByIdentifier.Remove(update.identifier);
                }
                _purchaseDataByIdentifier.Add(update.identifier, update);
            }
        }

        #endregion
    }
}
