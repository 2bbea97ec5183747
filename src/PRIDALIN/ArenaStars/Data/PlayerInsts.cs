using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// One of the player's teams: a princess, an engine and the cards equipped with them
    /// </summary>
    [Serializable]
    public class TeamInst
    {
        public int teamIndex;
        public int princessCardDefId;
        public int engineCardDefId;
        public int[] equippedCardsDefIds = new int[0];

        public List<int> EquippedCardsDefIds()
        {
            return new List<int>(equippedCardsDefIds ?? new int[0]);
        }

        /// <summary>
        /// Copies the server's choice of cards into the instance already held
        /// </summary>
        public static void OverwriteInst(TeamInst oldInst, TeamInst newInst)
        {
            oldInst.princessCardDefId = newInst.princessCardDefId;
            oldInst.engineCardDefId = newInst.engineCardDefId;
            oldInst.equippedCardsDefIds = newInst.equippedCardsDefIds;
        }
    }

    /// <summary>
    /// The step the player picked for one gameplay setting (a SettingsDef id)
    /// </summary>
    [Serializable]
    public class SettingsInst
    {
        public int settingId;
        public int selectedIndex;

        public static void OverwriteInst(SettingsInst oldInst, SettingsInst newInst)
        {
            oldInst.selectedIndex = newInst.selectedIndex;
        }
    }

    /// <summary>
    /// A quest the player has: its level is how many reward steps are reached, progress counts
    /// toward the next; rewards come from its QuestDef.
    /// </summary>
    [Serializable]
    public partial class PlayerQuestInst
    {
        public long id;
        public int questDefId;
        public int styleDefId;
        public int level;
        public int progress;
        public bool collected;
        public int endTime;
        public QuestRewardLevel[] rewards = new QuestRewardLevel[0];

        public QuestDef Def
        {
            get { return TinyDefinition.LookupDefinition<QuestDef>(questDefId); }
        }

        public string IconName
        {
            get { return Def != null ? Def.iconName : string.Empty; }
        }

        /// <summary>
        /// Takes the reward steps from the quest's def; without a def the server's are kept.
        /// </summary>
        public void UpdateRewards()
        {
            QuestDef def = Def;
            if (def != null && def.rewards != null && def.rewards.Length > 0)
            {
                rewards = def.rewards;
            }
        }

        public static void OverwriteInst(PlayerQuestInst oldInst, PlayerQuestInst newInst)
        {
            oldInst.questDefId = newInst.questDefId;
            oldInst.styleDefId = newInst.styleDefId;
            oldInst.level = newInst.level;
            oldInst.progress = newInst.progress;
            oldInst.collected = newInst.collected;
            oldInst.endTime = newInst.endTime;
            oldInst.rewards = newInst.rewards;
            oldInst.UpdateRewards();
        }
    }

    /// <summary>
    /// One slot of the daily store: a reward for a price, maybe with limited stock
    /// </summary>
    [Serializable]
    public class PlayerDailyStoreItem
    {
        public RewardInst reward;
        public int cost;
        public eCurrencyType currencyType;
        public bool stockLimited;
        public int stockRemaining;
    }

    [Serializable]
    public class PlayerSkinsForSale
    {
        public int skinDefId;
    }

    /// <summary>
    /// Today's daily store of the player, until expiresAtUnixTimestamp
    /// </summary>
    [Serializable]
    public class PlayerDailyStoreData
    {
        public int expiresAtUnixTimestamp;
        public PlayerDailyStoreItem[] items = new PlayerDailyStoreItem[0];
        public PlayerSkinsForSale[] skins = new PlayerSkinsForSale[0];
    }

    /// <summary>
    /// The player's state of one timed offer (an IAPOfferDef id)
    /// </summary>
    [Serializable]
    public class PlayerOfferData
    {
        public int offerId;
        public int packageTier;
        public int purchasesLeft;
        public int visibleUntilUnixTimestamp;
        public int representUntilUnixTimestamp;
        public bool represent;
        public bool newTierBundle;

        public static void OverwriteInst(PlayerOfferData oldInst, PlayerOfferData newInst)
        {
            oldInst.packageTier = newInst.packageTier;
            oldInst.purchasesLeft = newInst.purchasesLeft;
            oldInst.visibleUntilUnixTimestamp = newInst.visibleUntilUnixTimestamp;
            oldInst.representUntilUnixTimestamp = newInst.representUntilUnixTimestamp;
            oldInst.represent = newInst.represent;
            oldInst.newTierBundle = newInst.newTierBundle;
        }
    }

    /// <summary>
    /// Purchases left of one package (an IAPPackageDef id)
    /// </summary>
    [Serializable]
    public class PlayerPackageData
    {
        public int packageId;
        public int purchasesLeft;

        public static void OverwriteInst(PlayerPackageData oldInst, PlayerPackageData newInst)
        {
            oldInst.purchasesLeft = newInst.purchasesLeft;
        }
    }

    /// <summary>
    /// A store product the player bought, by its identifier
    /// </summary>
    [Serializable]
    public class PlayerPurchaseData
    {
        public string identifier;
    }

    /// <summary>
    /// The daily crowns tower: crowns won today against the goal, until endUnixTimestamp
    /// </summary>
    [Serializable]
    public class PlayerDailyCrownData
    {
        public int currentCrowns;
        public int requiredCrowns;
        public bool collected;
        public int endUnixTimestamp;
    }

    /// <summary>
    /// A news entry the player asked to be notified of, kept on the device
    /// </summary>
    [Serializable]
    public class PersistentNewsNotif
    {
        public int newsDefId;

        public PersistentNewsNotif()
        {
        }

        public PersistentNewsNotif(NewsDef def)
        {
            newsDefId = def.id;
        }

        public NewsDef Def
        {
            get { return TinyDefinition.LookupDefinition<NewsDef>(newsDefId); }
        }

        /// <summary>
        /// Seconds until the news' notification time; 0 when the news is gone
        /// </summary>
        public int SecondsRemaining()
        {
            NewsDef def = Def;
            if (def == null)
            {
                return 0;
            }
            int notifUnix = (int)(def.notifTime.ToDateTime - TinyStringExtensions.EpochTime).TotalSeconds;
            return TinyApiServer.GetSecondsUntil(notifUnix);
        }
    }

    /// <summary>
    /// What a new account is created with
    /// </summary>
    [Serializable]
    public class CreatePlayerData
    {
        public string name;
        public ArenaStarPlayerSettings settings;
        public long tutorialId;
    }

    /// <summary>
    /// The loading tips still to show, kept in the local settings; refilled when the player's
    /// arena tier changes or they run out.
    /// </summary>
    [Serializable]
    public class TipData
    {
        public int currentPlayerTier;
        public Stack<string> currentTips;
    }
}
