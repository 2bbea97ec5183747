/*
 * A tappable colour choice for a strip of choices. Spawn wires the button to Clicked once;
 * SetContent stores the owner's callback, which receives the slot itself; SetSelected toggles the
 * frame; Destroy drops the callback before pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A colour choice on the princess customisation strip; the selection frame shows on the
	/// chosen one.
	/// </summary>
	public class CmpColorSlot : TinyCmp
	{
		const string CMP_NAME = "CmpColorSlot";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D CmpColorSlot_BoxCollider2D;
		[NonSerialized] public TinyButton CmpColorSlot_TinyButton;
		[NonSerialized] public Transform CmpColorSlot_Transform;
		[NonSerialized] public Transform Selected_Transform;
		[NonSerialized] public UISprite Color_UISprite;
		[NonSerialized] public UIWidget CmpColorSlot_UIWidget;

		private Action<CmpColorSlot> _onClick;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpColorSlot_BoxCollider2D, "CmpColorSlot_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref CmpColorSlot_TinyButton, "CmpColorSlot_TinyButton", dic);
			InstaFinderUtils.Set(ref CmpColorSlot_Transform, "CmpColorSlot_Transform", dic);
			InstaFinderUtils.Set(ref Selected_Transform, "Selected_Transform", dic);
			InstaFinderUtils.Set(ref Color_UISprite, "Color_UISprite", dic);
			InstaFinderUtils.Set(ref CmpColorSlot_UIWidget, "CmpColorSlot_UIWidget", dic);
		}

		public static CmpColorSlot Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpColorSlot>(ref prefab, CMP_NAME, parent) as CmpColorSlot;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				// Wired only on the first spawn because it points at this instance's own Clicked,
				// which stays valid on reuse; the behaviour for each use comes through _onClick.
				cmp.CmpColorSlot_TinyButton.clickCallback = cmp.Clicked;
			}
			return cmp;
		}

		public void SetContent(Action<CmpColorSlot> onClick)
		{
			// Only the callback is stored; tinting Color_UISprite is left to the caller.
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
			// Cleared so a pooled slot cannot call back into its previous owner.
			_onClick = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
