/*
 * Drives one visual effect that shows an animated mesh, a Spine skeleton or a sprite, as its
 * GenEffectDef selects. Awake caches the child components by key, and SetContent resets the
 * per-effect fields before applying a definition, so one instance can take new content repeatedly.
 * The owner then calls Tick with each frame's delta: it keeps the effect on a followed transform
 * or bone, advances offset and scale tweens, scrolls, fades or delays the visual, and counts the
 * lifetime. Kill only sets the dead flag, while SoftKill first plays a Spine end animation and
 * lets TrackComplete kill the effect once it ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Both a mesh container and a sprite container exist under the effect, and SetContent switches
    /// on only the one that matches def.type.
    /// </summary>
    public class GenEffect : MonoBehaviour
    {
        [NonSerialized]
        public GenEffect GenEffect_GenEffect = null;
        [NonSerialized]
        public MeshFilter MeshContainer_MeshFilter = null;
        [NonSerialized]
        public MeshRenderer MeshContainer_MeshRenderer = null;
        [NonSerialized]
        public SkeletonAnimation MeshContainer_SkeletonAnimation = null;
        [NonSerialized]
        public SkeletonAutoDepth MeshContainer_SkeletonAutoDepth = null;
        [NonSerialized]
        public UnityEngine.Rendering.SortingGroup MeshContainer_SortingGroup = null;
        [NonSerialized]
        public UnityEngine.Rendering.SortingGroup SpriteContainer_SortingGroup = null;
        [NonSerialized]
        public SpineBillboard MeshContainer_SpineBillboard = null;
        [NonSerialized]
        public SpriteRenderer SpriteContainer_SpriteRenderer = null;
        [NonSerialized]
        public SpriteRendererAutoDepth SpriteContainer_SpriteRendererAutoDepth = null;
        [NonSerialized]
        public Transform GenEffect_Transform = null;
        [NonSerialized]
        public Transform MeshContainer_Transform = null;
        [NonSerialized]
        public Transform SpriteContainer_Transform = null;

        [NonSerialized]
        public GenEffectDef def = null;
        [NonSerialized]
        public bool dead = false;

        /// <summary>
        /// When set and the bound script data asked to follow direction, Tick mirrors the effect
        /// whenever this owner's facing differs from the current one.
        /// </summary>
        public IDirectional directionOwner;

        /// <summary>
        /// The target tracked in Tick; while it is null the effect stays where it was placed and no
        /// offset tween advances.
        /// </summary>
        private Transform _followTransform = null;
        /// <summary>
        /// Taken from the followed transform; together with a bone name it makes Tick use that
        /// bone's position instead of the transform's.
        /// </summary>
        private UnitAvatar _followUnit = null;
        private Vector3 _followOffset = Vector3.zero;
        /// <summary>
        /// An empty name and the literal "None" both mean no bone.
        /// </summary>
        private string _followBone = null;

        /// <summary>
        /// Offset tween state: TransitionOffset moves _followOffset from start to end over
        /// _transitionLength seconds along the curve.
        /// </summary>
        private Vector3 _startOffset, _endOffset;
        private AnimationCurve _transitionOffsetCurve;
        private float _transitionLength = 0f;
        private float _transitionElapsed = 0f;
        private bool _inTransition = false;

        /// <summary>
        /// Scale tween state, advanced by TransitionScale on every Tick whether or not the effect
        /// follows anything.
        /// </summary>
        private Vector3 _startScale, _endScale;
        private AnimationCurve _transitionScaleCurve;
        private float _transitionScaleLength = 0f;
        private float _transitionScaleElapsed = 0f;
        private bool _inScaleTransition = false;

        private bool _followDir = false;
        /// <summary>
        /// _followOffset with x negated when the effect shows as left and z negated when _flipZ is
        /// set; transform following adds this to the target position.
        /// </summary>
        private Vector3 _followDirOffset;

        /// <summary>
        /// Set by SoftKill; it makes CanPlayNewAnim return false and lets TrackComplete kill the
        /// effect even when def.autoDispose is off.
        /// </summary>
        private bool _setToEnd = false;
        /// <summary>
        /// The track entry whose Complete event calls TrackComplete, kept so the handler can be
        /// removed before new content is applied.
        /// </summary>
        private TrackEntry _previousTrack = null;
        private float _scrollTextureTotalTime = 0f;
        private float _fadeOutElapsed = 0f;
        /// <summary>
        /// _lifeTime is -1 when the definition has no limit, and Tick only counts _lifeTimer while
        /// _lifeTime is positive.
        /// </summary>
        private float _lifeTime = 0f;
        private float _lifeTimer = 0f;
        /// <summary>
        /// 0 is the start animation, 1 the main one and 2 the end one; PlaySpineAnimation defaults
        /// to -1, which TrackComplete handles like 0.
        /// </summary>
        private int _spineAnimStage = 0;
        protected eUnitFacingDirection _facingDirection;

        /// <summary>
        /// Kill resets this to -1.
        /// </summary>
        public int refBackId = -1;

        /// <summary>
        /// When false, SetFacingDirection reapplies mirroring even for an unchanged direction;
        /// offset changes clear it so the mirrored offset is rebuilt.
        /// </summary>
        private bool _directionSet = false;
        private bool _flipZ = false;

        /// <summary>
        /// The effect's own copy of a mesh material, made from the first asset it gets and
        /// overwritten for later assets.
        /// </summary>
        public Material dynamicMeshMaterial;

        /// <summary>
        /// For the first 0.1 s of a Spine effect Tick keeps the mesh renderer disabled, then
        /// enables it once.
        /// </summary>
        private float _spineBugFixTimer = 0f;
        private const float SPINE_BUG_TIMER = 0.1f;

        /// <summary>
        /// Fills the component fields by key from a dictionary built off this GameObject;
        /// SetContent dereferences every one of them, so each key must resolve.
        /// </summary>
        private void Awake()
        {
            Dictionary<string, Component> components;
            InstaFinderUtils.Dic(this.gameObject, out components);
            InstaFinderUtils.Set(ref GenEffect_GenEffect, "GenEffect_GenEffect", components);
            InstaFinderUtils.Set(ref MeshContainer_MeshFilter, "MeshContainer_MeshFilter", components);
            InstaFinderUtils.Set(ref MeshContainer_MeshRenderer, "MeshContainer_MeshRenderer", components);
            InstaFinderUtils.Set(ref MeshContainer_SkeletonAnimation, "MeshContainer_SkeletonAnimation", components);
            InstaFinderUtils.Set(ref MeshContainer_SkeletonAutoDepth, "MeshContainer_SkeletonAutoDepth", components);
            InstaFinderUtils.Set(ref MeshContainer_SortingGroup, "MeshContainer_SortingGroup", components);
            InstaFinderUtils.Set(ref SpriteContainer_SortingGroup, "SpriteContainer_SortingGroup", components);
            InstaFinderUtils.Set(ref MeshContainer_SpineBillboard, "MeshContainer_SpineBillboard", components);
            InstaFinderUtils.Set(ref SpriteContainer_SpriteRenderer, "SpriteContainer_SpriteRenderer", components);
            InstaFinderUtils.Set(ref SpriteContainer_SpriteRendererAutoDepth, "SpriteContainer_SpriteRendererAutoDepth", components);
            InstaFinderUtils.Set(ref GenEffect_Transform, "GenEffect_Transform", components);
            InstaFinderUtils.Set(ref MeshContainer_Transform, "MeshContainer_Transform", components);
            InstaFinderUtils.Set(ref SpriteContainer_Transform, "SpriteContainer_Transform", components);
        }

        /// <summary>
        /// Returns the instance to a blank state, then applies def: shared transform and sorting
        /// settings first, then the content for its type, then the owner's facing, then a
        /// zero-length Tick.
        /// </summary>
        public void SetContent(GenEffectDef genEffectDef, GenEffectSpineData spineData = null, GenEffectScriptData scriptData = null, IDirectional directionalOwner = null)
        {
            def = genEffectDef;
            def.Initialize();
            dead = false;
            directionOwner = directionalOwner;
            _followTransform = null;
            _followOffset = Vector3.zero;
            _followDirOffset = _followOffset;
            _followDir = false;
            _followBone = string.Empty;
            _directionSet = false;

            MeshContainer_MeshFilter.mesh = null;
            MeshContainer_MeshRenderer.SetRendererTintColor(Color.white);
            MeshContainer_SkeletonAnimation.skeletonDataAsset = null;
            _spineAnimStage = 0;
            // Spine also draws through this MeshRenderer, so it stays on for both mesh types; the
            // sprite side is switched as a whole GameObject.
            MeshContainer_MeshRenderer.enabled = (def.type == eGenEffectVisualType.AnimatedMesh || def.type == eGenEffectVisualType.Spine);
            MeshContainer_SkeletonAnimation.enabled = (def.type == eGenEffectVisualType.Spine);
            SpriteContainer_SpriteRenderer.sprite = null;
            SpriteContainer_SpriteRenderer.color = Color.white;
            SpriteContainer_SpriteRenderer.gameObject.SetActive(def.type == eGenEffectVisualType.Sprite);

            // Unhooks TrackComplete from the earlier Spine track so an old animation finishing
            // cannot advance or kill the new content.
            CleanupPreviousSpineTrack();

            _scrollTextureTotalTime = 0f;
            _inTransition = false;
            _inScaleTransition = false;
            _fadeOutElapsed = 0f;
            // -1 leaves the lifetime check in Tick switched off.
            _lifeTime = def.limitLifetime ? def.lifeTime : -1f;
            _lifeTimer = 0f;
            _spineBugFixTimer = 0f;
            _setToEnd = false;
            // A plain scale here is what SetFacingDirection then mirrors on x.
            transform.localScale = Vector3.one;

            // Follow settings are copied only when scriptData asks to bind; otherwise following
            // stays cleared from the reset above.
            if (scriptData != null)
            {
                if (scriptData.bindToUnit)
                {
                    _followTransform = scriptData.follow;
                    _followOffset = scriptData.followOffset;
                    _followDir = scriptData.followDirection;
                    _followDirOffset = _followOffset;
                    _flipZ = scriptData.flipZ;
                    _followUnit = _followTransform.GetComponent<UnitAvatar>();
                    _followBone = scriptData.followBone;
                }
            }
            else
            {
                _followTransform = null;
            }

            SetCommonData(genEffectDef);

            switch (def.type)
            {
                case eGenEffectVisualType.AnimatedMesh:
                    SetContentForAnimatedMesh();
                    break;
                case eGenEffectVisualType.Spine:
                    SetContentForSpine(spineData);
                    break;
                case eGenEffectVisualType.Sprite:
                    SetContentForSprite();
                    break;
            }

            // Runs after the type switch, so the owner's facing replaces the one
            // SetContentForSpine took from spineData.
            if (directionalOwner != null)
            {
                SetFacingDirection(directionalOwner.FacingDirection());
            }

            // A zero delta advances no timer but places a following effect at once and, for Spine,
            // disables the renderer until the 0.1 s delay passes.
            Tick(0f);
        }

        private void SetContentForSprite()
        {
            SpriteContainer_SpriteRenderer.sprite = def.spriteAsset;
        }

        private void SetContentForAnimatedMesh()
        {
            if (def.meshAsset != null)
            {
                MeshContainer_MeshFilter.mesh = def.meshAsset;
            }
            if (def.meshMaterialAsset != null)
            {
                // Emptying the list first drops any extra material slots left by earlier content,
                // so the renderer ends up with only the effect's material.
                MeshContainer_MeshRenderer.sharedMaterials = new Material[0];
                // One material instance per effect. It is made once and later overwritten with the
                // new asset's shader and properties, so reuse does not allocate again.
                if (dynamicMeshMaterial == null)
                {
                    dynamicMeshMaterial = new Material(def.meshMaterialAsset);
                }
                else
                {
                    dynamicMeshMaterial.shader = def.meshMaterialAsset.shader;
                    dynamicMeshMaterial.CopyPropertiesFromMaterial(def.meshMaterialAsset);
                }
                MeshContainer_MeshRenderer.sharedMaterial = dynamicMeshMaterial;
            }
        }

        private void CleanupPreviousSpineTrack()
        {
            if (_previousTrack != null)
            {
                _previousTrack.Complete -= TrackComplete;
                _previousTrack = null;
            }
        }

        /// <summary>
        /// Mirrors the effect through the sign of its local x scale, set to exactly 1 or -1, and
        /// Game.instance.visuallyFlip inverts which side counts as left. Example: facing Left
        /// without visual flip gives x scale -1, and follow offset (0.5, 1, 2) becomes (-0.5, 1,
        /// 2), or (-0.5, 1, -2) with _flipZ.
        /// </summary>
        public void SetFacingDirection(eUnitFacingDirection direction)
        {
            // An unchanged direction is skipped unless _directionSet was cleared to force a
            // rebuild.
            if (direction != _facingDirection || !_directionSet)
            {
                _directionSet = true;
                _facingDirection = direction;
                bool isLeft = direction == eUnitFacingDirection.Left;
                if (Game.instance != null && Game.instance.visuallyFlip)
                {
                    isLeft = !isLeft;
                }
                transform.localScale = new Vector3(isLeft ? -1f : 1f, transform.localScale.y, transform.localScale.z);

                if (_followTransform != null)
                {
                    var x = (isLeft ? _followOffset.x * -1f : _followOffset.x);
                    var z = (_flipZ ? _followOffset.z * -1f : _followOffset.z);
                    _followDirOffset = new Vector3(x, _followOffset.y, z);

                    // Moves the effect to the target at once instead of waiting for the next Tick.
                    GenEffect_Transform.position = _followTransform.position.AddOffset(_followDirOffset);
                }
            }
        }

        /// <summary>
        /// A positive duration starts a tween from the current offset that Tick advances, but only
        /// while the effect follows something; otherwise the offset applies at once and the
        /// mirrored offset is rebuilt.
        /// </summary>
        public void SetOffset(Vector3 offset, int curveId, float duration)
        {
            if (duration > 0)
            {
                _startOffset = _followOffset;
                _endOffset = offset;
                _transitionElapsed = 0;
                _transitionLength = duration;
                _transitionOffsetCurve = GameDefinition.GetNamedCurve((eCurveName)curveId);
                _inTransition = true;
            }
            else
            {
                _followOffset = offset;
                _directionSet = false;
                SetFacingDirection(_facingDirection);
            }
        }

        /// <summary>
        /// The tween starts from the current local scale, mirroring included, and the instant form
        /// replaces the whole scale, x sign too.
        /// </summary>
        public void SetScale(Vector3 scale, int curveId, float duration)
        {
            if (duration > 0)
            {
                _startScale = transform.localScale;
                _endScale = scale;
                _transitionScaleElapsed = 0;
                _transitionScaleLength = duration;
                _transitionScaleCurve = GameDefinition.GetNamedCurve((eCurveName)curveId);
                _inScaleTransition = true;
            }
            else
            {
                transform.localScale = scale;
            }
        }

        /// <summary>
        /// False once the effect is dead or SoftKill has started the end animation.
        /// </summary>
        public bool CanPlayNewAnim()
        {
            return (!dead && !_setToEnd);
        }

        private void SetContentForSpine(GenEffectSpineData spineData)
        {
            // A default instance means default facing and a white tint.
            if (spineData == null)
                spineData = new GenEffectSpineData();

            MeshContainer_SkeletonAnimation.skeletonDataAsset = def.spineAnimationAsset;
            // Clearing the name makes the PlaySpineAnimation call below see a change and start the
            // track even when the name matches the previous content's.
            MeshContainer_SkeletonAnimation.AnimationName = string.Empty;
            SetFacingDirection(spineData.facingDirection);
            MeshContainer_SkeletonAnimation.pmaVertexColors = def.spinePreMultiplyAlpha;
            MeshContainer_SkeletonAnimation.Initialize(true);
            MeshContainer_SkeletonAnimation.Skeleton.SetColor(spineData.tintColor);

            var loop = false;
            var animationName = def.spineStartAnimationName;
            var stage = 0;
            // With a start animation it plays once at stage 0 and TrackComplete then moves to the
            // main animation; without one the main animation starts at stage 1 and loops as
            // def.loop says.
            if (string.IsNullOrEmpty(animationName))
            {
                stage = 1;
                loop = def.loop;
                animationName = def.spineAnimationName;
            }
            PlaySpineAnimation(animationName, loop, stage);
        }

        /// <summary>
        /// Does nothing when the name is already current, so repeated calls do not restart it;
        /// otherwise it replaces track 0, applies the pose with a zero-time Update and hooks
        /// TrackComplete.
        /// </summary>
        public void PlaySpineAnimation(string name, bool loop, int stage = -1)
        {
            if (MeshContainer_SkeletonAnimation.AnimationName != name)
            {
                MeshContainer_SkeletonAnimation.AnimationName = name;
                _spineAnimStage = stage;
                _previousTrack = MeshContainer_SkeletonAnimation.state.SetAnimation(0, name, loop);
                MeshContainer_SkeletonAnimation.Update(0);
                // Removing before adding leaves exactly one subscription on the entry.
                _previousTrack.Complete -= TrackComplete;
                _previousTrack.Complete += TrackComplete;
            }
        }

        /// <summary>
        /// Both containers receive the same transform and sorting settings whatever the type, and
        /// both auto-depth components take def's order as their base.
        /// </summary>
        private void SetCommonData(GenEffectDef genEffectDef)
        {
            SetTranformProperties(MeshContainer_Transform, genEffectDef);
            SetTranformProperties(SpriteContainer_Transform, genEffectDef);
            MeshContainer_SpineBillboard.enabled = genEffectDef.isBillboard;
            SetRendererProperties(MeshContainer_MeshRenderer, MeshContainer_SortingGroup, genEffectDef);
            SetRendererProperties(SpriteContainer_SpriteRenderer, SpriteContainer_SortingGroup, genEffectDef);
            MeshContainer_SkeletonAutoDepth.UpdateBaseDepth(genEffectDef.orderInLayer);
            SpriteContainer_SpriteRendererAutoDepth.UpdateBaseDepth(genEffectDef.orderInLayer);
        }

        private void SetTranformProperties(Transform t, GenEffectDef genEffectDef)
        {
            t.localPosition = genEffectDef.offset;
            t.localScale = genEffectDef.scale;
            // Billboards start from identity, since SpineBillboard turns the mesh container toward
            // the camera on each render.
            t.localRotation = genEffectDef.isBillboard ? Quaternion.identity : Quaternion.Euler(genEffectDef.rotation);
        }

        /// <summary>
        /// The renderer and its SortingGroup get the same layer and order.
        /// </summary>
        private void SetRendererProperties(Renderer r, UnityEngine.Rendering.SortingGroup sg, GenEffectDef genEffectDef)
        {
            r.sortingLayerName = genEffectDef.sortingLayer;
            r.sortingOrder = genEffectDef.orderInLayer;
            sg.sortingLayerName = genEffectDef.sortingLayer;
            sg.sortingOrder = genEffectDef.orderInLayer;
        }

        /// <summary>
        /// Stage 0 or below moves on to the main animation at stage 1. A non-looping stage 1 plays
        /// the end animation at stage 2 if there is one, else it is finished; a looping stage 1
        /// without an end animation, and any stage 2 or above, is finished as well. A looping stage
        /// 1 that has an end animation keeps going until SoftKill plays the end.
        /// </summary>
        private void TrackComplete(TrackEntry trackEntry)
        {
            var killVisual = false;
            if (_spineAnimStage <= 0)
            {
                PlaySpineAnimation(def.spineAnimationName, def.loop, 1);
            }
            else if (_spineAnimStage == 1 && !def.loop)
            {
                if (!string.IsNullOrEmpty(def.spineEndAnimationName))
                {
                    PlaySpineAnimation(def.spineEndAnimationName, false, 2);
                }
                else
                {
                    killVisual = true;
                }
            }
            else if ((_spineAnimStage == 1 && string.IsNullOrEmpty(def.spineEndAnimationName)) || _spineAnimStage >= 2)
            {
                killVisual = true;
            }

            // Also need to kill if a soft kill was set and the end animation is complete.
            if (killVisual)
            {
                // A finished effect is killed only when the definition auto-disposes or SoftKill
                // asked for the end; otherwise it stays alive.
                if (def.autoDispose || _setToEnd)
                {
                    Kill();
                }
            }
        }

        /// <summary>
        /// The raw offset becomes the applied one as well, so mirroring for the current facing
        /// returns only when SetFacingDirection next gets past its change check.
        /// </summary>
        public void FollowTransform(Transform toFollow, Vector3 offset)
        {
            _followTransform = toFollow;
            _followOffset = offset;
            _followDirOffset = _followOffset;
        }

        public void SetFollowOffset(Vector3 followOffset)
        {
            _followOffset = followOffset;
            _followDirOffset = followOffset;
        }

        public void SetYRotation(float degreesY)
        {
            // Replaces the mesh container's whole local rotation, including any rotation taken
            // from def.
            MeshContainer_Transform.localRotation = Quaternion.Euler(0, degreesY, 0);
        }

        /// <summary>
        /// Order per call: follow position, offset tween, scale tween, type-specific animation,
        /// then the lifetime count.
        /// </summary>
        public void Tick(float dt)
        {
            if (_followTransform != null)
            {
                // The bone branch adds the raw _followOffset, so x and z mirroring is not applied
                // to the bone position.
                if (_followUnit != null && !string.IsNullOrEmpty(_followBone) && _followBone != "None")
                {
                    if (directionOwner != null && _followDir && directionOwner.FacingDirection() != _facingDirection)
                    {
                        SetFacingDirection(directionOwner.FacingDirection());
                    }
                    GenEffect_Transform.position = _followUnit.GetBonePosition(_followBone) + _followOffset;
                    TransitionOffset(dt);
                }
                else
                {
                    // In this branch the position is set before the facing check; a facing change
                    // then moves the effect again through SetFacingDirection.
                    GenEffect_Transform.position = _followTransform.position.AddOffset(_followDirOffset);

                    if (directionOwner != null && _followDir && directionOwner.FacingDirection() != _facingDirection)
                    {
                        SetFacingDirection(directionOwner.FacingDirection());
                    }
                    TransitionOffset(dt);
                }
            }

            TransitionScale(dt);

            if (def.type == eGenEffectVisualType.AnimatedMesh)
            {
                _scrollTextureTotalTime += dt;
                // The effect's own material is scrolled where the renderer uses it, else
                // Renderer.material gives a per-renderer instance; either way the shared asset is
                // left alone. Example: speed (0.5, 0) after 2 s gives offset (1, 0).
                var scrollMaterial = (dynamicMeshMaterial != null && MeshContainer_MeshRenderer.sharedMaterial == dynamicMeshMaterial) ? dynamicMeshMaterial : MeshContainer_MeshRenderer.material;
                scrollMaterial.mainTextureOffset = def.meshAnimateSpeed * _scrollTextureTotalTime;
            }
            else if (def.type == eGenEffectVisualType.Spine)
            {
                // Counts only until the delay is reached and leaves the renderer alone afterwards.
                // Example: SetContent's Tick(0) and a 0.06 s frame keep it hidden, and the next
                // 0.06 s frame shows it.
                if (_spineBugFixTimer < SPINE_BUG_TIMER)
                {
                    _spineBugFixTimer += dt;
                    if (_spineBugFixTimer >= SPINE_BUG_TIMER)
                    {
                        MeshContainer_MeshRenderer.enabled = true;
                    }
                    else
                    {
                        MeshContainer_MeshRenderer.enabled = false;
                    }
                }
            }
            else if (def.type == eGenEffectVisualType.Sprite)
            {
                // Alpha drops linearly from 1 to 0 over fadeOutTime and the effect is then killed
                // outright, not soft-killed. Example: fadeOutTime 2 at 0.5 s gives alpha 0.75.
                if (def.fadesOut)
                {
                    _fadeOutElapsed += dt;
                    if (_fadeOutElapsed >= def.fadeOutTime)
                    {
                        this.Kill();
                    }
                    else
                    {
                        var a = 1f - (_fadeOutElapsed / def.fadeOutTime);
                        SpriteContainer_SpriteRenderer.color = SpriteContainer_SpriteRenderer.color.SetAlpha(a);
                    }
                }
            }

            // Counting stops once the limit is reached, so SoftKill is called a single time.
            // Example: lifeTime 3 with 1 s ticks fires on the third tick.
            if (_lifeTime > 0f && _lifeTimer < _lifeTime)
            {
                _lifeTimer += dt;
                if (_lifeTimer >= _lifeTime)
                {
                    this.SoftKill();
                }
            }
        }

        /// <summary>
        /// Progress is elapsed over length, clamped, and shaped by the curve when it has keys,
        /// linear otherwise. Vector3.Lerp clamps its t, so curve values outside 0 to 1 stop at the
        /// endpoints. Example: length 2 and elapsed 0.5 give p 0.25, a quarter of the way linearly.
        /// </summary>
        private void TransitionOffset(float dt)
        {
            if (_inTransition)
            {
                _transitionElapsed += dt;
                var p = Mathf.Clamp01(_transitionElapsed / _transitionLength);
                if (p < 1f)
                {
                    var p2 = (_transitionOffsetCurve != null && _transitionOffsetCurve.length > 0) ? _transitionOffsetCurve.Evaluate(p) : p;
                    _followOffset = Vector3.Lerp(_startOffset, _endOffset, p2);
                }
                else
                {
                    _inTransition = false;
                    _followOffset = _endOffset;
                }
                // Forces SetFacingDirection to rebuild the mirrored offset and move the effect to
                // it on every frame of the tween, and once more at its end.
                _directionSet = false;
                SetFacingDirection(_facingDirection);
            }
        }

        /// <summary>
        /// Same scheme as TransitionOffset applied to local scale; while running it overrides the x
        /// sign that SetFacingDirection set.
        /// </summary>
        private void TransitionScale(float dt)
        {
            if (_inScaleTransition)
            {
                _transitionScaleElapsed += dt;
                var p = Mathf.Clamp01(_transitionScaleElapsed / _transitionScaleLength);
                if (p < 1f)
                {
                    var p2 = (_transitionScaleCurve != null && _transitionScaleCurve.length > 0) ? _transitionScaleCurve.Evaluate(p) : p;
                    transform.localScale = Vector3.Lerp(_startScale, _endScale, p2);
                }
                else
                {
                    _inScaleTransition = false;
                    transform.localScale = _endScale;
                }
            }
        }

        /// <summary>
        /// Kills through the reference and nulls the caller's variable; a null reference is
        /// ignored.
        /// </summary>
        public static void Kill(ref GenEffect effect)
        {
            if (effect != null)
            {
                effect.Kill();
                effect = null;
            }
        }

        public static void SoftKill(ref GenEffect effect)
        {
            if (effect != null)
            {
                effect.SoftKill();
                effect = null;
            }
        }

        /// <summary>
        /// Only flags the effect; nothing here hides or destroys it.
        /// </summary>
        public void Kill()
        {
            refBackId = -1;
            dead = true;
        }

        /// <summary>
        /// With an end animation set, it plays that at stage 2 and TrackComplete kills the effect
        /// when it finishes, since _setToEnd bypasses autoDispose; without one it kills at once.
        /// </summary>
        public void SoftKill()
        {
            if (!string.IsNullOrEmpty(def.spineEndAnimationName))
            {
                _setToEnd = true;
                PlaySpineAnimation(def.spineEndAnimationName, false, 2);
            }
            else
            {
                Kill();
            }
        }

        /// <summary>
        /// Unhooks the track handler and reinitializes the skeleton with no data asset, dropping
        /// the loaded Spine skeleton.
        /// </summary>
        public void Cleanup()
        {
            CleanupPreviousSpineTrack();
            MeshContainer_SkeletonAnimation.skeletonDataAsset = null;
            MeshContainer_SkeletonAnimation.Initialize(true);
        }
    }

    /// <summary>
    /// Per-spawn options for a Spine effect; SetContent uses a default instance when none is
    /// passed.
    /// </summary>
    public class GenEffectSpineData
    {
        public eUnitFacingDirection facingDirection;
        public Color tintColor = Color.white;
    }

    /// <summary>
    /// Follow options that SetContent reads only when bindToUnit is true.
    /// </summary>
    public class GenEffectScriptData
    {
        public bool bindToUnit = false;
        public Vector3 followOffset = Vector3.zero;
        public bool followDirection = false;
        public bool flipZ = false;
        public Transform follow = null;
        /// <summary>
        /// Null, empty or "None" makes Tick follow the transform instead of a bone.
        /// </summary>
        public string followBone = null;

        public GenEffectScriptData(Transform follow, bool bindToUnit, Vector3 followOffset, bool followDirection, bool flipZ, string followBone)
        {
            this.bindToUnit = bindToUnit;
            this.followOffset = followOffset;
            this.followDirection = followDirection;
            this.follow = follow;
            this.flipZ = flipZ;
            this.followBone = followBone;
        }
    }
}
