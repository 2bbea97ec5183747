/*
 * GRAPH and TEXT display kinds, stored as a ushort with explicit values.
 */
namespace PRIDALIN.ArenaStars.fb
{
    public enum DisplayType : ushort
    {
        GRAPH = 0,
        TEXT = 1,
    }
}
