using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// How much of one reward a chest gives: with this chance, between min and max, each raised by
    /// perTier for every arena tier of the chest.
    /// </summary>
    [Serializable]
    public class ChestRewardChance
    {
        public float chance;
        public int min;
        public int max;
        public int perTier;

        public int GetMinAmount(int arenaTier)
        {
            return min + perTier * Mathf.Max(0, arenaTier);
        }

        public int GetMaxAmount(int arenaTier)
        {
            return max + perTier * Mathf.Max(0, arenaTier);
        }
    }

    /// <summary>
    /// A kind of chest: its look, how long it takes to unlock, what opening it at once costs and
    /// what it holds. cardRewards is indexed by eRarityType.
    /// </summary>
    [Serializable]
    public partial class ChestDef : TinyDefinition
    {
        public string nameToken;
        public string icon;
        public string spineFile;
        public eRarityType rarity;
        public Color color = Color.white;
        /// <summary>
        /// Price in the store, in currencyType
        /// </summary>
        public int cost;
        public eCurrencyType currencyType = eCurrencyType.HardCurrency;
        public int unlockSeconds;
        /// <summary>
        /// Gems to open the chest at once before its unlock has started
        /// </summary>
        public int openNowGemCost;
        public ChestRewardChance goldRewards = new ChestRewardChance();
        public ChestRewardChance starShardRewards = new ChestRewardChance();
        public ChestRewardChance[] cardRewards = new ChestRewardChance[0];

        /// <summary>
        /// Gems to finish an unlock with this many seconds left: the open-now cost in proportion
        /// to the time left, rounded up, and nothing once the time is over.
        /// </summary>
        public int GemCostForSecondsLeft(double secondsLeft)
        {
            if (secondsLeft <= 0)
            {
                return 0;
            }
            if (unlockSeconds <= 0 || secondsLeft >= unlockSeconds)
            {
                return openNowGemCost;
            }
            return Mathf.Max(1, Mathf.CeilToInt((float)(openNowGemCost * secondsLeft / unlockSeconds)));
        }
    }

    [Serializable]
    [TinyDefFile("chests")]
    public class ChestDataFile
    {
        public ChestDef[] chests;
    }

    /// <summary>
    /// A chest the player holds in a slot. openedAfterUnixTime is 0 until its unlock starts, then
    /// the server time it can be opened.
    /// </summary>
    [Serializable]
    public class ChestInst
    {
        public long id;
        public int chestDefId;
        public int tier;
        public int openedAfterUnixTime;
        public int slotIndex = -1;

        [NonSerialized] private ChestDef _def;

        public ChestDef Def
        {
            get
            {
                if (_def == null || _def.id != chestDefId)
                {
                    _def = TinyDefinition.LookupDefinition<ChestDef>(chestDefId);
                }
                return _def;
            }
        }

        private bool UnlockStarted
        {
            get { return openedAfterUnixTime > 0; }
        }

        /// <summary>
        /// A started chest unlocks until its time, then is unlocked. One that has not started may
        /// start unless another chest of the player is unlocking, which keeps it locked.
        /// </summary>
        public ChestState CurrentState
        {
            get
            {
                if (UnlockStarted)
                {
                    return TinyApiServer.GetSecondsUntil(openedAfterUnixTime) > 0 ? ChestState.Unlocking : ChestState.Unlocked;
                }
                return AnotherChestUnlocking() ? ChestState.Locked : ChestState.CanStart;
            }
        }

        public bool IsLocked
        {
            get { return CurrentState == ChestState.Locked; }
        }

        /// <summary>
        /// Time left until the chest opens: the whole unlock time before it starts.
        /// </summary>
        public TimeSpan CurrentUnlockTimespan
        {
            get
            {
                if (UnlockStarted)
                {
                    return TinyApiServer.GetTimeSpanUntil(openedAfterUnixTime);
                }
                return TimeSpan.FromSeconds(Def != null ? Def.unlockSeconds : 0);
            }
        }

        public int OpenImmediatelyGemCost
        {
            get { return Def != null ? Def.openNowGemCost : 0; }
        }

        public int SpeedUpUnlockingGemCost
        {
            get { return Def != null ? Def.GemCostForSecondsLeft(CurrentUnlockTimespan.TotalSeconds) : 0; }
        }

        private bool AnotherChestUnlocking()
        {
            if (PlayerManager.playerData == null || PlayerManager.playerData.chests == null)
            {
                return false;
            }
            ChestInst[] chests = PlayerManager.playerData.chests;
            for (int i = 0; i < chests.Length; i++)
            {
                ChestInst other = chests[i];
                if (other != this && other.id != id && other.UnlockStarted
                    && TinyApiServer.GetSecondsUntil(other.openedAfterUnixTime) > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
