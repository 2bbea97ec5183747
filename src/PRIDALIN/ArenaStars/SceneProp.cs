/*
 * Shows a lightweight Spine preview of a troop, hero, spell or chest card, with fades, a selection
 * light and a pulsing or timed highlight overlay. Awake must run first: it caches child components
 * by name and creates the property blocks every later method uses. SetContent or SetChest then
 * loads the skeleton. The owner drives animation, light and highlight pulse through Tick. Show
 * fades visibility through SetRenderersAlpha, and LateUpdate deactivates the object once the alpha
 * reaches zero. Highlight effects, show fades and animation sequences each keep one coroutine
 * handle, so a new call cancels the running one of its kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using RenlaVan.Ext;
using UnityEngine.Rendering;

namespace PRIDALIN.ArenaStars
{
	// Used to display the individual troops code in the ScreenTeamEditor dynamic screen. :P amazing
	// attempts to unify display of troops, heroes, spells and chests without having to instantiate the full-blown versions of those Things
	public class SceneProp : MonoBehaviour
	{
		public int index;
		public GenEffect selectionLight;
		public Color highlightColor = Color.white;
		/// <summary>
		/// Grows by unscaled frame time in Tick and drives the sine pulse of the persistent
		/// highlight.
		/// </summary>
		public float accumTime;
		public bool useHighlight;
		/// <summary>
		/// Written by HighlightCR as the curve value times highlightMax, then reset to 0 when the
		/// effect ends.
		/// </summary>
		[Range(-1,1)] public float highlightAmount;

		/// <summary>
		/// Cached child components, filled by name key in Awake.
		/// </summary>
		[NonSerialized] public MeshFilter	 		SpineRenderer_MeshFilter;
		[NonSerialized] public MeshFilter	 		ShadowPlane_Prefab_MeshFilter;
		[NonSerialized] public MeshRenderer	 		SpineRenderer_MeshRenderer;
		[NonSerialized] public MeshRenderer	 		ShadowPlane_Prefab_MeshRenderer;
		[NonSerialized] public SceneProp	 		SceneProp_SceneProp;
		[NonSerialized] public SkeletonAnimation	SpineRenderer_SkeletonAnimation;
		[NonSerialized] public SortingGroup	 		ShadowPlane_Prefab_SortingGroup;
		[NonSerialized] public SortingGroup	 		SkinSelection_SortingGroup;
		[NonSerialized] public SpineBillboard	 	SpineRenderer_SpineBillboard;
		[NonSerialized] public SpriteRenderer	 	SkinSelection_SpriteRenderer;
		[NonSerialized] public SpriteRendererAutoDepth SkinSelection_SpriteRendererAutoDepth;
		[NonSerialized] public Transform	 		SceneProp_Transform;
		[NonSerialized] public Transform	 		Visual3D_Transform;
		[NonSerialized] public Transform	 		SpineRenderer_Transform;
		[NonSerialized] public Transform	 		ShadowPlane_Prefab_Transform;
		[NonSerialized] public Transform	 		SkinSelection_Transform;

		public SkeletonAnimation spineSkeleton;
		TinySpineAnimationInst _animations;
		/// <summary>
		/// Target visibility; Show only starts a fade when the requested state differs from this.
		/// </summary>
		[NonSerialized] public bool showing = true;
		/// <summary>
		/// Mirrors the skeleton alpha written by SetRenderersAlpha; LateUpdate deactivates the
		/// object at 0 or below.
		/// </summary>
		[NonSerialized] public float currentAlpha = 1.0f;
		/// <summary>
		/// Shader property ids are resolved once and shared by all instances.
		/// </summary>
		public static int pinkMaskTexID = Shader.PropertyToID("_PinkMask");
		public static int overlayColor = Shader.PropertyToID("_OverlayColor");
		public static int hue = Shader.PropertyToID("_Hue");
		public static int saturation = Shader.PropertyToID("_Saturation");
		public static int brightness = Shader.PropertyToID("_Brightness");
		public static int tint = Shader.PropertyToID("_Color");

		[NonSerialized] public MeshRenderer[] renderers;
		/// <summary>
		/// With -1, the first SetContent call counts as a different card, unless a card id is
		/// itself -1.
		/// </summary>
		public int cardDefId = -1;
		public Coroutine currentAnimSequence;
		public Coroutine currentShowCR;
		public Coroutine currentEffectCR;

		/// <summary>
		/// Set by the completion callback of the current sequence step; SequenceCR polls it each
		/// frame.
		/// </summary>
		bool _finishedSequenceAnim;
		/// <summary>
		/// Reused property blocks, so highlight updates change per-renderer overrides without
		/// creating new ones.
		/// </summary>
		public MaterialPropertyBlock matPropBlock;
		public MaterialPropertyBlock matPropBlockSpineBillboard;

		void Awake ()
		{
			Dictionary<string, Component> dic;
			// Builds a name-to-component dictionary for this object, then assigns each cached
			// field from its matching key.
			InstaFinderUtils.Dic (gameObject, out dic);			InstaFinderUtils.Set          (ref   SpineRenderer_MeshFilter,                          "SpineRenderer_MeshFilter",                          dic);			InstaFinderUtils.Set          (ref   ShadowPlane_Prefab_MeshFilter,                     "ShadowPlane_Prefab_MeshFilter",                     dic);			InstaFinderUtils.Set          (ref   SpineRenderer_MeshRenderer,                        "SpineRenderer_MeshRenderer",                        dic);			InstaFinderUtils.Set          (ref   ShadowPlane_Prefab_MeshRenderer,                   "ShadowPlane_Prefab_MeshRenderer",                   dic);			InstaFinderUtils.Set          (ref   SceneProp_SceneProp,                               "SceneProp_SceneProp",                               dic);			InstaFinderUtils.Set          (ref   SpineRenderer_SkeletonAnimation,                   "SpineRenderer_SkeletonAnimation",                   dic);			InstaFinderUtils.Set          (ref   ShadowPlane_Prefab_SortingGroup,                   "ShadowPlane_Prefab_SortingGroup",                   dic);			InstaFinderUtils.Set          (ref   SkinSelection_SortingGroup,                        "SkinSelection_SortingGroup",                        dic);			InstaFinderUtils.Set          (ref   SpineRenderer_SpineBillboard,                      "SpineRenderer_SpineBillboard",                      dic);			InstaFinderUtils.Set          (ref   SkinSelection_SpriteRenderer,                      "SkinSelection_SpriteRenderer",                      dic);			InstaFinderUtils.Set          (ref   SkinSelection_SpriteRendererAutoDepth,             "SkinSelection_SpriteRendererAutoDepth",             dic);			InstaFinderUtils.Set          (ref   SceneProp_Transform,                               "SceneProp_Transform",                               dic);			InstaFinderUtils.Set          (ref   Visual3D_Transform,                                "Visual3D_Transform",                                dic);			InstaFinderUtils.Set          (ref   SpineRenderer_Transform,                           "SpineRenderer_Transform",                           dic);			InstaFinderUtils.Set          (ref   ShadowPlane_Prefab_Transform,                      "ShadowPlane_Prefab_Transform",                      dic);			InstaFinderUtils.Set          (ref   SkinSelection_Transform,                           "SkinSelection_Transform",                           dic);
			// spineSkeleton is the handle that SetContent, SetChest and OpenDisplayChest use.
			spineSkeleton = SpineRenderer_SkeletonAnimation;
			renderers = new MeshRenderer[] { SpineRenderer_MeshRenderer, ShadowPlane_Prefab_MeshRenderer };
			matPropBlock = new MaterialPropertyBlock();
			matPropBlockSpineBillboard = new MaterialPropertyBlock();

			// The skin-selection marker starts hidden; LateUpdate and SetContent hide it again.
			SkinSelection_Transform.SetActive(false);
		}

		public void OnEnable()
		{
		}

		// Can't really determine a reason to toggling the whole object
		// for these.  Shadows, etc., that are lost when the object is toggled.
		// Also the adjust to meshFilter had cascade effects.
		// So, we will fade these out and then disable the gameObject.
		public void Show( bool currentStatus, float fadeTime = 0.3f )
		{
			// With no skeleton there is nothing to fade, so the call does nothing.
			if( SpineRenderer_SkeletonAnimation == null || SpineRenderer_SkeletonAnimation.skeleton == null )
				return;

			// The shadow plane switches at once; only the skeleton alpha fades.
			ShadowPlane_Prefab_MeshRenderer.enabled = currentStatus;

			// Hiding stops any running fade so two fades never compete, clears selection, then
			// fades from the current alpha to 0 and deactivates the object when done.
			if (!currentStatus && showing)
			{
				SkinSelection_Transform.SetActive(false);
				GAME.StopCR( ref currentShowCR );
				
				showing= false;
				SetSelected(false);

				currentShowCR = GAME.RunCR( TinyCR.Fade( SetRenderersAlpha, SpineRenderer_SkeletonAnimation.skeleton.A, 0f, fadeTime, hint: TinyUI.curves.fastToSlow, onFinished: ()=> { gameObject.SetActive(false); } ) );
			}
			else if( currentStatus && !showing )
			{
				GAME.StopCR( ref currentShowCR );

				// If we mess with gameObjects too much, the shadows will disappear.
				showing = true;
				// Reactivated before fading in so the fade is visible.
				gameObject.SetActive(true);
				// Starts from the current skeleton alpha, so an interrupted fade-out at 0.4
				// resumes from 0.4 up to 1 over fadeTime.
				currentShowCR = GAME.RunCR( TinyCR.Fade( SetRenderersAlpha, SpineRenderer_SkeletonAnimation.skeleton.A, 1f, fadeTime, hint: TinyUI.curves.fastToSlow ) );
			}
		}

		/// <summary>
		/// Deactivates at zero alpha even when no fade coroutine is running.
		/// </summary>
		void LateUpdate()
		{
			//Can't disable gameObject without losing shadows, so check if we are faded out and then destroy
			if (currentAlpha <= 0f)
				gameObject.SetActive(false);
			
			if ( ScreenLevelUp.inLevelUpSequence )
				SkinSelection_Transform.SetActive(false); // force this already.  
		}

		/// <summary>
		/// Fade callback; it writes only the skeleton alpha, and currentAlpha stays unchanged when
		/// no skeleton exists.
		/// </summary>
		public void SetRenderersAlpha( float alpha )
		{
			if( SpineRenderer_SkeletonAnimation != null && SpineRenderer_SkeletonAnimation.Skeleton != null )
			{
				SpineRenderer_SkeletonAnimation.skeleton.A = alpha;
				currentAlpha =  alpha;
			}
		}

		/// <summary>
		/// Spawns a pooled light effect that follows this transform at the main screen's offset; it
		/// stays inactive until SetSelected(true).
		/// </summary>
		public void AddSelectionLight()
		{
			GenEffectDef def = null;
			GenEffectDef.LoadAndCacheGenEffectDef(eGenEffectType.GELightSilo, ref def );
			var prefab =TinyRes.LoadRes<GenEffect>("GenEffect");
			selectionLight = TinyObjectPooling.Spawn(prefab, Vector3.zero, Quaternion.identity );
			selectionLight.SetContent(def, null, null, null);
			selectionLight.FollowTransform(transform, ScreenMain.instance.lightSelectionOffset);
			selectionLight.gameObject.SetActive(false);
		}

		public void SetSelected(bool selected)
		{
			if(selectionLight!=null)
				selectionLight.gameObject.SetActive(selected);
		}

		/// <summary>
		/// Loads the card's skeleton and plays idle. If the same id is set again, an alpha of 0.5
		/// during a fade is kept; if a new troop or hero id is set, the alpha becomes 1.
		/// </summary>
		public void SetContent(CardDef cardDef)
		{
			SkinSelection_Transform.SetActive(false);
			float alpha = 0;
			if( SpineRenderer_SkeletonAnimation != null && SpineRenderer_SkeletonAnimation.Skeleton != null)
				alpha = SpineRenderer_SkeletonAnimation.Skeleton.A;

			// The same card id keeps its current alpha, while a different troop or hero is forced
			// to 1.
			bool differentCard = cardDefId != cardDef.id;
			cardDefId = cardDef.id;

			//Make sure that the new card is not hidden, but we want it at current alpha if it was not a new card.
			if (differentCard && (cardDef.cardType==eCardType.Troop || cardDef.cardType==eCardType.Hero))
				alpha = 1;

			string skinName = string.Empty;
			if (cardDef.cardType == eCardType.Troop)
			{
				TeamFighterDef def = TinyDefinition.LookupDefinition<TeamFighterDef>(cardDef.typeDefId);
				_animations = new TinySpineAnimationInst(null, def.animationDef, def, spineSkeleton, false);
			}
			else if (cardDef.cardType == eCardType.Hero)
			{
				// Heroes use the player's equipped skin for this card; troops use the default
				// empty skin name.
				PrincessDef def = TinyDefinition.LookupDefinition<PrincessDef>(cardDef.typeDefId);
				_animations = new TinySpineAnimationInst(null, def.animationDef, def, spineSkeleton, false);
				skinName = PlayerManager.GetEquippedSkinNameForHeroCardDefId(cardDef.id);
			}
			else if (cardDef.cardType == eCardType.Spell)
			{
				// A spell clears the skeleton data and drops the animation instance, so it shows
				// no Spine figure and later Play calls do nothing.
				SpellDef def = TinyDefinition.LookupDefinition<SpellDef>(cardDef.typeDefId);
				if (_animations != null)
				{
					_animations.spineSkeleton.skeletonDataAsset = null;
					_animations.spineSkeleton.Initialize(true);
					_animations = null;
				}
			}

			// Other card types leave the previous animation instance in place, and it is
			// re-initialized here.
			if (_animations != null)
			{
				_animations.Initialize(eUnitFacingDirection.Right, skinName);
				_animations.PlayAnimation(eSpineAnimationType.Idle,0f,1f,true,null);
				//Show at same alpha the renderer was before the content change.  Should be at 1 if new card was played.
				if (SpineRenderer_SkeletonAnimation != null && SpineRenderer_SkeletonAnimation.Skeleton != null)
					SpineRenderer_SkeletonAnimation.Skeleton.A = alpha;
			}
		}

		/// <summary>
		/// A non-null skinDef re-initializes the skeleton with that skin before playing; without
		/// loaded animations, the call does nothing.
		/// </summary>
		public void PlayAnimation(eSpineAnimationType animType, SkinDef skinDef = null, Action onFinished = null, bool loop = false)
		{
			if (_animations != null)
			{
				if( skinDef != null )
					_animations.Initialize( eUnitFacingDirection.Right, skinDef.SkinName );
				_animations.PlayAnimation(animType,0f,1f,loop,onFinished);
			}
		}

		public void PlayAnimationThenIdle(eSpineAnimationType animType)
		{
			// When the one-shot animation completes, a looping idle takes over.
			if (_animations != null)
				_animations.PlayAnimation(animType,0f,1f,false,()=>PlayAnimation(eSpineAnimationType.Idle,null,null,true));
		}

		/// <summary>
		/// Only one sequence runs at a time; a replaced sequence stops without calling its
		/// onFinished.
		/// </summary>
		public void PlayAnimSequence( eSpineAnimationType[] anims, Action onFinished = null )
		{
			if( currentAnimSequence != null )
				StopCoroutine( currentAnimSequence );
			currentAnimSequence = StartCoroutine(SequenceCR(anims, onFinished));
		}

		/// <summary>
		/// Plays each animation in order and waits frame by frame until that animation's completion
		/// callback sets the flag, then calls onFinished.
		/// </summary>
		IEnumerator SequenceCR( eSpineAnimationType[] anims, Action onFinished, SkinDef skinDef = null )
		{
			for( int i = 0 ; i < anims.Length ; i++ )
			{
				_finishedSequenceAnim = false;
				var anim = anims[i];
				PlayAnimation(anim, skinDef, () => _finishedSequenceAnim = true);
				while( !_finishedSequenceAnim )
					yield return null;
			}
			onFinished.SafeInvoke();
			currentAnimSequence = null;
		}

		/// <summary>
		/// Loads the chest skeleton straight into spineSkeleton without the animation wrapper, then
		/// loops "Idle" on track 0.
		/// </summary>
		public void SetChest(ChestDef chestDef)
		{
			spineSkeleton.skeletonDataAsset = TinyRes.LoadRes<SkeletonDataAsset>(chestDef.spineFile);
			spineSkeleton.Initialize(true);
			TrackEntry trackEntry;
			trackEntry = spineSkeleton.state.SetAnimation(0, "Idle", true);
		}

		/// <summary>
		/// Plays "Open" once; its Complete event switches track 0 to a looping "Open_Idle".
		/// </summary>
		public void OpenDisplayChest()
		{
			TrackEntry trackEntry;
			trackEntry = spineSkeleton.state.SetAnimation(0, "Open", false);
			trackEntry.Complete += delegate(TrackEntry entry)
			{
				spineSkeleton.state.SetAnimation(0, "Open_Idle", true);
			};
		}

		/// <summary>
		/// The keyword is toggled on sharedMaterials, so every renderer using those materials is
		/// affected. The overlay colour is set per renderer through the property block and is fully
		/// transparent when the highlight is off.
		/// </summary>
		public void UseHighlight(bool enable)
		{
			useHighlight = enable;

			SpineRenderer_MeshRenderer.GetPropertyBlock(matPropBlock);

			if (useHighlight)
				SpineRenderer_MeshRenderer.sharedMaterials.RunFuncOnAll(mat => mat.EnableKeyword("_COLOR_ADJUST"));
			else
				SpineRenderer_MeshRenderer.sharedMaterials.RunFuncOnAll(mat => mat.DisableKeyword("_COLOR_ADJUST"));

			if (useHighlight)
				matPropBlock.SetColor(overlayColor, ArenaStars.GameDefinition.teamEditColorHighlight);
			else
				matPropBlock.SetColor(overlayColor, new Color(0,0,0,0));

			SpineRenderer_MeshRenderer.SetPropertyBlock(matPropBlock);
		}

		/// <summary>
		/// Tints only materials named exactly "ChestFX_Material", on the shared material, not on a
		/// per-renderer copy.
		/// </summary>
		public void SetChestFXTint(Color c)
		{
			SpineRenderer_MeshRenderer.sharedMaterials.RunFuncOnAll(mat =>
			{
				//Gross but just the quickest to do how it is now set up
				if (mat.name == "ChestFX_Material")
					mat.SetColor(tint, c);
			});
		}

		/// <summary>
		/// Advances animations and the selection light by the caller's dt, but the highlight pulse
		/// uses unscaled time.
		/// </summary>
		public void Tick( float dt )
		{
			if (_animations != null)
				_animations.Tick( dt );

			accumTime += Time.unscaledDeltaTime;

			if( selectionLight != null )
			{
				selectionLight.SetFollowOffset(ScreenMain.instance.lightSelectionOffset);
				selectionLight.Tick(dt);
			}

			if( useHighlight )
			{
				GameDef gameDef = ArenaStars.GameDefinition;
				SpineRenderer_MeshRenderer.GetPropertyBlock(matPropBlock);
				// Sin ranges from -1 to 1, so the lerp factor stays in 0..1. With a min of 0.2 and
				// a max of 0.6, a sine of 0 gives 0.4 and a sine of 1 gives 0.6.
				float highlight = Mathf.Lerp(gameDef.teamEditHighlightMin, gameDef.teamEditHighlightMax, 0.5f + Mathf.Sin(accumTime * gameDef.teamEditHighlightSpeed) / 2);
				var c = ArenaStars.GameDefinition.teamEditColorHighlight.SetAlpha(highlight);
				matPropBlock.SetColor(overlayColor, c);
				SpineRenderer_MeshRenderer.SetPropertyBlock(matPropBlock);
			}
		}

		/// <summary>
		/// Any running highlight effect is stopped before the new one starts.
		/// </summary>
		public void Highlight(TinySprite.HighlightArgs args, Action onFinished = null, float startDelay = 0f)
		{
			if( currentEffectCR != null )
				GAME.StopCR( ref currentEffectCR );
			currentEffectCR = GAME.RunCR(HighlightCR(args.color, args.highlightMax, args.time, args.curve, onFinished, startDelay));
		}

		/// <summary>
		/// After an optional delay, ramps the overlay alpha over time using scaled deltaTime. With
		/// time 0.5, highlightMax 0.8 and no curve, after 0.25 s the amount is 0.5 and the alpha is
		/// 0.4. The clamp makes the final frame reach exactly highlightMax. The keyword is then
		/// disabled and the state reset before onFinished. If time is 0 or less, the loop is
		/// skipped.
		/// </summary>
		public IEnumerator HighlightCR(Color color, float highlightMax, float time, AnimationCurve curve=null, Action onFinished=null, float startDelay = 0f)
		{
			if (startDelay > 0)
				yield return new WaitForSeconds(startDelay);

			highlightColor = color;

			SpineRenderer_MeshRenderer.sharedMaterials.RunFuncOnAll(mat => mat.EnableKeyword("_COLOR_ADJUST"));

			SpineRenderer_MeshRenderer.GetPropertyBlock(matPropBlock);
			
			float t = 0;
			
			while (t < time)
			{
				t += Time.deltaTime;

				float amount = Mathf.Clamp01(t / time);
				float v = curve != null ? curve.Evaluate(amount) : amount;
				highlightAmount = v * highlightMax;

				matPropBlock.SetColor(overlayColor, highlightColor.SetAlpha(highlightAmount));
				SpineRenderer_MeshRenderer.SetPropertyBlock(matPropBlock);

				yield return null;
			}

			SpineRenderer_MeshRenderer.sharedMaterials.RunFuncOnAll(mat => mat.DisableKeyword("_COLOR_ADJUST"));

			highlightAmount = 0;
			highlightColor = Color.white;
			currentEffectCR = null;

			onFinished.SafeInvoke();
		}
	}
}
