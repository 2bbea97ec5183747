using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    #region skins, abilities, spells, projectiles, props, status effects

    /// <summary>
    /// A look for a princess card; skinName is the skin's name in her skeleton.
    /// </summary>
    [Serializable]
    public partial class SkinDef : TinyDefinition
    {
        public int heroCardId;
        public string skinName;
        public string nameToken;
        public string descToken;
        public eRarityType rarity;
        public int cost;
        public eCurrencyType costType = eCurrencyType.HardCurrency;
        public int sortOrder;

        public string SkinName
        {
            get { return skinName; }
        }
    }

    [Serializable]
    [TinyDefFile("skins")]
    public class SkinDataFile
    {
        public SkinDef[] skins;

        /// <summary>
        /// A new list of the skins of one princess card, in file order
        /// </summary>
        public List<SkinDef> GetSkinDefsForHeroId(int heroCardId)
        {
            List<SkinDef> found = new List<SkinDef>();
            for (int i = 0; i < skins.Length; i++)
            {
                if (skins[i].heroCardId == heroCardId)
                {
                    found.Add(skins[i]);
                }
            }
            return found;
        }
    }

    /// <summary>
    /// A princess ability: its cooldown in seconds and its button art
    /// </summary>
    [Serializable]
    public partial class AbilityDef : TinyDefinition
    {
        public string nameToken;
        public string descToken;
        public float coolDown;
        public string uiAbilityIcon;
        public string uiAbilityIconDisabled;
        public int uiSortOrder;
        public bool activatedFromUi = true;
    }

    [Serializable]
    [TinyDefFile("abilities")]
    public class AbilityDataFile
    {
        public AbilityDef[] abilities;
    }

    [Serializable]
    public class SpellDef : TinyDefinition
    {
        public string nameToken;
    }

    [Serializable]
    [TinyDefFile("spells")]
    public class SpellDataFile
    {
        public SpellDef[] spells;
    }

    /// <summary>
    /// A projectile in flight: the effect it shows, and the effect and sound where it ends
    /// </summary>
    [Serializable]
    public class ProjectileDef : TinyDefinition
    {
        public eGenEffectType genEffectType;
        public ePrefabEffectType deathEffectType;
        public eSoundFXType deathSound;
    }

    [Serializable]
    [TinyDefFile("projectiles")]
    public class ProjectileDataFile
    {
        public ProjectileDef[] projectiles;
    }

    /// <summary>
    /// A prop placed on the field, shown and ended like a projectile
    /// </summary>
    [Serializable]
    public class PropDef : TinyDefinition
    {
        public eGenEffectType genEffectType;
        public ePrefabEffectType deathEffectType;
        public eSoundFXType deathSound;
    }

    [Serializable]
    [TinyDefFile("props")]
    public class PropDataFile
    {
        public PropDef[] props;
    }

    /// <summary>
    /// A status effect a unit can carry: the tint it flashes, the sound its holder makes when hit
    /// (None keeps the unit's own) and the spine effects (each a JSON SpineEffectControlDef) run
    /// when it starts, when its holder is hit and when it ends.
    /// </summary>
    [Serializable]
    public class StatusEffectDef : TinyDefinition
    {
        public NamedColor effectColor;
        public eSoundFXType modifiedHitSound;
        public string[] createEffectJSON = new string[0];
        public string[] hitEffectJSON = new string[0];
        public string[] destroyEffectJSON = new string[0];
    }

    [Serializable]
    [TinyDefFile("statusEffects")]
    public class StatusEffectDataFile
    {
        public StatusEffectDef[] statusEffects;
    }

    #endregion

    #region emotes, news, achievements, quests

    [Serializable]
    public class EmoteDef : TinyDefinition
    {
        public string iconName;

        public string IconName
        {
            get { return iconName; }
        }
    }

    [Serializable]
    [TinyDefFile("emotes")]
    public class EmoteDataFile
    {
        /// <summary>
        /// Seconds an emote stays up, and the least time between two
        /// </summary>
        public float emoteDisplayLength = 2f;
        public EmoteDef[] emotes;
    }

    /// <summary>
    /// A date and time in a def file, read as UTC
    /// </summary>
    [Serializable]
    public class DefDateTime
    {
        public int year = 2000;
        public int month = 1;
        public int day = 1;
        public int hour;
        public int minute;

        public DateTime ToDateTime
        {
            get { return new DateTime(year, month, day, hour, minute, 0, DateTimeKind.Utc); }
        }

        public string GetDateString()
        {
            return ToDateTime.ToString("yyyy-MM-dd");
        }
    }

    /// <summary>
    /// A link button under a news entry
    /// </summary>
    [Serializable]
    public class NewsLinkDef
    {
        public string textToken;
        public string url;
    }

    /// <summary>
    /// A news entry: shown from showTime for availableMinutes; notifTime is when a player who asked
    /// is notified.
    /// </summary>
    [Serializable]
    public partial class NewsDef : TinyDefinition
    {
        public bool enabled = true;
        public string titleToken;
        public string bodyToken;
        public string icon;
        public bool iconIsURL;
        public string infoBoxIcon;
        public string infoBoxSubtitleToken;
        public DefDateTime showTime = new DefDateTime();
        public DefDateTime notifTime = new DefDateTime();
        public int availableMinutes;
        public bool showAvailableFor;
        public bool showNotifyMe;
        public NewsLinkDef[] tinyLinks = new NewsLinkDef[0];
    }

    [Serializable]
    [TinyDefFile("news")]
    public class NewsDataFile
    {
        public double infoBoxShowHours = 24;
        public NewsDef[] news;

        /// <summary>
        /// The enabled news showing at the current server time, newest first.
        /// </summary>
        public List<NewsDef> GetSortedAvailableNews()
        {
            DateTime now = TinyApiServer.CurrentDateTime;
            List<NewsDef> available = new List<NewsDef>();
            for (int i = 0; i < news.Length; i++)
            {
                NewsDef def = news[i];
                DateTime shownFrom = def.showTime.ToDateTime;
                if (def.enabled && shownFrom <= now && now < shownFrom.AddMinutes(def.availableMinutes))
                {
                    available.Add(def);
                }
            }
            available.Sort((a, b) => b.showTime.ToDateTime.CompareTo(a.showTime.ToDateTime));
            return available;
        }
    }

    [Serializable]
    public class AchievementDef : TinyDefinition
    {
        public bool enabled = true;
        public ePlayerStatType goalType;
        public int goalAmount;
        public string androidId;
    }

    [Serializable]
    [TinyDefFile("achievements")]
    public class AchievementDataFile
    {
        public AchievementDef[] achievements;
    }

    /// <summary>
    /// One step of a quest: reaching goal progress earns reward
    /// </summary>
    [Serializable]
    public class QuestRewardLevel
    {
        public int goal;
        public RewardInst reward;
    }

    /// <summary>
    /// A quest: each rise of the player's goalType stat advances it through its reward steps.
    /// </summary>
    [Serializable]
    public partial class QuestDef : TinyDefinition
    {
        public ePlayerStatType goalType = ePlayerStatType.Wins;
        public string nameToken;
        public string descToken;
        public string iconName;
        public QuestRewardLevel[] rewards = new QuestRewardLevel[0];
    }

    [Serializable]
    public class QuestColorStyleDef : TinyDefinition
    {
        public Color backingLightColor = Color.white;
        public Color backingDarkColor = Color.white;
        public Color progressBarBg = Color.white;
        public Color progressBarFill = Color.white;
    }

    [Serializable]
    [TinyDefFile("quests")]
    public class QuestDataFile
    {
        public QuestDef[] quests;
        public QuestColorStyleDef[] styles;
    }

    #endregion

    #region arenas

    [Serializable]
    public class ArenaSpawnInfo
    {
        public Vector2 princessPosition;
    }

    /// <summary>
    /// An arena of the trophy road: tierNumber orders them, a player is in it between the trophy
    /// limits, and a win there pays between goldWinMin and goldWinMax.
    /// </summary>
    [Serializable]
    public partial class ArenaDefinition : TinyDefinition
    {
        public int tierNumber;
        public string nameToken;
        public string largeImage;
        public int trophyLowerLimit;
        public int trophyUpperLimit;
        public int goldWinMin;
        public int goldWinMax;
        public eMusicType musicTrack = eMusicType.battle_start;
        /// <summary>
        /// Size of the ground the battle camera may look over, centred on the arena
        /// </summary>
        public Vector3 cameraBounds = new Vector3(20f, 0f, 12f);
        public Color ambientColor = Color.white;
        public ArenaSpawnInfo[] spawnInfo = new ArenaSpawnInfo[0];

        public string LargeImage
        {
            get { return largeImage; }
        }
    }

    [Serializable]
    [TinyDefFile("arenas")]
    public class ArenaDataFile
    {
        public ArenaDefinition[] arenas;

        /// <summary>
        /// The arena of a tier. Past the last arena the last one answers and limitReached is
        /// true; below the first there is none.
        /// </summary>
        public ArenaDefinition GetArenaForTierNumber(int tier, out bool limitReached)
        {
            limitReached = false;
            ArenaDefinition highest = null;
            for (int i = 0; i < arenas.Length; i++)
            {
                if (arenas[i].tierNumber == tier)
                {
                    return arenas[i];
                }
                if (highest == null || arenas[i].tierNumber > highest.tierNumber)
                {
                    highest = arenas[i];
                }
            }
            if (highest != null && tier > highest.tierNumber)
            {
                limitReached = true;
                return highest;
            }
            return null;
        }
    }

    #endregion

    #region settings, global defs, battle, notifications, ai, spine data

    /// <summary>
    /// A gameplay setting: the player picks one of its visible steps, each standing for a real
    /// value.
    /// </summary>
    [Serializable]
    public class SettingsDef : TinyDefinition
    {
        public string nameToken;
        public int sortOrder;
        public int defaultIndex;
        public string[] optionTokens = new string[0];
        public float[] realValues = new float[0];

        public float VisibleValueToReal(int visibleIndex)
        {
            if (realValues.Length == 0)
            {
                return visibleIndex;
            }
            return realValues[Mathf.Clamp(visibleIndex, 0, realValues.Length - 1)];
        }
    }

    /// <summary>
    /// A profile icon: owned when the player got it, or once they reach its arena tier (-1 means
    /// it must be got).
    /// </summary>
    [Serializable]
    public partial class PlayerProfileIconDef : TinyDefinition
    {
        public string spriteName;
        public int unlockTier = -1;

        public string SpriteName
        {
            get { return spriteName; }
        }
    }

    [Serializable]
    public class DailyCrownsDef
    {
        public int requiredArea1Wins;
        /// <summary>
        /// The chest the daily crowns earn
        /// </summary>
        public int chestDefId;
    }

    [Serializable]
    public class DebugFlags
    {
        public bool showMakeAiGoNow;
        public bool showSearchingCount;
    }

    [Serializable]
    [TinyDefFile("globalGameDefs")]
    public class GlobalGameDefs
    {
        public string supportEmail;
        public bool showChestSlotsFullPopup = true;
        public DailyCrownsDef dailyCrownsDef = new DailyCrownsDef();
        public DebugFlags debugFlags = new DebugFlags();
        public SettingsDef[] settings = new SettingsDef[0];
        public PlayerProfileIconDef[] profileIcons = new PlayerProfileIconDef[0];

        public SettingsDef GetSettingsDef(int settingId)
        {
            for (int i = 0; i < settings.Length; i++)
            {
                if (settings[i].id == settingId)
                {
                    return settings[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// What each player starts a match with
    /// </summary>
    [Serializable]
    public class BattlePlayerDef
    {
        public float startMana;
        public float maxMana;
        public int heroLives;
    }

    /// <summary>
    /// A round of a match, starting roundTime seconds in
    /// </summary>
    [Serializable]
    public class MatchRoundData
    {
        public float roundTime;
    }

    [Serializable]
    [TinyDefFile("battle")]
    public class BattleDefsFile
    {
        public float matchLength;
        public float overtimeLength;
        public float finalWarning;
        public float princessRespawn;
        public BattlePlayerDef playerDef = new BattlePlayerDef();
        public List<MatchRoundData> roundData = new List<MatchRoundData>();
    }

    /// <summary>
    /// A local notification the game may schedule; its id is the eTinyLocalNotifType.
    /// </summary>
    [Serializable]
    public class TinyLocalNotifDef : TinyDefinition
    {
        public eTinyLocalNotifCategoryType category;
        public string titleToken;
        public string bodyToken;
    }

    [Serializable]
    [TinyDefFile("localNotifs")]
    public class TinyLocalNotifDataFile
    {
        public int maxActiveNotifications;
        public int firstMissYouDays;
        public int secondMissYouDays;
        public int forgotDailyCrownsSeconds;
        public int noChestsSeconds;
        public TinyLocalNotifDef[] notifs;
    }

    [Serializable]
    public class AIDef : TinyDefinition
    {
        public fb.eAIPlayStyleType playStyle;
    }

    [Serializable]
    [TinyDefFile("ai")]
    public class AIDataFile
    {
        public AIDef[] ais;
    }

    /// <summary>
    /// The length of one animation of a unit's skeleton
    /// </summary>
    [Serializable]
    public class ProcessedSpineAnimation
    {
        public string skeletonDataAsset;
        public string animationName;
        public float length;
    }

    /// <summary>
    /// Animation lengths read out of each unit skeleton, by skeleton name.
    /// </summary>
    [Serializable]
    [TinyDefFile("spineAnimations")]
    public class ProcessedSpineAnimationDataFile
    {
        public ProcessedSpineAnimation[] animations;
    }

    #endregion
}
