using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Data for an emote the player owns
    /// </summary>
    [Serializable]
    public class EmoteInst
    {
        /// <summary>
        /// Reference to the EmoteDef this data relates to
        /// </summary>
        public int defId;
        
        /// <summary>
        /// Emoji slot index. -1 means not assigned to an equipped slot. Deck slots are 0,1,2. Favorites slots are 3,4,5
        /// </summary>
        public int slot;

        private EmoteDef _def;

        public EmoteInst()
        {

        }

        /// <summary>
        /// Fetch the def associated with this data
        /// </summary>
        public EmoteDef Def
        {
            get
            {
                if (_def == null)
                {
                    // The def is looked up once and cached; defId is not expected to change after
                    // that, since a later change would leave the cached def stale.
                    _def = TinyDefinition.LookupDefinition<EmoteDef>(defId);
                }

                return _def;
            }
        }

        /// <summary>
        /// Only the slot is copied across, so the existing instance keeps its identity and cached
        /// def while taking the server's slot assignment.
        /// </summary>
        public static void OverwriteInst(EmoteInst oldInst, EmoteInst newInst)
        {
            oldInst.slot = newInst.slot;
        }
    }

    /// <summary>
    /// Data about a skin the player owns
    /// </summary>
    [Serializable]
    public class SkinInst
    {
        /// <summary>
        /// Reference to the def of this skin
        /// </summary>
        public int defId;

        public SkinInst()
        {

        }

        /// <summary>
        /// Skins carry nothing beyond their key, so there is nothing to copy when a newer instance
        /// for the same skin arrives.
        /// </summary>
        public static void OverwriteInst(SkinInst oldInst, SkinInst newInst)
        {

        }
    }

    /// <summary>
    /// What skin,if any, we have equipped for a card
    /// </summary>
    [Serializable]
    public class CardSkinEquip
    {
        /// <summary>
        /// Ref to the card def this equip data is for
        /// </summary>
        public int cardDefId;

        /// <summary>
        /// Ref to the skin we have equipped for this card. -1 means equipping the default
        /// </summary>
        public int skinDefId;

        public CardSkinEquip()
        {

        }

        /// <summary>
        /// Copies only the equipped skin; the card id is the key and is already equal on both
        /// sides.
        /// </summary>
        public static void OverwriteInst(CardSkinEquip oldInst, CardSkinEquip newInst)
        {
            oldInst.skinDefId = newInst.skinDefId;
        }
    }

    /// <summary>
    /// data about a card the players owns
    /// </summary>
    [Serializable]
    public class CardInst
    {
        /// <summary>
        /// What card this is data for
        /// </summary>
        public int cardDefId;

        /// <summary>
        /// The level this card is
        /// </summary>
        public int level;

        /// <summary>
        /// The amount of extra cards we have for upgrading
        /// </summary>
        public int progress;

        private CardDef _cardDef;

        public CardInst()
        {

        }

        /// <summary>
        /// A newly granted card starts at level 1 with no spare copies toward the next upgrade.
        /// </summary>
        public CardInst(int defId)
        {
            this.cardDefId = defId;
            this.level = 1;
            this.progress = 0;
        }

        /// <summary>
        /// Convenienvce for getting the Def
        /// </summary>
        public CardDef CardDef
        {
            get
            {
                if (_cardDef == null)
                {
                    // Cached after the first lookup, so cardDefId must be set before CardDef is
                    // first read and should not change afterwards.
                    _cardDef = TinyDefinition.LookupDefinition<CardDef>(cardDefId);
                }

                return _cardDef;
            }
        }

        public bool MaxLevel(out int finalCountIfUpgraded)
        {
            bool isMax = false;
            // The progression row for the current level and rarity gives the copy count needed to
            // upgrade; isMax reports that no further level exists.
            var thisLevelData = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level, CardDef.rarity, out isMax);

            int origAmt = this.progress;
            // Copies left over after paying the upgrade cost. For example, with 12 spare copies
            // and a cost of 10 this gives 2; it can be negative when the player cannot afford the
            // upgrade yet. At max level it is 0.
            finalCountIfUpgraded = isMax ? 0 : progress - thisLevelData.amount;

            return isMax;
        }

        public bool NextLevelIsMax()
        {
            bool isMax = false;
            // Looks one level ahead, so the UI can tell whether the next upgrade is the last.
            var nextLevelData = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(level + 1, CardDef.rarity, out isMax);

            return isMax;
        }

        /// <summary>
        /// Only level and progress are copied, so references to the old instance held elsewhere see
        /// the server's values without being replaced.
        /// </summary>
        public static void OverwriteInst(CardInst oldInst, CardInst newInst)
        {
            oldInst.level = newInst.level;
            oldInst.progress = newInst.progress;
        }

        // Convenience property to grab the skin Def id we have equipped for this card (if none, returns -1)
        public int EquippedSkinId
        {
            get
            {
                int skinDefId = -1;

                // A card with no equip record falls back to -1, the same value used for the
                // default skin.
                CardSkinEquip equipData = PlayerManager.skinsEquipped.GetInst(cardDefId);
                if (equipData != null)
                {
                    skinDefId = equipData.skinDefId;
                }

                return skinDefId;
            }
        }
    }


    /// <summary>
    /// Data about a player stat
    /// </summary>
    [Serializable]
    public class PlayerStat
    {
        /// <summary>
        /// Which stat this is for
        /// </summary>
        public ePlayerStatType stat;
        
        /// <summary>
        /// The value of the stat
        /// </summary>
        public int value;

        /// <summary>
        /// False for stats we've already seen
        /// </summary>
        public bool changed;

        public PlayerStat()
        {

        }
    }

    [Serializable]
    public class NextScheduledQuest
    {
        /// <summary>
        /// UNIX stamp for counting down to the start of the quest
        /// </summary>
        public int startTimeUnix;

        /// <summary>
        /// Name of the quest to start
        /// </summary>
        public string nameToken;

        public NextScheduledQuest()
        {

        }
    }
  

    /// <summary>
    /// All data about a player that is available on the client
    /// </summary>
    [Serializable]
    public class PlayerClientData
    {
        /// <summary>
        /// The unique id of this player
        /// </summary>
        public uint id;

        /// <summary>
        /// The authorization token useful when sending data to server to make sure
        /// that a hacker can't impersonate a player
        /// </summary>
        public string authToken;

        /// <summary>
        /// Encoded string of write key that client uses for encryption
        /// </summary>
        public string clientWriteKeyEncoded;

        /// <summary>
        /// Encoded string of write key that server uses for encryption
        /// </summary>
        public string serverWriteKeyEncoded;

        /// <summary>
        /// A useful code that is used by other players to find our player
        /// </summary>
        public string playerCode;

        /// <summary>
        /// If the player has a linked platform
        /// </summary>
        public bool connectedWithPlatform;

        /// <summary>
        /// The name of this player
        /// </summary>
        public string name;

        /// <summary>
        /// Any settings the player has decided to save
        /// </summary>
        public ArenaStarPlayerSettings settings;

        /// <summary>
        /// The current team reference. 0-3
        /// </summary>
        public int teamId;

        /// <summary>
        /// The current arena id that the player is competing in to gain trophies
        /// </summary>
        public int tier;

        /// <summary>
        /// Useful for seeing if you've unlocked a new arena/card when you moved up a tier 
        /// </summary>
        public int highestTier;

        /// <summary>
        /// The current trophy count
        /// </summary>
        public long trophies;

        /// <summary>
        /// The highest trophies we've ever had
        /// </summary>
        public long highestTrophies;

        /// <summary>
        /// Used to drop off in the tutorial
        /// </summary>
        public int trainingBattlesWon;

        /// <summary>
        /// The step in our tutorial chest unlock sequence we're at. 0 is start/no progress, 4 is complete.
        /// </summary>
        public int firstTutorialChestStep;

        /// <summary>
        /// The player level from xp
        /// </summary>
        public uint level;

        /// <summary>
        /// The player's experience points
        /// </summary>
        public ulong xp;

        /// <summary>
        /// The number of battles won
        /// </summary>
        public int wins;

        /// <summary>
        /// The number of battles lost
        /// </summary>
        public int losses;

        /// <summary>
        /// The number of battles that have ended in a draw
        /// </summary>
        public int draws;

        /// <summary>
        /// The players selected profile icon
        /// </summary>
        public int profileIconId;

        /// <summary>
        /// The icons this player owns
        /// </summary>
        public int[] ownedProfileIconIds;

        /// <summary>
        /// How much gold, used for upgrading cards and buying from the store
        /// </summary>
        public long softCurrency;

        /// <summary>
        /// How many gems the player has
        /// </summary>
        public long hardCurrency;

        /// <summary>
        /// How many emotes the player has
        /// </summary>
        public EmoteInst[] emotes;

        /// <summary>
        /// The skins the player owns
        /// </summary>
        public SkinInst[] skins;

        /// <summary>
        /// Skins this player has equipped for each card
        /// </summary>
        public CardSkinEquip[] skinsEquipped;

        /// <summary>
        /// How many card the player has
        /// </summary>
        public CardInst[] cards;

        /// <summary>
        /// How many teams the player has
        /// </summary>
        public TeamInst[] teams;

        /// <summary>
        /// Chests that the player currently owns
        /// </summary>
        public ChestInst[] chests;

        /// <summary>
        /// Settings that the player may have changed
        /// </summary>
        public SettingsInst[] settingInsts;

        /// <summary>
        /// Store purchases the player has made that affect their long term data
        /// </summary>
        public PlayerPurchaseData[] purchases;

        /// <summary>
        /// Player data about timers for store items they buy as individual offers
        /// </summary>
        public PlayerOfferData[] offerData;

        /// <summary>
        /// Player data about timers for store items they buy as packages
        /// </summary>
        public PlayerPackageData[] packageData;

        /// <summary>
        /// Player's timers and refresh data about the rotating daily store items
        /// </summary>
        public PlayerDailyStoreData dailyStoreData;

        /// <summary>
        /// Info about the last ad the player watched (ad end timestamp)
        /// </summary>
        public AdData currentAdData;

        /// <summary>
        /// Data about the player's daily crowns tower.
        /// </summary>
        public PlayerDailyCrownData dailyCrownsData;

        /// <summary>
        /// Player's quest data
        /// </summary>
        public PlayerQuestInst[] quests;

        /// <summary>
        /// Player's statistics data. Contains things like wins, losses, trophies, etc
        /// </summary>
        public PlayerStat[] stats;

        /// <summary>
        /// The next quest the player should start, including a name and start time (if specific
        /// </summary>
        public NextScheduledQuest nextQuest;

        /// <summary>
        /// True if we need to clear all local data and re-fetch it. Used if server had to vacuum a sqlite data table
        /// to free up memory
        /// </summary>
        public bool resetLocalData;

        /// <summary>
        /// Triggered when trophies have been updated
        /// </summary>
        public event Action TrophiesChanged;

        /// <summary>
        /// Triggered when soft currency has been updated
        /// </summary>
        public event Action SoftCurrencyChanged;

        /// <summary>
        /// Triggered when hard currency has been updated
        /// </summary>
        public event Action HardCurrencyChanged;

        public void TrophiesUpdated()
        {
            // Check for null first, since raising an event with no subscribers would throw.
            if (TrophiesChanged != null)
                TrophiesChanged();
        }

        public void SoftCurrencyUpdated()
        {
            if (SoftCurrencyChanged != null)
                SoftCurrencyChanged();
        }

        public void HardCurrencyUpdated()
        {
            if (HardCurrencyChanged != null)
                HardCurrencyChanged();
        }
    }

    public static class PlayerDataMediator
    {
        //raw messages from servers
        static Action<string> responseSetCurrentTeam;
        static Action<string> matchCompleteResponse;
        static Action<string> temporaryRewardUpdateResponse;
        static Action<string> openChestResponse;

        #region teaminst
        /// <summary>
        /// Server call to update choice of current team
        /// </summary>
        public static void SetCurrentTeam(int currentTeamIndex)
        {
            SetCurrentTeamRequest req = new SetCurrentTeamRequest();
            req.teamIndex = currentTeamIndex;

            TinyApiServer.SendRequest("player/setCurrentTeam", req, new Action<string>((string jsonData) =>
            {
                // The response is only checked for success; local state is left unchanged here.
                BaseServerResponse responseData = JsonUtility.FromJson<BaseServerResponse>(jsonData);
                if (responseData.success)
                {
                }
            }));
        }

        /// <summary>
        /// Server call to update a team instance
        /// </summary>
        public static void UpdateTeamInstRequest(TeamInst team)
        {
            SaveTeamRequestData requestData = new SaveTeamRequestData();
            requestData.teamIndex = team.teamIndex;
            requestData.princessCardDefId = team.princessCardDefId;
            requestData.engineCardDefId = team.engineCardDefId;
            // The team's card list is sent as a plain array because JsonUtility serialises arrays
            // rather than arbitrary enumerables.
            requestData.equippedCardsDefIds = team.EquippedCardsDefIds().ToArray();

            TinyApiServer.SendRequest("player/saveTeam", requestData, SaveTeamResponse);
        }

        /// <summary>
        /// Server to call to respond to a team being updated
        /// </summary>
        /// <param name="responseJSON"></param>
        public static void SaveTeamResponse(string responseJSON)
        {
            SaveTeamInstanceResponse responseData = JsonUtility.FromJson<SaveTeamInstanceResponse>(responseJSON);

            if (responseData.success)
            {
                // Local team state changes only after the server confirms, so a failed save leaves
                // the client's previous team in place.
                PlayerManager.CreateUpdateTeamInstance(responseData.team);
            }
        }

        /// <summary>
        /// Server response to a team instance being deleted
        /// </summary>
        public static void DeleteTeamInstResponse(string response)
        {
            BaseServerResponse responseData = JsonUtility.FromJson<BaseServerResponse>(response);
            if (responseData.success)
            {
            }
        }
        #endregion

        /// <summary>
        /// Server call to upgrade a card
        /// </summary>
        /// <param name="card"></param>
        public static void UpgradeCard(CardInst card, Action<UpgradeCardResponse> completeCallback)
        {
            UpgradeCardRequest req = new UpgradeCardRequest();
            req.cardDefId = card.cardDefId;

            TinyApiServer.SendRequest("player/upgradeCard", req, new Action<string>((responseJSON) =>
            {
                UpgradeCardResponse responseData = JsonUtility.FromJson<UpgradeCardResponse>(responseJSON);

                if (responseData.success)
                {
                    // Level and xp are applied before the card, because the server response
                    // reflects the upgrade as a whole.
                    PlayerManager.SetPlayerLevelAndXpFromServer(responseData.newLevel, responseData.newXp);
                    // Overwrite is true so an already owned card takes the server's new level and
                    // progress in place instead of being ignored as a duplicate.
                    PlayerManager.cards.AddInst(responseData.card, true);
                    PlayerManager.SetSoftCurrencyFromServer(responseData.newSoftCurrencyBalance);

                    // Sync stats
                    PlayerManager.SyncStats(responseData.stats);

                    // The callback fires only on success; on failure the caller is not notified.
                    completeCallback.SafeInvoke(responseData);
                }
            }));
        }

        public static void CheckMatchResults(Action<MatchResultsResponse> onComplete)
        {
            AuthenticatedServerRequest req = new AuthenticatedServerRequest();

            TinyApiServer.SendRequest("player/checkMatchResults", req, new Action<string>((string response) =>
            {
                MatchResultsResponse responseData = JsonUtility.FromJson<MatchResultsResponse>(response);
                if (responseData.success)
                {
                    // Both tiers are captured before any server values are applied, so the
                    // comparison below can detect a promotion caused by this match.
                    int existingArenaTier = PlayerManager.ArenaTier;
                    int prevHighestTier = PlayerManager.HighestArenaTier;

                    ArenaStars.ChestsUpdated(responseData.chests);

                    //Set player values
                    PlayerManager.SetSoftCurrencyFromServer(responseData.newSoftCurrencyBalance);
                    PlayerManager.SetArenaTierFromServer(responseData.newTier);
                    PlayerManager.SetTrophiesFromServer(responseData.newTrophyAmount, responseData.newHighestTrophies);

                    // Update quests we've completed
                    PlayerManager.UpdateQuests(responseData.quests);
                    PlayerManager.playerData.dailyCrownsData = responseData.dailyCrownsData;
                    PlayerManager.SyncStats(responseData.stats);

                    PlayerManager.playerData.wins = responseData.newWins;
                    PlayerManager.playerData.losses = responseData.newLosses;
                    PlayerManager.playerData.draws = responseData.newDraws;
                    PlayerManager.playerData.trainingBattlesWon = responseData.trainingBattlesWon;

                    // Add new offer and package instance data
                    for (int i = 0; i < responseData.offerData.Length; i++)
                    {
                        PlayerManager.offerData.AddInst(responseData.offerData[i], true);
                    }

                    for (int i = 0; i < responseData.packageData.Length; i++)
                    {
                        PlayerManager.packageData.AddInst(responseData.packageData[i], true);
                    }

                    // Did this match put the player into a new arena that's not yet the max arena?
                    bool newArenaMaxLimitReached = false;
                    // Uses the tier just applied from the server; the out flag reports whether
                    // this is the last arena.
                    ArenaDefinition newArenaDef = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier, out newArenaMaxLimitReached);
                    // Only a rise in highest tier that is not the final arena triggers the unlock
                    // display, so dropping and re-climbing to a tier already reached does not
                    // repeat it.
                    if (prevHighestTier < PlayerManager.HighestArenaTier && !newArenaMaxLimitReached)
                    {
                        bool limitReached;
                        // The labels show the previous arena filled to its upper limit, so the
                        // unlock moment starts from the arena that was just completed.
                        var prevArenaDef = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier - 1, out limitReached);

                        //Set the panel labels in case BountyDrop moment
                        ScreenOverlay.instance.ArenaTierLabel_UILabel.text = prevArenaDef.TierName;
                        ScreenOverlay.instance.ArenaLabel_UILabel.text = prevArenaDef.Name;

                        ScreenOverlay.instance.ArenaBarFill_UISprite.fillAmount = 1;
                        ScreenOverlay.instance.trophyCurVal_UILabel.text = newArenaDef.trophyUpperLimit.ToString();
                        // The flag is saved to the device immediately, so the unlock screen still
                        // shows if the app closes before it is displayed.
                        PlayerManager.persistentDeviceData.showUnlockedTier = true;
                        PlayerManager.persistentDeviceData.Save();

                        ScreenMain.instance.UpdateStoreSection();
                        ScreenMain.instance.RefreshStoreButton();
                    }
                }

                // This runs on both success and failure, unlike most calls here, so the caller
                // always gets the response, including notReady.
                onComplete.SafeInvoke(responseData);                
            }));
        }
        #region chests

        /// <summary>
        /// Call to abandon the extra chests we have
        /// </summary>
        public static void AbandonExtraChests()
        {
            // Only one chest request may be in flight at a time; while another action is pending,
            // the call is silently dropped. The chest screen is expected to reset the action to
            // None on completion or failure.
            if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None)
            {
                InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.Abandon;
                AuthenticatedServerRequest req = new AuthenticatedServerRequest();
                
                TinyApiServer.SendRequest("player/abandonChest", req, new Action<string>((string response) =>
                {
                    ChestResponse responseData = JsonUtility.FromJson<ChestResponse>(response);

                    if (responseData.success)
                    {
                        ArenaStars.ChestsUpdated(responseData.chests);
                        InnerScreenHome.instance.ChestActionComplete();
                    }
                    else
                    {
                        InnerScreenHome.instance.ChestActionFailed();
                    }
                }));
            }
        }

        /// <summary>
        /// Call open a given chest
        /// </summary>
        public static void OpenChest(ChestInst inst, bool purchasedOpen = false, Action onServerResponse = null)
        {
            if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None)
            {
                InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.Open;
                ChestOpenRequest req = new ChestOpenRequest();
                req.chestId = inst.id;
                req.purchasedOpen = purchasedOpen;

                TinyApiServer.SendRequest("player/openChest", req, new Action<string>((string response) =>
                {
                    ChestRewardResponse responseData = JsonUtility.FromJson<ChestRewardResponse>(response);
                    // This fires before the success check, so callers hear back even when the open
                    // fails.
                    onServerResponse.SafeInvoke();

                    if (responseData.success)
                    {
                        ArenaStars.ChestsUpdated(responseData.chests);
                        
                        // Fire event to open chest
                        var openChestData = new OpenChestData(responseData.rewardData, inst.chestDefId);
                        ArenaStars.OnRewardReceived(new OpenChestData[] { openChestData }, eMainSelectionType.Home);
                        // A balance of -1 means the server did not change gems, so the local value
                        // is kept.
                        if (responseData.hardCurrencyBalance != -1)
                            PlayerManager.SetHardCurrencyFromServer(responseData.hardCurrencyBalance);

                        InnerScreenHome.instance.ChestActionComplete();
                    }
                    else
                    {
                        // On failure the chest list is refreshed with null, leaving the handling
                        // of that to ChestsUpdated.
                        ArenaStars.ChestsUpdated(null);
                        InnerScreenHome.instance.ChestActionFailed();
                    }
                }));
            }
        }

        /// <summary>
        /// Call to rush open a chest
        /// </summary>
        public static void RushChest(ChestInst inst)
        {
            if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None)
            {
                InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.Rush;
                ChestRequest req = new ChestRequest();
                req.chestId = inst.id;

                TinyApiServer.SendRequest("player/rushChest", req, new Action<string>((string response) =>
                {
                    ChestRewardResponse responseData = JsonUtility.FromJson<ChestRewardResponse>(response);

                    if (responseData.success)
                    {
                        ArenaStars.ChestsUpdated(responseData.chests);
                        if (responseData.hardCurrencyBalance != -1)
                            PlayerManager.SetHardCurrencyFromServer(responseData.hardCurrencyBalance);
                        // Here the chest action completes before the reward event fires, the
                        // reverse of OpenChest.
                        InnerScreenHome.instance.ChestActionComplete();

                        // Fire event to open chest
                        var openChestData = new OpenChestData(responseData.rewardData, inst.chestDefId);
                        ArenaStars.OnRewardReceived(new OpenChestData[] { openChestData }, eMainSelectionType.Home);
                    }
                    else
                    {
                        InnerScreenHome.instance.ChestActionFailed();
                    }
                }));
            }
        }

        /// <summary>
        /// Call to unlock a given chest.
        /// </summary>
        public static void UnlockChest(ChestInst inst, Action onServerResponse = null)
        {
            if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None)
            {
                InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.Unlock;
                ChestRequest req = new ChestRequest();
                req.chestId = inst.id;

                TinyApiServer.SendRequest("player/unlockChest", req, new Action<string>((string response) =>
                {
                    ChestResponse responseData = JsonUtility.FromJson<ChestResponse>(response);
                    if (responseData.success)
                    {
                        ArenaStars.ChestsUpdated(responseData.chests);
                        InnerScreenHome.instance.ChestActionComplete();
                    }
                    else
                    {
                        InnerScreenHome.instance.ChestActionFailed();
                    }
                    // This runs after the success or failure handling, so the caller's callback
                    // sees the updated chest state.
                    onServerResponse.SafeInvoke();
                }));
            }
        }
        #endregion

        /// <summary>
        /// Claim any available rewards from the daily crowns tower.
        /// </summary>
        public static void CollectDailyCrownsReward(Action<CollectDailyCrownsRewardResponse> callback)
        {
            CollectDailyCrownsRewardRequest req = new CollectDailyCrownsRewardRequest();

            TinyApiServer.SendRequest("player/collectDailyCrownsReward", req, new Action<string>((jsonResponse) =>
            {
                CollectDailyCrownsRewardResponse serverResponse = JsonUtility.FromJson<CollectDailyCrownsRewardResponse>(jsonResponse);
                // The response is passed on whether or not it succeeded, and no local state is
                // applied here; the caller must apply dailyCrownsData and rewards.
                callback.SafeInvoke(serverResponse);
            }));
        }

        /// <summary>
        /// Claim a quest reward
        /// </summary>
        public static void CollectQuestReward(long questId, Action<CollectQuestRewardResponse> callback)
        {
            CollectQuestRewardRequest req = new CollectQuestRewardRequest();
            req.questId = questId;

			TinyApiServer.SendRequest("player/collectQuestReward", req, new Action<string>((jsonResponse) =>
            {
                CollectQuestRewardResponse serverResponse = JsonUtility.FromJson<CollectQuestRewardResponse>(jsonResponse);
				// The response is passed on unfiltered, so the caller must check success and apply
				// rewards.
				callback.SafeInvoke(serverResponse);
            }));
        }

        #region skins
        /// <summary>
        /// Call to ask server to equip a skin for a given card
        /// </summary>
        public static void EquipSkin(int cardDefId, int skinId, Action callback)
        {
            EquipSkinRequest req = new EquipSkinRequest();
            req.cardDefId = cardDefId;
            req.skinDefId = skinId;

            TinyApiServer.SendRequest("player/equipSkin", req, new Action<string>((jsonResponse) =>
            {
                EquipSkinResponse serverResponse = JsonUtility.FromJson<EquipSkinResponse>(jsonResponse);
                if (serverResponse.success)
                {
                    // Update our state
                    for (int i = 0; i < serverResponse.equippedSkins.Length; i++)
                    {
                        PlayerManager.UpdateCardSkinEquipInstance(serverResponse.equippedSkins[i]);
                    }

                    callback.SafeInvoke();
                }
            }));
        }
        #endregion

        /// <summary>
        /// Call to update settings flag
        /// </summary>
        public static void SetSettingValue(List<SettingsInst> settings)
        {
            SetSettingValueRequest req = new SetSettingValueRequest();
            req.settings = settings.ToArray();

            TinyApiServer.SendRequest("player/setSettingValue", req, new Action<string>((jsonResponse) =>
            {
                SetSettingValueResponse serverResponse = JsonUtility.FromJson<SetSettingValueResponse>(jsonResponse);
                if (serverResponse.success)
                {
                    //Update PlayerManager
                    for (int i = 0; i < serverResponse.settings.Length; i++)
                        PlayerManager.UpdateSettingInst(serverResponse.settings[i]);
                }
            }));
        }

        /// <summary>
        /// Instantly open all chests player has
        /// </summary>
        public static void OpenAllChests(Action<OpenAllChestsResponse> callback)
        {
            OpenAllChestsRequest req = new OpenAllChestsRequest();

            TinyApiServer.SendRequest("player/openAllChests", req, new Action<string>((jsonResponse) =>
            {
                OpenAllChestsResponse serverResponse = JsonUtility.FromJson<OpenAllChestsResponse>(jsonResponse);
                if (serverResponse.success)
                {
                    // Only successful responses reach the callback; the new gem balance is not
                    // applied here.
                    callback.SafeInvoke(serverResponse);
                }
            }));
        }
    }

    #region requests and responses

    [Serializable]
    public class SetCurrentTeamRequest : AuthenticatedServerRequest
    {
        public int teamIndex;
    }

    [Serializable]
    public class SaveTeamInstanceResponse : BaseServerResponse
    {
        public TeamInst team;
    }
    
    [Serializable]
    public class MatchCompleteRequest : AuthenticatedServerRequest
    {
        public int winnerId;
        public int loserId;
    }

    [Serializable]
    public class TemporaryRewardUpdateRequest : AuthenticatedServerRequest
    {
        public int trophies;
        public RewardInst[] rewards;
    }

    [Serializable]
    public class RewardResponse : BaseServerResponse
    {
        public RewardData reward;
    }

    [Serializable]
    public class ChestRequest : AuthenticatedServerRequest
    {
        public long chestId;
    }

    [Serializable]
    public class ChestOpenRequest : ChestRequest
    {
        public bool purchasedOpen;
    }

    [Serializable]
    public class ChestResponse : BaseServerResponse
    {
        public ChestInst[] chests;
    }

    [Serializable]
    public class ChestRewardResponse : BaseServerResponse
    {
        public ChestInst[] chests;
        public RewardData rewardData;
        public long hardCurrencyBalance;
    }

    [Serializable]
    public class MatchResultsResponse : BaseServerResponse
    {
        public bool notReady;

        public long newChestId;
        public long softCurrency;
        public long newSoftCurrencyBalance;

        //Trophy/tier properties
        public int newTier;
        public long newTrophyAmount;
        public long newHighestTrophies;

        //Stat data
        public int newWins;
        public int newLosses;
        public int newDraws;

        public bool maxGoldReached;

        //Tutorial tracking
        public int trainingBattlesWon;

        public ChestInst[] chests;
        public PlayerOfferData[] offerData;
        public PlayerPackageData[] packageData;

        // Daily crown data
        public PlayerDailyCrownData dailyCrownsData;

        // Stat data
        public PlayerStat[] stats;

        // Updated quest instances
        public PlayerQuestInst[] quests;        
    }

    [Serializable]
    public class SaveTeamRequestData : AuthenticatedServerRequest
    {
        public int teamIndex;
        public int princessCardDefId;
        public int engineCardDefId;
        public int[] equippedCardsDefIds;
    }

    [Serializable]
    public class CollectDailyCrownsRewardRequest : AuthenticatedServerRequest
    {
        
    }

    [Serializable]
    public class CollectDailyCrownsRewardResponse : BaseServerResponse
    {
        public PlayerDailyCrownData dailyCrownsData;
        public RewardData rewardData;
    }

    [Serializable]
    public class UpgradeCardRequest : AuthenticatedServerRequest
    {
        public int cardDefId;
    }

    [Serializable]
    public class UpgradeCardResponse : BaseServerResponse
    {
        public CardInst card;
        public long newSoftCurrencyBalance;

        public uint newLevel;
        public ulong newXp;

        // Stat data
        public PlayerStat[] stats;
    }

    [Serializable]
    public class TrackTabClickRequest : AuthenticatedServerRequest
    {
        /// <summary>
        /// Holds the integer value of an eMainSelectionType.
        /// </summary>
        public int tabId;    // eMainSelectionType

        public TrackTabClickRequest(int tabId)
        {
            this.tabId = tabId;
        }
    }

    [Serializable]
    public class CollectQuestRewardRequest : AuthenticatedServerRequest
    {
        public long questId;
    }

    [Serializable]
    public class CollectQuestRewardResponse : BaseServerResponse
    {
        public RewardData rewardData;
    }

    [Serializable]
    public class EquipSkinRequest : AuthenticatedServerRequest
    {
        public int cardDefId;
        public int skinDefId;
    }

    [Serializable]
    public class EquipSkinResponse : BaseServerResponse
    {
        public CardSkinEquip[] equippedSkins;
    }

    [Serializable]
    public class SetSettingValueRequest : AuthenticatedServerRequest
    {
        public SettingsInst[] settings;
    }

    [Serializable]
    public class SetSettingValueResponse : BaseServerResponse
    {
        public SettingsInst[] settings;
    }

    [Serializable]
    public class OpenAllChestsRequest : AuthenticatedServerRequest
    {
    }

    [Serializable]
    public class OpenAllChestsResponse : BaseServerResponse
    {
        public OpenChestData[] data;
        public long newHardCurrencyBalance;
    }

    #endregion
}
