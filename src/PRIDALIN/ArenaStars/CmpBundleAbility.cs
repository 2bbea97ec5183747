/*
 * Displays one ability from an AbilityDef as an icon, a title and a description. Spawn gets an
 * instance through ObjFromPrefab. On first use it binds the named child components and records
 * each active widget's depth in _initialDepths. SetContent only writes into those bound fields, so
 * it must follow Spawn, and Destroy hands the object back to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpBundleAbility : TinyCmp
	{
		const string CMP_NAME = "CmpBundleAbility";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyLabel AbilityDescriptionLabel_TinyLabel;
		[NonSerialized] public TinyLabel AbilityTitleLabel_TinyLabel;
		[NonSerialized] public Transform CmpBundleAbility_Transform;
		[NonSerialized] public Transform Icon_Transform;
		[NonSerialized] public Transform Frame_Transform;
		[NonSerialized] public Transform AbilityDescriptionLabel_Transform;
		[NonSerialized] public Transform AbilityTitleLabel_Transform;
		[NonSerialized] public Transform Backing_Transform;
		[NonSerialized] public UILabel AbilityDescriptionLabel_UILabel;
		[NonSerialized] public UILabel AbilityTitleLabel_UILabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UISprite Backing_UISprite;
		
		/// <summary>
		/// Binds each field from this object's component dictionary by the name shown, then marks
		/// the object as found so Spawn skips this next time.
		/// </summary>
		private void Instafind()
		{
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set<TinyLabel>(ref AbilityDescriptionLabel_TinyLabel, "AbilityDescriptionLabel_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref AbilityTitleLabel_TinyLabel, "AbilityTitleLabel_TinyLabel", dic);
			InstaFinderUtils.Set<Transform>(ref CmpBundleAbility_Transform, "CmpBundleAbility_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref Icon_Transform, "Icon_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref Frame_Transform, "Frame_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref AbilityDescriptionLabel_Transform, "AbilityDescriptionLabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref AbilityTitleLabel_Transform, "AbilityTitleLabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref Backing_Transform, "Backing_Transform", dic);
			InstaFinderUtils.Set<UILabel>(ref AbilityDescriptionLabel_UILabel, "AbilityDescriptionLabel_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref AbilityTitleLabel_UILabel, "AbilityTitleLabel_UILabel", dic);
			InstaFinderUtils.Set<UISprite>(ref Icon_UISprite, "Icon_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref Frame_UISprite, "Frame_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref Backing_UISprite, "Backing_UISprite", dic);

			// GetComponentsInChildren includes the root's own widget and skips inactive children,
			// so only widgets active at lookup time get a recorded depth.
			UIWidget[] widgets = CmpBundleAbility_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach( w => {
				_initialDepths.Add( w, w.depth );
			});
		}

		public static CmpBundleAbility Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpBundleAbility>( ref prefab, CMP_NAME, parent ) as CmpBundleAbility;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		/// <summary>
		/// Runs the base teardown, then despawns under CMP_NAME, the same name Spawn uses.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn( this, CMP_NAME );
		}
		
		
		
		/// <summary>
		/// Copies the def's icon sprite name, Name and Desc into the widgets as given, with no
		/// formatting or fallback here.
		/// </summary>
		public void SetContent(AbilityDef abilityDef)
		{
			Icon_UISprite.spriteName = abilityDef.uiAbilityIcon;
			AbilityTitleLabel_UILabel.text = abilityDef.Name;
			AbilityDescriptionLabel_UILabel.text = abilityDef.Desc;
		}
		
	}
}
