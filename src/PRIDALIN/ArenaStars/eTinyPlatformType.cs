/*
 * Platform kinds, with Editor as the default 0 and Unknown as 3.
 */
namespace PRIDALIN.ArenaStars
{ 
    public enum eTinyPlatformType
    {
        Editor,
        Android,
        IOS,
        Unknown,
    }
}
