using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public partial class ArenaDefinition
    {
        /// <summary>
        /// Lights the arena's sprites with the arena's ambient colour.
        /// </summary>
        public void ApplyRenderSettings(Arena arena)
        {
            SpriteRenderer[] sprites = arena.GetComponentsInChildren<SpriteRenderer>(true);
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].color = ambientColor;
            }
        }
    }
}
