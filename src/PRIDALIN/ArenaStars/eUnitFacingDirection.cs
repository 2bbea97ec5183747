/*
 * Two facing directions; Right is 0, so it is the default.
 */
namespace PRIDALIN.ArenaStars
{
    //================================================================//
    public enum eUnitFacingDirection
    {
        Right,
        Left,
    }
}
