/*
 * Drives the on-screen view of one battle unit from server match updates. SetContent sets the
 * avatar up for a unit and resets per-unit state, so the same object can be set up again later.
 * Each MatchUpdate.Unit then goes through DirectUpdate or MoveToNewUpdate, which update animation,
 * health, status effects, hit effects and markers. LerpUpdates and Tick smooth the position
 * between packets: a server-derived currentPosition plus an errorOffset that decays over time,
 * pushed forward by velocity. Effects started from Spine effect data are kept in lists and matched
 * by refBackId, so later commands can animate, end or destroy them. Death goes through
 * CommonDeathCleanup, which sets _disposed so that later updates and animation requests are
 * ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.Rendering;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// IDirectional lets SpawnGenEffect pass this avatar as the directional source of the effects
    /// it creates.
    /// </summary>
    public class UnitAvatar
        : MonoBehaviour,
            IDirectional
    {
        /// <summary>
        /// None of these component references are serialized by Unity. Awake fills each one from a
        /// lookup built by InstaFinderUtils, matched by the string key passed next to it.
        /// </summary>
        [NonSerialized]
        public MeshCollider Shadow_MeshCollider;

        [NonSerialized]
        public MeshFilter Visual_MeshFilter;

        [NonSerialized]
        public MeshFilter Shadow_MeshFilter;

        [NonSerialized]
        public MeshRenderer Visual_MeshRenderer;

        [NonSerialized]
        public MeshRenderer Shadow_MeshRenderer;

        [NonSerialized]
        public ParticleSystem walkDust_ParticleSystem;

        [NonSerialized]
        public ParticleSystemAutoDepth walkDust_ParticleSystemAutoDepth;

        [NonSerialized]
        public ParticleSystemRenderer walkDust_ParticleSystemRenderer;

        [NonSerialized]
        public SkeletonAnimation Visual_SkeletonAnimation;

        [NonSerialized]
        public SkeletonAutoDepth Visual_SkeletonAutoDepth;

        [NonSerialized]
        public SkeletonGhost Visual_SkeletonGhost;

        [NonSerialized]
        public SortingGroup Visual_SortingGroup;

        [NonSerialized]
        public SortingGroup Shadow_SortingGroup;

        [NonSerialized]
        public SpineBillboard Visual_SpineBillboard;

        [NonSerialized]
        public SpriteRenderer TeamOnePrincessTargetVisual_SpriteRenderer;

        [NonSerialized]
        public SpriteRenderer TeamTwoPrincessTargetVisual_SpriteRenderer;

        [NonSerialized]
        public SpriteRendererAutoDepth TeamOnePrincessTargetVisual_SpriteRendererAutoDepth;

        [NonSerialized]
        public SpriteRendererAutoDepth TeamTwoPrincessTargetVisual_SpriteRendererAutoDepth;

        [NonSerialized]
        public Transform UnitPrefab_Transform;

        [NonSerialized]
        public Transform Visual_Transform;

        [NonSerialized]
        public Transform Shadow_Transform;

        [NonSerialized]
        public Transform walkDust_Transform;

        [NonSerialized]
        public Transform TeamOnePrincessTarget_Transform;

        [NonSerialized]
        public Transform TeamOnePrincessTargetVisual_Transform;

        [NonSerialized]
        public Transform TeamTwoPrincessTarget_Transform;

        [NonSerialized]
        public Transform TeamTwoPrincessTargetVisual_Transform;

        [NonSerialized]
        public UnitAvatar UnitPrefab_UnitAvatar;

        /// <summary>
        /// Team colours fetched in SetContent. Later they are read only by PlayDeathEffects to tint
        /// the death particles.
        /// </summary>
        protected TeamColorDef _teamColors;

        public bool Disposed
        {
            get { return _disposed; }
        }

        public int Level
        {
            get { return _level; }
        }

        public uint UnitId
        {
            get { return _unitId; }
        }

        public UnitDef UnitDef
        {
            get { return _unitDef; }
        }

        public CardInst CardInst
        {
            get { return _cardInst; }
        }

        public int TeamId
        {
            get { return _teamId; }
        }

        public UnitType UnitType
        {
            get { return _unitType; }
        }

        public Vector3 Position { get { return transform.position; } }

        /// <summary>
        /// A transmuted unit uses the HP bar offset from its transmutation definition instead of
        /// the base definition, so the bar follows the changed body.
        /// </summary>
        public Vector2 HpBarOffset
        {
            get
            {
                if (_transmutated)
                {
                    return UnitDef.transmutation.hpBarOffset;
                }

                return UnitDef.hpBarOffset;
            }
        }

        /// <summary>
        /// Builds one name-keyed component dictionary for this object, then assigns each field by
        /// key. A reference whose key is not found stays as whatever InstaFinderUtils.Set leaves
        /// it.
        /// </summary>
        private void Awake()
        {
Dictionary<string, Component> dic;
InstaFinderUtils.Dic(gameObject, out dic);
InstaFinderUtils.Set(ref Shadow_MeshCollider, "Shadow_MeshCollider", dic);
InstaFinderUtils.Set(ref Visual_MeshFilter, "Visual_MeshFilter", dic);
InstaFinderUtils.Set(ref Shadow_MeshFilter, "Shadow_MeshFilter", dic);
InstaFinderUtils.Set(ref Visual_MeshRenderer, "Visual_MeshRenderer", dic);
InstaFinderUtils.Set(ref Shadow_MeshRenderer, "Shadow_MeshRenderer", dic);
InstaFinderUtils.Set(ref walkDust_ParticleSystem, "walkDust_ParticleSystem", dic);
InstaFinderUtils.Set(ref walkDust_ParticleSystemAutoDepth, "walkDust_ParticleSystemAutoDepth", dic);
InstaFinderUtils.Set(ref walkDust_ParticleSystemRenderer, "walkDust_ParticleSystemRenderer", dic);
InstaFinderUtils.Set(ref Visual_SkeletonAnimation, "Visual_SkeletonAnimation", dic);
InstaFinderUtils.Set(ref Visual_SkeletonAutoDepth, "Visual_SkeletonAutoDepth", dic);
InstaFinderUtils.Set(ref Visual_SkeletonGhost, "Visual_SkeletonGhost", dic);
InstaFinderUtils.Set(ref Visual_SortingGroup, "Visual_SortingGroup", dic);
InstaFinderUtils.Set(ref Shadow_SortingGroup, "Shadow_SortingGroup", dic);
InstaFinderUtils.Set(ref Visual_SpineBillboard, "Visual_SpineBillboard", dic);
InstaFinderUtils.Set(ref TeamOnePrincessTargetVisual_SpriteRenderer, "TeamOnePrincessTargetVisual_SpriteRenderer", dic);
InstaFinderUtils.Set(ref TeamTwoPrincessTargetVisual_SpriteRenderer, "TeamTwoPrincessTargetVisual_SpriteRenderer", dic);
InstaFinderUtils.Set(ref TeamOnePrincessTargetVisual_SpriteRendererAutoDepth, "TeamOnePrincessTargetVisual_SpriteRendererAutoDepth", dic);
InstaFinderUtils.Set(ref TeamTwoPrincessTargetVisual_SpriteRendererAutoDepth, "TeamTwoPrincessTargetVisual_SpriteRendererAutoDepth", dic);
InstaFinderUtils.Set(ref UnitPrefab_Transform, "UnitPrefab_Transform", dic);
InstaFinderUtils.Set(ref Visual_Transform, "Visual_Transform", dic);
InstaFinderUtils.Set(ref Shadow_Transform, "Shadow_Transform", dic);
InstaFinderUtils.Set(ref walkDust_Transform, "walkDust_Transform", dic);
InstaFinderUtils.Set(ref TeamOnePrincessTarget_Transform, "TeamOnePrincessTarget_Transform", dic);
InstaFinderUtils.Set(ref TeamOnePrincessTargetVisual_Transform, "TeamOnePrincessTargetVisual_Transform", dic);
InstaFinderUtils.Set(ref TeamTwoPrincessTarget_Transform, "TeamTwoPrincessTarget_Transform", dic);
InstaFinderUtils.Set(ref TeamTwoPrincessTargetVisual_Transform, "TeamTwoPrincessTargetVisual_Transform", dic);
InstaFinderUtils.Set(ref UnitPrefab_UnitAvatar, "UnitPrefab_UnitAvatar", dic);
            // MoveToNewUpdate and CommonDeathCleanup test these protected copies for null before
            // they toggle the team selection markers.
            teamOnePrincessTarget = TeamOnePrincessTarget_Transform;
            teamTwoPrincessTarget = TeamTwoPrincessTarget_Transform;
        }

        /// <summary>
        /// Casts the int directly to eSoundFXType, so callers that only have a raw number can still
        /// trigger a sound.
        /// </summary>
        public void PlaySound(int sound)
        {
            Game.PlaySound((eSoundFXType) sound);
        }

        protected UnitType _unitType;
        protected UnitDef _unitDef;
        protected CardInst _cardInst;
        protected int _teamId;
        protected uint _unitId;

        /// <summary>
        /// World velocity per second. Tick uses it to move currentPosition forward between packets.
        /// LerpUpdates sets it from packet deltas, PredictionMove sets it from input, and death
        /// cleanup sets it to zero.
        /// </summary>
        public Vector3 velocity = Vector3.zero;

        /// <summary>
        /// Gap between where the unit is drawn and currentPosition. LerpUpdates folds position
        /// corrections into it so the unit does not jump, and Tick shrinks it toward zero.
        /// </summary>
        protected Vector3 errorOffset;
        protected Vector3 velocityError;
        /// <summary>
        /// Server-derived position that Tick moves forward by velocity. The drawn position is this
        /// plus errorOffset.
        /// </summary>
        protected Vector3 currentPosition;
        protected Vector3 currentVelocity;

        /// <summary>
        /// Speed used for predicted movement and for the Move animation time scale. LerpUpdates
        /// sets it from packet deltas; OnMatchStart sets it from the princess speed attribute.
        /// </summary>
        protected float currentMoveSpeed;
        /// <summary>
        /// Animation start time from the latest update. PredictionMove reuses it so a predicted
        /// Move keeps the same timestamp.
        /// </summary>
        protected float lastAnimationTimestamp;

        /// <summary>
        /// Effects owned by this unit. Gen and prefab effects carry a refBackId from
        /// SpineEffectControlDef.identifier, which the create, animate and destroy commands use to
        /// find them again.
        /// </summary>
        protected List<GenEffect> _genEffects = new List<GenEffect>();
        protected List<ParticleSystemHolder> _particleSystems = new List<ParticleSystemHolder>();
        protected List<PrefabEffect> _prefabEffects = new List<PrefabEffect>();

        protected bool _transmutated;

        protected int _level;

        protected Transform teamOnePrincessTarget;
        protected Transform teamTwoPrincessTarget;

        /// <summary>
        /// Set by CommonDeathCleanup. While true, SetAnimation turns any request into Death, and
        /// PredictionMove does nothing.
        /// </summary>
        public bool dead;

        /// <summary>
        /// LerpUpdates reads nextFrame for position changes and lastFrame for the death timestamp.
        /// </summary>
        public MatchUpdate.Unit lastFrame;
        public MatchUpdate.Unit nextFrame;

        /// <summary>
        /// Last known server values. An update overwrites a field only when its serializedState
        /// flag says that field changed, so the other fields keep older values.
        /// </summary>
        public struct SerializedData
        {
            public Vector3 lastPosition;
            public float lastCurHealth;
            public float lastMaxHealth;
            public eSpineAnimationType lastAnimation;
        }

        public SerializedData lastData;

        public SkeletonAnimation spineSkeleton;
        public GameObject shadow;
        public float healthPercent = 1;

        public Vector3 lastUpdatedPosition;

        protected TinySpineAnimationInst _animations;
        protected TinySpineAnimationInst _transmuteAnimations;
        /// <summary>
        /// Last animation requested through SetAnimation. It is compared with each new request so
        /// repeated updates do not restart the clip.
        /// </summary>
        private eSpineAnimationType _currentAnimation;
        private eUnitFacingDirection _facingDirection;

        /// <summary>
        /// Timestamp of the last animation started. A new timestamp restarts even the same
        /// animation.
        /// </summary>
        private float _lastStart;

        protected CmpHpBar _hpBar;
        public float lastHPPercent;

        /// <summary>
        /// Effect type for the spotlight beam that follows a princess after she spawns.
        /// </summary>
        private eGenEffectType _lightbeamEffect = eGenEffectType.GELightSilo;

        private GenEffectDef _lightBeamEffectDef;
        private GenEffect _lightBeamEffect;
        /// <summary>
        /// Keeps the beam 1.5 units below the unit's transform; TickPrincessEffects applies it
        /// every frame.
        /// </summary>
        private Vector3 _lightBeamFollowOffset = new Vector3(0, -1.5f, 0);

        public bool donePrincessIntro;

        /// <summary>
        /// Loaded by CreatePrincessSpawnEffects. MoveToNewUpdate and SetDestinationMarker create
        /// the marker from this def, so the princess spawn effects must run first.
        /// </summary>
        private GenEffectDef _destinationMarkerEffectDef;
        private GenEffect _destinationMarkerEffect;
        private eGenEffectType _destinationMarkerEffectType = eGenEffectType.GEDestinationMarker;

        private GenEffectDef _indicatorEffectDef;
        private GenEffect _indicatorEffect;
        private eGenEffectType _indicatorEffectType = eGenEffectType.GEPrincessIndicator;

        /// <summary>
        /// Base tint that the status-effect colour cycle blends from. A damage flash sets it to red
        /// and TickDamageTimer moves it back to white.
        /// </summary>
        private UnityEngine.Color _currentColorTint = UnityEngine.Color.white;

        public PrincessDef princessDef;

        public bool ourUnit;
        private PrincessPlayerData _playerData;
        public UnitSizeDef sizeDef;
        /// <summary>
        /// Spine skin name passed when the animation sets are initialised. Only princesses get a
        /// non-empty name.
        /// </summary>
        private string _skinName = String.Empty;

        /// <summary>
        /// Phase, in radians, of the status colour pulse. PingPongStatusEffectColors advances it
        /// and moves to the next cycle entry each time it passes 2π.
        /// </summary>
        protected float _statusEffectColorTimer;
        protected int _statusEffectColorIndex;
        /// <summary>
        /// Status effect definitions that have a colour, in the order they were first seen. Entries
        /// whose effect has ended are dropped lazily when the cycle reaches them.
        /// </summary>
        protected List<StatusEffectDef> _statusColorCycle;

        /// <summary>
        /// Active status effect visuals, keyed by status definition id.
        /// </summary>
        protected Dictionary<int, StatusEffectVisual> _statusEffectLookup;

        /// <summary>
        /// Once true, MoveToNewUpdate, DirectUpdate, LerpUpdates, SetAnimation and
        /// PlayDeathAnimation return at once. SetContent clears it.
        /// </summary>
        protected bool _disposed;

        /// <summary>
        /// Packet id of the last update applied. LerpUpdates flags the avatar for removal when the
        /// current frame is more than 20 packets ahead of it.
        /// </summary>
        public ulong lastUpdatedPacketId = 0;
        public bool removeForNoRecentUpdates;

        private float _currentDamageFlashTimer;
        public float lastHealth;
        /// <summary>
        /// Set by PredictionMove. While it is set, MoveToNewUpdate keeps Move playing for the first
        /// few updates even if the server still reports Idle.
        /// </summary>
        public bool predictingMove;
        public int predictingMoveFrameCounter;

        /// <summary>
        /// Copied from the transform every Tick.
        /// </summary>
        public Vector3 currentDamageLabelPos;

        /// <summary>
        /// Sets the avatar up for a server unit. It resets per-unit state, finds the definition and
        /// size data for the unit type, builds the Spine animation sets, and then runs DirectUpdate
        /// so the first packet goes through the same path as later ones. Order matters here: the
        /// animation sets, the status dictionaries and lastData must exist before DirectUpdate,
        /// because MoveToNewUpdate reads all of them.
        /// </summary>
        public virtual void SetContent(MatchUpdate.Unit unit, ulong packetId)
        {
            princessDef = null;
            _cardInst = null;
            donePrincessIntro = false;
            removeForNoRecentUpdates = false;
            lastUpdatedPacketId = packetId;
            _currentDamageFlashTimer = 0;
            _currentColorTint = UnityEngine.Color.white;
            _disposed = false;
            _unitId = unit.unitId;
            _teamId = unit.teamId;
            _unitType = unit.unitType;
            _level = unit.level;
            dead = false;
            _transmutated = unit.transmutated;
            // Marks the unit as ours when its team matches the local player's team. This choice
            // decides hit sparks, effect colours, voices and material swaps.
            ourUnit = TeamId == Game.instance.myPlayerData.team;

            // Hidden units still get set up fully; only the GameObject is switched off.
            gameObject.SetActive(unit.visible);
            // New collections on every call, so status effects from an earlier setup do not carry
            // over.
            _statusEffectLookup = new Dictionary<int, StatusEffectVisual>();
            _statusColorCycle = new List<StatusEffectDef>();

            TeamColorDef colors = Game.instance.GetTeamColor(unit.teamId);

            // Resetting to None makes the first SetAnimation call during DirectUpdate play,
            // instead of being skipped as a repeat.
            _currentAnimation = eSpineAnimationType.None;
            // Each unit type reads its own definition table and size data. Princesses and team
            // fighters also get a CardInst: from the player's collection when PlayerManager.cards
            // is loaded, otherwise a new CardInst for that card id.
            switch (unit.unitType)
            {
                case UnitType.Manakin:
                    _unitDef = TinyDefinition.LookupDefinition<ManakinDef>(unit.unitDefID);
                    sizeDef = DefManager.manakinData.sizeDef;
                    break;
                case UnitType.Engine:
                    _unitDef = TinyDefinition.LookupDefinition<EngineDef>(unit.unitDefID);
                    sizeDef = DefManager.engineData.sizeDef;
                    break;
                case UnitType.Princess:
                    // For a princess, unitDefID is the typeDefId of a Hero card. The card lookup
                    // gives the card id, and its typeDefId gives the PrincessDef, which also
                    // serves as _unitDef.
                    CardDef heroCardDef = DefManager.cardDataFile.GetCardDefOfTypeAndTypeDefId(eCardType.Hero, unit.unitDefID);
                    princessDef = TinyDefinition.LookupDefinition<PrincessDef>(heroCardDef.typeDefId);
                    _cardInst = PlayerManager.cards != null ? PlayerManager.cards.GetInst(heroCardDef.id) : new CardInst(heroCardDef.id);
                    _unitDef = princessDef;
                    sizeDef = DefManager.princessData.sizeDef;
                    break;
                case UnitType.TeamFighter:
                    CardDef troopCardDef = DefManager.cardDataFile.GetCardDefOfTypeAndTypeDefId(eCardType.Troop, unit.unitDefID);
                    _unitDef = TinyDefinition.LookupDefinition<TeamFighterDef>(unit.unitDefID);
                    _cardInst = PlayerManager.cards != null ? PlayerManager.cards.GetInst(troopCardDef.id) : new CardInst(troopCardDef.id);
                    sizeDef = DefManager.teamFighterData.sizeDef;
                    break;
                case UnitType.Minion:
                    _unitDef = TinyDefinition.LookupDefinition<MinionDef>(unit.unitDefID);
                    sizeDef = DefManager.minionData.sizeDef;
                    break;
            }

            // Only princesses use skins. The default is "Standard", and a SkinDef found for
            // skinDefId replaces it.
            _skinName = String.Empty;
            if (_unitType == UnitType.Princess)
            {
                _skinName = "Standard";
                SkinDef skinDef = TinyDefinition.LookupDefinition<SkinDef>(unit.skinDefId);
                if(skinDef != null)
                {
                    _skinName = skinDef.SkinName;
                }
            }

            // Both animation sets drive the same spineSkeleton. The transmute set is built only
            // when the definition enables transmutation, so every transmuted branch relies on that
            // flag being set.
            _animations = new TinySpineAnimationInst(this, _unitDef.animationDef, _unitDef, spineSkeleton, true);
            if (_unitDef.transmutation.enabled)
            {
                _transmuteAnimations = new TinySpineAnimationInst(this, _unitDef.transmutation.animationOverrideDef, _unitDef, spineSkeleton, true);
            }

            // Re init with the new unit def's
            if (_transmuteAnimations != null)
            {
                _transmuteAnimations.Initialize(unit.facing, _skinName);
            }
            // The base set is initialised last, so its skin and facing are the ones on the shared
            // skeleton. The transmuted re-initialisation further down overrides this for units
            // that are already transmuted.
            _animations.Initialize(unit.facing, _skinName);
            // baseScale scales the whole unit and skeletonScale scales only the Spine child, so
            // the two multiply. For example, 1.2 and 0.5 give the skeleton an overall scale of
            // 0.6.
            transform.localScale = new Vector3(sizeDef.baseScale, sizeDef.baseScale, sizeDef.baseScale);
            spineSkeleton.transform.localScale = new Vector3(sizeDef.skeletonScale, sizeDef.skeletonScale, sizeDef.skeletonScale);

            // Engines keep their shadow as authored. For other units, the shadow's z offset is
            // negated when the game view is flipped, so it stays on the same visual side.
            if (unit.unitType != UnitType.Engine)
            {
                shadow.transform.localScale = sizeDef.shadowScale;
                shadow.transform.localPosition = new Vector3(0,0, (_unitDef.shadowZOffset) * ((Game.instance!= null && Game.instance.visuallyFlip)?-1:1));
            }

            _teamColors = colors;

            // Seeded before DirectUpdate so that health and position have values even when the
            // packet's change flags are clear.
            lastData.lastPosition = unit.position;
            lastData.lastCurHealth = unit.curHealth;
            lastData.lastMaxHealth = unit.maxHealth;

            DirectUpdate(unit, packetId);

            // Outside Match and Overtime no bar is created here; OnMatchStart creates it later.
            if (Game.instance.gameState == eGameState.Match || Game.instance.gameState == eGameState.Overtime)
            {
                CreateHpBar();
            }

            // Material overrides stay on spineSkeleton between SetContent calls. So enemy units
            // add each swap only if it is missing, and our own units remove any swap left from an
            // earlier setup.
            if (TeamId != Game.instance.myPlayerData.team)
            {
                for (int j = 0; j < _unitDef.materialSwaps.Length; j++)
                {
                    UnitMaterialSwap matSwap = _unitDef.materialSwaps[j];
                    if (!spineSkeleton.CustomMaterialOverride.ContainsKey(matSwap.OriginalMaterial))
                    {
                        spineSkeleton.CustomMaterialOverride.Add(matSwap.OriginalMaterial, matSwap.NewMaterial);
                    }
                }
            }
            else
            {
                for (int j = 0; j < _unitDef.materialSwaps.Length; j++)
                {
                    UnitMaterialSwap matSwap = _unitDef.materialSwaps[j];
                    if (spineSkeleton.CustomMaterialOverride.ContainsKey(matSwap.OriginalMaterial))
                    {
                        spineSkeleton.CustomMaterialOverride.Remove(matSwap.OriginalMaterial);
                    }
                }
            }

            // Team fighters get the shared spawn burst. Princesses start in Idle and either wait
            // hidden for the intro sequence or spawn straight away with their spotlight effects.
            if (unit.unitType == UnitType.TeamFighter)
            {
                CreateSpawnEffect(unit.position, colors);
            }
            else if (unit.unitType == UnitType.Princess)
            {
                _animations.PlayAnimation(eSpineAnimationType.Idle);
                if (Game.instance.gameState == eGameState.PreMatch)
                {
                    // Fully transparent and without a shadow during PreMatch.
                    // PlayPrincessIntroSequenceCR fades the skeleton in and shows the shadow, and
                    // OnMatchStart restores white.
                    spineSkeleton.Skeleton.SetColor(new Color(0, 0, 0, 0));
                    shadow.SetActive(false);
                }
                else
                {
                    CreatePrincessSpawnEffects(colors);
                    if (TeamId == Game.instance.OurTeamId) {
                        princessDef.PlayVoice(PrincessVoiceType.Spawn);
                    }


                }
            }

            // Runs after the base set's initialisation so a unit that is already transmuted ends
            // up showing the transmute skin and facing.
            if (_transmutated)
            {
                _transmuteAnimations.Initialize(unit.facing, _skinName);
            }

            // Keeps the last playerData entry whose team matches. If no entry matches, _playerData
            // keeps its earlier value.
            for (int i = 0; i < Game.instance.playerData.Count; i++)
            {
                PrincessPlayerData data = Game.instance.playerData[i];
                if (data.team == _teamId)
                {
                    _playerData = data;
                }
            }

            // Snaps the drawn and tracked positions to the last known server position and clears
            // any smoothing error, so a reconfigured avatar does not glide from where it was
            // before.
            transform.position = lastData.lastPosition;
            lastUpdatedPosition = lastData.lastPosition;

            errorOffset = Vector3.zero;
            currentPosition = lastData.lastPosition;

            // For each prefab bone junction in the game definition, every bone whose name contains
            // the junction's prefix gets a prefab effect that follows that bone. For example, one
            // junction matching two bones creates two effects, both tracked in _prefabEffects so
            // that death cleanup kills them.
            for (int j = 0; j < Game.instance.gameDef.prefabBoneJunctions.Length; j++)
            {
                List<Bone> bones = FindBonesContainingName(Game.instance.gameDef.prefabBoneJunctions[j].bonePrefix.ToString());
                for (int i = 0; i < bones.Count; i++)
                {
                    PrefabEffect effect =
                        Game.instance.CreatePrefabEffect(Game.instance.gameDef.prefabBoneJunctions[j].effectType,
                                                   bones[i].GetWorldPosition(spineSkeleton.transform),
                                                   false, 0, 0, 0, false, _teamId);
                    effect.toFollow = this;
                    effect.followBoneName = bones[i].data.name;
                    effect.activeOn = Game.instance.gameDef.prefabBoneJunctions[j].activeOn;
                    _prefabEffects.Add(effect);
                }
            }
        }

        /// <summary>
        /// Creates the effects a princess shows when she spawns: a tinted spotlight beam and a team
        /// indicator, both following the unit, plus the spawn burst. It also sets up walk dust with
        /// emission off.
        /// </summary>
        private void CreatePrincessSpawnEffects(TeamColorDef colors)
        {
            GenEffectDef.LoadAndCacheGenEffectDef(_lightbeamEffect, ref _lightBeamEffectDef);
            _lightBeamEffect = Game.instance.CreateGenEffect(_lightBeamEffectDef, transform.position);
            Game.SetRendererTintColor(_lightBeamEffect.MeshContainer_MeshRenderer, colors.princessSpotlightColor);
            _lightBeamEffect.FollowTransform(transform, _lightBeamFollowOffset);
            // The destination marker is only loaded here, not created. MoveToNewUpdate creates it
            // later when the princess moves toward a destination.
            GenEffectDef.LoadAndCacheGenEffectDef(_destinationMarkerEffectType, ref _destinationMarkerEffectDef);
            GenEffectDef.LoadAndCacheGenEffectDef(_indicatorEffectType, ref _indicatorEffectDef);
            _indicatorEffect = Game.instance.CreateGenEffect(_indicatorEffectDef, transform.position);
            _indicatorEffect.FollowTransform(transform, Vector3.zero);
            _indicatorEffect.SpriteContainer_SpriteRenderer.color = colors.colorTint;

            CreateSpawnEffect(transform.position, Game.instance.GetTeamColor(TeamId));

            // Dust emission starts off. LerpUpdates turns it on only while a princess moves faster
            // than GameDefinition.dustMagnitude.
            ParticleSystem.EmissionModule em = walkDust_ParticleSystem.emission;
            em.enabled = false;
            walkDust_Transform.SetActive(true);
            // The dust is turned to -90 degrees about Y when the unit looks like it faces left
            // after any view flip, and to +90 otherwise. For example, a unit facing Right with
            // visuallyFlip on is drawn facing left, so it gets -90.
            var facingLeft = (_facingDirection == eUnitFacingDirection.Left);
            if (Game.instance.visuallyFlip)
            {
                facingLeft = !facingLeft;
            }
            Quaternion rot = walkDust_Transform.rotation;
            rot.eulerAngles = new Vector3(0, facingLeft ? -90 : 90, 0);
            walkDust_Transform.rotation = rot;
        }

        /// <summary>
        /// Creates a bar only if the game screen exists, no bar is present yet and the unit is not
        /// an Engine. Repeated calls are therefore harmless.
        /// </summary>
        public void CreateHpBar()
        {
            if (ScreenGame.instance != null && _hpBar == null && _unitType != UnitType.Engine)
            {
                _hpBar = CmpHpBar.Spawn(ScreenGame.instance.ScreenGame_Transform);
                _hpBar.SetUnit(this);
            }
        }

        /// <summary>
        /// Destroys the bar and clears the reference, so CreateHpBar can make a new one later.
        /// </summary>
        public void DestroyHpBar()
        {
            if (_hpBar != null)
            {
                _hpBar.Destroy();
                _hpBar = null;
            }
        }

        /// <summary>
        /// currentDepth is passed by reference so the HP bar can read and update a counter shared
        /// across avatars.
        /// </summary>
        public void SetHpBarDepth(ref int currentDepth)
        {
            if (_hpBar != null)
            {
                _hpBar.SetHpBarDepth(ref currentDepth);
            }
        }

        public eUnitFacingDirection FacingDirection()
        {
            return _facingDirection;
        }

        public void SetFacingDirection(eUnitFacingDirection dir)
        {
            _facingDirection = dir;
        }


        /// <summary>
        /// Princesses take their move speed from the player's Speed attribute, which predicted
        /// movement needs. They are also set back to white in case the PreMatch transparency is
        /// still applied.
        /// </summary>
        public void OnMatchStart()
        {
            CreateHpBar();
            if (UnitType == UnitType.Princess)
            {
                currentMoveSpeed = PlayerManager.GetCurrentPrincessAttribVal(Attrib.Speed);
                spineSkeleton.skeleton.SetColor(UnityEngine.Color.white);
            }
        }

        /// <summary>
        /// Removes the HP bar and all status effect visuals once the match is over.
        /// </summary>
        public void OnPostMatch()
        {
            DestroyHpBar();
            CleanupStatusEffects();
        }

        /// <summary>
        /// Plays hit feedback on this unit from the attacker's definition. Negative attacker ids
        /// and attackers that cannot be found are skipped.
        /// </summary>
        public void HitEffect(int attackerId)
        {
            UnitAvatar hitMe = null;
            if (attackerId >= 0 && Game.instance.TryGetUnit((uint) attackerId, out hitMe))
            {
                // Runs after the attacker's hitEffectDelay, so the spark lines up with that
                // attacker's attack animation rather than with when the packet arrived.
                MonoBehaviorUtility.DelayedFunction(() =>
                {
                    // Left is true when the attacker is left of this unit in world x. A flipped
                    // view inverts it so the offset and prefab effect match what is on screen.
                    bool left = hitMe.Position.x < Position.x;
                    Vector3 directionVec = left ? Vector3.left : Vector3.right;
                    if (Game.instance != null && Game.instance.visuallyFlip) {
                        left = !left;
                    }
                    // The spark is placed at this unit's position plus the left or right pursue
                    // offset, with up to 0.05 of random jitter on x and z so repeated hits do not
                    // stack exactly.
                    Vector3 position = Position + (left
                                              ? _unitDef.leftProjectilePersueOffset
                                              : _unitDef.projectilePersueOffset) +
                                       new Vector3(UnityEngine.Random.value * .05f, 0,
                                                   UnityEngine.Random.value * .05f);
                    // Chooses the attacker's spark for our side or for the other side, depending
                    // on whether the attacker is ours. A None type skips the gen effect.
                    var effectType = hitMe.ourUnit ? hitMe._unitDef.ourHitSparkEffect : hitMe._unitDef.theirHitSparkEffect;
                    if (effectType != eGenEffectType.None)
                    {
                        GenEffectDef hitEffect = null;
                        GenEffectDef.LoadAndCacheGenEffectDef(effectType, ref hitEffect);
                        GenEffect effect = Game.instance.CreateGenEffect(hitEffect, position);
                        // The gen spark faces Right when the attacker's x is greater than this
                        // unit's x, and Left otherwise, using unflipped world positions.
                        effect.SetFacingDirection(hitMe.Position.x > Position.x
                                                ? eUnitFacingDirection.Right
                                                : eUnitFacingDirection.Left);
                    }
                    // The prefab spark is independent of the gen spark. It gets the left flag and
                    // this unit's team.
                    if (hitMe.UnitDef.PrefabHitSparkEffect != ePrefabEffectType.None)
                    {
                        Game.instance.CreatePrefabEffect(hitMe.UnitDef.PrefabHitSparkEffect, position, left, 0,0,0,false, _teamId);
                    }

                    if (hitMe.UnitDef.hitSparkSound != eSoundFXType.None) {
                        Game.PlaySound(_unitDef.hitSparkSound);
                    }
                }, hitMe.UnitDef.hitEffectDelay);
            }
        }

        /// <summary>
        /// Applies one server update to everything except position, which DirectUpdate or
        /// LerpUpdates handle. It covers death, transmutation, animation with move-prediction hold,
        /// health, hit feedback, status effects, facing-dependent dust, target markers and the
        /// destination marker.
        /// </summary>
        public virtual void MoveToNewUpdate(MatchUpdate.Unit unit, ulong packetId)
        {
            if (_disposed)
            {
                return;
            }

            // A death timestamp starts the death animation and fade. A bare isDead flag only runs
            // cleanup and shows no death visuals.
            if (unit.deathTimestamp > 0)
            {
                PlayDeathAnimation();
                return;
            }

            if (unit.isDead)
            {
                CommonDeathCleanup();
                return;
            }

            GameDef gameDef = ArenaStars.GameDefinition;

            lastUpdatedPacketId = packetId;

            // Captured before overwriting, so the dust rotation further down runs only when facing
            // actually changed.
            bool facingChanged = _facingDirection != unit.facing;
            _facingDirection = unit.facing;

            //check if we changed transmutation state
            if (!_transmutated && unit.transmutated)
            {
                // Entering transmutation re-initialises the transmute set, and leaving it
                // re-initialises the base set. This way the skeleton shows the right skin and
                // facing before SetAnimation plays.
                _transmuteAnimations.Initialize(unit.facing, _skinName);
            }
            else if (_transmutated && !unit.transmutated)
            {
                _animations.Initialize(unit.facing, _skinName);
            }

            _transmutated = unit.transmutated;

            bool setAnimation = true;
            if (unit.serializedState.animChanged)
            {
                lastData.lastAnimation = unit.animationId;
            }

            // While a locally predicted Move is playing and the server still says Idle, the Move
            // is kept for the first three updates after PredictionMove. For example, counter
            // values 0, 1 and 2 force Move, and at 3 the server's Idle is applied.
            if (_currentAnimation == eSpineAnimationType.Move && lastData.lastAnimation == eSpineAnimationType.Idle &&
                predictingMove)
            {
                if (predictingMoveFrameCounter < 3)
                {
                    setAnimation = false;
                }
            }

            if (setAnimation)
            {
                SetAnimation(lastData.lastAnimation, unit.animationTimestamp, unit.animationSpeed, unit.facing);
            }
            else
            {
                SetAnimation(eSpineAnimationType.Move, unit.animationTimestamp, unit.animationSpeed, unit.facing, true);
            }

            // Counts updates since the last PredictionMove, which reset it to 0.
            predictingMoveFrameCounter++;

            lastAnimationTimestamp = unit.animationTimestamp;

            // Health fields update only when flagged, so healthPercent always uses the latest
            // known pair. For example, current 30 and max 120 give 0.25.
            if (unit.serializedState.curHealthChanged)
            {
                lastData.lastCurHealth = unit.curHealth;
            }

            if (unit.serializedState.maxHealthChanged)
            {
                lastData.lastMaxHealth = unit.maxHealth;
            }

            healthPercent = lastData.lastCurHealth / lastData.lastMaxHealth;

            gameObject.SetActive(unit.visible);

            // A hit starts a red flash that TickDamageTimer fades back to white over
            // unitDamageFlashTime.
            if (unit.hitFrame)
            {
                _currentDamageFlashTimer = Game.instance.gameDef.unitDamageFlashTime;
                _currentColorTint = Color.red;
                eSoundFXType takeDamageSfx = _unitDef.takeDamageSound;
                // Each active status effect can replace the take-damage sound; when several do,
                // the last one in the list wins. Their hit effects all run.
                for (int i = 0; i < unit.statusEffects.Count; i++)
                {
                    var statusEffectDef = unit.statusEffects[i].def;

                    if (statusEffectDef.modifiedHitSound != eSoundFXType.None)
                    {
                        takeDamageSfx = statusEffectDef.modifiedHitSound;
                    }

                    for (int j = 0; j < statusEffectDef.hitEffectJSON.Length; j++)
                    {
                        RunSpineEffect(statusEffectDef.hitEffectJSON[j]);
                    }
                }

                Game.PlaySound(takeDamageSfx);
                if (_unitType == UnitType.Princess) {
                    princessDef.PlayVoice(PrincessVoiceType.TakeDamage);
                }
            }

            // damageT maps damage between the min and max shake values onto 0 to 1. For example,
            // with min 10 and max 110, 60 damage gives 0.5, and 200 damage is clamped to 1.
            if (unit.damageTaken > 0)
            {
                HitEffect(unit.attackerId);

                float damageT = Mathf.Clamp01((unit.damageTaken - gameDef.minPrincessAndEngineDmgHpShake)
                                              / (gameDef.maxPrincessAndEngineDmgHpShake -
                                                 gameDef.minPrincessAndEngineDmgHpShake));
                // Only the two princess avatars shake the princess HP bar; Engines shake theirs.
                if (this == Game.currentPrincessAvatar || this == Game.opponentPrincessAvatar)
                {
                    ScreenGame.ShakePrincessHPBar(this, damageT);
                }
                else if (UnitType == UnitType.Engine)
                {
                    ScreenGame.ShakeEngineHPBar(this, damageT);
                }

                // Damage and heal numbers pass 1 for our team's units and 2 for the other team's.
                GAME.DamageNumber(unit.damageTaken, Color.black, transform, TeamId == Game.instance.OurTeamId ? 1 : 2);
            }

            if (unit.damageHealed > 0)
            {
                GAME.HealNumber(unit.damageHealed, Color.black, transform, TeamId == Game.instance.OurTeamId ? 1 : 2);
            }
            lastHealth = lastData.lastCurHealth;

            //handle any status effects
            //update any status effects - cache up new ones & remove old ones
            Dictionary<int, bool> seen = new Dictionary<int, bool>();
            // Every status effect in the update is marked as seen. A definition id not yet in the
            // lookup gets a new visual, its create effects run, and it joins the colour cycle if
            // it has an effectColor.
            for (int i = 0; i < unit.statusEffects.Count; i++)
            {
                MatchUpdate.StatusEffectInst inst = unit.statusEffects[i];
                StatusEffectVisual visual = null;
                if (!_statusEffectLookup.TryGetValue(inst.def.id, out visual))
                {
                    visual = new StatusEffectVisual(this, inst);
                    _statusEffectLookup.Add(inst.def.id, visual);

                    for (int j = 0; j < inst.def.createEffectJSON.Length; j++)
                    {
                        RunSpineEffect(inst.def.createEffectJSON[j]);
                    }

                    if (_statusEffectLookup.Count == 0)
                    {
                        _statusColorCycle.Clear();
                    }

                    if (inst.def.effectColor != NamedColor.None)
                    {
                        _statusColorCycle.Add(inst.def);
                    }
                }

                // Dictionary.Add throws if the same status definition id appears twice in one
                // update.
                seen.Add(inst.def.id, true);
            }

            // Ended effects are gathered first and removed afterwards, because removing from a
            // Dictionary while enumerating its Values throws.
            List<StatusEffectVisual> toRemove = new List<StatusEffectVisual>();
            foreach (StatusEffectVisual visual in _statusEffectLookup.Values)
            {
                StatusEffectDef def = visual.inst.def;
                if (!seen.ContainsKey(def.id))
                {
                    for (int j = 0; j < def.destroyEffectJSON.Length; j++)
                    {
                        RunSpineEffect(def.destroyEffectJSON[j]);
                    }
                    toRemove.Add(visual);
                }
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                StatusEffectVisual visual = toRemove[i];
                visual.Cleanup();
                _statusEffectLookup.Remove(visual.inst.defId);
            }

            // Only princesses change dust direction here, with the same flip logic as at spawn.
            if (_unitType == UnitType.Princess && facingChanged)
            {
                var facingLeft = (_facingDirection == eUnitFacingDirection.Left);
                if (Game.instance.visuallyFlip)
                {
                    facingLeft = !facingLeft;
                }
                Quaternion rot = walkDust_Transform.rotation;
                rot.eulerAngles = new Vector3(0, facingLeft ? -90 : 90, 0);
                walkDust_Transform.rotation = rot;
            }

            // The selection markers only ever show for the local player's own team: team 0 shows
            // the team-one marker, team 1 the team-two marker, and dead units show neither. The HP
            // bar's selected animation follows the same result.
            if ((teamOnePrincessTarget != null))
            {
                var myTeamOneSelection = unit.teamOnePrincessTarget && Game.instance.myPlayerData.team == 0 && !dead;
                var myTeamTwoSelection = unit.teamTwoPrincessTarget && Game.instance.myPlayerData.team == 1 && !dead;
                teamOnePrincessTarget.SetActiveIfNot(myTeamOneSelection);
                teamTwoPrincessTarget.SetActiveIfNot(myTeamTwoSelection);

                if (_hpBar != null)
                {
                    _hpBar.Selected_UIAnimation.SetActive(myTeamOneSelection || myTeamTwoSelection);
                }
            }

            // The marker is shown only for our own princess. It is created when she starts moving
            // toward a destination and is not attacking, moved along with the destination, and
            // killed once she stops or attacks.
            if (UnitType == UnitType.Princess && TeamId == Game.instance.OurTeamId)
            {
                if (_destinationMarkerEffect == null && unit.princessMovingTowardsDestination && !Game.ourPrincessIsAttacking)
                {
                    _destinationMarkerEffect = Game.instance.CreateGenEffect(_destinationMarkerEffectDef, unit.princessDestination);
                }
                if (_destinationMarkerEffect != null)
                {
                    if (!unit.princessMovingTowardsDestination || Game.ourPrincessIsAttacking)
                    {
                        GenEffect.Kill(ref _destinationMarkerEffect);
                    }
                    else
                    {
                        _destinationMarkerEffect.transform.position = unit.princessDestination;
                    }
                }
            }
        }

        /// <summary>
        /// Needs _destinationMarkerEffectDef, which only CreatePrincessSpawnEffects loads. It
        /// creates a marker at the given position.
        /// </summary>
        public void SetDestinationMarker(Vector3 position)
        {
            _destinationMarkerEffect = Game.instance.CreateGenEffect(_destinationMarkerEffectDef, position);
            _destinationMarkerEffect.transform.position = position;
        }

        public void KillDestinationMarker()
        {
            GenEffect.Kill(ref _destinationMarkerEffect);
        }

        /// <summary>
        /// Applies an update and then snaps straight to the server position if it changed. It also
        /// clears the smoothing error, so the unit appears exactly where the packet says.
        /// </summary>
        public virtual void DirectUpdate(MatchUpdate.Unit unit, ulong packetId)
        {
            if (_disposed)
            {
                return;
            }

            MoveToNewUpdate(unit, packetId);

            if (unit.serializedState.positionChanged)
            {
                transform.position = unit.position;
                currentPosition = unit.position;
                lastData.lastPosition = unit.position;
            }

            errorOffset = Vector3.zero;
            lastUpdatedPosition = transform.position;
        }

        /// <summary>
        /// Starts local movement ahead of the server. It only acts from Idle or Move, so attacks
        /// and abilities are not cut off. MoveToNewUpdate then keeps this Move alive for a few
        /// updates.
        /// </summary>
        public void PredictionMove(Vector3 directionVector)
        {
            if (dead) {
                return;
            }

            if ((_currentAnimation == eSpineAnimationType.Idle || _currentAnimation == eSpineAnimationType.Move)) {
                velocity = directionVector * currentMoveSpeed;
                predictingMove = true;
                predictingMoveFrameCounter = 0;
                SetAnimation(eSpineAnimationType.Move, lastAnimationTimestamp, SpeedToAnimationTimeScale(),
                    _facingDirection);
            }
        }

        /// <summary>
        /// The animation time scale grows with move speed; dead units use 1. For example, speed 2
        /// with moveAnimSpeedRatio 0.5 plays Move at normal speed.
        /// </summary>
        private float SpeedToAnimationTimeScale()
        {
            if (dead)
            {
                return 1;
            }
            return currentMoveSpeed * _unitDef.moveAnimSpeedRatio;
        }

        /// <summary>
        /// Handles the arrival of a new server frame. It works out velocity from the position
        /// change, then folds the jump into errorOffset so the drawn unit keeps its place and eases
        /// toward the new position. clamp01dt is the time between frames that the position delta is
        /// divided by.
        /// </summary>
        public virtual void LerpUpdates(float clamp01dt)
        {
            if (_disposed)
            {
                return;
            }

            // For example, if the current frame is packet 130 and this unit was last updated in
            // packet 105, the gap of 25 flags the avatar for removal and skips the rest.
            if (Game.instance.lastFrame.packetId - lastUpdatedPacketId > 20)
            {
                removeForNoRecentUpdates = true;
                return;
            }

            if (lastFrame.deathTimestamp <= 0)
            {
                if (nextFrame.serializedState.positionChanged)
                {
                    // For example, moving from (1,0,0) to (1.5,0,0) over a clamp01dt of 0.25 gives
                    // a velocity of (2,0,0) and a speed of 2.
                    velocity = (nextFrame.position - lastData.lastPosition)/clamp01dt;
                    currentMoveSpeed = velocity.magnitude;
                    lastData.lastPosition = nextFrame.position;
                }
                else
                {
                    velocity = Vector3.zero;
                }

                if (walkDust_Transform != null)
                {
                    ParticleSystem.EmissionModule em = walkDust_ParticleSystem.emission;
                    em.enabled = (_unitType == UnitType.Princess && velocity.magnitude > ArenaStars.GameDefinition.dustMagnitude);
                }
                // The drawn position (currentPosition + errorOffset) minus the new target becomes
                // the error. For example, drawn at x=1 with a new target of x=1.5 gives an error
                // of -0.5, so the unit stays at 1 and Tick closes the gap.
                errorOffset = currentPosition + errorOffset - lastData.lastPosition;

                currentPosition = lastData.lastPosition;

                // An error over 2 units is treated as a teleport: the unit snaps to the target
                // with no smoothing.
                if (errorOffset.magnitude > 2f)
                {
                    transform.position = lastData.lastPosition;
                    currentPosition = transform.position;
                    errorOffset = Vector3.zero;
                }
            }
            else {
                // Once the unit has a death timestamp, walk dust is turned off regardless of
                // movement.
                ParticleSystem.EmissionModule em = walkDust_ParticleSystem.emission;
                em.enabled = false;
            }
        }

        /// <summary>
        /// End-of-match death. Cleanup happens at once, then after delay the death effect, sound
        /// and death animation play while alpha fades from 1 to 0 over the animation's length, and
        /// then the unit is destroyed.
        /// </summary>
        public virtual IEnumerator PlayEndGameDeathAnimationCR(float delay)
        {
            CommonDeathCleanup();
            yield return new WaitForSeconds(delay);

            var deathSoundFX = _transmutated ? _unitDef.transmutation.deathSound : _unitDef.deathSound;
            // Uses the transmuted death sound and animation set when the unit is transmuted, so
            // the death matches the form it is shown in.
            var animation = _transmutated ? _transmuteAnimations : _animations;

            Game.instance.CreatePrefabEffect(ePrefabEffectType.DeathNoKO, transform.position);
            Game.PlaySound(deathSoundFX);
            float deathAnimLength = animation.PlayAnimation(eSpineAnimationType.Death);
            yield return TinyCR.FloatCounter(FadeAlpha, 1, 0, deathAnimLength);

            Game.instance.DestroyUnit(this);
            yield return null;
        }

        /// <summary>
        /// Shared teardown for every death path. It zeroes health and motion and marks the avatar
        /// disposed and dead. It then hides selection markers and kills status visuals, the HP bar,
        /// princess effects and every tracked gen, prefab and particle effect.
        /// </summary>
        protected void CommonDeathCleanup()
        {
            lastHealth = 0;
            healthPercent = 0;
            velocity = Vector3.zero;
            currentVelocity = Vector3.zero;
            errorOffset = Vector3.zero;
            velocityError = Vector3.zero;
            // From here on, every guarded entry point returns early, so a dying unit ignores
            // further updates.
            _disposed = true;
            dead = true;

            if (teamOnePrincessTarget != null)
            {
                teamOnePrincessTarget.SetActiveIfNot(false);
            }
            if (teamTwoPrincessTarget != null)
            {
                teamTwoPrincessTarget.SetActiveIfNot(false);
            }

            CleanupStatusEffects();
            DestroyHpBar();
            GenEffect.Kill(ref _lightBeamEffect);
            GenEffect.Kill(ref _indicatorEffect);
            GenEffect.Kill(ref _destinationMarkerEffect);

            for (int i = 0; i < _genEffects.Count; i++)
            {
                if (_genEffects[i] != null) {
                    _genEffects[i].Kill();
                }
            }

            _genEffects.Clear();
            for (int i = 0; i < _prefabEffects.Count; i++)
            {
                if (_prefabEffects[i] != null) {
                    _prefabEffects[i].Kill();
                }
            }
            _prefabEffects.Clear();

            for (int i = 0; i < _particleSystems.Count; i++)
            {
                _particleSystems[i].Cleanup();
            }
            _prefabEffects.Clear();
        }

        /// <summary>
        /// Plays a unit's in-match death. Princesses also get the KO star, a KO shake and a voice
        /// line, and a revive effect is scheduled if lives remain. The death sound and animation
        /// then run, followed by the fade-out; when playAnimationsAndSounds is false the fade-out
        /// path runs straight away.
        /// </summary>
        public virtual void PlayDeathAnimation(bool playAnimationsAndSounds = true)
        {
            if (_disposed)
            {
                return;
            }

            CommonDeathCleanup();

            if (UnitType == UnitType.Princess)
            {
                SpawnKOStar();
                GAME.KOShake();
                // With more than one life left, the revive effect at the spawn point is started
                // respawnEffectTime before the respawn. For example, a respawn of 5 and an effect
                // time of 1.5 start it at 3.5 seconds.
                if (Game.instance.playerData[_teamId].heroLives > 1) {
                    princessDef.PlayVoice(PrincessVoiceType.KO);
                    MonoBehaviorUtility.DelayedFunction(()=>
                    {
                        Game.instance.CreatePrefabEffect(ePrefabEffectType.Revive, Game.instance.PrincessSpawnPos(_teamId));
                    }, DefManager.battleDefsFile.princessRespawn - Game.instance.gameDef.respawnEffectTime);

                } else {
                    princessDef.PlayVoice(PrincessVoiceType.FinalKO);
                }
                if (walkDust_Transform != null)
                {
                    ParticleSystem.EmissionModule em = walkDust_ParticleSystem.emission;
                    em.enabled = false;
                }
                Game.instance.CreatePrefabEffect(ePrefabEffectType.Death, transform.position);
            }

            var deathSoundFX = _transmutated ? _unitDef.transmutation.deathSound : _unitDef.deathSound;
            var animation = _transmutated ? _transmuteAnimations : _animations;
            if (playAnimationsAndSounds)
            {
                Game.PlaySound(deathSoundFX);
                // The fade-out starts only when the death animation's completion callback fires.
                animation.PlayAnimation(eSpineAnimationType.Death, 0, 1, false, () =>
                {
                    PlayFadeOutEffect(playAnimationsAndSounds);
                });
            }
            else
            {
                PlayFadeOutEffect(playAnimationsAndSounds);
            }
        }

        /// <summary>
        /// Removes an avatar that stopped receiving updates. Unlike death, it plays no animation
        /// and kills only the light beam among the effects before destroying the unit.
        /// </summary>
        public void CleanupForNotUpdated()
        {
            _disposed = true;
            CleanupStatusEffects();
            DestroyHpBar();
            GenEffect.Kill(ref _lightBeamEffect);
            Game.instance.DestroyUnit(this);
        }

        /// <summary>
        /// During PostMatch nothing happens here, so the unit is not destroyed by this path.
        /// Otherwise it plays death particles and fades alpha from 1 to 0 over 2 seconds before
        /// destroying the unit, or destroys it at once when effects are off.
        /// </summary>
        private void PlayFadeOutEffect(bool playEffects)
        {
            if (Game.instance.gameState == eGameState.PostMatch)
            {
                return;
            }

            if (playEffects)
            {
                PlayDeathEffects();
                MonoBehaviorUtility.StartCR(TinyCR.Fade(FadeAlpha, 1.0f, 0.0f, 2.0f, null, 0, OnFadeComplete));
            }
            else
            {
                OnFadeComplete();
            }
        }

        private void PlayDeathEffects()
        {
            Game.instance.CreateUnitDeathParticles(Position, _teamColors);
        }

        /// <summary>
        /// Changes only the skeleton's alpha, leaving its tint.
        /// </summary>
        private void FadeAlpha(float alpha)
        {
            spineSkeleton.Skeleton.A = alpha;
        }

        private void OnFadeComplete()
        {
            Game.instance.DestroyUnit(this);
        }

        /// <summary>
        /// Coroutine that waits delay seconds and then plays anim with timestamp 0, time scale 1
        /// and the current facing.
        /// </summary>
        public IEnumerator PlayDelayedAnimation(eSpineAnimationType anim, float delay)
        {
            yield return new WaitForSeconds(delay);
            SetAnimation(anim, 0.0f, 1.0f, FacingDirection());
        }

        public eSpineAnimationType CurrentAnimation()
        {
            return _currentAnimation;
        }

        /// <summary>
        /// Starts an animation on the active set. A request matching the current animation and
        /// timestamp is skipped unless force is set, but the facing is applied every time. A dead
        /// unit turns any request into the death sequence.
        /// </summary>
        public virtual void SetAnimation(eSpineAnimationType anim, float timestamp, float timeScale,
            eUnitFacingDirection facingDir, bool force = false)
        {
            if (_disposed)
            {
                return;
            }

            if (_currentAnimation != anim || _lastStart != timestamp || force)
            {
                _lastStart = timestamp;
                _currentAnimation = anim;

                // _currentAnimation has already been set to the requested value, so a dead unit
                // records what was asked for while Death is what actually runs.
                if (anim != eSpineAnimationType.Death && dead)
                {
                    anim = eSpineAnimationType.Death;
                }

                if (anim == eSpineAnimationType.Death)
                {
                    PlayDeathAnimation(true);
                }
                else
                {
                    if(_transmutated)
                    {
                        // Passes the timestamp minus the current match time. For example, a
                        // timestamp of 10.0 at match time 10.4 gives -0.4. Looping comes from the
                        // game definition for each animation type.
                        _transmuteAnimations.PlayAnimation(anim, timestamp - Game.instance.MatchTime, timeScale, Game.instance.gameDef.AnimationLoops(anim));
                    }
                    else
                    {
                        _animations.PlayAnimation(anim, timestamp - Game.instance.MatchTime, timeScale, Game.instance.gameDef.AnimationLoops(anim));
                    }

                    // Princesses speak when an ability starts. The Attack line plays only for our
                    // own team's princess.
                    if (_unitType == UnitType.Princess) {
                        if (anim == eSpineAnimationType.Ability1_Start) {
                            princessDef.PlayVoice(PrincessVoiceType.Ability_1);
                        }
                        else if (anim == eSpineAnimationType.Ability2_Start) {
                            princessDef.PlayVoice(PrincessVoiceType.Ability_2);
                        }
                        else if (anim == eSpineAnimationType.Ability3_Start) {
                            princessDef.PlayVoice(PrincessVoiceType.Ability_3);
                        }

                        if (anim == eSpineAnimationType.Attack && TeamId == Game.instance.OurTeamId) {
                            princessDef.PlayVoice(PrincessVoiceType.Attack);
                        }
                    }
                }
            }

            // Both animation sets get the facing when transmuted, and the base set always gets it,
            // so switching form later keeps the right direction.
            if(_transmutated) {
                _transmuteAnimations.SetFacingDirection(facingDir);
            }

            _animations.SetFacingDirection(facingDir);
        }

        /// <summary>
        /// Returns every skeleton bone whose name contains name as a case-sensitive substring, in
        /// skeleton order. An empty name matches every bone.
        /// </summary>
        public List<Bone> FindBonesContainingName(string name)
        {
            List<Bone> result = new List<Bone>();
            List<Bone> bones = spineSkeleton.Skeleton.Bones.ToList();
            for (int i = 0; i < bones.Count; i++)
            {
                Bone bone = bones[i];
                if (bone.data.name.Contains(name))
                {
                    result.Add(bone);
                }
            }
            return result;
        }

        /// <summary>
        /// Cleans up every status visual and empties the lookup; the colour cycle list is left to
        /// prune itself.
        /// </summary>
        private void CleanupStatusEffects()
        {
            foreach (StatusEffectVisual visual in _statusEffectLookup.Values)
            {
                visual.Cleanup();
            }
            _statusEffectLookup.Clear();
        }

        /// <summary>
        /// Does nothing here; subclasses can override it.
        /// </summary>
        public virtual void PreMatchTick(float dt)
        {
        }

        /// <summary>
        /// Keeps the Move animation's time scale in step with the current move speed on whichever
        /// set is active.
        /// </summary>
        private void UpdateMoveAnimation()
        {
            if (_currentAnimation == eSpineAnimationType.Move)
            {
                if(_transmutated)
                {
                    _transmuteAnimations.UpdateTimeScale(SpeedToAnimationTimeScale());
                }
                else
                {
                    _animations.UpdateTimeScale(SpeedToAnimationTimeScale());
                }
            }
        }

        /// <summary>
        /// Always reads the base animation set, even while the unit is transmuted.
        /// </summary>
        public float GetAnimationLength(eSpineAnimationType anim)
        {
            return _animations.GetAnimationLength(anim);
        }

        /// <summary>
        /// Advances only the base animation set.
        /// </summary>
        public void TickAnimation(float dt)
        {
            if(_animations != null)
            {
                _animations.Tick(dt);
            }
        }

        /// <summary>
        /// Handlers are registered on the base animation set only.
        /// </summary>
        public void AddAnimationEventHandler(System.Action<ProcessedSpineEventData> handler)
        {
            _animations.AddAnimationEventHandler(handler);
        }
        public void RemoveAnimationEventHandler(System.Action<ProcessedSpineEventData> handler)
        {
            _animations.RemoveAnimationEventHandler(handler);
        }

        /// <summary>
        /// Per-frame update. It moves the drawn position, keeps the move animation in step with
        /// speed, ticks the HP bar, status visuals, colour pulse, princess effects and damage
        /// flash, and prunes finished effects.
        /// </summary>
        public virtual void Tick(float dt)
        {
            // Error shrinks by a factor of (1 - dt) each frame. For example, an error of 0.5 at dt
            // 0.1 becomes 0.45.
            errorOffset *= 1.0f - 1.0f * dt;
            transform.position = currentPosition + errorOffset;
            // The drawn position uses currentPosition from before this frame's step, so rendering
            // trails the extrapolation by one frame.
            currentPosition += velocity * dt;
            // Only the TeamFighter definition with id 18 skips the speed-based move time scale;
            // all other units keep it.
            if (UnitDef.id != 18 || UnitDef.UnitType != UnitType.TeamFighter) {
                UpdateMoveAnimation();
            }

            currentDamageLabelPos = transform.position;

            if (_hpBar != null)
            {
                _hpBar.Tick(dt);
            }

            foreach (StatusEffectVisual visual in _statusEffectLookup.Values)
            {
                visual.Tick(dt);
            }

            PingPongStatusEffectColors(dt);

            if (_unitType == UnitType.Princess)
            {
                TickPrincessEffects();
            }

            TickDamageTimer(dt);

            // Loops backwards so RemoveAt does not skip the element after each removal.
            for (int i = _genEffects.Count-1; i >= 0; i--)
            {
                if (_genEffects[i].dead)
                {
                    _genEffects.RemoveAt(i);
                }
            }

            for (int i = _prefabEffects.Count - 1; i >= 0; i--)
            {
                if (_prefabEffects[i].isKill)
                {
                    _prefabEffects.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The flash fades linearly from red to white. For example, with a flash time of 0.2, after
        /// 0.05 seconds the timer is 0.15 and t is 0.25, so the tint is a quarter of the way to
        /// white.
        /// </summary>
        public void TickDamageTimer(float dt)
        {
            if (_currentDamageFlashTimer > 0)
            {
                _currentDamageFlashTimer -= dt;
                _currentDamageFlashTimer = Math.Max(0, _currentDamageFlashTimer);
                float t = 1.0f - (_currentDamageFlashTimer)/Game.instance.gameDef.unitDamageFlashTime;
                _currentColorTint = UnityEngine.Color.Lerp(UnityEngine.Color.red, UnityEngine.Color.white, t);
                spineSkeleton.Skeleton.SetColor(_currentColorTint);
            }
        }

        /// <summary>
        /// Moves the beam and indicator back onto the unit each frame.
        /// </summary>
        public void TickPrincessEffects()
        {
            if(_lightBeamEffect != null)
            {
                _lightBeamEffect.FollowTransform(transform, _lightBeamFollowOffset);
            }

            if (_indicatorEffect != null)
            {
                _indicatorEffect.FollowTransform(transform, Vector3.zero);
            }
        }

        /// <summary>
        /// Sends both sides' remaining lives to the overlay, with the local player on the left when
        /// PlayerManager.PreferLeftSide is true.
        /// </summary>
        public void SetCurrentKOS()
        {
            ArenaStarPlayerSettings settings = ArenaStars.localSettings;
            PrincessPlayerData left = PlayerManager.PreferLeftSide() ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
            PrincessPlayerData right = !PlayerManager.PreferLeftSide() ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
            ScreenOverlay.instance.SetKOS(left.heroLives, right.heroLives);
        }

        /// <summary>
        /// Sends a KO star toward an inactive pip and updates the life display when the star
        /// arrives. If either pip container is missing, it does nothing. Our own unit targets the
        /// red pips when the local player prefers the left side and blue otherwise; the other
        /// team's unit does the reverse.
        /// </summary>
        public void SpawnKOStar()
        {
            ScreenOverlay.instance.GetUnActivePipContainers(out Transform blue, out Transform red);
            if (blue == null || red == null) {
                return;
            }
            ArenaStarPlayerSettings settings = ArenaStars.localSettings;
            if (this.ourUnit)
            {
                if(PlayerManager.PreferLeftSide()) {
                    CmpKOStar.Spawn(ArenaStars.GameDefinition.koStarArgs, transform, red.position, SetCurrentKOS);
                }
                else {
                    CmpKOStar.Spawn(ArenaStars.GameDefinition.koStarArgs, transform, blue.position, SetCurrentKOS);
                }
            }
            else
            {
                if(PlayerManager.PreferLeftSide())
                {
                    CmpKOStar.Spawn(ArenaStars.GameDefinition.koStarArgs, transform, blue.position, SetCurrentKOS);
                }
                else
                {
                    CmpKOStar.Spawn(ArenaStars.GameDefinition.koStarArgs, transform, red.position, SetCurrentKOS);
                }
            }
        }

        #region AnimationEvents

        public void Attack()
        {
        }

        public void Sound()
        {
        }

        /// <summary>
        /// Creates a gen effect from Spine effect data. Enemy units use the alternative type when
        /// one is set, and the tint depends on ourUnit. An identifier of 0 or more replaces the
        /// first tracked effect with that id.
        /// </summary>
        public void SpawnGenEffect(SpineEffectControlDef effect)
        {
            eGenEffectType genEffectType = effect.genEffectType;
            if(effect.altGenEffectType != eGenEffectType.None && !ourUnit)
            {
                genEffectType = effect.altGenEffectType;
            }

            GenEffectDef def = null;
            GenEffectDef.LoadAndCacheGenEffectDef(genEffectType, ref def);

            GenEffectSpineData spineData = new GenEffectSpineData()
            {
                facingDirection = eUnitFacingDirection.Right,
                    tintColor = effect.GetEffectColor(ourUnit),
            };
            GenEffectScriptData scriptData = null;
            IDirectional directional = null;

            directional = this;
            // Attach, bone and direction data go into the script data so the effect can follow
            // this unit. It also gets the inverse of the flip flag.
            scriptData = new GenEffectScriptData(transform, effect.attach, effect.offset, effect.matchDirection, !Game.instance.visuallyFlip, effect.bone);

            Vector3 pos = transform.position;
            float x = effect.offset.x;
            float z = effect.offset.z;

            // Direction-matched effects mirror their x offset in a flipped view. The same offset
            // is used for spawning and for following.
            if(effect.matchDirection && Game.instance.visuallyFlip)
            {
                x *= -1;
            }

            Vector3 offset = new Vector3(x, effect.offset.y, z);
            pos = pos + offset;
            scriptData.followOffset = offset;

            GenEffect genEffect = Game.instance.CreateGenEffect(def, pos, spineData, scriptData, directional);
            // Gives the effect's Spine mesh the sort order offset from the data.
            genEffect.MeshContainer_Transform.GetComponent<SkeletonAutoDepth>().setDepth = effect.sortOrderOffset;
            // Only the first earlier effect with this identifier is killed and removed; the new
            // one is added either way.
            if (effect.identifier >= 0)
            {
                genEffect.refBackId = effect.identifier;
                for (int i = 0; i < _genEffects.Count; i++)
                {
                    if (_genEffects[i].refBackId == effect.identifier)
                    {
                        _genEffects[i].Kill();
                        _genEffects.RemoveAt(i);
                        break;
                    }
                }
            }

            _genEffects.Add(genEffect);
        }

        /// <summary>
        /// Kills and untracks only the first gen effect with this identifier. A negative identifier
        /// matches nothing.
        /// </summary>
        public void DestroyGenEffect(SpineEffectControlDef effect)
        {
            if (effect.identifier >= 0)
            {
                for (int i = 0; i < _genEffects.Count; i++)
                {
                    if (_genEffects[i].refBackId == effect.identifier)
                    {
                        _genEffects[i].Kill();
                        _genEffects.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Plays the named Spine animation on the first gen effect with this identifier.
        /// </summary>
        public void AnimateGenEffect(SpineEffectControlDef effect)
        {
            if (effect.identifier >= 0)
            {
                for (int i = 0; i < _genEffects.Count; i++)
                {
                    if (_genEffects[i].refBackId == effect.identifier)
                    {
                        _genEffects[i].PlaySpineAnimation(effect.animationName, effect.loopAnimation);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a prefab effect at the unit's position plus an offset. The x offset is mirrored
        /// when the unit faces left, and the z offset is negated in a flipped view when flipZ is
        /// set. For example, an offset x of 0.3 on a left-facing unit puts the effect at -0.3.
        /// </summary>
        public void CreatePrefabEffect(SpineEffectControlDef effect)
        {
            eUnitFacingDirection facingDir = FacingDirection();

            Vector3 pos = transform.position;
            float x = effect.offset.x;
            float z = effect.offset.z;
            if(effect.flipZ && Game.instance.visuallyFlip)
            {
                z *= -1;
            }

            bool facingLeft = facingDir == eUnitFacingDirection.Left;
            if (facingLeft)
            {
                x *= -1;
            }

            Vector3 offset = new Vector3(x, effect.offset.y, z);
            pos = pos + offset;

            PrefabEffect prefabEffect =
                Game.instance.CreatePrefabEffect(effect.prefabEffectType, pos, facingLeft ,effect.eulerRotation.x,
                                                 effect.eulerRotation.y, effect.eulerRotation.z ,true , _teamId, effect.billboard);
            // Kills every earlier prefab effect with this identifier but leaves it in the list;
            // Tick removes it once isKill is set.
            if (effect.identifier >= 0)
            {
                for (int i = 0; i < _prefabEffects.Count; i++)
                {
                    if (_prefabEffects[i].refBackId == effect.identifier)
                    {
                        _prefabEffects[i].Kill();
                    }
                }
            }

            prefabEffect.activeOn = effect.activeOn;
            prefabEffect.refBackId = effect.identifier;
            // Attached effects follow this unit's named bone using the unflipped offset from the
            // data.
            if (effect.attach)
            {
                prefabEffect.toFollow = this;
                prefabEffect.followBoneName = effect.bone;
                prefabEffect.followOffset = effect.offset;
            }
            // One zero-length tick places the effect before it is first drawn.
            prefabEffect.Tick(0);
            _prefabEffects.Add(prefabEffect);
        }

        /// <summary>
        /// Soft-kills every gen effect with this identifier. They stay tracked until they report
        /// dead and Tick removes them.
        /// </summary>
        public void SetToEndGenEffect(SpineEffectControlDef effect)
        {
            if (effect.identifier >= 0)
            {
                for (int i = 0; i < _genEffects.Count; i++)
                {
                    if (_genEffects[i].refBackId == effect.identifier)
                    {
                        _genEffects[i].SoftKill();
                    }
                }
            }
        }


        /// <summary>
        /// Kills and untracks only the first prefab effect with this identifier.
        /// </summary>
        public void DestroyPrefabEffect(SpineEffectControlDef effect)
        {
            if (effect.identifier >= 0)
            {
                for (int i = 0; i < _prefabEffects.Count; i++)
                {
                    if (_prefabEffects[i].refBackId == effect.identifier)
                    {
                        _prefabEffects[i].Kill();
                        _prefabEffects.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Cleans up and untracks only the first particle holder with this identifier.
        /// </summary>
        public void DestroyParticleSystem(SpineEffectControlDef effect)
        {
            if (effect.identifier >= 0)
            {
                for (int i = 0; i < _particleSystems.Count; i++)
                {
                    if (_particleSystems[i].refBackId == effect.identifier)
                    {
                        _particleSystems[i].Cleanup();
                        _particleSystems.RemoveAt(i);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// These three just forward to Game.ScreenShake at a fixed strength.
        /// </summary>
        public void SmallScreenShake()
        {
            Game.ScreenShake(eScreenShake.Small);
        }

        public void MediumScreenShake()
        {
            Game.ScreenShake(eScreenShake.Medium);
        }

        public void LargeScreenShake()
        {
            Game.ScreenShake(eScreenShake.Large);
        }

        /// <summary>
        /// Settings are applied only when enabling; disabling just switches off the SkeletonGhost
        /// component and keeps the last settings.
        /// </summary>
        public void EnableGhosting(UnityEngine.Color c, float spawnRate, float fadeSpeed, int maxGhosts, bool enable)
        {
            if (enable)
            {
                Visual_SkeletonGhost.maximumGhosts = maxGhosts;
                Visual_SkeletonGhost.spawnRate = spawnRate;
                Visual_SkeletonGhost.fadeSpeed = fadeSpeed;
            }
            Visual_SkeletonGhost.enabled = enable;
        }

        #endregion

        /// <summary>
        /// Parses the JSON with JsonUtility on every call. A null result is skipped.
        /// </summary>
        public void RunSpineEffect(string effectJSON)
        {
            SpineEffectControlDef def = JsonUtility.FromJson<SpineEffectControlDef>(effectJSON);
            if (def != null)
            {
                RunSpineEffect(def);
            }
        }

        /// <summary>
        /// Sends one effect command to its handler by control type and function. Any requested
        /// screen shake is then applied, whatever the control type.
        /// </summary>
        public void RunSpineEffect(SpineEffectControlDef effect)
        {
            switch (effect.controlType)
            {
                case eSpineControlType.PrefabEffect:
                    if (effect.effectFunction == eSpineControlFunctions.Create)
                    {
                        CreatePrefabEffect(effect);
                    }
                    else
                    {
                        DestroyPrefabEffect(effect);
                    }
                    break;
                case eSpineControlType.GenEffect:
                {
                    switch (effect.effectFunction)
                    {
                        case eSpineControlFunctions.Create:
                            SpawnGenEffect(effect);
                            break;
                        case eSpineControlFunctions.Destroy:
                            DestroyGenEffect(effect);
                            break;
                        case eSpineControlFunctions.PlayAnimation:
                            AnimateGenEffect(effect);
                            break;
                        case eSpineControlFunctions.SetToEnd:
                            SetToEndGenEffect(effect);
                            break;
                    }
                    break;
                }
                case eSpineControlType.Ghost:
                {
                    EnableGhosting(effect.GetEffectColor(ourUnit), effect.ghostSpawnRate, effect.ghostFadeSpeed, effect.maxGhosts, effect.effectFunction == eSpineControlFunctions.Create);
                }
                    break;
                case eSpineControlType.ParticleEffect:
                    break;
            }

            // Runs after the control type is handled, so one command can both spawn an effect and
            // shake the screen.
            switch (effect.screenShake)
            {
                case eScreenShake.Small:
                    SmallScreenShake();
                    break;
                case eScreenShake.Medium:
                    MediumScreenShake();
                    break;
                case eScreenShake.Large:
                    LargeScreenShake();
                    break;
            }
        }

        /// <summary>
        /// Pulses the skeleton colour between the base tint and each active status colour in turn.
        /// The phase advances by dt times statusEffectFlashRate, and each full 2π moves to the next
        /// colour.
        /// </summary>
        public void PingPongStatusEffectColors(float dt)
        {
            _statusEffectColorTimer += dt*Game.instance.gameDef.statusEffectFlashRate;
            if (_statusColorCycle.Count > 0)
            {
                // On each wrap the index moves forward, skipping and removing entries whose effect
                // is no longer active. If none remain, the skeleton goes back to white and the
                // pulse stops.
                if (_statusEffectColorTimer > Mathf.PI*2)
                {
                    _statusEffectColorTimer -= Mathf.PI*2;

                    bool change = true;
                    while (change)
                    {
                        change = false;
                        _statusEffectColorIndex++;
                        if (_statusEffectColorIndex >= _statusColorCycle.Count)
                        {
                            _statusEffectColorIndex = 0;
                        }

                        StatusEffectDef def = _statusColorCycle[_statusEffectColorIndex];

                        if (!_statusEffectLookup.ContainsKey(def.id))
                        {
                            change = true;
                            _statusColorCycle.RemoveAt(_statusEffectColorIndex);
                            if (_statusColorCycle.Count == 0)
                            {
                                spineSkeleton.skeleton.SetColor(UnityEngine.Color.white);
                                return;
                            }
                        }
                    }
                }

                // Sine mapped from 0 to 1. For example, a phase of π/2 gives t = 1, the full
                // status colour; 3π/2 gives t = 0, the base tint.
                float t = Mathf.Clamp01((Mathf.Sin(_statusEffectColorTimer) + 1) / 2);
                spineSkeleton.skeleton.SetColor(UnityEngine.Color.Lerp(_currentColorTint, Game.instance.gameDef.GetNamedColor(_statusColorCycle[_statusEffectColorIndex].effectColor),t));
            }
        }

        /// <summary>
        /// Shared spawn burst: a tinted princess-spawn effect plus an overlay, raised 0.6 units. It
        /// does nothing unless both definitions load.
        /// </summary>
        public static void CreateSpawnEffect(Vector3 pos, TeamColorDef color)
        {
            GenEffectDef def = null;
            GenEffectDef overlay = null;
            GenEffectDef.LoadAndCacheGenEffectDef(eGenEffectType.GEPrincessSpawn, ref def);
            GenEffectDef.LoadAndCacheGenEffectDef(eGenEffectType.GEPrincessSpawnOverlay, ref overlay);

            if(def != null && overlay != null)
            {
                //fix offset to be less jaring
                pos = pos + new Vector3(0, .6f, 0);

                GenEffectSpineData spineData = new GenEffectSpineData()
                {
                    tintColor = color.princessSpawnColor
                };

                Game.instance.CreateGenEffect(def, pos, spineData);
                Game.instance.CreateGenEffect(overlay, pos);
            }
        }

        /// <summary>
        /// PreMatch intro for a princess. It creates the spawn effects, fades the skeleton in over
        /// 0.2 seconds, plays the spawn sound, and after 0.5 seconds plays our princess's voice
        /// before setting donePrincessIntro.
        /// </summary>
        public System.Collections.IEnumerator PlayPrincessIntroSequenceCR()
        {
            CreatePrincessSpawnEffects(Game.instance.GetTeamColor(_teamId));
            float fadeInTime = 0;
            while (fadeInTime <= .2f)
            {
                float dt = Time.deltaTime;
                fadeInTime += dt;
                // The same t drives colour and alpha, so the princess fades up from black and
                // transparent. For example, at 0.1 seconds t is 0.5, giving half-grey at half
                // opacity.
                float t = Mathf.Clamp01(fadeInTime/.2f);
                spineSkeleton.Skeleton.SetColor(new Color(t,t,t,t));
                if (t >= 1)
                {
                    shadow.SetActive(true);
                    spineSkeleton.Skeleton.SetColor(Color.white);
                }
                yield return null;
            }

            Game.PlaySound(eSoundFXType.HeroFirstSpawn);
            yield return new WaitForSeconds(.5f);
            if (ourUnit) {
                princessDef.PlayVoice(PrincessVoiceType.Spawn);
            }
            donePrincessIntro = true;
        }

        /// <summary>
        /// Unity's Destroy is deferred to the end of the frame, so the effect loops after it still
        /// run on the tracked effects.
        /// </summary>
        public void Cleanup()
        {
            DestroyHpBar();
            Destroy(gameObject);

            for (int i = 0; i < _genEffects.Count; i++)
            {
                _genEffects[i].Kill();
            }

            for (int i = 0; i < _prefabEffects.Count; i++)
            {
                _prefabEffects[i].Kill();
            }
        }

        /// <summary>
        /// Looks up the bone by the enum value's name.
        /// </summary>
        public UnityEngine.Vector3 GetBonePosition(eSpineBoneType boneName)
        {
            return GetBonePosition(boneName.ToString());
        }
        /// <summary>
        /// Returns Vector3.zero when no bone has that name, which cannot be told apart from a bone
        /// at the world origin.
        /// </summary>
        public UnityEngine.Vector3 GetBonePosition(string boneName)
        {
            Bone bone = spineSkeleton.skeleton.FindBone(boneName);
            if(bone != null)
            {
                return bone.GetWorldPosition(spineSkeleton.transform);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Owns one particle system spawned from Spine effect data. It is either free-standing at
        /// the unit's position or attached to a bone through a junction, and refBackId lets
        /// DestroyParticleSystem find it.
        /// </summary>
        public struct ParticleSystemHolder
        {
            public ParticleSystem particleSystem;
            public SpineBoneParticleJunction junction;
            public int refBackId;

            public ParticleSystemHolder(UnitAvatar on, SpineEffectControlDef effectData)
            {
                refBackId = effectData.identifier;
                // A named bone other than "None" creates the system through a junction that tracks
                // that bone with the offset. Otherwise the system is placed at the unit's position
                // and does not follow any bone.
                if (!string.IsNullOrEmpty(effectData.bone) && effectData.bone != "None")
                {
                    particleSystem = null;
                    var ps = Game.instance.CreateParticleSystem(effectData.particleSystemType, on.transform.position,
                                                                effectData.GetEffectColor(on.ourUnit));
                    junction =
                        new SpineBoneParticleJunction(on.spineSkeleton, new List<Bone>() { on.spineSkeleton.Skeleton.FindBone(effectData.bone)}, new List<ParticleSystem>() { ps },
                                                      effectData.offset);
                }
                else
                {
                    junction = null;
                    particleSystem = Game.instance.CreateParticleSystem(effectData.particleSystemType, on.transform.position,
                                                                        effectData.GetEffectColor(on.ourUnit));
                }
            }

            /// <summary>
            /// Releases whichever of the two was created and nulls it, so a second call does
            /// nothing.
            /// </summary>
            public void Cleanup()
            {
                if (particleSystem != null)
                {
                    Game.instance.RemoveParticleSystem(particleSystem);
                    particleSystem = null;
                }

                if (junction != null)
                {
                    Game.instance.RemoveSpineParticleJunction(junction);
                    junction = null;
                }
            }
        }
    }
}
