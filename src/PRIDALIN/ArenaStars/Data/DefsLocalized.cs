using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Names and texts of the data in the player's language, and the icons of currencies.
    /// </summary>
    public static class DataLocalizationExtensions
    {
        private static string EnumToken(string prefix, Enum value)
        {
            return prefix + value.ToString().ToLowerInvariant();
        }

        public static string LocalizedName(this eRarityType rarity)
        {
            return TinyLoc.GetText(EnumToken("ui_rarity_", rarity));
        }

        public static string LocalizedName(this eCurrencyType currency)
        {
            switch (currency)
            {
                case eCurrencyType.SoftCurrency: return TinyLoc.GetText("ui_soft_currency_name");
                case eCurrencyType.HardCurrency: return TinyLoc.GetText("ui_hard_currency_name");
            }
            return string.Empty;
        }

        public static string IconName(this eCurrencyType currency)
        {
            switch (currency)
            {
                case eCurrencyType.SoftCurrency: return "Currency_Coin_Icon";
                case eCurrencyType.HardCurrency: return "Currency_Star_Icon";
            }
            return string.Empty;
        }

        public static string LocalizedName(this eUnitFaction faction)
        {
            return TinyLoc.GetText(EnumToken("ui_faction_", faction));
        }

        public static string LocalizedName(this eArmorTypes armor)
        {
            return TinyLoc.GetText(EnumToken("ui_armor_", armor));
        }

        public static string LocalizedName(this eAutoAttackTypes attack)
        {
            return TinyLoc.GetText(EnumToken("ui_attack_", attack));
        }

        public static string LocalizedName(this eUnitTargettingType target)
        {
            return TinyLoc.GetText(EnumToken("ui_target_", target));
        }

        public static string LocalizedName(this eUnitRangeType range)
        {
            return TinyLoc.GetText(EnumToken("ui_range_", range));
        }

        public static string LocalizedName(this Attrib attrib)
        {
            return TinyLoc.GetText(EnumToken("ui_attrib_", attrib));
        }

        /// <summary>
        /// The localization token of an archetype, for labels that localize themselves
        /// </summary>
        public static string Token(this eUnitArchetype archetype)
        {
            return EnumToken("ui_archetype_", archetype);
        }
    }

    public partial class CardDef
    {
        public string Name
        {
            get { return TinyLoc.GetText(nameToken); }
        }

        public string Desc
        {
            get { return TinyLoc.GetText(descToken); }
        }

        /// <summary>
        /// Where the card is found: the arena that unlocks it.
        /// </summary>
        public string GetFoundInString()
        {
            ArenaDefinition arena = TinyDefinition.LookupDefinition<ArenaDefinition>(arenaUnlockId);
            string arenaName = arena != null ? arena.Name : string.Empty;
            return TinyLoc.GetText("ui_card_found_in").Replace("{ARENA}", arenaName);
        }
    }

    public partial class ChestDef
    {
        public string GetLocalizedName()
        {
            return TinyLoc.GetText(nameToken);
        }
    }

    public partial class SkinDef
    {
        public string Name
        {
            get { return TinyLoc.GetText(nameToken); }
        }

        public string Desc
        {
            get { return TinyLoc.GetText(descToken); }
        }
    }

    public partial class AbilityDef
    {
        public string Name
        {
            get { return TinyLoc.GetText(nameToken); }
        }

        public string Desc
        {
            get { return TinyLoc.GetText(descToken); }
        }

        /// <summary>
        /// The recharge time as shown on the ability, e.g. "12s"
        /// </summary>
        public string CoolDownString
        {
            get { return TinyLoc.GetText("ui_ability_cooldown").Replace("{SECONDS}", coolDown.ToString("0.#")); }
        }
    }

    public partial class ArenaDefinition
    {
        public string Name
        {
            get { return TinyLoc.GetText(nameToken); }
        }

        public string TierName
        {
            get { return TinyLoc.GetText("ui_arena_tier").Replace("{TIER}", tierNumber.ToString()); }
        }
    }

    public partial class NewsDef
    {
        public string Title
        {
            get { return TinyLoc.GetText(titleToken); }
        }

        public string Body
        {
            get { return TinyLoc.GetText(bodyToken); }
        }
    }

    public partial class PlayerQuestInst
    {
        public string Name
        {
            get { return Def != null ? TinyLoc.GetText(Def.nameToken) : string.Empty; }
        }

        public string Desc
        {
            get { return Def != null ? TinyLoc.GetText(Def.descToken) : string.Empty; }
        }
    }

    public partial class IAPGoldItemDef
    {
        public string Name
        {
            get { return TinyLoc.GetText(nameToken); }
        }
    }

    public partial class PrincessDef
    {
        /// <summary>
        /// Says one of the princess' lines for this moment; gives its length in seconds, 0 when
        /// she has none.
        /// </summary>
        public float PlayVoice(PrincessVoiceType type)
        {
            eSoundFXType sound = GetVoice(type);
            if (sound == eSoundFXType.None)
            {
                return 0f;
            }
            return TinyAudio.PlaySound(TinyAudio.LookupVoice, (int)sound);
        }
    }
}
