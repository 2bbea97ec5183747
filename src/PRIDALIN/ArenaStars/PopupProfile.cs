/*
 * Fills a read-only player card from current data each time it opens, and marks the owned profile
 * icons as seen. Init saves the overlay mask and writes the labels from PlayerManager and the
 * player's record. It also looks up the arena for the player's arena tier. It then stores the
 * owned icon ids on the device and asks the main screen to refresh its notification flags. The dim
 * closes the card only after the window has slid in, and closing restores the saved mask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The player's card: icon, name, code, level, trophies (now and best) and match record.
	/// Opening it counts the profile icons owned now as seen, which clears the new-icon badge.
	/// </summary>
	public class PopupProfile : UIBase
	{
		[NonSerialized] public BoxCollider2D closeButton_BoxCollider2D;
		[NonSerialized] public PopupProfile PopupProfile_PopupProfile;
		[NonSerialized] public TinyButton Dim_TinyButton;
		[NonSerialized] public TinyButton closeButton_TinyButton;
		[NonSerialized] public Transform PopupProfile_Transform;
		[NonSerialized] public Transform Window_Transform;
		[NonSerialized] public UILabel nameLabel_UILabel;
		[NonSerialized] public UILabel codeLabel_UILabel;
		[NonSerialized] public UILabel levelLabel_UILabel;
		[NonSerialized] public UILabel trophiesLabel_UILabel;
		[NonSerialized] public UILabel highestTrophiesLabel_UILabel;
		[NonSerialized] public UILabel recordLabel_UILabel;
		[NonSerialized] public UILabel winRatioLabel_UILabel;
		[NonSerialized] public UILabel arenaLabel_UILabel;
		[NonSerialized] public UIPanel PopupProfile_UIPanel;
		[NonSerialized] public UISprite Dim_UISprite;
		[NonSerialized] public UISprite icon_UISprite;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic( gameObject, out dic );
			InstaFinderUtils.Set( ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", dic );
			InstaFinderUtils.Set( ref PopupProfile_PopupProfile, "PopupProfile_PopupProfile", dic );
			InstaFinderUtils.Set( ref Dim_TinyButton, "Dim_TinyButton", dic );
			InstaFinderUtils.Set( ref closeButton_TinyButton, "closeButton_TinyButton", dic );
			InstaFinderUtils.Set( ref PopupProfile_Transform, "PopupProfile_Transform", dic );
			InstaFinderUtils.Set( ref Window_Transform, "Window_Transform", dic );
			InstaFinderUtils.Set( ref nameLabel_UILabel, "nameLabel_UILabel", dic );
			InstaFinderUtils.Set( ref codeLabel_UILabel, "codeLabel_UILabel", dic );
			InstaFinderUtils.Set( ref levelLabel_UILabel, "levelLabel_UILabel", dic );
			InstaFinderUtils.Set( ref trophiesLabel_UILabel, "trophiesLabel_UILabel", dic );
			InstaFinderUtils.Set( ref highestTrophiesLabel_UILabel, "highestTrophiesLabel_UILabel", dic );
			InstaFinderUtils.Set( ref recordLabel_UILabel, "recordLabel_UILabel", dic );
			InstaFinderUtils.Set( ref winRatioLabel_UILabel, "winRatioLabel_UILabel", dic );
			InstaFinderUtils.Set( ref arenaLabel_UILabel, "arenaLabel_UILabel", dic );
			InstaFinderUtils.Set( ref PopupProfile_UIPanel, "PopupProfile_UIPanel", dic );
			InstaFinderUtils.Set( ref Dim_UISprite, "Dim_UISprite", dic );
			InstaFinderUtils.Set( ref icon_UISprite, "icon_UISprite", dic );
		}

		OverlayElementType _prevMask;


		public override void Init()
		{
			_prevMask = ScreenOverlay.currentMask;
			base.Init();

			PlayerClientData data = PlayerManager.playerData;
			icon_UISprite.spriteName = PlayerManager.PlayerProfileIcon;
			nameLabel_UILabel.text = PlayerManager.Name;
			codeLabel_UILabel.text = PlayerManager.PlayerCode;
			levelLabel_UILabel.text = PlayerManager.PlayerLevel.ToString();
			trophiesLabel_UILabel.text = PlayerManager.Trophies.ToCommaString();
			highestTrophiesLabel_UILabel.text = data.highestTrophies.ToCommaString();
			// Wins, losses and draws are joined with " / "; e.g. 12, 7 and 1 give "12 / 7 / 1".
			recordLabel_UILabel.text = data.wins + " / " + data.losses + " / " + data.draws;
			winRatioLabel_UILabel.text = PlayerManager.WinRatioString;

			bool isDefault;
			// The arena label is left empty only when no arena definition comes back for the tier.
			ArenaDefinition arena = DefManager.arenaDefs.GetArenaForTierNumber( PlayerManager.ArenaTier, out isDefault );
			arenaLabel_UILabel.text = arena != null ? arena.Name : string.Empty;

			closeButton_TinyButton.clickCallback = Close;
			MarkIconsSeen();
		}

		/// <summary>
		/// Records the icons owned now, so the new-icon badge shows again only for icons won
		/// later.
		/// </summary>
		void MarkIconsSeen()
		{
			string lockedText;
			DevicePersistentData device = PlayerManager.persistentDeviceData;
			// Replaces the stored list with the ids of every icon definition the player owns right
			// now, rather than adding to the old list.
			device.currentIcons = TinyDefinition.GetDefs<PlayerProfileIconDef>().Where( x => x.PlayerOwns( out lockedText ) ).Select( x => x.id ).ToList();
			device.Save();
			// The notification flags are refreshed only when a main screen instance exists.
			if( ScreenMain.instance != null )
			{
				ScreenMain.instance.RefreshNotifFlags();
			}
		}

		public override IEnumerator TransInCR()
		{
			GAME.ShowOverlayBits( OverlayElementType.None );
			StartCoroutine( FadeInCR( Dim_UISprite, 0.75f ) );
			yield return MoveInCR( Window_Transform );
			// Set after the slide-in finishes, so an early tap on the dim cannot close the card
			// halfway.
			Dim_TinyButton.clickCallback = Close;
		}

		public override IEnumerator TransOutCR()
		{
			Dim_TinyButton.clickCallback = null;
			GAME.ShowOverlayBits( _prevMask );
			StartCoroutine( FadeOutCR( Dim_UISprite ) );
			yield return MoveOutCR( Window_Transform );
		}
	}
}
