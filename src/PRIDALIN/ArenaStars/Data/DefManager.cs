/*
 * Static slots, one per data file, which other code reads after loading. Every field stays null
 * until the loader assigns it, so readers should rely on initialized before using any of them.
 */
namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Every def file the game reads, set by ArenaStars.LoadJSONDefs. initialized turns true only
    /// after all of them are in.
    /// </summary>
    public static class DefManager
    {
        /// <summary>
        /// False by default.
        /// </summary>
        public static bool initialized;

        public static TinyLocalNotifDataFile localNotifDefs;
        public static TeamFighterDataFile teamFighterData;
        public static MinionDataFile minionData;
        public static ManakinDataFile manakinData;
        public static PrincessDataFile princessData;
        public static AbilityDataFile abilityData;
        public static ArenaDataFile arenaDefs;
        public static EngineDataFile engineData;
        public static ProjectileDataFile projectileData;
        public static PropDataFile propData;
        public static StatusEffectDataFile statusEffectData;
        public static ChestDataFile chestDataFile;
        public static ProcessedSpineAnimationDataFile spineAnimationDataFile;
        public static GlobalGameDefs globalGameDefs;
        public static BattleDefsFile battleDefsFile;
        public static ShopDefsFile shopDefsFile;
        public static UnitProgressionsFile unitProgressionFile;
        public static CardDataFile cardDataFile;
        public static AIDataFile aiDataFile;
        public static NewsDataFile newsDataFile;
        public static QuestDataFile questDataFile;
        public static AchievementDataFile achievementDataFile;
        public static EmoteDataFile emoteDataFile;
        public static SpellDataFile spellDataFile;
        public static SkinDataFile skinDataFile;
    }
}
