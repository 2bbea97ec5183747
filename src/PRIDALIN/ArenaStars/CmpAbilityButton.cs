/*
 * Drives an in-battle ability button. Its child UI and Spine components are bound once per pooled
 * instance, and SetContent shows an ability's icons from its definition. Each Tick turns the
 * cooldown in the shared PrincessAbilityButtonData into a fill amount and a countdown label. A
 * click either sends the ability's slot to Game.instance or plays a refusal sound, depending on
 * canUse. SetContent must run before Tick, Clicked or the tutorial methods act, since they all
 * read the data it stores.
 */
namespace PRIDALIN.ArenaStars
{
	public class CmpAbilityButton : TinyCmp
	{
		private const string CMP_NAME = "CmpAbilityButton";
		/// <summary>
		/// Shared by all instances and passed by ref to ObjFromPrefab.
		/// </summary>
		private static UnityEngine.GameObject prefab;
		[System.NonSerialized]
		public bool instafound;
		[System.NonSerialized]
		public UnityEngine.BoxCollider2D AbilitySprite_BoxCollider2D;
		[System.NonSerialized]
		public UnityEngine.MeshFilter SpineAnim_MeshFilter;
		[System.NonSerialized]
		public UnityEngine.MeshRenderer SpineAnim_MeshRenderer;
		[System.NonSerialized]
		public Spine.Unity.SkeletonAnimation SpineAnim_SkeletonAnimation;
		[System.NonSerialized]
		public TinyButton AbilitySprite_TinyButton;
		[System.NonSerialized]
		public TinyLabel CooldownLabel_TinyLabel;
		[System.NonSerialized]
		public UnityEngine.Transform CmpAbilityButton_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform AbilitySprite_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform AbilitySpriteDisabled_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform CooldownLabel_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform SpineAnim_Transform;
		[System.NonSerialized]
		public UILabel CooldownLabel_UILabel;
		[System.NonSerialized]
		public UISprite AbilitySprite_UISprite;
		[System.NonSerialized]
		public UISprite AbilitySpriteDisabled_UISprite;

		private PrincessAbilityButtonData _abilityButtonData;
		private AbilityDef _abilityDef;
		/// <summary>
		/// Holds whether the previous Tick saw a positive cooldown, so the Ready animation and
		/// highlight fire only on the step from positive to zero.
		/// </summary>
		private bool _wasOnCooldown = false;
		/// <summary>
		/// Wrappers over every child UIWidget, built once in Spawn and used to highlight the whole
		/// button at once.
		/// </summary>
		private TinySprite[] effects;

		/// <summary>
		/// Fills each reference field from a component dictionary keyed by the same name string as
		/// the field.
		/// </summary>
		private void Instafind()
		{
			System.Collections.Generic.Dictionary<string, UnityEngine.Component> instaFinder;
			InstaFinderUtils.Dic(gameObject, out instaFinder);
			this.instafound = true;
			InstaFinderUtils.Set(ref this.AbilitySprite_BoxCollider2D, "AbilitySprite_BoxCollider2D", instaFinder);
			InstaFinderUtils.Set(ref this.SpineAnim_MeshFilter, "SpineAnim_MeshFilter", instaFinder);
			InstaFinderUtils.Set(ref this.SpineAnim_MeshRenderer, "SpineAnim_MeshRenderer", instaFinder);
			InstaFinderUtils.Set(ref this.SpineAnim_SkeletonAnimation, "SpineAnim_SkeletonAnimation", instaFinder);
			InstaFinderUtils.Set(ref this.AbilitySprite_TinyButton, "AbilitySprite_TinyButton", instaFinder);
			InstaFinderUtils.Set(ref this.CooldownLabel_TinyLabel, "CooldownLabel_TinyLabel", instaFinder);
			InstaFinderUtils.Set(ref this.CmpAbilityButton_Transform, "CmpAbilityButton_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.AbilitySprite_Transform, "AbilitySprite_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.AbilitySpriteDisabled_Transform, "AbilitySpriteDisabled_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.CooldownLabel_Transform, "CooldownLabel_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.SpineAnim_Transform, "SpineAnim_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.CooldownLabel_UILabel, "CooldownLabel_UILabel", instaFinder);
			InstaFinderUtils.Set(ref this.AbilitySprite_UISprite, "AbilitySprite_UISprite", instaFinder);
			InstaFinderUtils.Set(ref this.AbilitySpriteDisabled_UISprite, "AbilitySpriteDisabled_UISprite", instaFinder);
		}

		/// <summary>
		/// Builds or reuses an instance under parent; only first-time instances get lookup, click
		/// binding and effect wrappers.
		/// </summary>
		public static CmpAbilityButton Spawn(UnityEngine.Transform parent)
		{
			CmpAbilityButton cmpButton = TinyCmp.ObjFromPrefab<CmpAbilityButton>(ref prefab, CMP_NAME, parent) as CmpAbilityButton;
			if (!cmpButton.instafound)
			{
				cmpButton.Instafind();
				// Runs after Instafind because it reads AbilitySprite_TinyButton.
				cmpButton.Initialize();
				cmpButton.effects = TinySprite.Init(cmpButton.CmpAbilityButton_Transform.GetComponentsInChildren<UIWidget>());
			}
			return cmpButton;
		}

		public void Cleanup()
		{
			SpineAnim_SkeletonAnimation.ClearState();
		}

		private void Initialize()
		{
			// SetContent calls this too, so it restores Clicked even after TutorialInitialize
			// cleared the callback.
			AbilitySprite_TinyButton.clickCallback = Clicked;
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Call TutorialInitialize after this, not before, or the re-bind here undoes it.
		/// </summary>
		public void SetContent(PrincessAbilityButtonData abilityButtonData)
		{
			this.Initialize();
			_abilityButtonData = abilityButtonData;
			_abilityDef = TinyDefinition.LookupDefinition<AbilityDef>(_abilityButtonData.abilityDefId);
			AbilitySprite_UISprite.spriteName = _abilityDef.uiAbilityIcon;
			AbilitySpriteDisabled_UISprite.spriteName = _abilityDef.uiAbilityIconDisabled;
		}

		/// <summary>
		/// Does nothing until SetContent has supplied data.
		/// </summary>
		public void Tick(float dt)
		{
			if (_abilityButtonData != null)
			{
				// On the first Tick with zero cooldown after a positive one, the button loops
				// Ready and flashes; a button that starts at zero never does.
				if (_wasOnCooldown && _abilityButtonData.cooldown <= 0f)
				{
					_wasOnCooldown = false;
					SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Ready", true);
					effects.RunFuncOnAll(x => x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight));
				}

				if (!_wasOnCooldown && _abilityButtonData.cooldown > 0f)
				{
					_wasOnCooldown = true;
				}

				if (_abilityButtonData.cooldown > 0f)
				{
					float percent = _abilityButtonData.cooldown;
					// Example: cooldown 3.4 with coolDown 10 gives a fill of 0.34 and a label of 4
					// from CeilToInt.
					float percentLeft = UnityEngine.Mathf.Clamp01(percent / _abilityDef.coolDown);
					if (_abilityButtonData.lerping)
					{
						// While lerping, the data object's own value replaces the clamped ratio.
						percentLeft = _abilityButtonData.LerpPercent(dt, _abilityDef);
					}

					AbilitySpriteDisabled_UISprite.fillAmount = percentLeft;
					CooldownLabel_UILabel.text = UnityEngine.Mathf.CeilToInt(percent).ToString();
				}
				else
				{
					// With no cooldown left, the disabled overlay covers the icon fully when
					// canUse is false and not at all when true.
					AbilitySpriteDisabled_UISprite.fillAmount = _abilityButtonData.canUse ? 0f : 1f;
					CooldownLabel_UILabel.text = string.Empty;
				}
			}
		}

		public void Clicked()
		{
			if (_abilityButtonData != null)
			{
				if (_abilityButtonData.canUse)
				{
					// An index other than -1 means a targeted spell is pending; it is cancelled
					// before this ability is sent.
					if (Game.instance.usingTargettedSpellButtonIndex != -1)
					{
						Game.instance.CancelTargettedSpell();
					}

					Game.PlaySound(eSoundFXType.UI_Ability_Button);
					Game.instance.SendAbilityData(_abilityButtonData.slotIndex);
					SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Tap", false);
				}
				else
				{
					Game.PlaySound(eSoundFXType.UI_Click_Negative);
				}
			}
		}

		/// <summary>
		/// Clears the click path and the automatic bulge so TutorialActivate and TutorialClicked
		/// drive the button instead.
		/// </summary>
		public void TutorialInitialize()
		{
			AbilitySprite_TinyButton.clickCallback = null;
			AbilitySprite_TinyButton.bulgeOnClick = false;
		}

		public void TutorialActivate()
		{
			_abilityButtonData.canUse = true;
			SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Ready", true);
			effects.RunFuncOnAll(x => x.Highlight(ArenaStars.GameDefinition.buttonClickHighlight));
		}

		/// <summary>
		/// Bulges by hand since bulgeOnClick is off, and plays the sound and Tap without sending
		/// any ability data.
		/// </summary>
		public void TutorialClicked()
		{
			AbilitySprite_TinyButton.ButtonBulge();
			_abilityButtonData.canUse = false;
			Game.PlaySound(eSoundFXType.UI_Ability_Button);
			SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Tap", false);
		}
	}
}
