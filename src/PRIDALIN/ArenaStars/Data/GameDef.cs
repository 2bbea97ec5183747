/*
 * Holds the game's tunable look and feel as serializable data plus one component that owns the
 * defaults and answers look-ups. The small classes are value bags that Unity serializes into the
 * inspector; each has a parameterless constructor for that and, where useful, a shorthand
 * constructor that the GameDef field initializers use to build working defaults. GameDef's
 * look-ups all scan their array or list from the start, return the first entry whose key matches,
 * and fall back to white, a linear curve, the first entry, the locked colours or null when nothing
 * matches. TwoColorGradient is shared by RarityLookupEntry and by GameDef's own initializers.
 * PipExplodeArgs.ProcessCR is the only code with behaviour over time: it yields once per frame
 * when run as a Unity coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    #region types GameDef hands out

    /// <summary>
    /// Colours of one health or mana bar
    /// </summary>
    [Serializable]
    public class BarColors
    {
        public Color bg = new Color(0.1f, 0.1f, 0.1f, 1f);
        public Color fill = Color.white;
        public Color behindFill = new Color(1f, 0.9f, 0.4f, 1f);
        public Color disabledColor = new Color(0.4f, 0.4f, 0.4f, 1f);
        public Color fontStrokeColor = Color.black;

        public BarColors()
        {
        }

        /// <summary>
        /// Only fill and fontStrokeColor are set here, so bg, behindFill and disabledColor keep
        /// their initializer values for every bar built this way.
        /// </summary>
        public BarColors(Color fill, Color fontStrokeColor)
        {
            this.fill = fill;
            this.fontStrokeColor = fontStrokeColor;
        }
    }

    /// <summary>
    /// A shake of a transform: it moves up to magnitude and turns up to rotation degrees about z,
    /// with curve giving the strength over the 0..1 of time (falling off linearly without one).
    /// </summary>
    [Serializable]
    public class ShakeParams
    {
        public float time = 0.3f;
        public float magnitude = 0.1f;
        /// <summary>
        /// rotation has no initializer and starts at 0, so a shake from the parameterless
        /// constructor only moves and never turns.
        /// </summary>
        public float rotation;
        public AnimationCurve curve;

        public ShakeParams()
        {
        }

        /// <summary>
        /// curve is left null here, so a shake built with this constructor uses the linear falloff.
        /// </summary>
        public ShakeParams(float time, float magnitude, float rotation)
        {
            this.time = time;
            this.magnitude = magnitude;
            this.rotation = rotation;
        }
    }

    /// <summary>
    /// The outward burst a pip makes before flying: it travels a random distance in a random
    /// direction over a random lifetime, its trail thinning as it goes.
    /// </summary>
    [Serializable]
    public class PipExplodeArgs
    {
        /// <summary>
        /// Both lifetime bounds start at 0, which gives a lifetime of 0; the loop in ProcessCR then
        /// never runs and only the trail width is reset.
        /// </summary>
        public float lifeTimeMin;
        public float lifeTimeMax;
        public float distanceMin = 0.2f;
        public float distanceMax = 0.5f;
        public AnimationCurve curve;

        /// <summary>
        /// Moves transform from start to a random point around it while easing, and thins the
        /// trail's startWidth to half; the trail is restored at the end, and the transform stays
        /// where the burst left it.
        /// </summary>
        public IEnumerator ProcessCR(Transform transform, Vector2 start, float startWidth, TrailRenderer trail, float scaleMult)
        {
            // Mathf.Max keeps the range from running backwards: with lifeTimeMin 0.3 and
            // lifeTimeMax 0.2 the upper bound becomes 0.3, so the lifetime is exactly 0.3.
            float lifeTime = UnityEngine.Random.Range(lifeTimeMin, Mathf.Max(lifeTimeMin, lifeTimeMax));
            // The angle is in radians over a full turn, so the burst direction is uniform around
            // the start point in the XY plane.
            float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
            // scaleMult scales the rolled distance, so the default 0.2..0.5 becomes 0.4..1.0 with
            // scaleMult 2.
            float distance = UnityEngine.Random.Range(distanceMin, distanceMax) * scaleMult;
            // Only x and y come from start; z is kept from the transform so the pip stays in its
            // own depth plane.
            Vector3 from = new Vector3(start.x, start.y, transform.position.z);
            Vector3 to = from + new Vector3(Mathf.Cos(angle) * distance, Mathf.Sin(angle) * distance, 0f);
            float elapsed = 0f;
            while (elapsed < lifeTime)
            {
                // elapsed advances before percent is taken, so the pip already moves on the first
                // frame, and Clamp01 caps percent at exactly 1 on the frame that overshoots
                // lifeTime.
                elapsed += Time.deltaTime;
                float percent = Mathf.Clamp01(elapsed / lifeTime);
                // A null curve or one with no keys falls back to the raw percent. Vector3.Lerp
                // clamps its t to 0..1, so curve values outside that range stop at from or to and
                // never overshoot.
                float eased = curve != null && curve.length > 0 ? curve.Evaluate(percent) : percent;
                transform.position = Vector3.Lerp(from, to, eased);
                if (trail != null)
                {
                    // The width follows the raw percent, not the eased value, so it always falls
                    // linearly to half: at percent 0.5 a startWidth of 0.2 becomes 0.15.
                    trail.startWidth = Mathf.Lerp(startWidth, startWidth * 0.5f, percent);
                }
                yield return null;
            }
            // The width goes back to startWidth once the burst ends, so the trail starts at full
            // width again for whatever the pip does next.
            if (trail != null)
            {
                trail.startWidth = startWidth;
            }
        }
    }

    /// <summary>
    /// How a pip (a card, coin or chest icon) flies from where it spawns to where it lands, and
    /// how a revealed item shows in the chest unlock.
    /// </summary>
    [Serializable]
    public class ChestPipArgs
    {
        public Vector2 spawnOffset;
        public Vector2 endOffset;
        public bool ignoreFollowParent;
        public bool useCircleMask;
        public bool useOutterBG;
        /// <summary>
        /// Each ChestPipArgs builds its own PipExplodeArgs, so editing one pip kind's burst never
        /// changes another's.
        /// </summary>
        public PipExplodeArgs visualExplodeStart = new PipExplodeArgs();

        public float pathTime = 0.6f;
        public AnimationCurve pathCurve;
        public AnimationCurve scaleCurve;
        public float scaleMin = 1f;
        public float scaleMax = 1f;
        public float offsetMin = -1f;
        public float offsetMax = 1f;
        public float rotationMin;
        public float rotationMax;

        public Vector3 itemStartScale = new Vector3(0.5f, 0.5f, 0.5f);
        public Vector3 itemBulgeToScale = new Vector3(1.2f, 1.2f, 1.2f);
        public Vector3 itemBulgeToFinishedScale = new Vector3(1.1f, 1.1f, 1.1f);
        public float itemShowBulgeTime = 0.2f;
        public AnimationCurve itemShowBulgeCurveIn;
        public AnimationCurve itemShowBulgeCurveOut;
        public float itemPathTime = 0.4f;
        public AnimationCurve itemPathCurve;
        public float itemWaitTime = 0.5f;
        public float slamDownStartTime;
        public float slamDownStartAmount;
        public AnimationCurve slamDownStartCurve;
        /// <summary>
        /// Both highlights are separate instances per ChestPipArgs, so changing one pip kind's
        /// highlight leaves the others alone.
        /// </summary>
        public TinySprite.HighlightArgs itemShowHighlight = new TinySprite.HighlightArgs();
        public TinySprite.HighlightArgs itemFinalShowHighlight = new TinySprite.HighlightArgs();
    }

    /// <summary>
    /// The colours of a store tile
    /// </summary>
    [Serializable]
    public class StoreItemColorLookupEntry
    {
        /// <summary>
        /// An entry carries both keys, but GetStoreItemColors matches only on rarity and
        /// GetStoreCurrencyItemColors only on currency, so the unused key is ignored.
        /// </summary>
        public eRarityType rarity;
        public eCurrencyType currency;
        public Color innerColor = Color.white;
        public Color radialColor = Color.white;
        public Color gradientTop = Color.white;
        public Color gradientBottom = Color.white;

        public StoreItemColorLookupEntry()
        {
        }

        /// <summary>
        /// radialColor takes the top colour here; only the parameterless form lets it differ from
        /// gradientTop.
        /// </summary>
        public StoreItemColorLookupEntry(Color inner, Color top, Color bottom)
        {
            innerColor = inner;
            radialColor = top;
            gradientTop = top;
            gradientBottom = bottom;
        }
    }

    /// <summary>
    /// A particle system prefab the match spawns, and its rotation in degrees
    /// </summary>
    [Serializable]
    public class ParticleSystemLookupEntry
    {
        public eParticleSystemType type;
        public GameObject particleSystemPrefab;
        public Vector3 rotation;
    }

    /// <summary>
    /// A prefab effect put on every bone whose name starts with bonePrefix, showing during the
    /// activeOn animations (always when none).
    /// </summary>
    [Serializable]
    public class PrefabBoneJunction
    {
        public eSpineBoneType bonePrefix;
        public ePrefabEffectType effectType;
        /// <summary>
        /// Starts as an empty array rather than null, so code reading activeOn can take its length
        /// without a null check.
        /// </summary>
        public eSpineAnimationType[] activeOn = new eSpineAnimationType[0];
    }

    /// <summary>
    /// The colours of one team in a match
    /// </summary>
    [Serializable]
    public class TeamColorDef
    {
        public Color colorTint = Color.white;
        public Color engineParticleColor = Color.white;
        public Color princessSpotlightColor = Color.white;
        public Color engineExplosionColor = Color.white;
        public Color unitDeathSparklesColor = Color.white;
        public Color engineFlashColor = Color.white;
        public Color engineProjectileColor = Color.white;
        public Color princessGhostColor = Color.white;
        public Color princessSpawnColor = Color.white;

        public TeamColorDef()
        {
        }

        /// <summary>
        /// Sets all nine colours to the one team colour; they only differ once edited on the
        /// scene's object.
        /// </summary>
        public TeamColorDef(Color teamColor)
        {
            colorTint = teamColor;
            engineParticleColor = teamColor;
            princessSpotlightColor = teamColor;
            engineExplosionColor = teamColor;
            unitDeathSparklesColor = teamColor;
            engineFlashColor = teamColor;
            engineProjectileColor = teamColor;
            princessGhostColor = teamColor;
            princessSpawnColor = teamColor;
        }

        /// <summary>
        /// The colour a spine effect names; This (or an unknown name) is the team tint.
        /// </summary>
        public Color GetColor(eTeamColorDefVariableMap variable)
        {
            // A new colour field needs a case here as well, otherwise asking for it returns
            // colorTint without any error.
            switch (variable)
            {
                case eTeamColorDefVariableMap.EngineParticleColor: return engineParticleColor;
                case eTeamColorDefVariableMap.PrincessSpotlightColor: return princessSpotlightColor;
                case eTeamColorDefVariableMap.EngineExplosionColor: return engineExplosionColor;
                case eTeamColorDefVariableMap.UnitDeathSparklesColor: return unitDeathSparklesColor;
                case eTeamColorDefVariableMap.EngineFlashColor: return engineFlashColor;
                case eTeamColorDefVariableMap.EngineProjectileColor: return engineProjectileColor;
                case eTeamColorDefVariableMap.PrincessGhostColor: return princessGhostColor;
                case eTeamColorDefVariableMap.PrincessSpawnColor: return princessSpawnColor;
            }
            return colorTint;
        }
    }

    /// <summary>
    /// Timings of the slow-motion zoom on the match's last knock-out
    /// </summary>
    [Serializable]
    public class LastKOData
    {
        public float slowMoTimeScale = 0.3f;
        public float zoomInFactor = 0.6f;
        public float zoomInTime = 0.5f;
        public float zoomInPauseTime = 1f;
        public float zoomOutTime = 0.5f;
        public float losingTeamDeathDelay = 0.15f;
    }

    /// <summary>
    /// A rarity's display colour, its white-to-colour gradient and two tinted particle effects,
    /// which GameDef.RarityEntry finds by rarity.
    /// </summary>
    [Serializable]
    public class RarityLookupEntry
    {
        public eRarityType rarity;
        public Color color = Color.white;
        public Gradient gradient;
        public ParticleEffectArgs chestPoof;
        public ParticleEffectArgs cardHit;

        public RarityLookupEntry()
        {
        }

        public RarityLookupEntry(eRarityType rarity, Color color)
        {
            this.rarity = rarity;
            this.color = color;
            // The gradient is white at 0 and the rarity colour at 1, both fully opaque.
            gradient = GameDef.TwoColorGradient(Color.white, color);
            // chestPoof and cardHit are two separate instances with the same settings, so tuning
            // one effect never changes the other.
            chestPoof = new ParticleEffectArgs { lifeTime = 1f, scale = 1f, useOverrideColor = true, overrideColor = color };
            cardHit = new ParticleEffectArgs { lifeTime = 1f, scale = 1f, useOverrideColor = true, overrideColor = color };
        }
    }

    /// <summary>
    /// One entry of the eColorName table that GetNamedColor(eColorName) searches.
    /// </summary>
    [Serializable]
    public class NamedColorEntry
    {
        public eColorName name;
        public Color color = Color.white;
    }

    /// <summary>
    /// One entry of the NamedColor table that GetNamedColor(NamedColor) searches for status tints.
    /// </summary>
    [Serializable]
    public class StatusColorEntry
    {
        public NamedColor name;
        public Color color = Color.white;
    }

    /// <summary>
    /// One entry of the table GetNamedCurve searches by name.
    /// </summary>
    [Serializable]
    public class NamedCurveEntry
    {
        public eCurveName name;
        public AnimationCurve curve;
    }

    #endregion

    /// <summary>
    /// The game's look and feel: colours, curves, timings and effect look-ups, set on the scene's
    /// object and held by ArenaStars.gameDef. Every field starts at a plain working value.
    /// </summary>
    public class GameDef : MonoBehaviour
    {
        #region colours
        /// <summary>
        /// RarityEntry returns the first entry whose rarity matches, so a later duplicate is never
        /// read. A rarity left out gives white from GetRarityColor and null from the gradient, poof
        /// and card-hit getters.
        /// </summary>
        public RarityLookupEntry[] rarityLookup = new RarityLookupEntry[] {
            new RarityLookupEntry(eRarityType.Common, new Color(0.75f, 0.8f, 0.85f, 1f)),
            new RarityLookupEntry(eRarityType.Rare, new Color(1f, 0.6f, 0.1f, 1f)),
            new RarityLookupEntry(eRarityType.Epic, new Color(0.7f, 0.3f, 1f, 1f)),
            new RarityLookupEntry(eRarityType.Legendary, new Color(0.3f, 1f, 0.9f, 1f)),
            new RarityLookupEntry(eRarityType.Heroic, new Color(1f, 0.85f, 0.2f, 1f)),
            new RarityLookupEntry(eRarityType.Null, Color.white),
        };
        /// <summary>
        /// Searched by GetNamedColor(eColorName); any name left out comes back white.
        /// </summary>
        public NamedColorEntry[] namedColors = new NamedColorEntry[] {
            new NamedColorEntry { name = eColorName.White, color = Color.white },
            new NamedColorEntry { name = eColorName.PrincessPurple, color = new Color(0.6f, 0.3f, 0.9f, 1f) },
            new NamedColorEntry { name = eColorName.RoyalYellow, color = new Color(1f, 0.8f, 0.2f, 1f) },
        };
        public StatusColorEntry[] statusColors = new StatusColorEntry[] {
            new StatusColorEntry { name = NamedColor.Poison, color = new Color(0.4f, 1f, 0.3f, 1f) },
            new StatusColorEntry { name = NamedColor.Freeze, color = new Color(0.4f, 0.8f, 1f, 1f) },
            new StatusColorEntry { name = NamedColor.Burn, color = new Color(1f, 0.4f, 0.1f, 1f) },
            new StatusColorEntry { name = NamedColor.Heal, color = new Color(1f, 1f, 0.5f, 1f) },
        };
        /// <summary>
        /// This table has no Heroic or Null entry, so GetStoreItemColors returns the first entry
        /// for them, which is the Common colours while the order stays as it is.
        /// </summary>
        public StoreItemColorLookupEntry[] storeItemColors = new StoreItemColorLookupEntry[] {
            new StoreItemColorLookupEntry(new Color(0.7f, 0.75f, 0.8f, 1f), new Color(0.85f, 0.9f, 0.95f, 1f), new Color(0.5f, 0.55f, 0.6f, 1f)) { rarity = eRarityType.Common },
            new StoreItemColorLookupEntry(new Color(0.95f, 0.55f, 0.1f, 1f), new Color(1f, 0.75f, 0.3f, 1f), new Color(0.8f, 0.4f, 0.05f, 1f)) { rarity = eRarityType.Rare },
            new StoreItemColorLookupEntry(new Color(0.6f, 0.25f, 0.9f, 1f), new Color(0.8f, 0.5f, 1f, 1f), new Color(0.4f, 0.15f, 0.7f, 1f)) { rarity = eRarityType.Epic },
            new StoreItemColorLookupEntry(new Color(0.2f, 0.85f, 0.8f, 1f), new Color(0.5f, 1f, 0.95f, 1f), new Color(0.1f, 0.6f, 0.6f, 1f)) { rarity = eRarityType.Legendary },
        };
        /// <summary>
        /// Any currency other than these two gets the first entry, SoftCurrency, from
        /// GetStoreCurrencyItemColors.
        /// </summary>
        public StoreItemColorLookupEntry[] storeCurrencyItemColors = new StoreItemColorLookupEntry[] {
            new StoreItemColorLookupEntry(new Color(1f, 0.8f, 0.2f, 1f), new Color(1f, 0.9f, 0.5f, 1f), new Color(0.85f, 0.6f, 0.1f, 1f)) { currency = eCurrencyType.SoftCurrency },
            new StoreItemColorLookupEntry(new Color(0.6f, 0.3f, 0.9f, 1f), new Color(0.8f, 0.55f, 1f, 1f), new Color(0.4f, 0.15f, 0.7f, 1f)) { currency = eCurrencyType.HardCurrency },
        };
        /// <summary>
        /// The look-ups only return lockedColor when their table is empty; otherwise the first
        /// entry is the fallback.
        /// </summary>
        public StoreItemColorLookupEntry lockedColor = new StoreItemColorLookupEntry(new Color(0.3f, 0.3f, 0.3f, 1f), new Color(0.45f, 0.45f, 0.45f, 1f), new Color(0.2f, 0.2f, 0.2f, 1f));
        public Color Magic = new Color(0.3f, 0.5f, 1f, 1f);
        public Color Hero = new Color(1f, 0.5f, 0.2f, 1f);
        public Color Goddess = new Color(1f, 0.9f, 0.4f, 1f);
        public Color Legendary = new Color(0.3f, 1f, 0.9f, 1f);
        /// <summary>
        /// Field initializers cannot call instance members, which is why TwoColorGradient is
        /// static. Both gradients run from opaque white to the currency colour.
        /// </summary>
        public Gradient softCurrencyGradient = TwoColorGradient(Color.white, new Color(1f, 0.8f, 0.2f, 1f));
        public Gradient hardCurrencyGradient = TwoColorGradient(Color.white, new Color(0.6f, 0.3f, 0.9f, 1f));
        public Color teamEditColorHighlight = new Color(1f, 1f, 1f, 0.5f);
        public float teamEditHighlightMin = 0.1f;
        public float teamEditHighlightMax = 0.4f;
        public float teamEditHighlightSpeed = 3f;
        #endregion

        #region match colours and bars
        /// <summary>
        /// Built with the single-colour constructor, so every effect colour of a team starts equal
        /// to its tint.
        /// </summary>
        public TeamColorDef ourColors = new TeamColorDef(new Color(0.3f, 0.6f, 1f, 1f));
        public TeamColorDef theirColors = new TeamColorDef(new Color(1f, 0.3f, 0.3f, 1f));
        /// <summary>
        /// The BarColors shorthand sets only fill and stroke, so all these bars share the same
        /// background, behind-fill and disabled colours until edited.
        /// </summary>
        public BarColors ourPrincessColors = new BarColors(new Color(0.3f, 0.6f, 1f, 1f), new Color(0.1f, 0.2f, 0.5f, 1f));
        public BarColors theirPrincessColors = new BarColors(new Color(1f, 0.3f, 0.3f, 1f), new Color(0.5f, 0.1f, 0.1f, 1f));
        public BarColors ourEngineColors = new BarColors(new Color(0.3f, 0.6f, 1f, 1f), new Color(0.1f, 0.2f, 0.5f, 1f));
        public BarColors theirEngineColors = new BarColors(new Color(1f, 0.3f, 0.3f, 1f), new Color(0.5f, 0.1f, 0.1f, 1f));
        public BarColors ourTroopHpBarColors = new BarColors(new Color(0.3f, 0.6f, 1f, 1f), Color.black);
        public BarColors theirTroopHpBarColors = new BarColors(new Color(1f, 0.3f, 0.3f, 1f), Color.black);
        public BarColors manaBarColors = new BarColors(new Color(0.8f, 0.3f, 1f, 1f), Color.black);
        public Color hpLowColor = new Color(1f, 0.1f, 0.1f, 1f);
        public float hpLowGlowPercent = 0.25f;
        public float hpLowPulseSpeed = 2f;
        public float hpBarDepleteSmoothing = 0.25f;
        public float minTroopDmgHpShake = 10f;
        public float maxTroopDmgHpShake = 200f;
        public float minPrincessAndEngineDmgHpShake = 20f;
        public float maxPrincessAndEngineDmgHpShake = 400f;
        public float maxTroopHpBarBulge = 0.3f;
        public float troopHpBarBulgeTime = 0.2f;
        public ShakeParams onDamageHpBarShake = new ShakeParams(0.25f, 0.02f, 4f);
        public ShakeParams onTroopHpBarShake = new ShakeParams(0.2f, 0.01f, 2f);
        public Color engineDeadColorTint = new Color(0.4f, 0.4f, 0.4f, 1f);
        public float engineDeadPulseSpeed = 2f;
        public float engineDeadSparkTime = 0.3f;
        public float engineDeadTransTime = 1f;
        public Color normalTimerVal = Color.white;
        public Color normalTimerStar = new Color(0.3f, 0.5f, 1f, 1f);
        public Color increasedManaVal = new Color(1f, 0.8f, 1f, 1f);
        public Color increasedManaStar = new Color(0.7f, 0.3f, 1f, 1f);
        public Color overTimeVal = new Color(1f, 0.9f, 0.3f, 1f);
        public Color overTimeStar = new Color(1f, 0.3f, 0.3f, 1f);
        public int minPing = 50;
        public int maxPing = 300;
        public float warningPing = 250f;
        /// <summary>
        /// Opaque at both ends and blending from green at 0 to red at 1.
        /// </summary>
        public Gradient pingPacketLossGrad = TwoColorGradient(Color.green, Color.red);
        #endregion

        #region highlights and shakes
        /// <summary>
        /// Each highlight is a fresh instance with the HighlightArgs defaults, so one can be tuned
        /// without touching the rest.
        /// </summary>
        public TinySprite.HighlightArgs buttonClickHighlight = new TinySprite.HighlightArgs();
        public TinySprite.HighlightArgs fullFlashHighlight = new TinySprite.HighlightArgs();
        public TinySprite.HighlightArgs fullFlashLongHighlight = new TinySprite.HighlightArgs();
        public TinySprite.HighlightArgs manaGainHighlight = new TinySprite.HighlightArgs();
        public TinySprite.HighlightArgs onDamageHpBarHighlight = new TinySprite.HighlightArgs();
        public TinySprite.HighlightArgs onEquipSkinFlash = new TinySprite.HighlightArgs();
        /// <summary>
        /// The two camera shakes pass 0 rotation, so they only move; the chest shake also turns up
        /// to 2 degrees.
        /// </summary>
        public ShakeParams chestOpenShake = new ShakeParams(0.3f, 0.1f, 2f);
        public ShakeParams mediumCamShake = new ShakeParams(0.3f, 0.15f, 0f);
        public ShakeParams largeCamShake = new ShakeParams(0.5f, 0.3f, 0f);
        #endregion

        #region pips and particles
        public ChestPipArgs chestPipArgs = new ChestPipArgs();
        /// <summary>
        /// The variant differs from chestPipArgs only by waiting 1 second on the revealed item
        /// instead of the 0.5 default.
        /// </summary>
        public ChestPipArgs chestPipLegArgs = new ChestPipArgs { itemWaitTime = 1f };
        public ChestPipArgs cardPipArgs = new ChestPipArgs();
        /// <summary>
        /// Differs from the defaults only by using the circle mask.
        /// </summary>
        public ChestPipArgs currencyPipArgs = new ChestPipArgs { useCircleMask = true };
        /// <summary>
        /// Differs from the defaults only by a path time of 0.8 instead of 0.6.
        /// </summary>
        public ChestPipArgs koStarArgs = new ChestPipArgs { pathTime = 0.8f };
        public ParticleEffectArgs epicChestExplosion = new ParticleEffectArgs { lifeTime = 1f, scale = 1f };
        public ParticleEffectArgs epicChestSparkles = new ParticleEffectArgs { lifeTime = 2f, scale = 1f };
        public ParticleEffectArgs legChestExplosion = new ParticleEffectArgs { lifeTime = 1f, scale = 1f };
        public ParticleEffectArgs legChestSparkles = new ParticleEffectArgs { lifeTime = 2f, scale = 1f };
        public ParticleEffectArgs legChestBurn = new ParticleEffectArgs { lifeTime = 2f, scale = 1f };
        public ParticleEffectArgs rarityTrail = new ParticleEffectArgs { lifeTime = 1f, scale = 1f };
        public ParticleEffectArgs manaJarExplosion = new ParticleEffectArgs { lifeTime = 1f, scale = 1f };
        public ParticleEffectArgs uiSparks = new ParticleEffectArgs { lifeTime = 0.5f, scale = 1f };
        /// <summary>
        /// Empty by default, so ParticleSystemPrefab returns null for every type until entries are
        /// added on the scene's object.
        /// </summary>
        public ParticleSystemLookupEntry[] particleSystems = new ParticleSystemLookupEntry[0];
        /// <summary>
        /// Searched by GetEffectDef in list order, so the first entry of a type hides any later
        /// one.
        /// </summary>
        public List<PrefabEffects> prefabEffects = new List<PrefabEffects>();
        public PrefabBoneJunction[] prefabBoneJunctions = new PrefabBoneJunction[0];
        public GenEffectDef[] genEffects = new GenEffectDef[] {
            new GenEffectDef { effectType = eGenEffectType.GETapGroundEffect, type = eGenEffectVisualType.Sprite, sprite = "Effects/TapGround", limitLifetime = true, lifeTime = 0.5f, fadesOut = true },
            new GenEffectDef { effectType = eGenEffectType.GEDestinationMarker, type = eGenEffectVisualType.Sprite, sprite = "Effects/DestinationMarker" },
            new GenEffectDef { effectType = eGenEffectType.GEPrincessIndicator, type = eGenEffectVisualType.Sprite, sprite = "Effects/PrincessIndicator" },
            new GenEffectDef { effectType = eGenEffectType.GEPrincessSpawn, type = eGenEffectVisualType.Sprite, sprite = "Effects/PrincessSpawn", limitLifetime = true, lifeTime = 1f, fadesOut = true },
            new GenEffectDef { effectType = eGenEffectType.GEPrincessSpawnOverlay, type = eGenEffectVisualType.Sprite, sprite = "Effects/PrincessSpawnOverlay", limitLifetime = true, lifeTime = 1f, fadesOut = true },
            new GenEffectDef { effectType = eGenEffectType.GELightSilo, type = eGenEffectVisualType.AnimatedMesh, mesh = "Effects/LightSilo", meshMaterial = "Effects/LightSilo" },
        };
        /// <summary>
        /// These three references have no initializer, so they hold whatever is assigned on the
        /// scene's object and are null otherwise.
        /// </summary>
        public TracerEffect tracerPrefab;
        public UIAtlas uiAtlas;
        public UIAtlas chestAtlas;
        #endregion

        #region match timings
        public float battleCameraSpeed = 5f;
        public Vector3 initialCameraOffset = new Vector3(0f, 2f, -4f);
        public float initialCameraMoveTime = 1f;
        /// <summary>
        /// Runs from 0 to 1 over a time of 0 to 1, easing at both ends.
        /// </summary>
        public AnimationCurve initialCameraMoveCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        public float overlayFadeInTime = 0.5f;
        public float gameOverAnimationMinDelay = 0.1f;
        public float gameOverAnimationMaxDelay = 0.5f;
        public LastKOData lastKOData = new LastKOData();
        public float resultPopupDelay = 2f;
        public float respawnEffectTime = 1f;
        public float unitDamageFlashTime = 0.15f;
        public float statusEffectFlashRate = 2f;
        public float dustMagnitude = 0.5f;
        /// <summary>
        /// AnimationLoops looks only in this array, so an animation left out is treated as not
        /// looping.
        /// </summary>
        public eSpineAnimationType[] loopingAnimations = new eSpineAnimationType[] {
            eSpineAnimationType.Idle, eSpineAnimationType.Move, eSpineAnimationType.Stun,
            eSpineAnimationType.EngineDoorsOpenIdle, eSpineAnimationType.EngineDoorsCloseIdle,
            eSpineAnimationType.Ability1_Idle, eSpineAnimationType.Ability2_Idle, eSpineAnimationType.Ability3_Idle,
            eSpineAnimationType.ScreenTeamEdit, eSpineAnimationType.ScreenVersus, eSpineAnimationType.MaskIdle,
        };
        /// <summary>
        /// Keyframe arguments are time, value, in-tangent and out-tangent: EaseIn has slope 0 at
        /// the start and 2 at the end, so it starts slow and ends fast, and EaseOut is the reverse.
        /// Callers get these curve objects themselves, not copies.
        /// </summary>
        public NamedCurveEntry[] namedCurves = new NamedCurveEntry[] {
            new NamedCurveEntry { name = eCurveName.Linear, curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) },
            new NamedCurveEntry { name = eCurveName.EaseIn, curve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f)) },
            new NamedCurveEntry { name = eCurveName.EaseOut, curve = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f)) },
            new NamedCurveEntry { name = eCurveName.EaseInOut, curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f) },
        };
        #endregion

        #region ui
        public eSoundFXType closeWindowSoundEffect = eSoundFXType.None;
        public float infoBoxScrollTime = 5f;
        public bool useInnerScreenScrolling = true;
        public bool trackMenuTabTaps;
        public ValueToken[] speedValueTokens = new ValueToken[] {
            new ValueToken { value = 0f, token = "ui_speed_slow" },
            new ValueToken { value = 1.2f, token = "ui_speed_medium" },
            new ValueToken { value = 1.8f, token = "ui_speed_fast" },
        };
        #endregion

        #region look-ups
        /// <summary>
        /// The four rarity getters share RarityEntry; only this one has a non-null fallback, so
        /// callers of the other three must handle null.
        /// </summary>
        public Color GetRarityColor(eRarityType rarity)
        {
            RarityLookupEntry entry = RarityEntry(rarity);
            return entry != null ? entry.color : Color.white;
        }

        public Gradient GetRarityColorGrad(eRarityType rarity)
        {
            RarityLookupEntry entry = RarityEntry(rarity);
            return entry != null ? entry.gradient : null;
        }

        public ParticleEffectArgs GetRarityChestPoof(eRarityType rarity)
        {
            RarityLookupEntry entry = RarityEntry(rarity);
            return entry != null ? entry.chestPoof : null;
        }

        public ParticleEffectArgs GetRarityCardHit(eRarityType rarity)
        {
            RarityLookupEntry entry = RarityEntry(rarity);
            return entry != null ? entry.cardHit : null;
        }

        public Color GetNamedColor(eColorName colorName)
        {
            // Linear scan in array order: the first entry with the name wins.
            for (int i = 0; i < namedColors.Length; i++)
            {
                if (namedColors[i].name == colorName)
                {
                    return namedColors[i].color;
                }
            }
            return Color.white;
        }

        /// <summary>
        /// The tint of a status effect colour; None and unknown ones leave the unit white.
        /// </summary>
        public Color GetNamedColor(NamedColor colorName)
        {
            // Same scan as the eColorName overload, but over statusColors, which is kept
            // separately.
            for (int i = 0; i < statusColors.Length; i++)
            {
                if (statusColors[i].name == colorName)
                {
                    return statusColors[i].color;
                }
            }
            return Color.white;
        }

        /// <summary>
        /// The curve of that name; unknown names run linearly.
        /// </summary>
        public AnimationCurve GetNamedCurve(eCurveName curveName)
        {
            // A match returns the curve stored in the array, so a caller that changes its keys
            // changes it for everyone; the fallback is a new linear curve on every call.
            for (int i = 0; i < namedCurves.Length; i++)
            {
                if (namedCurves[i].name == curveName)
                {
                    return namedCurves[i].curve;
                }
            }
            return AnimationCurve.Linear(0f, 0f, 1f, 1f);
        }

        /// <summary>
        /// The tile colours of a rarity; rarities without their own use the common ones.
        /// </summary>
        public StoreItemColorLookupEntry GetStoreItemColors(eRarityType rarity)
        {
            // First match wins. An unmatched rarity gets entry 0, and lockedColor is returned only
            // when the array is empty, so the result is never null while lockedColor is set.
            for (int i = 0; i < storeItemColors.Length; i++)
            {
                if (storeItemColors[i].rarity == rarity)
                {
                    return storeItemColors[i];
                }
            }
            return storeItemColors.Length > 0 ? storeItemColors[0] : lockedColor;
        }

        public StoreItemColorLookupEntry GetStoreCurrencyItemColors(eCurrencyType currency)
        {
            // Same first-match scan and fallback order as GetStoreItemColors, keyed on currency.
            for (int i = 0; i < storeCurrencyItemColors.Length; i++)
            {
                if (storeCurrencyItemColors[i].currency == currency)
                {
                    return storeCurrencyItemColors[i];
                }
            }
            return storeCurrencyItemColors.Length > 0 ? storeCurrencyItemColors[0] : lockedColor;
        }

        public ParticleSystemLookupEntry ParticleSystemPrefab(eParticleSystemType type)
        {
            // Returns the whole entry so callers also get its rotation; null when the type is
            // absent.
            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i].type == type)
                {
                    return particleSystems[i];
                }
            }
            return null;
        }

        public PrefabEffects GetEffectDef(ePrefabEffectType type)
        {
            // Returns null when the type has no entry, which GetEffectPrefab passes on.
            for (int i = 0; i < prefabEffects.Count; i++)
            {
                if (prefabEffects[i].type == type)
                {
                    return prefabEffects[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The effect's prefab: the other team's variant when theirs is asked for and there is one.
        /// </summary>
        public PrefabEffect GetEffectPrefab(ePrefabEffectType type, bool theirs = false)
        {
            PrefabEffects entry = GetEffectDef(type);
            if (entry == null)
            {
                return null;
            }
            // With theirs true and no theirPrefab set, the shared prefab is returned, so both
            // teams see the same effect.
            return theirs && entry.theirPrefab != null ? entry.theirPrefab : entry.prefab;
        }

        public bool AnimationLoops(eSpineAnimationType animation)
        {
            // Array.IndexOf returns -1 when the animation is absent, so this is a plain membership
            // test over loopingAnimations.
            return Array.IndexOf(loopingAnimations, animation) >= 0;
        }

        /// <summary>
        /// Linear scan in array order, returning null when the rarity has no entry; the four public
        /// rarity getters decide what that null turns into.
        /// </summary>
        private RarityLookupEntry RarityEntry(eRarityType rarity)
        {
            for (int i = 0; i < rarityLookup.Length; i++)
            {
                if (rarityLookup[i].rarity == rarity)
                {
                    return rarityLookup[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Internal and static so that field initializers and RarityLookupEntry can call it.
        /// </summary>
        internal static Gradient TwoColorGradient(Color from, Color to)
        {
            Gradient gradient = new Gradient();
            // Colour keys sit at 0 and 1 and both alpha keys are 1, so only the colour changes:
            // evaluating at 0.5 gives the halfway blend at full opacity.
            gradient.SetKeys(
                new GradientColorKey[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) },
                new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            return gradient;
        }
        #endregion
    }
}
