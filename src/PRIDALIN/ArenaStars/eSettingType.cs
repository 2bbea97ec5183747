/*
 * Setting keys, SpawnLeft 0 through MoveHoldTime 4, numbered in declaration order.
 */
using PRIDALIN.ArenaStars;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{ 
    public enum eSettingType
    {
        SpawnLeft,
        AutoRetaliate,
        UnitPickRadiusModifier,
        ButtonSize,
        MoveHoldTime,
    }
}
