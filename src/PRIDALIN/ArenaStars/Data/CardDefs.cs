using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// A card the player can own: a troop, a spell, a hero (princess) or an engine. typeDefId
    /// names the def of its kind (TeamFighterDef, SpellDef, PrincessDef, EngineDef).
    /// </summary>
    [Serializable]
    public partial class CardDef : TinyDefinition
    {
        public bool enabled = true;
        public eCardType cardType;
        public int typeDefId;
        public eRarityType rarity;
        public int manaCost;
        public string nameToken;
        public string descToken;
        public string iconName;
        public string atlasName;
        /// <summary>
        /// The id of the arena whose chests first hold this card
        /// </summary>
        public int arenaUnlockId;

        public string IconName
        {
            get { return iconName; }
        }

        /// <summary>
        /// The card art's atlas: its own when the def names one, else the game's UI atlas.
        /// </summary>
        public UIAtlas Atlas
        {
            get
            {
                if (!string.IsNullOrEmpty(atlasName))
                {
                    UIAtlas atlas = Resources.Load<UIAtlas>(atlasName);
                    if (atlas != null)
                    {
                        return atlas;
                    }
                }
                return ArenaStars.GameDefinition != null ? ArenaStars.GameDefinition.uiAtlas : null;
            }
        }
    }

    [Serializable]
    [TinyDefFile("cards")]
    public class CardDataFile
    {
        public CardDef[] cards;

        /// <summary>
        /// The card of this kind that puts the unit def typeDefId on the field, or null.
        /// </summary>
        public CardDef GetCardDefOfTypeAndTypeDefId(eCardType cardType, int typeDefId)
        {
            for (int i = 0; i < cards.Length; i++)
            {
                if (cards[i].cardType == cardType && cards[i].typeDefId == typeDefId)
                {
                    return cards[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// What upgrading a card of one rarity from one level to the next takes and gives: amount
    /// spare copies, cost gold, and xp for the player.
    /// </summary>
    [Serializable]
    public class UnitLevelRarityProgression
    {
        public int amount;
        public int cost;
        public int xp;
    }

    [Serializable]
    public class UnitRarityProgression
    {
        public eRarityType rarity;
        /// <summary>
        /// levels[0] is the upgrade from level 1 to 2; a card at levels.Length + 1 is at max level
        /// </summary>
        public UnitLevelRarityProgression[] levels;
    }

    [Serializable]
    [TinyDefFile("unitProgressions")]
    public class UnitProgressionsFile
    {
        public UnitRarityProgression[] rarityProgressions;

        /// <summary>
        /// The upgrade out of level for a card of this rarity. At the max level (no further row)
        /// isMax is true and the answer is null; an unowned card (level 0) gets the first row.
        /// </summary>
        public UnitLevelRarityProgression GetProgressionForLevelAndRarity(int level, eRarityType rarity, out bool isMax)
        {
            isMax = false;
            for (int i = 0; i < rarityProgressions.Length; i++)
            {
                UnitRarityProgression prog = rarityProgressions[i];
                if (prog.rarity != rarity)
                {
                    continue;
                }
                int index = level - 1;
                if (index >= prog.levels.Length)
                {
                    isMax = true;
                    return null;
                }
                // An unowned card (level 0) shows the first upgrade, as a level 1 card.
                return prog.levels[Math.Max(0, index)];
            }
            // A rarity without progression cannot be upgraded at all.
            isMax = true;
            return null;
        }

        /// <summary>
        /// The highest level a card of this rarity reaches
        /// </summary>
        public int MaxLevel(eRarityType rarity)
        {
            for (int i = 0; i < rarityProgressions.Length; i++)
            {
                if (rarityProgressions[i].rarity == rarity)
                {
                    return rarityProgressions[i].levels.Length + 1;
                }
            }
            return 1;
        }
    }
}
