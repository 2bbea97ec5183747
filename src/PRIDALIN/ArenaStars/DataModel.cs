/*
 * Defines the serializable reward records exchanged with the server and checks configured reward
 * arrays against the loaded definitions. ValidateRewardInsts never throws for a bad entry. It
 * appends one error message per problem to the caller's list and moves on, so one call can report
 * every fault in an array. RewardData groups granted rewards, chest rewards, currency balances and
 * updated card, skin, emote and quest instances into a single result.
 */
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// A single reward entry. How defId is read depends on rewardType: it is a ChestDef or CardDef
    /// id for chests and cards, and a rarity value for RandomCardOfRarity.
    /// </summary>
    [System.Serializable]
    public class RewardInst
    {
        public eRewardType rewardType;
        public int defId;
        public int amount;
        public int tier;
        /// <summary>
        /// The defaults are sentinels, so a reward that is never filled in fails validation twice:
        /// once because amount -1 is not above 0, and once because None falls to the unhandled-type
        /// branch.
        /// </summary>
        public RewardInst()
        {
            this.rewardType = eRewardType.None;
            this.defId = -1;
            this.amount = -1;
            this.tier = -1;
        }

        /// <summary>
        /// Appends error messages to messages instead of stopping at the first problem. The prefix
        /// names the reward's owner in every message.
        /// </summary>
        public static void ValidateRewardInsts(string prefix, RewardInst[] rewards, List<TinyDataMessage> messages)
        {
            // A null or empty array gives exactly one message and skips all per-entry checks.
            if (rewards.IsNullOrEmpty())
            {
                messages.Add(new TinyDataErrorMessage(prefix + " has an invalid rewards array, its null/empty!"));
                return;
            }
            else
            {
                for (int j = 0; j < rewards.Length; ++j)
                {
                    RewardInst reward = rewards[j];
                    // The amount check runs before and apart from the type switch, so one entry
                    // can add both an amount error and a type-specific error.
                    if (reward.amount <= 0)
                    {
                        messages.Add(new TinyDataErrorMessage(prefix + " has an invalid amount of " + reward.amount + " for rewardType " + reward.rewardType + ", requires amount > 0"));
                    }
                    switch (reward.rewardType)
                    {
                        case eRewardType.HardCurrency:
                        case eRewardType.SoftCurrency: break;
                        case eRewardType.Chest:
                            {
                                // A missing ChestDef does not skip the tier check below, so a
                                // chest reward can report both problems.
                                ChestDef chestDef = TinyDefinition.LookupDefinition<ChestDef>(reward.defId);
                                if (chestDef == null)
                                {
                                    messages.Add(new TinyDataErrorMessage(prefix + " has an invalid defId of " + reward.defId + " for rewardType " + reward.rewardType + ", that ChestDef wasnt found"));
                                }
                                // A tier of -1 means the chest is not tied to an arena. Any other
                                // value must resolve to an ArenaDefinition.
                                if (reward.tier != -1)
                                {
                                    bool isArena1 = false;
                                    ArenaDefinition arenaDef = DefManager.arenaDefs.GetArenaForTierNumber(reward.tier, out isArena1);
                                    if (arenaDef == null)
                                    {
                                        messages.Add(new TinyDataErrorMessage(prefix + " has an invalid tier of " + reward.tier + " for rewardType " + reward.rewardType + ", that ArenaDefinition wasnt found for that tier"));
                                    }
                                }
                            }
                            break;
                        case eRewardType.Card:
                            {
                                // A card reward must resolve to a CardDef that is enabled. The
                                // disabled check is only reached when the lookup succeeds.
                                CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(reward.defId);
                                if (cardDef == null)
                                {
                                    messages.Add(new TinyDataErrorMessage(prefix + " has an invalid defId of " + reward.defId + " for rewardType " + reward.rewardType + ", that CardDef wasnt found"));
                                }
                                else if (!cardDef.enabled)
                                {
                                    messages.Add(new TinyDataErrorMessage(prefix + " has an invalid defId of " + reward.defId + " for rewardType " + reward.rewardType + ", that CardDef is disabled"));
                                }
                            }
                            break;
                        case eRewardType.RandomCardOfRarity:
                            {

                                // defId holds the rarity here and is accepted only in the range 0
                                // to 4. For example, 4 passes and 5 or -1 adds an error.
                                int rarityVal = reward.defId;
                                if (rarityVal <= -1 || rarityVal >= 5)
                                    messages.Add(new TinyDataErrorMessage(prefix + " has an invalid rarity of " + rarityVal + " for rewardType " + reward.rewardType + ", must be a valid eRarity enum value"));

                            }
                            break;
                        // Catches None and any type not listed above, so new reward types must be
                        // added to this switch to pass validation.
                        default:
                            messages.Add(new TinyDataErrorMessage(prefix + " has an unhandled rewardType of " + reward.rewardType));
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs a chest definition id with the rewards that opening it produced.
    /// </summary>
    [System.Serializable]
    public class ChestRewardData
    {
        public int defId;
        public RewardData rewardData;

    }

    /// <summary>
    /// One server reward result. PlayerManager.ProcessRewardData applies it only when valid is
    /// true.
    /// </summary>
    [System.Serializable]
    public class RewardData
    {
        public bool valid;
        public RewardInst[] rewards;
        public ChestRewardData[] chestRewards;
        /// <summary>
        /// ProcessRewardData applies the two server balances directly as the player's new soft and
        /// hard currency totals.
        /// </summary>
        public long serverSoftCurrencyBalance;
        public long serverHardCurrencyBalance;
        public long updatedSoftCurrencyBalance;
        public long updatedHardCurrencyBalance;
        public CardInst[] updatedCards;
        public SkinInst[] skins;
        public EmoteInst[] emotes;
        public PlayerQuestInst[] quests;

    }
}
