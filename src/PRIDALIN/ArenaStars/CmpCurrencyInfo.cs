/*
 * Displays one currency row of a chest's contents. Spawn creates or reuses an instance and finds
 * its widgets once. SetContent takes the already localized name, the sprite name and a colour
 * type, and computes the amount text from the reward at the tier. Destroy returns it to pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One currency row of a chest's contents: the currency's icon and name and the amount range
	/// the chest gives at the arena tier.
	/// </summary>
	public class CmpCurrencyInfo : TinyCmp
	{
		const string CMP_NAME = "CmpCurrencyInfo";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		/// <summary>
		/// The amount label has both components: text goes through the UILabel, colour through the
		/// TinyLabel.
		/// </summary>
		[NonSerialized] public TinyLabel AmountLabel_TinyLabel;
		[NonSerialized] public Transform CmpCurrencyInfo_Transform;
		[NonSerialized] public Transform Icon_Transform;
		[NonSerialized] public Transform NameLabel_Transform;
		[NonSerialized] public Transform AmountLabel_Transform;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel NameLabel_UILabel;
		[NonSerialized] public UILabel AmountLabel_UILabel;
		[NonSerialized] public UIWidget CmpCurrencyInfo_UIWidget;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref AmountLabel_TinyLabel, "AmountLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref CmpCurrencyInfo_Transform, "CmpCurrencyInfo_Transform", dic);
			InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", dic);
			InstaFinderUtils.Set(ref NameLabel_Transform, "NameLabel_Transform", dic);
			InstaFinderUtils.Set(ref AmountLabel_Transform, "AmountLabel_Transform", dic);
			InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", dic);
			InstaFinderUtils.Set(ref NameLabel_UILabel, "NameLabel_UILabel", dic);
			InstaFinderUtils.Set(ref AmountLabel_UILabel, "AmountLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CmpCurrencyInfo_UIWidget, "CmpCurrencyInfo_UIWidget", dic);
		}

		public static CmpCurrencyInfo Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpCurrencyInfo>(ref prefab, CMP_NAME, parent) as CmpCurrencyInfo;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public void SetContent(ChestRewardChance reward, int arenaTier, string currencyName, string iconName, eLabelColorType amountColor)
		{
			// Name and icon are taken as given, for example from the LocalizedName and IconName
			// extensions; the currency value itself is not passed in.
			NameLabel_UILabel.text = currencyName;
			Icon_UISprite.spriteName = iconName;
			// Uses the card row's formatter, so card and currency rows show fixed amounts and
			// ranges the same way.
			AmountLabel_UILabel.text = CmpCardInfo.AmountText(reward.GetMinAmount(arenaTier), reward.GetMaxAmount(arenaTier));
			// The colour is given as a label colour type, not a Color, and SetColor applies it.
			AmountLabel_TinyLabel.SetColor(amountColor);
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
