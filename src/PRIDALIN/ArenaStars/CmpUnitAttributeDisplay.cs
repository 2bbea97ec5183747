/*
 * Shows one unit attribute as an icon, a title line, an amount line and an optional added-amount
 * line. Spawn builds the display from a shared prefab, and on first use Instafind fills the
 * component fields and records child widget depths. SetContent fills the parts. A non-empty third
 * line turns on the added-amount label and the backing's live effect. Whether the amount line
 * parses as a number decides how its label handles overflow. Destroy returns the object to the
 * pool under CMP_NAME.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpUnitAttributeDisplay : TinyCmp
	{
		const string CMP_NAME = "CmpUnitAttributeDisplay";
		private static GameObject prefab;

		[System.NonSerialized] public bool instafound = false;
		[System.NonSerialized] //root transform
		public Transform CmpUnitAttributeDisplay_Transform;

		[System.NonSerialized]
		public TinyLabel amountLabel_TinyLabel;

		[System.NonSerialized]
		public TinyLabel label_TinyLabel;

		[System.NonSerialized]
		public Transform backing_Transform;

		[System.NonSerialized]
		public Transform attributeIcon_Transform;

		[System.NonSerialized]
		public Transform amountLabel_Transform;

		[System.NonSerialized]
		public Transform addedAmountLabel_Transform;

		[System.NonSerialized]
		public Transform label_Transform;

		[System.NonSerialized]
		public UILabel amountLabel_UILabel;

		[System.NonSerialized]
		public UILabel addedAmountLabel_UILabel;

		[System.NonSerialized]
		public UILabel label_UILabel;

		[System.NonSerialized]
		public UILiveEffect backing_UILiveEffect;

		[System.NonSerialized]
		public UILiveEffect addedAmountLabel_UILiveEffect;

		[System.NonSerialized]
		public UISprite backing_UISprite;

		[System.NonSerialized]
		public UISprite attributeIcon_UISprite;

		private void Instafind()
		{
			Dictionary<string, Component> objs;
			InstaFinderUtils.Dic(gameObject, out objs);
			instafound = true;
			InstaFinderUtils.Set(ref amountLabel_TinyLabel, nameof(amountLabel_TinyLabel), objs);
			InstaFinderUtils.Set(ref label_TinyLabel, nameof(label_TinyLabel), objs);
			InstaFinderUtils.Set(ref CmpUnitAttributeDisplay_Transform, nameof(CmpUnitAttributeDisplay_Transform), objs);
			InstaFinderUtils.Set(ref backing_Transform, nameof(backing_Transform), objs);
			InstaFinderUtils.Set(ref attributeIcon_Transform, nameof(attributeIcon_Transform), objs);
			InstaFinderUtils.Set(ref amountLabel_Transform, nameof(amountLabel_Transform), objs);
			InstaFinderUtils.Set(ref addedAmountLabel_Transform, nameof(addedAmountLabel_Transform), objs);
			InstaFinderUtils.Set(ref label_Transform, nameof(label_Transform), objs);
			InstaFinderUtils.Set(ref amountLabel_UILabel, nameof(amountLabel_UILabel), objs);
			InstaFinderUtils.Set(ref addedAmountLabel_UILabel, nameof(addedAmountLabel_UILabel), objs);
			InstaFinderUtils.Set(ref label_UILabel, nameof(label_UILabel), objs);
			InstaFinderUtils.Set(ref backing_UILiveEffect, nameof(backing_UILiveEffect), objs);
			InstaFinderUtils.Set(ref addedAmountLabel_UILiveEffect, nameof(addedAmountLabel_UILiveEffect), objs);
			InstaFinderUtils.Set(ref backing_UISprite, nameof(backing_UISprite), objs);
			InstaFinderUtils.Set(ref attributeIcon_UISprite, nameof(attributeIcon_UISprite), objs);

			// Stores each child widget's starting depth in the inherited _initialDepths; it reads
			// the root transform found just above.
			UIWidget[] widgets = CmpUnitAttributeDisplay_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => _initialDepths.Add(w, w.depth));
		}

		public static CmpUnitAttributeDisplay Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpUnitAttributeDisplay>(ref prefab, CMP_NAME, parent) as CmpUnitAttributeDisplay;
			// Instafind runs only while instafound is false, so the lookup happens once per
			// object.
			if (!cmp.instafound) cmp.Instafind();
			return cmp;
		}

		public void SetContent(string iconName, string lineOne, string lineTwo, string lineThree = "")
		{
			attributeIcon_UISprite.spriteName = iconName;
			label_UILabel.text = lineOne;
			amountLabel_UILabel.text = lineTwo;
			// The backing colour is reset to black on every call, whatever the content.
			backing_UISprite.color = Color.black;
			// An empty or null lineThree, which is the default, hides the added-amount label and
			// switches off the backing effect; any other text shows both.
			var isAdding = !string.IsNullOrEmpty(lineThree);
			addedAmountLabel_UILabel.SetActiveIfNot(isAdding);
			backing_UILiveEffect.SetEnabledIfNot(isAdding);
			// The text is written even when the label is hidden, so an empty third line leaves it
			// blank.
			addedAmountLabel_UILabel.text = lineThree;
			float amountValue = 0;
			// A numeric amount such as 125 lets the label resize freely to its text; text that
			// does not parse, such as a word, is shrunk to fit a fixed 263 by 40 box instead.
			if(!float.TryParse(lineTwo, out amountValue))
			{
				amountLabel_UILabel.overflowMethod = UILabel.Overflow.ShrinkContent;
				amountLabel_UILabel.SetDimensions(263, 40);
			}
			else
			{
				amountLabel_UILabel.overflowMethod = UILabel.Overflow.ResizeFreely;
			}
		}

		/// <summary>
		/// Base teardown first, then the object goes back to the pool under CMP_NAME, matching
		/// Spawn.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
