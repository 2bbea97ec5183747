using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// A chest sold in the store for its ChestDef's cost
    /// </summary>
    [Serializable]
    public class IAPChestDef : TinyDefinition
    {
        public int chestDefId;
        public int sortOrder;
        public bool showCanContainCardsFromAnywhere;
    }

    /// <summary>
    /// Gold sold for star shards
    /// </summary>
    [Serializable]
    public partial class IAPGoldItemDef : TinyDefinition
    {
        public string nameToken;
        public string iconName;
        public int amount;
        public int starShardCost;
        public int sortOrder;
    }

    /// <summary>
    /// Star shards sold for money under a store product identifier
    /// </summary>
    [Serializable]
    public class IAPStarShardItemDef : TinyDefinition
    {
        public string identifier;
        public string iconName;
        public int amount;
    }

    [Serializable]
    public class IAPPackageSpendTier
    {
        public int[] packageIds = new int[0];
    }

    /// <summary>
    /// A timed offer; the player's spend tier picks which packages it shows.
    /// </summary>
    [Serializable]
    public class IAPOfferDef : TinyDefinition
    {
        public string titleToken;
        public string bgName;
        public int availableForMinutes;
        public int representHours;
        public int purchaseLimit;
        public IAPPackageSpendTier[] packageSpendTiers = new IAPPackageSpendTier[0];
    }

    [Serializable]
    public class IAPPackageDef : TinyDefinition
    {
        public string identifier;
        public int purchaseLimit;
        public int savingPercent;
        public RewardInst[] rewards = new RewardInst[0];
    }

    /// <summary>
    /// The chest earned after a number of watched ads
    /// </summary>
    [Serializable]
    public class RewardedAdChestDef
    {
        public int chestDefId;
    }

    /// <summary>
    /// One step of the watched-ads reward strip: currency, growing with the player's arena tier
    /// </summary>
    [Serializable]
    public class AdRewardContent
    {
        public eCurrencyType currency;
        public int amount;
        public int growthPerTier;
    }

    [Serializable]
    public class RewardedAdsConfig
    {
        public AdRewardContent[] adRewards = new AdRewardContent[0];

        /// <summary>
        /// What a step pays the player now: its amount plus its growth for each arena tier.
        /// </summary>
        public int GetGrowthValue(AdRewardContent content)
        {
            int tier = PlayerManager.playerData != null ? Mathf.Max(0, PlayerManager.ArenaTier) : 0;
            return content.amount + content.growthPerTier * tier;
        }
    }

    [Serializable]
    [TinyDefFile("shop")]
    public class ShopDefsFile
    {
        public IAPChestDef[] chests = new IAPChestDef[0];
        public IAPGoldItemDef[] goldItems = new IAPGoldItemDef[0];
        public List<IAPStarShardItemDef> starShardItems = new List<IAPStarShardItemDef>();
        public IAPOfferDef[] offers = new IAPOfferDef[0];
        public IAPPackageDef[] packages = new IAPPackageDef[0];
        /// <summary>
        /// The arena tier that opens each daily-store slot
        /// </summary>
        public int[] slotUnlockTiers = new int[0];
        public RewardedAdChestDef[] chestSequenceAds = new RewardedAdChestDef[0];
        public RewardedAdsConfig rewardedAdsConfig = new RewardedAdsConfig();
    }
}
