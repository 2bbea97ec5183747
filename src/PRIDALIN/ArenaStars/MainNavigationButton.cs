using System;
using System.Collections;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One button of the main screen's bottom bar. A tap centres its inner screen and reports its
	/// type. The selected button stands taller; the bar's buttons grow in and shrink out.
	/// </summary>
	public class MainNavigationButton
	{
		public const float SELECTED_SCALE = 1.2f;
		public const float SCALE_SMOOTH_TIME = 0.1f;
		public const float SHOW_TIME = 0.2f;

		public TinyButton button;
		public UILiveEffect liveEffect;
		public eMainSelectionType type;
		public bool selected;
		public bool showing = true;

		Action<eMainSelectionType> _onSelected;
		float _scale = 1f;
		float _scaleV;


		public MainNavigationButton(TinyButton button, UILiveEffect liveEffect, eMainSelectionType type, Action<eMainSelectionType> onSelected)
		{
			this.button = button;
			this.liveEffect = liveEffect;
			this.type = type;
			_onSelected = onSelected;
			button.clickCallback = Clicked;
		}

		void Clicked()
		{
			if(!showing || ScreenMain.instance == null)
				return;

			// The store stays shut while the player is in the training arena.
			if(type == eMainSelectionType.Store && PlayerManager.InTrainingArena)
			{
				Game.PlaySound(eSoundFXType.UIUnitLocked);
				return;
			}

			if(type != eMainSelectionType.None)
			{
				ScreenMain.instance.CenterTo(type);
			}
			_onSelected.SafeInvoke(type);
		}

		public void Select(bool select)
		{
			selected = select;
		}

		/// <summary>
		/// Grows the selected button toward its taller size and the others back to normal.
		/// </summary>
		public void Tick(float dt)
		{
			if(!showing)
				return;

			float target = selected ? SELECTED_SCALE : 1f;
			_scale = NGUIExtensions.SmoothTo(_scale, target, ref _scaleV, SCALE_SMOOTH_TIME);
			button.transform.localScale = new Vector3(_scale, _scale, 1f);
		}

		public void Hide()
		{
			showing = false;
			button.boxCollider.enabled = false;
			button.transform.localScale = Vector3.zero;
		}

		public IEnumerator ShowCR()
		{
			showing = true;
			_scale = 1f;
			_scaleV = 0f;
			yield return TinyCR.Scale(button.transform, Vector3.zero, Vector3.one, SHOW_TIME, TinyUI.curves.transIn);
			button.boxCollider.enabled = true;
			if(liveEffect != null)
			{
				liveEffect.CacheNewHome();
			}
		}

		public IEnumerator HideCR()
		{
			button.boxCollider.enabled = false;
			yield return TinyCR.Scale(button.transform, button.transform.localScale, Vector3.zero, SHOW_TIME, TinyUI.curves.transIn);
			showing = false;
		}
	}
}
