/*
 * Shows a small information card and closes it on any tap on the dim. Its text, icon, recharge
 * line and ultimate badge come from the content object and are filled in SetContent itself. The
 * card fades in with its dim; once the fade ends, a tap on the dim closes it, and closing clears
 * that handler before both fade out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A small card of information (an ability: icon, name, text, recharge time, and a badge for
	/// an ultimate). Any tap closes it.
	/// </summary>
	public class PopupSmallInfo : UIBase
	{
		[NonSerialized] public BoxCollider2D Dim_BoxCollider2D;
		[NonSerialized] public PopupSmallInfo PopupSmallInfo_PopupSmallInfo;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public TinyLabel bodyLabel_TinyLabel;
		[NonSerialized] public TinyLabel rechargeLabel_TinyLabel;
		[NonSerialized] public TinyLabel ultimateLabel_TinyLabel;
		[NonSerialized] public Transform PopupSmallInfo_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public Transform icon_Transform;
		[NonSerialized] public Transform rechargeLabel_Transform;
		[NonSerialized] public Transform ultimateLabel_Transform;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel bodyLabel_UILabel;
		[NonSerialized] public UILabel rechargeLabel_UILabel;
		[NonSerialized] public UILabel ultimateLabel_UILabel;
		[NonSerialized] public UIPanel PopupSmallInfo_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite icon_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref Dim_BoxCollider2D, "Dim_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupSmallInfo_PopupSmallInfo, "PopupSmallInfo_PopupSmallInfo", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref bodyLabel_TinyLabel, "bodyLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref rechargeLabel_TinyLabel, "rechargeLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref ultimateLabel_TinyLabel, "ultimateLabel_TinyLabel", dic );
			InstaFinderUtils.Set( ref PopupSmallInfo_Transform, "PopupSmallInfo_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref icon_Transform, "icon_Transform", dic );
			InstaFinderUtils.Set( ref rechargeLabel_Transform, "rechargeLabel_Transform", dic );
			InstaFinderUtils.Set( ref ultimateLabel_Transform, "ultimateLabel_Transform", dic );
			InstaFinderUtils.Set( ref titleLabel_UILabel, "titleLabel_UILabel", dic );
			InstaFinderUtils.Set( ref bodyLabel_UILabel, "bodyLabel_UILabel", dic );
			InstaFinderUtils.Set( ref rechargeLabel_UILabel, "rechargeLabel_UILabel", dic );
			InstaFinderUtils.Set( ref ultimateLabel_UILabel, "ultimateLabel_UILabel", dic );
			InstaFinderUtils.Set( ref PopupSmallInfo_UIPanel, "PopupSmallInfo_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref icon_UISprite, "icon_UISprite", dic );
		}


		public override void SetContent( object content = null )
		{
			base.SetContent( content );
			// Content that is null or of another type falls back to an empty SmallInfoContent, so
			// the card shows blank labels instead of failing.
			SmallInfoContent info = content as SmallInfoContent ?? new SmallInfoContent();

			// A null text becomes an empty string.
			titleLabel_UILabel.text = info.title ?? string.Empty;
			bodyLabel_UILabel.text = info.body ?? string.Empty;
			icon_UISprite.spriteName = info.iconName;
			// The icon, and the recharge line below, are hidden when their text is null or empty;
			// e.g. with no iconName the icon is hidden and the rest still shows.
			icon_Transform.SetActive( !string.IsNullOrEmpty( info.iconName ) );
			rechargeLabel_UILabel.text = info.rechargeLabel ?? string.Empty;
			rechargeLabel_Transform.SetActive( !string.IsNullOrEmpty( info.rechargeLabel ) );
			// The badge text is set on every call; only isUltimate decides whether the badge
			// shows.
			ultimateLabel_UILabel.localizer = () => TinyLoc.GetText( "ui_ability_ultimate" );
			ultimateLabel_Transform.SetActive( info.isUltimate );
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine( FadeInCR( Dim_UISprite, 0.5f ) );
			// The dim fades on its own coroutine while this panel fade is awaited, so both appear
			// together.
			yield return FadeInCR( PopupSmallInfo_UIPanel, 1f, 0f );
			// Enabled only once the panel is fully in, so an early tap cannot close the card
			// mid-fade.
			Dim_TinyButton.clickCallback = Close;
		}

		public override IEnumerator TransOutCR()
		{
			// Cleared first so taps during the fade-out cannot call Close again.
			Dim_TinyButton.clickCallback = null;
			StartCoroutine( FadeOutCR( Dim_UISprite, 0f ) );
			yield return FadeOutCR( PopupSmallInfo_UIPanel, 0f );
		}
	}
}
