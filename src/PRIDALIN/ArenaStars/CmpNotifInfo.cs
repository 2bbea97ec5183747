/*
 * A home-screen info card. SetContent binds the three texts as localizer functions and sets the
 * icon and click action. It also stores an optional tick callback that owns the time label. The
 * owner must call Tick each frame for that callback to run. Destroy clears both callbacks before
 * pooling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A card of the home screen's info box (an offer, a news item): title, subtitle, icon and a
	/// button. The texts are read through functions so they follow language changes; an optional
	/// per-frame callback updates the card, e.g. its countdown.
	/// </summary>
	public class CmpNotifInfo : TinyCmp
	{
		const string CMP_NAME = "CmpNotifInfo";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D Button_BoxCollider2D;
		[NonSerialized] public TinyButton Button_TinyButton;
		[NonSerialized] public Transform CmpNotifInfo_Transform;
		[NonSerialized] public Transform TitleLabel_Transform;
		[NonSerialized] public Transform SubtitleLabel_Transform;
		[NonSerialized] public Transform NotifTimeLabel_Transform;
		[NonSerialized] public Transform Icon_Transform;
		[NonSerialized] public Transform Button_Transform;
		[NonSerialized] public Transform ButtonLabel_Transform;
		[NonSerialized] public UILabel TitleLabel_UILabel;
		[NonSerialized] public UILabel SubtitleLabel_UILabel;
		[NonSerialized] public UILabel NotifTimeLabel_UILabel;
		[NonSerialized] public UILabel ButtonLabel_UILabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UIWidget CmpNotifInfo_UIWidget;

		/// <summary>
		/// Receives the card itself, so it can write NotifTimeLabel or any other widget.
		/// </summary>
		private Action<CmpNotifInfo> _onTick;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref Button_BoxCollider2D, "Button_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref Button_TinyButton, "Button_TinyButton", dic);
			InstaFinderUtils.Set(ref CmpNotifInfo_Transform, "CmpNotifInfo_Transform", dic);
			InstaFinderUtils.Set(ref TitleLabel_Transform, "TitleLabel_Transform", dic);
			InstaFinderUtils.Set(ref SubtitleLabel_Transform, "SubtitleLabel_Transform", dic);
			InstaFinderUtils.Set(ref NotifTimeLabel_Transform, "NotifTimeLabel_Transform", dic);
			InstaFinderUtils.Set(ref Icon_Transform, "Icon_Transform", dic);
			InstaFinderUtils.Set(ref Button_Transform, "Button_Transform", dic);
			InstaFinderUtils.Set(ref ButtonLabel_Transform, "ButtonLabel_Transform", dic);
			InstaFinderUtils.Set(ref TitleLabel_UILabel, "TitleLabel_UILabel", dic);
			InstaFinderUtils.Set(ref SubtitleLabel_UILabel, "SubtitleLabel_UILabel", dic);
			InstaFinderUtils.Set(ref NotifTimeLabel_UILabel, "NotifTimeLabel_UILabel", dic);
			InstaFinderUtils.Set(ref ButtonLabel_UILabel, "ButtonLabel_UILabel", dic);
			InstaFinderUtils.Set(ref Icon_UISprite, "Icon_UISprite", dic);
			InstaFinderUtils.Set(ref CmpNotifInfo_UIWidget, "CmpNotifInfo_UIWidget", dic);
		}

		public static CmpNotifInfo Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpNotifInfo>(ref prefab, CMP_NAME, parent) as CmpNotifInfo;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public void SetContent(Func<string> title, Func<string> subtitle, string iconName, Func<string> buttonText, Action onClick, Action<CmpNotifInfo> onTick = null)
		{
			// Each function is stored as the label's localizer and also called once now, so none
			// of the three may be null.
			TitleLabel_UILabel.localizer = title;
			SubtitleLabel_UILabel.localizer = subtitle;
			ButtonLabel_UILabel.localizer = buttonText;
			TitleLabel_UILabel.text = title();
			SubtitleLabel_UILabel.text = subtitle();
			ButtonLabel_UILabel.text = buttonText();
			Icon_UISprite.spriteName = iconName;
			// Replaced on every SetContent rather than wired once, so a reused card never keeps an
			// older action.
			Button_TinyButton.clickCallback = onClick;
			// The time label is cleared and shown only when a tick callback exists, since that
			// callback is what fills it.
			NotifTimeLabel_UILabel.text = string.Empty;
			NotifTimeLabel_Transform.SetActive(onTick != null);
			_onTick = onTick;
			if (_onTick != null)
			{
				// The first tick runs at once, so the time label is not empty for a frame.
				_onTick(this);
			}
		}

		public void Tick(float dt)
		{
			// dt is not passed on; the callback has to read the time itself.
			if (_onTick != null)
			{
				_onTick(this);
			}
		}

		public override void Destroy()
		{
			_onTick = null;
			// Both callbacks are dropped so a pooled card cannot act for its previous owner.
			Button_TinyButton.clickCallback = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
