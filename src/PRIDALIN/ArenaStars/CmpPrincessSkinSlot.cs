/*
 * A tappable skin choice for a strip of choices. Spawn wires the button to Clicked once.
 * SetContent sets the icon, the text the screen shows for the slot once selected, and the owner's
 * callback, which receives the slot itself. SetSelected toggles the frame, and Destroy drops the
 * callback before pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A skin choice on the princess customisation strip: its icon, the text shown for it once
	/// selected, and the selection frame.
	/// </summary>
	public class CmpPrincessSkinSlot : TinyCmp
	{
		const string CMP_NAME = "CmpPrincessSkinSlot";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D CmpPrincessSkinSlot_BoxCollider2D;
		[NonSerialized] public TinyButton CmpPrincessSkinSlot_TinyButton;
		[NonSerialized] public Transform CmpPrincessSkinSlot_Transform;
		[NonSerialized] public Transform Selected_Transform;
		[NonSerialized] public Transform Icon_Transform;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UIWidget CmpPrincessSkinSlot_UIWidget;

		/// <summary>
		/// What the screen writes under the strip while this slot is selected.
		/// </summary>
		[NonSerialized] public string selectedString;

		private Action<CmpPrincessSkinSlot> _onClick;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpPrincessSkinSlot_BoxCollider2D, "CmpPrincessSkinSlot_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref CmpPrincessSkinSlot_TinyButton, "CmpPrincessSkinSlot_TinyButton", dic);
			InstaFinderUtils.Set(ref CmpPrincessSkinSlot_Transform, "CmpPrincessSkinSlot_Transform", dic);
			InstaFinderUtils.Set(ref Selected_Transform, "Selected_Transform", dic);
			InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", dic);
			InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", dic);
			InstaFinderUtils.Set(ref CmpPrincessSkinSlot_UIWidget, "CmpPrincessSkinSlot_UIWidget", dic);
		}

		public static CmpPrincessSkinSlot Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpPrincessSkinSlot>(ref prefab, CMP_NAME, parent) as CmpPrincessSkinSlot;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				// Wired only on the first spawn because it points at this instance's own Clicked;
				// the behaviour for each use comes through _onClick.
				cmp.CmpPrincessSkinSlot_TinyButton.clickCallback = cmp.Clicked;
			}
			return cmp;
		}

		/// <summary>
		/// An empty icon name hides the icon.
		/// </summary>
		public void SetContent(string iconName, string selectedText, Action<CmpPrincessSkinSlot> onClick)
		{
			// Null counts as empty here too; the sprite name is still assigned even while the icon
			// is hidden.
			Icon_Transform.SetActive(!string.IsNullOrEmpty(iconName));
			Icon_UISprite.spriteName = iconName;
			// Only stored; the slot never displays it, and the owner reads it when this slot
			// becomes selected.
			selectedString = selectedText;
			_onClick = onClick;
		}

		public void SetSelected(bool selected)
		{
			Selected_Transform.SetActive(selected);
		}

		private void Clicked()
		{
			// A slot with no callback ignores taps.
			if (_onClick != null)
			{
				_onClick(this);
			}
		}

		public override void Destroy()
		{
			// selectedString is left as is; the next SetContent overwrites it.
			_onClick = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
