using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// One attribute of a unit: its value at level 1 and what each level adds
    /// </summary>
    [Serializable]
    public class AttribValue
    {
        public Attrib attrib;
        public float baseValue;
        public float growth;
    }

    /// <summary>
    /// Swaps one of the skeleton's materials for another while the unit shows; both are
    /// resources named by the def.
    /// </summary>
    [Serializable]
    public class UnitMaterialSwap
    {
        public string originalMaterial;
        public string newMaterial;

        [NonSerialized] private Material _original;
        [NonSerialized] private Material _new;

        public Material OriginalMaterial
        {
            get
            {
                if (_original == null)
                {
                    _original = Resources.Load<Material>(originalMaterial);
                }
                return _original;
            }
        }

        public Material NewMaterial
        {
            get
            {
                if (_new == null)
                {
                    _new = Resources.Load<Material>(newMaterial);
                }
                return _new;
            }
        }
    }

    /// <summary>
    /// The Spine name of one of the game's animation kinds
    /// </summary>
    [Serializable]
    public class SpineAnimationName
    {
        public eSpineAnimationType type;
        public string name;
    }

    /// <summary>
    /// A unit's skeleton (a resource name) and the names its animations have in it
    /// </summary>
    [Serializable]
    public class SpineAnimationDef
    {
        public string skeletonDataAsset;
        public SpineAnimationName[] animations = new SpineAnimationName[0];

        /// <summary>
        /// The Spine animation for a kind, or null when the skeleton has none
        /// </summary>
        public string GetAnimationName(eSpineAnimationType type)
        {
            if (animations == null)
            {
                return null;
            }
            for (int i = 0; i < animations.Length; i++)
            {
                if (animations[i].type == type)
                {
                    return animations[i].name;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A special trait listed in the unit details
    /// </summary>
    [Serializable]
    public class SpecialismDef
    {
        public string icon;
        public string nameToken;
        public string descToken;
    }

    /// <summary>
    /// The other form a unit can turn into during a match
    /// </summary>
    [Serializable]
    public class UnitTransmutation
    {
        public bool enabled;
        public SpineAnimationDef animationOverrideDef;
        public Vector2 hpBarOffset;
        public eSoundFXType deathSound;
    }

    /// <summary>
    /// Scales shared by every unit of one kind
    /// </summary>
    [Serializable]
    public class UnitSizeDef
    {
        public float baseScale = 1f;
        public float skeletonScale = 1f;
        public Vector3 shadowScale = Vector3.one;
    }

    /// <summary>
    /// What every unit on the field has: its attributes by level, how it fights and how it looks.
    /// </summary>
    [Serializable]
    public class UnitDef : TinyDefinition
    {
        public string nameToken;
        public SpineAnimationDef animationDef;
        public eUnitArchetype archetype;
        public eUnitFaction faction;
        public eArmorTypes armorType;
        public eAutoAttackTypes autoAttackType;
        public eUnitRangeType rangeType;
        public eUnitTargettingType targetType;
        public float dps;
        public AttribValue[] attribs;
        public List<SpecialismDef> specialisms = new List<SpecialismDef>();
        public UnitMaterialSwap[] materialSwaps = new UnitMaterialSwap[0];
        public UnitTransmutation transmutation = new UnitTransmutation();
        public eSoundFXType deathSound;
        public eSoundFXType takeDamageSound;
        public float hitEffectDelay;
        public Vector2 hpBarOffset;
        public float hpBarPerspectiveRatio;
        public float moveAnimSpeedRatio = 1f;
        public float shadowZOffset;
        public eSpineBoneName tracerBone;
        public Vector3 tracerOffset;
        /// <summary>
        /// Where this unit's hits land on a target, from the target's position; left is for a
        /// target facing left.
        /// </summary>
        public Vector3 projectilePersueOffset;
        public Vector3 leftProjectilePersueOffset;
        public eGenEffectType ourHitSparkEffect;
        public eGenEffectType theirHitSparkEffect;
        public ePrefabEffectType PrefabHitSparkEffect;
        public eSoundFXType hitSparkSound;

        public virtual UnitType UnitType
        {
            get { return UnitType.Minion; }
        }

        /// <summary>
        /// The card kind that puts this unit on the field, for its level cap
        /// </summary>
        protected virtual eCardType CardType
        {
            get { return eCardType.Troop; }
        }

        /// <summary>
        /// The attribute at a card level: its level-1 value plus one growth step per level above.
        /// </summary>
        public float GetAttribVal(Attrib attrib, int level)
        {
            AttribValue val = FindAttrib(attrib);
            if (val == null)
            {
                return 0f;
            }
            return val.baseValue + val.growth * (Mathf.Max(1, level) - 1);
        }

        public float GetAttribGrowth(Attrib attrib)
        {
            AttribValue val = FindAttrib(attrib);
            return val != null ? val.growth : 0f;
        }

        /// <summary>
        /// The attribute at the highest level the unit's card reaches.
        /// </summary>
        public float GetMaxAttribVal(Attrib attrib)
        {
            int maxLevel = 1;
            if (DefManager.cardDataFile != null && DefManager.unitProgressionFile != null)
            {
                CardDef card = DefManager.cardDataFile.GetCardDefOfTypeAndTypeDefId(CardType, id);
                if (card != null)
                {
                    maxLevel = DefManager.unitProgressionFile.MaxLevel(card.rarity);
                }
            }
            return GetAttribVal(attrib, maxLevel);
        }

        private AttribValue FindAttrib(Attrib attrib)
        {
            if (attribs == null)
            {
                return null;
            }
            for (int i = 0; i < attribs.Length; i++)
            {
                if (attribs[i].attrib == attrib)
                {
                    return attribs[i];
                }
            }
            return null;
        }
    }

    [Serializable]
    public class TeamFighterDef : UnitDef
    {
        public override UnitType UnitType
        {
            get { return UnitType.TeamFighter; }
        }
    }

    [Serializable]
    public class MinionDef : UnitDef
    {
        public override UnitType UnitType
        {
            get { return UnitType.Minion; }
        }
    }

    [Serializable]
    public class ManakinDef : UnitDef
    {
        public override UnitType UnitType
        {
            get { return UnitType.Manakin; }
        }
    }

    [Serializable]
    public class EngineDef : UnitDef
    {
        public override UnitType UnitType
        {
            get { return UnitType.Engine; }
        }

        protected override eCardType CardType
        {
            get { return eCardType.Engine; }
        }
    }

    /// <summary>
    /// The sounds a princess may say for one kind of moment; one is picked at random
    /// </summary>
    [Serializable]
    public class PrincessVoiceEntry
    {
        public PrincessVoiceType type;
        public eSoundFXType[] sounds;
    }

    /// <summary>
    /// A princess: the hero a player leads, with her abilities and voice.
    /// </summary>
    [Serializable]
    public partial class PrincessDef : UnitDef
    {
        public int sortOrder;
        public int[] abilityDefIds = new int[0];
        public PrincessVoiceEntry[] voices = new PrincessVoiceEntry[0];

        public override UnitType UnitType
        {
            get { return UnitType.Princess; }
        }

        protected override eCardType CardType
        {
            get { return eCardType.Hero; }
        }

        /// <summary>
        /// The sound for this moment, picked at random among the def's, or None.
        /// </summary>
        private eSoundFXType GetVoice(PrincessVoiceType type)
        {
            for (int i = 0; i < voices.Length; i++)
            {
                if (voices[i].type == type && voices[i].sounds != null && voices[i].sounds.Length > 0)
                {
                    return voices[i].sounds[UnityEngine.Random.Range(0, voices[i].sounds.Length)];
                }
            }
            return eSoundFXType.None;
        }
    }

    [Serializable]
    [TinyDefFile("units/teamFighters")]
    public class TeamFighterDataFile
    {
        public UnitSizeDef sizeDef = new UnitSizeDef();
        public TeamFighterDef[] teamFighters;
    }

    [Serializable]
    [TinyDefFile("units/minions")]
    public class MinionDataFile
    {
        public UnitSizeDef sizeDef = new UnitSizeDef();
        public MinionDef[] minions;
    }

    [Serializable]
    [TinyDefFile("units/manakins")]
    public class ManakinDataFile
    {
        public UnitSizeDef sizeDef = new UnitSizeDef();
        public ManakinDef[] manakins;
    }

    [Serializable]
    [TinyDefFile("units/engines")]
    public class EngineDataFile
    {
        public UnitSizeDef sizeDef = new UnitSizeDef();
        public EngineDef[] engines;
    }

    [Serializable]
    [TinyDefFile("units/princesses")]
    public class PrincessDataFile
    {
        public UnitSizeDef sizeDef = new UnitSizeDef();
        public PrincessDef[] princesses;
    }
}
