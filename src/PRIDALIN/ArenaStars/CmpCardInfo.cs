/*
 * Displays one card-rarity row of a chest's contents. Spawn creates or reuses an instance and
 * looks up its child widgets only the first time. SetContent then fills the rarity name and
 * colour, the amount at the given arena tier and the chance label. Destroy hands the instance to
 * pooling under the same name Spawn uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One card row of a chest's contents: how many cards of a rarity the chest gives at the
	/// arena tier, in the rarity's colour. A row that is only possible, not certain, says so.
	/// </summary>
	public class CmpCardInfo : TinyCmp
	{
		/// <summary>
		/// Serves as both the prefab name given to ObjFromPrefab and the pool key given to Despawn,
		/// so the two always agree.
		/// </summary>
		const string CMP_NAME = "CmpCardInfo";
		/// <summary>
		/// Shared by every instance and passed by ref, so ObjFromPrefab can store the prefab here
		/// once and reuse it.
		/// </summary>
		static GameObject prefab;

		/// <summary>
		/// Set by Instafind and kept on the instance, so a reused instance skips the lookup in
		/// Spawn.
		/// </summary>
		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpCardInfo_Transform;
		[NonSerialized] public Transform CardIcon_Transform;
		[NonSerialized] public Transform RarityLabel_Transform;
		[NonSerialized] public Transform AmountLabel_Transform;
		[NonSerialized] public Transform ChanceLabel_Transform;
		[NonSerialized] public UISprite CardIcon_UISprite;
		[NonSerialized] public UILabel RarityLabel_UILabel;
		[NonSerialized] public UILabel AmountLabel_UILabel;
		[NonSerialized] public UILabel ChanceLabel_UILabel;
		[NonSerialized] public UIWidget CmpCardInfo_UIWidget;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			// Each Set below reads its field from dic by a key that spells the field's own name.
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpCardInfo_Transform, "CmpCardInfo_Transform", dic);
			InstaFinderUtils.Set(ref CardIcon_Transform, "CardIcon_Transform", dic);
			InstaFinderUtils.Set(ref RarityLabel_Transform, "RarityLabel_Transform", dic);
			InstaFinderUtils.Set(ref AmountLabel_Transform, "AmountLabel_Transform", dic);
			InstaFinderUtils.Set(ref ChanceLabel_Transform, "ChanceLabel_Transform", dic);
			InstaFinderUtils.Set(ref CardIcon_UISprite, "CardIcon_UISprite", dic);
			InstaFinderUtils.Set(ref RarityLabel_UILabel, "RarityLabel_UILabel", dic);
			InstaFinderUtils.Set(ref AmountLabel_UILabel, "AmountLabel_UILabel", dic);
			InstaFinderUtils.Set(ref ChanceLabel_UILabel, "ChanceLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CmpCardInfo_UIWidget, "CmpCardInfo_UIWidget", dic);
		}

		public static CmpCardInfo Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpCardInfo>(ref prefab, CMP_NAME, parent) as CmpCardInfo;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public void SetContent(ChestRewardChance reward, int arenaTier, eRarityType rarity, bool onlyPossible)
		{
			Color rarityColor = ArenaStars.GameDefinition.GetRarityColor(rarity);
			// The token is the lowercased enum name after a prefix; a value named Epic would give
			// "ui_rarity_epic", the same token LocalizedName builds for rarities.
			RarityLabel_UILabel.text = TinyLoc.GetText("ui_rarity_" + rarity.ToString().ToLowerInvariant());
			RarityLabel_UILabel.color = rarityColor;
			// The icon takes the same rarity colour as the label.
			CardIcon_UISprite.color = rarityColor;
			AmountLabel_UILabel.text = AmountText(reward.GetMinAmount(arenaTier), reward.GetMaxAmount(arenaTier));
			// Without onlyPossible the chance label is hidden and its text cleared, so a reused
			// row keeps no old text.
			ChanceLabel_Transform.SetActive(onlyPossible);
			ChanceLabel_UILabel.text = onlyPossible ? TinyLoc.GetText("ui_chest_chance_for") : string.Empty;
		}

		/// <summary>
		/// "x5" for a fixed amount, "x2-6" for a range.
		/// </summary>
		public static string AmountText(int min, int max)
		{
			// Equal or inverted bounds show only min: (5,5) gives "x5" and (6,2) gives "x6", while
			// (2,6) gives "x2-6".
			if (max <= min)
			{
				return "x" + min.ToCommaString();
			}
			return "x" + min.ToCommaString() + "-" + max.ToCommaString();
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
