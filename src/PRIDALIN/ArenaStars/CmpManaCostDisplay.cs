/*
 * Displays a card's mana cost. Spawn creates or reuses an instance and finds its widgets once;
 * SetContent fills them; Destroy returns it to pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A card's mana cost: a drop icon with the cost written on it.
	/// </summary>
	public class CmpManaCostDisplay : TinyCmp
	{
		const string CMP_NAME = "CmpManaCostDisplay";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpManaCostDisplay_Transform;
		[NonSerialized] public Transform ManaIcon_Transform;
		[NonSerialized] public Transform ManaCostLabel_Transform;
		[NonSerialized] public UISprite ManaIcon_UISprite;
		[NonSerialized] public UILabel ManaCostLabel_UILabel;
		[NonSerialized] public UIWidget CmpManaCostDisplay_UIWidget;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpManaCostDisplay_Transform, "CmpManaCostDisplay_Transform", dic);
			InstaFinderUtils.Set(ref ManaIcon_Transform, "ManaIcon_Transform", dic);
			InstaFinderUtils.Set(ref ManaCostLabel_Transform, "ManaCostLabel_Transform", dic);
			InstaFinderUtils.Set(ref ManaIcon_UISprite, "ManaIcon_UISprite", dic);
			InstaFinderUtils.Set(ref ManaCostLabel_UILabel, "ManaCostLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CmpManaCostDisplay_UIWidget, "CmpManaCostDisplay_UIWidget", dic);
		}

		public static CmpManaCostDisplay Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpManaCostDisplay>(ref prefab, CMP_NAME, parent) as CmpManaCostDisplay;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		/// <summary>
		/// A card that costs nothing (a hero) shows no cost at all.
		/// </summary>
		public void SetContent(int manaCost)
		{
			// Zero or a negative cost both count as no cost; a cost of 3 shows "3", while 0 hides
			// the icon and the label.
			bool hasCost = manaCost > 0;
			ManaIcon_Transform.SetActive(hasCost);
			ManaCostLabel_Transform.SetActive(hasCost);
			// The text is cleared when hidden, so a reused display keeps no old number.
			ManaCostLabel_UILabel.text = hasCost ? manaCost.ToString() : string.Empty;
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
