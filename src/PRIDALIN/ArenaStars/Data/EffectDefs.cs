using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// One effect a spine animation event runs on a unit (read from JSON): what kind, create or
    /// destroy, where it sits and which colour of the unit's team it takes.
    /// </summary>
    [Serializable]
    public class SpineEffectControlDef
    {
        /// <summary>
        /// Ties a create to its later destroy; negative for effects never referred back to
        /// </summary>
        public int identifier = -1;
        public eSpineControlType controlType;
        public eSpineControlFunctions effectFunction;
        public eGenEffectType genEffectType;
        /// <summary>
        /// The effect the other team's units show instead, when set
        /// </summary>
        public eGenEffectType altGenEffectType;
        public ePrefabEffectType prefabEffectType;
        public eParticleSystemType particleSystemType;
        public eScreenShake screenShake;
        public string bone;
        public bool attach;
        public bool matchDirection;
        public bool billboard;
        public bool flipZ;
        public Vector3 offset;
        public Vector3 eulerRotation;
        public int sortOrderOffset;
        public string animationName;
        public bool loopAnimation;
        public eSpineAnimationType[] activeOn = new eSpineAnimationType[0];
        public float ghostSpawnRate;
        public float ghostFadeSpeed;
        public int maxGhosts;
        public eTeamColorDefVariableMap teamColor;

        /// <summary>
        /// The colour of the unit's team this effect names
        /// </summary>
        public Color GetEffectColor(bool ourUnit)
        {
            GameDef gameDef = ArenaStars.GameDefinition;
            if (gameDef == null)
            {
                return Color.white;
            }
            TeamColorDef colors = ourUnit ? gameDef.ourColors : gameDef.theirColors;
            return colors.GetColor(teamColor);
        }
    }

    /// <summary>
    /// A generated effect: a sprite, a scrolling mesh or a spine animation with its placement and
    /// lifetime. The game's effects are listed on GameDef by effectType; assets are resources named
    /// here and loaded by Initialize.
    /// </summary>
    [Serializable]
    public class GenEffectDef
    {
        public eGenEffectType effectType;
        public eGenEffectVisualType type;

        public string sprite;
        public string mesh;
        public string meshMaterial;
        public string spineAnimation;
        [NonSerialized] public Sprite spriteAsset;
        [NonSerialized] public Mesh meshAsset;
        [NonSerialized] public Material meshMaterialAsset;
        [NonSerialized] public SkeletonDataAsset spineAnimationAsset;

        public string spineStartAnimationName;
        public string spineAnimationName;
        public string spineEndAnimationName;
        public bool spinePreMultiplyAlpha;
        public bool loop;
        public bool autoDispose = true;
        public Vector2 meshAnimateSpeed;

        public Vector3 offset;
        public Vector3 scale = Vector3.one;
        public Vector3 rotation;
        public bool isBillboard;
        public string sortingLayer = "Default";
        public int orderInLayer;

        public bool limitLifetime;
        public float lifeTime = 1f;
        public bool fadesOut;
        public float fadeOutTime = 0.3f;

        [NonSerialized] private bool _initialized;

        private static readonly Dictionary<eGenEffectType, GenEffectDef> _cache = new Dictionary<eGenEffectType, GenEffectDef>();

        /// <summary>
        /// Loads the def's assets the first time it is shown.
        /// </summary>
        public void Initialize()
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            if (!string.IsNullOrEmpty(sprite))
            {
                spriteAsset = Resources.Load<Sprite>(sprite);
            }
            if (!string.IsNullOrEmpty(mesh))
            {
                meshAsset = Resources.Load<Mesh>(mesh);
            }
            if (!string.IsNullOrEmpty(meshMaterial))
            {
                meshMaterialAsset = Resources.Load<Material>(meshMaterial);
            }
            if (!string.IsNullOrEmpty(spineAnimation))
            {
                spineAnimationAsset = Resources.Load<SkeletonDataAsset>(spineAnimation);
            }
        }

        /// <summary>
        /// Fills def with the effect's def unless it is already set; defs are found on the game's
        /// GameDef once and kept.
        /// </summary>
        public static void LoadAndCacheGenEffectDef(eGenEffectType effectType, ref GenEffectDef def)
        {
            if (def != null || effectType == eGenEffectType.None)
            {
                return;
            }
            if (_cache.TryGetValue(effectType, out def))
            {
                return;
            }
            GameDef gameDef = ArenaStars.GameDefinition;
            if (gameDef != null)
            {
                for (int i = 0; i < gameDef.genEffects.Length; i++)
                {
                    if (gameDef.genEffects[i].effectType == effectType)
                    {
                        def = gameDef.genEffects[i];
                        _cache[effectType] = def;
                        return;
                    }
                }
            }
            Debug.LogWarning("[GenEffectDef] ==> No gen effect def for " + effectType);
        }

        /// <summary>
        /// Forgets the cached defs, so their assets can be let go after a match.
        /// </summary>
        public static void Cleanup()
        {
            foreach (GenEffectDef def in _cache.Values)
            {
                def._initialized = false;
                def.spriteAsset = null;
                def.meshAsset = null;
                def.meshMaterialAsset = null;
                def.spineAnimationAsset = null;
            }
            _cache.Clear();
        }
    }
}
