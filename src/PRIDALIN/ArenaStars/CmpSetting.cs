/*
 * Edits one gameplay setting. SetContent loads the saved index, or the default when none is saved,
 * and shows its option text. The arrows call Step, which wraps the index, updates isDirty, plays a
 * sound and pops the value label. GetSettingInstance returns the current choice for saving.
 * Destroy drops the def before pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One gameplay setting row: its name and current choice, with arrows to step through the
	/// choices (wrapping round). The row is dirty once its choice differs from the one it opened
	/// with.
	/// </summary>
	public class CmpSetting : TinyCmp
	{
		const string CMP_NAME = "CmpSetting";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D LeftArrow_BoxCollider2D;
		[NonSerialized] public BoxCollider2D RightArrow_BoxCollider2D;
		[NonSerialized] public TinyButton LeftArrow_TinyButton;
		[NonSerialized] public TinyButton RightArrow_TinyButton;
		[NonSerialized] public Transform CmpSetting_Transform;
		[NonSerialized] public Transform ValueLabel_Transform;
		[NonSerialized] public UILabel NameLabel_UILabel;
		[NonSerialized] public UILabel ValueLabel_UILabel;
		[NonSerialized] public UIWidget CmpSetting_UIWidget;

		/// <summary>
		/// Recomputed on every step, so stepping back to the starting choice makes it false again.
		/// </summary>
		[NonSerialized] public bool isDirty;

		private SettingsDef _def;
		/// <summary>
		/// The index the row opened with, compared against _index to set isDirty.
		/// </summary>
		private int _startIndex;
		private int _index;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref LeftArrow_BoxCollider2D, "LeftArrow_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref RightArrow_BoxCollider2D, "RightArrow_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref LeftArrow_TinyButton, "LeftArrow_TinyButton", dic);
			InstaFinderUtils.Set(ref RightArrow_TinyButton, "RightArrow_TinyButton", dic);
			InstaFinderUtils.Set(ref CmpSetting_Transform, "CmpSetting_Transform", dic);
			InstaFinderUtils.Set(ref ValueLabel_Transform, "ValueLabel_Transform", dic);
			InstaFinderUtils.Set(ref NameLabel_UILabel, "NameLabel_UILabel", dic);
			InstaFinderUtils.Set(ref ValueLabel_UILabel, "ValueLabel_UILabel", dic);
			InstaFinderUtils.Set(ref CmpSetting_UIWidget, "CmpSetting_UIWidget", dic);
		}

		public static CmpSetting Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpSetting>(ref prefab, CMP_NAME, parent) as CmpSetting;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				// The lambdas capture this instance and are wired once; each use only changes _def
				// through SetContent.
				cmp.LeftArrow_TinyButton.clickCallback = () => cmp.Step(-1);
				cmp.RightArrow_TinyButton.clickCallback = () => cmp.Step(1);
			}
			return cmp;
		}

		/// <summary>
		/// Starts from the player's saved choice (or the setting's default).
		/// </summary>
		public void SetContent(SettingsDef def)
		{
			_def = def;
			_startIndex = PlayerManager.GetSettingVisualValue(def.id);
			// A negative saved value means nothing was saved, so the def's default is used.
			if (_startIndex < 0)
			{
				_startIndex = def.defaultIndex;
			}
			_index = _startIndex;
			isDirty = false;
			// The localizer reads _def when called, so it follows whichever def the row holds at
			// that time.
			NameLabel_UILabel.localizer = () => TinyLoc.GetText(_def.nameToken);
			NameLabel_UILabel.text = TinyLoc.GetText(def.nameToken);
			ShowValue();
		}

		public SettingsInst GetSettingInstance()
		{
			// A new snapshot of the current choice; later steps do not change an instance already
			// returned.
			return new SettingsInst { settingId = _def.id, selectedIndex = _index };
		}

		private void Step(int direction)
		{
			int count = _def.optionTokens != null ? _def.optionTokens.Length : 0;
			// A setting with no options ignores the arrows, with no sound and no change.
			if (count == 0)
			{
				return;
			}
			// C# % keeps the sign, hence the added count: with 3 options, 0 stepped by -1 gives
			// (-1 % 3 + 3) % 3 = 2, and 2 stepped by +1 gives 0.
			_index = ((_index + direction) % count + count) % count;
			isDirty = _index != _startIndex;
			Game.PlaySound(eSoundFXType.UI_ButtonPositive);
			ShowValue();
			TinyCR.Pop(ValueLabel_Transform, 0.1f, 0.1f);
		}

		private void ShowValue()
		{
			// An index outside the options, such as a saved value beyond the list, is shown as its
			// raw number.
			bool known = _def.optionTokens != null && _index >= 0 && _index < _def.optionTokens.Length;
			ValueLabel_UILabel.text = known ? TinyLoc.GetText(_def.optionTokens[_index]) : _index.ToString();
		}

		public override void Destroy()
		{
			_def = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
