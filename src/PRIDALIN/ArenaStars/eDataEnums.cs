namespace PRIDALIN.ArenaStars
{
    //================================================================//
    /// <summary>
    /// Defines a disctinct unit type with units which share the same archetype
    /// </summary>
    public enum eUnitArchetype
    {
        /// <summary>
        /// Members take implicit values in declaration order, so inserting or reordering entries
        /// renumbers every later archetype and shifts any stored integer values.
        /// </summary>
        Hero,
        Troop,
        Spell,

        TankPointDamage,
        RangedRadialDamage,
        AssassinPointDamage,
        WarriorPointDamage,
        RangedPointDamage,
        RangedSiege,
        TankRanged,
        SiegePointDamage,

        PointDamagePoison,
        FlyingRadialDamage,
        AreaDamage,
        Specialist,
        TankAreaDamage,
        
        Assassin,
        PointDamage,
        RangedAreaDamage,
        FlyingRanged,
        FlyingPointDamage,
    }
    
    //================================================================//
    /// <summary>
    /// Determines the normal range for a given unit
    /// </summary>
    public enum eUnitRangeType
    {
        /// <summary>
        /// Implicit values follow declaration order; add new range types at the end so stored
        /// integers keep their meaning.
        /// </summary>
        Melee,
        Medium,
        Short, // should not be common?
        Long, // should not be common?
    }
    
    //================================================================//
    /// <summary> 
    /// Determines the search mode for targets within a unit range
    /// </summary>
    public enum eUnitTargettingType
    {
        /// <summary>
        /// Implicit values follow declaration order, so new targeting modes belong at the end to
        /// keep existing integers stable.
        /// </summary>
        Closest, // should be the common type
        Hero, // should not be common?
        FriendlyHero, // should not be common?
        Engine, // should not be common?
        FriendlyEngine, // should not be common?
        Furthest, // should not be common?
        LowestHP, // should not be common?
        HighestHP, // should not be common?
    }
    
    //================================================================//
    /// <summary>
    /// Determines how a particular unit should be filtered
    /// </summary>
    public enum eUnitFilterType
    {
        /// <summary>
        /// Implicit values follow declaration order; append new filter kinds rather than inserting
        /// them so stored integers keep their meaning.
        /// </summary>
        UnitType,
        Team, // corresponding eUnitTeamType
        Marker, // corresponding eUnitTeamType
        Self,
        HasAttribute, // corresponding eUnitAttributeType
        AttributeValue, // corresponding eUnitAttributeType
        AttributePercent, // corresponding eUnitAttributeType
        Distance, // corresponding eUnitAttributeType
        ArenaSide, 
        InBattle,
        ArenaDistance,
        VerticalDistance,
        IsIdle,
        IsFlying,
    }
}
