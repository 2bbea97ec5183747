using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The fighter and spell roster shown over the team page. Tapping a card selects it; Use
	/// holds it until a team slot is tapped, which puts it in that slot and saves the team.
	/// Cards already in the team cannot be used again.
	/// </summary>
	public class ScreenTeamEdit : UIBase
	{
		public static ScreenTeamEdit instance;

		/// <summary>
		/// True while no roster card is selected.
		/// </summary>
		public static bool noneSelectedMode = true;

		[NonSerialized] public BoxCollider2D scrollCollider_BoxCollider2D;
		[NonSerialized] public ScreenTeamEdit ScreenTeamEdit_ScreenTeamEdit;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public Transform ScreenTeamEdit_Transform;
		[NonSerialized] public Transform rosterScroll_Transform;
		[NonSerialized] public Transform rosterGrid_Transform;
		[NonSerialized] public UIGrid rosterGrid_UIGrid;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UIPanel ScreenTeamEdit_UIPanel;
		[NonSerialized] public UIScrollView rosterScroll_UIScrollView;
		[NonSerialized] public UIWidget scrollCollider_UIWidget;


		public void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			InstaFinderUtils.Set(ref scrollCollider_BoxCollider2D, "scrollCollider_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref ScreenTeamEdit_ScreenTeamEdit, "ScreenTeamEdit_ScreenTeamEdit", dic);
			InstaFinderUtils.Set(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref ScreenTeamEdit_Transform, "ScreenTeamEdit_Transform", dic);
			InstaFinderUtils.Set(ref rosterScroll_Transform, "rosterScroll_Transform", dic);
			InstaFinderUtils.Set(ref rosterGrid_Transform, "rosterGrid_Transform", dic);
			InstaFinderUtils.Set(ref rosterGrid_UIGrid, "rosterGrid_UIGrid", dic);
			InstaFinderUtils.Set(ref titleLabel_UILabel, "titleLabel_UILabel", dic);
			InstaFinderUtils.Set(ref ScreenTeamEdit_UIPanel, "ScreenTeamEdit_UIPanel", dic);
			InstaFinderUtils.Set(ref rosterScroll_UIScrollView, "rosterScroll_UIScrollView", dic);
			InstaFinderUtils.Set(ref scrollCollider_UIWidget, "scrollCollider_UIWidget", dic);
		}

		public List<CmpUnitRosterPortrait> portraits = new List<CmpUnitRosterPortrait>();

		/// <summary>
		/// The team slot the roster edits; -1 before one is picked.
		/// </summary>
		[NonSerialized] public int selectedSlot = -1;

		/// <summary>
		/// The card waiting for a slot after Use; -1 when none.
		/// </summary>
		[NonSerialized] public int pendingCardDefId = -1;

		OverlayElementType _prevMask;


		public override void SetContent(object content = null)
		{
			base.SetContent(content);
			selectedSlot = content is int ? (int)content : -1;
		}

		public override void Init()
		{
			instance = this;
			_prevMask = ScreenOverlay.currentMask;
			base.Init();

			titleLabel_UILabel.localizer = () => TinyLoc.GetText("ui_main_tab_team");
			BuildRoster();
			SelectNone();
			GAME.ShowOverlayBitsAndBack(OverlayElementType.currencies, TinyLoc.GetText("ui_main_tab_team"), Close);
		}

		/// <summary>
		/// Every enabled fighter and spell card, owned ones first, each by mana cost.
		/// </summary>
		void BuildRoster()
		{
			TinyCmp.CleanupTinyCmpList(portraits);

			List<CardDef> cardDefs = TinyDefinition.GetDefs<CardDef>()
				.Where(c => c.enabled && (c.cardType == eCardType.Troop || c.cardType == eCardType.Spell))
				.OrderBy(c => PlayerManager.cards.GetInst(c.id) == null ? 1 : 0)
				.ThenBy(c => c.manaCost)
				.ThenBy(c => c.id)
				.ToList();

			rosterScroll_UIScrollView.BeforePopulate(scrollCollider_UIWidget, scrollCollider_BoxCollider2D);
			for(int i = 0; i < cardDefs.Count; i++)
			{
				CardDef cardDef = cardDefs[i];
				CmpUnitRosterPortrait portrait = CmpUnitRosterPortrait.Spawn(rosterGrid_Transform);
				portrait.SetContent(cardDef, PlayerManager.cards.GetInst(cardDef.id), OnPortraitClicked, OnUseClicked, CanUse, false, () => hasFocus);
				portrait.SetUpgradeButton(Show);
				portraits.Add(portrait);
			}
			rosterScroll_UIScrollView.AfterPopulate(rosterGrid_UIGrid, scrollCollider_UIWidget, scrollCollider_BoxCollider2D);
		}

		/// <summary>
		/// A card can be used when it is not already in the current team.
		/// </summary>
		bool CanUse(int cardDefId)
		{
			TeamInst team = PlayerManager.CurrentTeam;
			return team == null || !team.EquippedCardsDefIds().Contains(cardDefId);
		}

		void OnPortraitClicked(int cardDefId)
		{
			noneSelectedMode = false;
			pendingCardDefId = -1;
			for(int i = 0; i < portraits.Count; i++)
			{
				CmpUnitRosterPortrait portrait = portraits[i];
				portrait.SetSelected(portrait.cardInst != null && portrait.cardInst.cardDefId == cardDefId);
			}
		}

		void OnUseClicked(int cardDefId)
		{
			pendingCardDefId = cardDefId;
		}

		/// <summary>
		/// Puts the card waiting after Use into the slot and saves the team. False when no card
		/// is waiting.
		/// </summary>
		public bool TryPlaceInSlot(int slot)
		{
			if(pendingCardDefId < 0)
				return false;

			TeamInst team = PlayerManager.CurrentTeam;
			int[] cardIds = team.EquippedCardsDefIds().ToArray();
			if(slot < 0 || slot >= cardIds.Length)
				return false;

			cardIds[slot] = pendingCardDefId;
			team.equippedCardsDefIds = cardIds;
			PlayerManager.CreateUpdateTeamInstance(team);
			PlayerDataMediator.UpdateTeamInstRequest(team);
			Game.PlaySound(eSoundFXType.UI_Click);

			selectedSlot = slot;
			SelectNone();
			if(InnerScreenTeam.instance != null)
			{
				InnerScreenTeam.instance.RefreshTeam();
			}
			return true;
		}

		/// <summary>
		/// Clears the roster's selection and any card waiting for a slot.
		/// </summary>
		public void SelectNone()
		{
			noneSelectedMode = true;
			pendingCardDefId = -1;
			portraits.RunFuncOnAll(x => x.SetSelected(false));
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			for(int i = 0; i < portraits.Count; i++)
			{
				portraits[i].Tick(dt);
			}
		}

		/// <summary>
		/// Hides the roster without closing it (e.g. behind the level-up screen).
		/// </summary>
		public void Hide()
		{
			GAME.RunCR(HideCR());
		}

		/// <summary>
		/// Shows the roster again, rebuilt with fresh card data.
		/// </summary>
		public void Show()
		{
			BuildRoster();
			SelectNone();
			GAME.RunCR(ShowCR());
		}

		IEnumerator HideCR()
		{
			SetFocus(false);
			yield return FadeOutCR(ScreenTeamEdit_UIPanel, 0f);
		}

		IEnumerator ShowCR()
		{
			SetFocus(true);
			GAME.ShowOverlayBitsAndBack(OverlayElementType.currencies, TinyLoc.GetText("ui_main_tab_team"), Close);
			yield return FadeInCR(ScreenTeamEdit_UIPanel, 1f, 0f);
		}

		public override void Cleanup()
		{
			TinyCmp.CleanupTinyCmpList(portraits);
			base.Cleanup();
		}

		public override IEnumerator TransInCR()
		{
			ScreenMain.ShowNavButtons(false);
			yield return FadeInCR(ScreenTeamEdit_UIPanel, 1f, 0f);
		}

		public override IEnumerator TransOutCR()
		{
			GAME.ShowOverlayBits(_prevMask);
			SelectNone();
			if(InnerScreenTeam.instance != null)
			{
				InnerScreenTeam.instance.CenterOnEntire();
			}
			ScreenMain.ShowNavButtons(true);
			yield return FadeOutCR(ScreenTeamEdit_UIPanel, 0f);
			if(instance == this)
			{
				instance = null;
			}
		}
	}
}
