/*
 * Shows one ability as a preview card with an icon, a title and a description taken from an
 * AbilityDef. Spawn pulls an instance from a cached prefab. On first creation it binds child
 * components, records every child widget's starting depth and wraps the root sprite for
 * highlighting. SetContent stores the definition, a callback and an ultimate flag, and OnClick
 * hands the definition and flag back through that callback. ShowEffect gives visual feedback by
 * highlighting and popping the card.
 */
namespace PRIDALIN.ArenaStars
{
	public class CmpAbilityPreview : TinyCmp
	{
		private const string CMP_NAME = "CmpAbilityPreview";
		/// <summary>
		/// One prefab reference shared by every preview, passed by ref to ObjFromPrefab.
		/// </summary>
		private static UnityEngine.GameObject prefab;
		[System.NonSerialized]
		public bool instafound;
		[System.NonSerialized]
		public TinyLabel AbilityTitle_TinyLabel;
		[System.NonSerialized]
		public TinyLabel AbilityDescription_TinyLabel;
		[System.NonSerialized]
		public UnityEngine.Transform CmpAbilityPreview_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform AbilityBacking_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform AbilityTitle_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform AbilityDescription_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform IconBorder_Transform;
		[System.NonSerialized]
		public UnityEngine.Transform Icon_Transform;
		[System.NonSerialized]
		public UILabel AbilityTitle_UILabel;
		[System.NonSerialized]
		public UILabel AbilityDescription_UILabel;
		[System.NonSerialized]
		public UISprite CmpAbilityPreview_UISprite;
		[System.NonSerialized]
		public UISprite AbilityBacking_UISprite;
		[System.NonSerialized]
		public UISprite IconBorder_UISprite;
		[System.NonSerialized]
		public UISprite Icon_UISprite;

		/// <summary>
		/// Built in Spawn around the root UISprite and used by ShowEffect.
		/// </summary>
		public TinySprite sprite;
		/// <summary>
		/// The definition last passed to SetContent; OnClick returns it to the callback.
		/// </summary>
		public AbilityDef curDef;
		public System.Action<AbilityDef, bool> onClick;
		public bool isUltimate;

		/// <summary>
		/// Assigns each field from a component dictionary keyed by the field's name, then records
		/// depths.
		/// </summary>
		private void Instafind()
		{
			System.Collections.Generic.Dictionary<string, UnityEngine.Component> instaFinder;
			InstaFinderUtils.Dic(gameObject, out instaFinder);
			this.instafound = true;
			InstaFinderUtils.Set(ref this.AbilityTitle_TinyLabel, "AbilityTitle_TinyLabel", instaFinder);
			InstaFinderUtils.Set(ref this.AbilityDescription_TinyLabel, "AbilityDescription_TinyLabel", instaFinder);
			InstaFinderUtils.Set(ref this.CmpAbilityPreview_Transform, "CmpAbilityPreview_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.AbilityBacking_Transform, "AbilityBacking_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.AbilityTitle_Transform, "AbilityTitle_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.AbilityDescription_Transform, "AbilityDescription_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.IconBorder_Transform, "IconBorder_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.Icon_Transform, "Icon_Transform", instaFinder);
			InstaFinderUtils.Set(ref this.AbilityTitle_UILabel, "AbilityTitle_UILabel", instaFinder);
			InstaFinderUtils.Set(ref this.AbilityDescription_UILabel, "AbilityDescription_UILabel", instaFinder);
			InstaFinderUtils.Set(ref this.CmpAbilityPreview_UISprite, "CmpAbilityPreview_UISprite", instaFinder);
			InstaFinderUtils.Set(ref this.AbilityBacking_UISprite, "AbilityBacking_UISprite", instaFinder);
			InstaFinderUtils.Set(ref this.IconBorder_UISprite, "IconBorder_UISprite", instaFinder);
			InstaFinderUtils.Set(ref this.Icon_UISprite, "Icon_UISprite", instaFinder);

			UIWidget[] widgets = CmpAbilityPreview_Transform.GetComponentsInChildren<UIWidget>();
			// Adds every child widget with its current depth to the inherited _initialDepths; the
			// instafound guard in Spawn keeps this from repeating for a reused instance.
			widgets.Foreach(w => { this._initialDepths.Add(w, w.depth); });
		}

		/// <summary>
		/// Only first-time instances get lookup and a new TinySprite; reused ones keep theirs.
		/// </summary>
		public static CmpAbilityPreview Spawn(UnityEngine.Transform parent)
		{
			CmpAbilityPreview cmp = TinyCmp.ObjFromPrefab<CmpAbilityPreview>(ref prefab, CMP_NAME, parent) as CmpAbilityPreview;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.sprite = new TinySprite();
				cmp.sprite.Init(cmp.CmpAbilityPreview_UISprite);
			}
			return cmp;
		}

		public override void Destroy()
		{
			base.Destroy();
			// Returns the card to the pool under the name Spawn draws from.
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Icon, title and description all come from abilityDef, so it must not be null.
		/// </summary>
		public void SetContent(AbilityDef abilityDef, System.Action<AbilityDef, bool> onClick, bool isUltimate)
		{
			this.curDef = abilityDef;
			this.onClick = onClick;
			Icon_UISprite.spriteName = curDef.uiAbilityIcon;
			this.isUltimate = isUltimate;
			AbilityTitle_UILabel.text = curDef.Name;
			AbilityDescription_UILabel.text = curDef.Desc;
		}

		public void ShowEffect()
		{
			sprite.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
			// Scales the card briefly with 0.1 second timings while the highlight runs.
			TinyCR.Pop(this.CmpAbilityPreview_Transform, 0.1f, 0.1f);
		}

		private void OnClick()
		{
			// SafeInvoke is used so an unset callback does not have to be checked here.
			onClick.SafeInvoke(curDef, isUltimate);
		}
	}
}
