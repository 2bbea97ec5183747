/*
 * Shows one on/off row for a local notification category and keeps it in step with the player's
 * stored setting. Spawn builds the row from a shared prefab under a parent. On first use,
 * Instafind fills the component fields, records child widget depths and wires the backing button's
 * click to ToggleSetting. SetContent must run before the row is clicked: it picks the category,
 * sets the localized title and reads the current enabled state. ToggleSetting flips that state,
 * writes it back to PlayerManager and redraws, and Destroy returns the row to the pool under the
 * same name Spawn uses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpToggleEntry : TinyCmp
	{
		const string CMP_NAME = "CmpToggleEntry";
		/// <summary>
		/// Shared by every CmpToggleEntry; Spawn passes it by reference to ObjFromPrefab together
		/// with CMP_NAME.
		/// </summary>
		private static GameObject prefab;

		/// <summary>
		/// Set once Instafind has run for this object, so Spawn skips the lookup on later spawns of
		/// the same instance.
		/// </summary>
		[System.NonSerialized]public bool instafound = false;
		[System.NonSerialized] //root transform
		public Transform CmpToggleEntry_Transform;

		/// <summary>
		/// Local copy of whether the category is enabled; filled from PlayerManager in SetContent
		/// and flipped by ToggleSetting.
		/// </summary>
		private bool _enabled;
				
		[System.NonSerialized]
		public BoxCollider2D ButtonBacking_BoxCollider2D;

		[System.NonSerialized]
		public BoxCollider2D ScrollDrag_BoxCollider2D;

		[System.NonSerialized]
		public TinyButton ButtonBacking_TinyButton;

		[System.NonSerialized]
		public TinyLabel ToggleLabel_TinyLabel;

		[System.NonSerialized]
		public TinyLabel OnLabel_TinyLabel;

		[System.NonSerialized]
		public TinyLabel OffLabel_TinyLabel;

		[System.NonSerialized]
		public Transform ToggleLabel_Transform;

		[System.NonSerialized]
		public Transform Toggle_Transform;

		[System.NonSerialized]
		public Transform OnLabel_Transform;

		[System.NonSerialized]
		public Transform OffLabel_Transform;

		[System.NonSerialized]
		public Transform ButtonLightBlue_Transform;

		[System.NonSerialized]
		public Transform ButtonBlue_Transform;

		[System.NonSerialized]
		public Transform ButtonBacking_Transform;

		[System.NonSerialized]
		public Transform ButtonLightRed_Transform;

		[System.NonSerialized]
		public Transform ButtonRed_Transform;

		[System.NonSerialized]
		public Transform ButtonRedDarkened_Transform;

		[System.NonSerialized]
		public Transform ButtonBlueDarkened_Transform;

		[System.NonSerialized]
		public Transform ScrollDrag_Transform;

		[System.NonSerialized]
		public UIDragScrollView ScrollDrag_UIDragScrollView;

		[System.NonSerialized]
		public UILabel ToggleLabel_UILabel;

		[System.NonSerialized]
		public UILabel OnLabel_UILabel;

		[System.NonSerialized]
		public UILabel OffLabel_UILabel;

		[System.NonSerialized]
		public UISprite Toggle_UISprite;

		[System.NonSerialized]
		public UISprite ButtonLightBlue_UISprite;

		[System.NonSerialized]
		public UISprite ButtonBlue_UISprite;

		[System.NonSerialized]
		public UISprite ButtonBacking_UISprite;

		[System.NonSerialized]
		public UISprite ButtonLightRed_UISprite;

		[System.NonSerialized]
		public UISprite ButtonRed_UISprite;

		[System.NonSerialized]
		public UISprite ButtonRedDarkened_UISprite;

		[System.NonSerialized]
		public UISprite ButtonBlueDarkened_UISprite;

		[System.NonSerialized]
		public UIWidget ScrollDrag_UIWidget;

		/// <summary>
		/// Category this row edits; ToggleSetting writes to whatever value SetContent last stored
		/// here.
		/// </summary>
		private eTinyLocalNotifCategoryType _category;

		private void Instafind()
		{
			Dictionary<string, Component> objs;
			// Gathers components under this object into objs; each Set call below passes a field
			// by ref with that field's own name, via nameof, as the lookup key.
			InstaFinderUtils.Dic(gameObject, out objs);
			instafound = true;
			InstaFinderUtils.Set(ref ButtonBacking_BoxCollider2D, nameof(ButtonBacking_BoxCollider2D), objs);
			InstaFinderUtils.Set(ref ScrollDrag_BoxCollider2D, nameof(ScrollDrag_BoxCollider2D), objs);
			InstaFinderUtils.Set(ref ButtonBacking_TinyButton, nameof(ButtonBacking_TinyButton), objs);
			InstaFinderUtils.Set(ref ToggleLabel_TinyLabel, nameof(ToggleLabel_TinyLabel), objs);
			InstaFinderUtils.Set(ref OnLabel_TinyLabel, nameof(OnLabel_TinyLabel), objs);
			InstaFinderUtils.Set(ref OffLabel_TinyLabel, nameof(OffLabel_TinyLabel), objs);
			InstaFinderUtils.Set(ref CmpToggleEntry_Transform, nameof(CmpToggleEntry_Transform), objs);
			InstaFinderUtils.Set(ref ToggleLabel_Transform, nameof(ToggleLabel_Transform), objs);
			InstaFinderUtils.Set(ref Toggle_Transform, nameof(Toggle_Transform), objs);
			InstaFinderUtils.Set(ref OnLabel_Transform, nameof(OnLabel_Transform), objs);
			InstaFinderUtils.Set(ref OffLabel_Transform, nameof(OffLabel_Transform), objs);
			InstaFinderUtils.Set(ref ButtonLightBlue_Transform, nameof(ButtonLightBlue_Transform), objs);
			InstaFinderUtils.Set(ref ButtonBlue_Transform, nameof(ButtonBlue_Transform), objs);
			InstaFinderUtils.Set(ref ButtonBacking_Transform, nameof(ButtonBacking_Transform), objs);
			InstaFinderUtils.Set(ref ButtonLightRed_Transform, nameof(ButtonLightRed_Transform), objs);
			InstaFinderUtils.Set(ref ButtonRed_Transform, nameof(ButtonRed_Transform), objs);
			InstaFinderUtils.Set(ref ButtonRedDarkened_Transform, nameof(ButtonRedDarkened_Transform), objs);
			InstaFinderUtils.Set(ref ButtonBlueDarkened_Transform, nameof(ButtonBlueDarkened_Transform), objs);
			InstaFinderUtils.Set(ref ScrollDrag_Transform, nameof(ScrollDrag_Transform), objs);
			InstaFinderUtils.Set(ref ScrollDrag_UIDragScrollView, nameof(ScrollDrag_UIDragScrollView), objs);
			InstaFinderUtils.Set(ref ToggleLabel_UILabel, nameof(ToggleLabel_UILabel), objs);
			InstaFinderUtils.Set(ref OnLabel_UILabel, nameof(OnLabel_UILabel), objs);
			InstaFinderUtils.Set(ref OffLabel_UILabel, nameof(OffLabel_UILabel), objs);
			InstaFinderUtils.Set(ref Toggle_UISprite, nameof(Toggle_UISprite), objs);
			InstaFinderUtils.Set(ref ButtonLightBlue_UISprite, nameof(ButtonLightBlue_UISprite), objs);
			InstaFinderUtils.Set(ref ButtonBlue_UISprite, nameof(ButtonBlue_UISprite), objs);
			InstaFinderUtils.Set(ref ButtonBacking_UISprite, nameof(ButtonBacking_UISprite), objs);
			InstaFinderUtils.Set(ref ButtonLightRed_UISprite, nameof(ButtonLightRed_UISprite), objs);
			InstaFinderUtils.Set(ref ButtonRed_UISprite, nameof(ButtonRed_UISprite), objs);
			InstaFinderUtils.Set(ref ButtonRedDarkened_UISprite, nameof(ButtonRedDarkened_UISprite), objs);
			InstaFinderUtils.Set(ref ButtonBlueDarkened_UISprite, nameof(ButtonBlueDarkened_UISprite), objs);
			InstaFinderUtils.Set(ref ScrollDrag_UIWidget, nameof(ScrollDrag_UIWidget), objs);
			// Records the starting depth of every UIWidget under the root transform in the
			// inherited _initialDepths, so it needs CmpToggleEntry_Transform to have been set
			// above.
			UIWidget[] widgets = CmpToggleEntry_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => _initialDepths.Add(w, w.depth));
			// Clicking the backing button flips the setting; assigning it inside Instafind, which
			// runs once per object, hooks the callback a single time.
			ButtonBacking_TinyButton.clickCallback = ToggleSetting;
		}

		public static CmpToggleEntry Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpToggleEntry>(ref prefab, CMP_NAME, parent) as CmpToggleEntry;
			// The instafound guard keeps the lookup, the depth recording and the click hookup to
			// one run per object.
			if (!cmp.instafound) cmp.Instafind();
			return cmp;
		}

		public void SetContent(eTinyLocalNotifCategoryType category)
		{
			_category = category;
			// The title comes from a localization key built from the category's integer value,
			// e.g. a category whose value is 3 reads the key local_notif_group_3.
			ToggleLabel_UILabel.text = TinyLoc.GetText($"local_notif_group_{(int)_category}");
			_enabled = PlayerManager.IsNotifCategoryEnabled(_category);
			UpdateDisplay();
		}

		/// <summary>
		/// Exactly one of the two darkened buttons is shown: ButtonRedDarkened when the category is
		/// enabled, ButtonBlueDarkened when it is disabled.
		/// </summary>
		void UpdateDisplay()
		{
			ButtonRedDarkened_Transform.SetActive(_enabled);
			ButtonBlueDarkened_Transform.SetActive(!_enabled);
		}

		public override void Destroy()
		{
			// Runs the base teardown first, then hands the object to the pool keyed by CMP_NAME,
			// the same name Spawn uses.
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Click handler set in Instafind; relies on SetContent having already set _category and
		/// _enabled to the stored values.
		/// </summary>
		public void ToggleSetting()
		{
			_enabled = !_enabled;
			// The store takes a disabled flag, so the new state is negated: turning the row on
			// writes false, turning it off writes true.
			PlayerManager.SetNotifCategoryDisabled(!_enabled, _category);
			UpdateDisplay();
		}
	}
}
