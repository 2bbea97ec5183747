namespace PRIDALIN.ArenaStars
{
    //================================================================//
    /// <summary>
    /// What a card puts on the field when it is played
    /// </summary>
    public enum eCardType
    {
        Troop,
        Spell,
        Hero,
        Engine,
    }

    //================================================================//
    /// <summary>
    /// Rarity of cards, chests and skins. The first five values are the ones a reward may name
    /// (RewardInst.ValidateRewardInsts accepts 0 to 4), and ChestDef.cardRewards is indexed by it.
    /// </summary>
    public enum eRarityType
    {
        Common,
        Rare,
        Epic,
        Legendary,
        Heroic,
        Null,
    }

    //================================================================//
    /// <summary>
    /// What a RewardInst grants
    /// </summary>
    public enum eRewardType
    {
        None,
        SoftCurrency,
        HardCurrency,
        Card,
        Chest,
        RandomCardOfRarity,
        Skin,
        Emote,
    }

    //================================================================//
    /// <summary>
    /// Soft currency is gold, hard currency is star shards (gems)
    /// </summary>
    public enum eCurrencyType
    {
        None,
        SoftCurrency,
        HardCurrency,
    }

    //================================================================//
    public enum eArmorTypes
    {
        None,
        Light,
        Heavy,
        Hero,
    }

    //================================================================//
    public enum eAutoAttackTypes
    {
        None,
        Melee,
        Ranged,
        Area,
    }

    //================================================================//
    /// <summary>
    /// The family a unit belongs to
    /// </summary>
    public enum eUnitFaction
    {
        None,
        Kingdom,
        Wild,
        Arcane,
    }

    //================================================================//
    /// <summary>
    /// Unit attributes that grow with the card level
    /// </summary>
    public enum Attrib
    {
        Health,
        Power,
        Speed,
        SpeedRandomOffset,
        AutoAttackRate,
    }

    //================================================================//
    /// <summary>
    /// Kinds of units in a match. Game keeps its own draw order for them.
    /// </summary>
    public enum UnitType
    {
        Manakin,
        Minion,
        TeamFighter,
        Engine,
        Princess,
    }

    //================================================================//
    /// <summary>
    /// The three inner screens of the main screen; 0 to 2 are their indices and prefab names.
    /// </summary>
    public enum eMainSelectionType
    {
        Store,
        Home,
        Team,
        None,
    }

    //================================================================//
    /// <summary>
    /// Player statistics the server keeps; achievements name one as their goal
    /// </summary>
    public enum ePlayerStatType
    {
        Wins,
        Losses,
        Draws,
        Trophies,
        ChestsOpened,
        CardsUpgraded,
        Arena1PlusWins,
    }

    //================================================================//
    /// <summary>
    /// Where a chest is in its unlock: Locked waits while another chest unlocks, CanStart may start
    /// unlocking, Unlocking counts down, Unlocked can be opened.
    /// </summary>
    public enum ChestState
    {
        Locked,
        CanStart,
        Unlocking,
        Unlocked,
    }

    //================================================================//
    public enum eGenEffectType
    {
        None,
        GETapGroundEffect,
        GEDestinationMarker,
        GEPrincessIndicator,
        GEPrincessSpawn,
        GEPrincessSpawnOverlay,
        GELightSilo,
    }

    //================================================================//
    public enum eGenEffectVisualType
    {
        Sprite,
        Spine,
        AnimatedMesh,
    }

    //================================================================//
    /// <summary>
    /// Curves GameDef hands out by name; GenEffect reads them by number from its script data
    /// </summary>
    public enum eCurveName
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    //================================================================//
    public enum ePrefabEffectType
    {
        None,
        Death,
        DeathNoKO,
        Revive,
        RankUp,
        Engine,
        EngineExplosion,
        Explosion_Small,
        Explosion_Medium,
        Explosion_Large,
        SmallScorchEffect,
        MediumScorchEffect,
    }

    //================================================================//
    public enum eParticleSystemType
    {
        None,
        Hit,
        Heal,
        Dust,
    }

    //================================================================//
    public enum eScreenShake
    {
        None,
        Small,
        Medium,
        Large,
        Chest,
    }

    //================================================================//
    public enum eSpineBoneName
    {
        Root,
        Head,
        Body,
        Weapon,
    }

    //================================================================//
    public enum eSpineFacingDirection
    {
        Right,
        Left,
    }

    //================================================================//
    /// <summary>
    /// Colours GameDef hands out by name
    /// </summary>
    public enum eColorName
    {
        None,
        White,
        PrincessPurple,
        RoyalYellow,
    }

    //================================================================//
    /// <summary>
    /// Tints a status effect flashes on the unit it holds; None means no tint
    /// </summary>
    public enum NamedColor
    {
        None,
        Poison,
        Freeze,
        Burn,
        Heal,
    }
}
