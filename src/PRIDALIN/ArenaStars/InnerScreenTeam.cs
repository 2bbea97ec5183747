using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The team page of the main screen. The team's fighters stand in the diorama, each with a
	/// slot widget following it; tapping a slot opens the roster (ScreenTeamEdit) or, while a
	/// roster card waits to be used, puts that card in the slot. A slide-out button opens the
	/// princess screen.
	/// </summary>
	public class InnerScreenTeam : UIInnerScreen
	{
		/// <summary>
		/// Shows or hides the fighters' slot widgets together, with a fade.
		/// </summary>
		public class SlotGroup
		{
			public UIWidget widget;
			public bool showing = true;

			public void Toggle(bool show, float time)
			{
				showing = show;
				if(widget == null)
					return;

				UIWidget w = widget;
				GAME.RunCR(TinyCR.Fade((float alpha) => w.alpha = alpha, w.alpha, show ? 1f : 0f, time));
			}
		}

		public static InnerScreenTeam instance;
		public static TeamEditCenteredState centeredState = TeamEditCenteredState.None;
		public static SlotGroup selections = new SlotGroup();

		public const float SLIDEOUT_HIDDEN_X_OFFSET = 300f;
		public const float SLIDEOUT_SMOOTH_TIME = 0.15f;

		[NonSerialized] public BoxCollider2D PrincessButton_BoxCollider2D;
		[NonSerialized] public InnerScreenTeam InnerScreenTeam_InnerScreenTeam;
		[NonSerialized] public TinyButton PrincessButton_TinyButton;
		[NonSerialized] public TinyLabel PrincessButtonLabel_TinyLabel;
		[NonSerialized] public Transform InnerScreenTeam_Transform;
		[NonSerialized] public Transform PrincessSlideout_Transform;
		[NonSerialized] public Transform PrincessButtonNotif_Transform;
		[NonSerialized] public Transform Selections_Transform;
		[NonSerialized] public UILabel PrincessButtonLabel_UILabel;
		[NonSerialized] public UISprite PrincessButton_UISprite;
		[NonSerialized] public UIWidget Selections_UIWidget;


		void Awake()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			InstaFinderUtils.Set(ref PrincessButton_BoxCollider2D, "PrincessButton_BoxCollider2D", dic);
			InstaFinderUtils.Set(ref InnerScreenTeam_InnerScreenTeam, "InnerScreenTeam_InnerScreenTeam", dic);
			InstaFinderUtils.Set(ref PrincessButton_TinyButton, "PrincessButton_TinyButton", dic);
			InstaFinderUtils.Set(ref PrincessButtonLabel_TinyLabel, "PrincessButtonLabel_TinyLabel", dic);
			InstaFinderUtils.Set(ref InnerScreenTeam_Transform, "InnerScreenTeam_Transform", dic);
			InstaFinderUtils.Set(ref PrincessSlideout_Transform, "PrincessSlideout_Transform", dic);
			InstaFinderUtils.Set(ref PrincessButtonNotif_Transform, "PrincessButtonNotif_Transform", dic);
			InstaFinderUtils.Set(ref Selections_Transform, "Selections_Transform", dic);
			InstaFinderUtils.Set(ref PrincessButtonLabel_UILabel, "PrincessButtonLabel_UILabel", dic);
			InstaFinderUtils.Set(ref PrincessButton_UISprite, "PrincessButton_UISprite", dic);
			InstaFinderUtils.Set(ref Selections_UIWidget, "Selections_UIWidget", dic);

			instance = this;
			selections = new SlotGroup { widget = Selections_UIWidget };
			_slideoutShownX = PrincessSlideout_Transform.localPosition.x;
		}

		/// <summary>
		/// One slot widget per fighter of the current team, in team order.
		/// </summary>
		public List<CmpUnitRosterSlot> displayUnitsUI = new List<CmpUnitRosterSlot>();

		static bool _showSlideout;
		float _slideoutShownX;
		float _slideoutV;
		bool _showMainElements = true;


		public override void Init(bool initialInit = false)
		{
			base.Init(initialInit);

			PrincessButton_TinyButton.clickCallback = OpenPrincessScreen;
			PrincessButtonLabel_UILabel.localizer = () => TinyLoc.GetText("ui_main_tab_princess");
			RefreshTeam();
		}

		/// <summary>
		/// Dresses the fighter props as the current team's cards, lines them up in the display
		/// bounds (two rows of three) and gives each a slot widget.
		/// </summary>
		public void RefreshTeam()
		{
			TinyCmp.CleanupTinyCmpList(displayUnitsUI);

			TeamInst team = PlayerManager.CurrentTeam;
			if(team == null || ScreenMain.managementCamera == null)
				return;

			List<int> cardIds = team.EquippedCardsDefIds().ToList();
			List<SceneProp> props = ScreenMain.currentDisplayUnits;
			for(int i = 0; i < props.Count; i++)
			{
				SceneProp prop = props[i];
				CardInst cardInst = i < cardIds.Count ? PlayerManager.cards.GetInst(cardIds[i]) : null;
				if(cardInst == null)
				{
					prop.gameObject.SetActive(false);
					continue;
				}

				prop.SetContent(cardInst.CardDef);
				prop.transform.position = FighterPosition(ScreenMain.displayUnitsBounds, i, props.Count);

				CmpUnitRosterSlot slot = CmpUnitRosterSlot.Spawn(Selections_Transform);
				slot.SetContent(i, cardInst, prop.gameObject, OnSlotClicked, ScreenMain.managementCamera.cam, prop);
				slot.SetUpgradeButton(OnLevelUp);
				displayUnitsUI.Add(slot);
			}

			PrincessButtonNotif_Transform.SetActive(PlayerManager.persistentDeviceData.HasNewCardsOfType(eCardType.Hero));
		}

		/// <summary>
		/// The place of fighter index out of count inside the bounds: rows of three from the back
		/// row, spread evenly across the width.
		/// </summary>
		public static Vector3 FighterPosition(Bounds bounds, int index, int count)
		{
			const int PER_ROW = 3;
			int rows = Mathf.Max(1, Mathf.CeilToInt(count / (float)PER_ROW));
			int row = index / PER_ROW;
			int column = index % PER_ROW;
			float x = bounds.center.x - bounds.size.x * 0.5f + bounds.size.x * (column + 0.5f) / PER_ROW;
			float z = bounds.center.z + bounds.size.z * 0.5f - bounds.size.z * (row + 0.5f) / rows;
			return new Vector3(x, bounds.center.y, z);
		}

		void OnSlotClicked(int rosterId)
		{
			if(TinyUI.IsShowingUI<ScreenTeamEdit>() && ScreenTeamEdit.instance != null)
			{
				if(ScreenTeamEdit.instance.TryPlaceInSlot(rosterId))
				{
					return;
				}
				ScreenTeamEdit.instance.selectedSlot = rosterId;
			}
			else
			{
				TinyUI.Show<ScreenTeamEdit>(false, true, rosterId);
			}

			centeredState = TeamEditCenteredState.Fighters;
			displayUnitsUI.RunFuncOnAll(x => x.SetSelected(x.rosterId == rosterId));
			ScreenMain.managementCamera.CenterOnBounds(ScreenMain.displayUnitsBounds);
		}

		/// <summary>
		/// After a level-up from a slot, the roster comes back with fresh card data if it was up.
		/// </summary>
		void OnLevelUp()
		{
			if(TinyUI.IsShowingUI<ScreenTeamEdit>())
			{
				ScreenTeamEdit.instance.Show();
			}
			else
			{
				CenterOnEntire();
			}
		}

		void OpenPrincessScreen()
		{
			if(ScreenMain.inSideScreenTransition || TinyUI.TransitionInProgress())
				return;

			EditPrincess();
			TinyUI.Show<ScreenPrincessEdit>();
		}

		public void EditPrincess()
		{
			centeredState = TeamEditCenteredState.Princess;
		}

		/// <summary>
		/// Frames the whole team (princess and fighters) and shows the slot widgets and the
		/// navigation buttons again.
		/// </summary>
		public void CenterOnEntire()
		{
			ScreenMain.ShowNavButtons(true);
			centeredState = TeamEditCenteredState.Entire;
			RefreshTeam();
			displayUnitsUI.RunFuncOnAll(x => x.SetSelected(false));
			ScreenMain.managementCamera.CenterOnBounds(ScreenMain.totalDisplayBounds);
			selections.Toggle(true, 0.2f);
			ScreenMain.ShowMainHudElements();
		}

		public override void OnCentered()
		{
			base.OnCentered();
			CenterOnEntire();
		}

		public void SetTeamUIActive(bool active)
		{
			bool show = active && _showMainElements;
			for(int i = 0; i < displayUnitsUI.Count; i++)
			{
				displayUnitsUI[i].SetActive(show);
			}
		}

		/// <summary>
		/// Hides or shows the page's own elements, e.g. while a match is searched for.
		/// </summary>
		public void ShowMainElements(bool show)
		{
			_showMainElements = show;
			PrincessSlideout_Transform.SetActive(show);
			SetTeamUIActive(show);
		}

		/// <summary>
		/// Whether the princess button slides in; the slide itself runs in Tick.
		/// </summary>
		public static void ShowPrincessSlideout(bool show)
		{
			_showSlideout = show;
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if(ScreenMain.instance != null && ScreenMain.instance.selected != eMainSelectionType.Team)
			{
				centeredState = TeamEditCenteredState.None;
			}

			float targetX = _showSlideout && _showMainElements ? _slideoutShownX : _slideoutShownX + SLIDEOUT_HIDDEN_X_OFFSET;
			float x = NGUIExtensions.SmoothTo(PrincessSlideout_Transform.localPosition.x, targetX, ref _slideoutV, SLIDEOUT_SMOOTH_TIME);
			PrincessSlideout_Transform.SetLocalX(x);
			PrincessButton_BoxCollider2D.enabled = _showSlideout;

			for(int i = 0; i < displayUnitsUI.Count; i++)
			{
				displayUnitsUI[i].UpdateFollowPos();
			}
		}

		public override void OnLanguageChanged()
		{
			base.OnLanguageChanged();
			RefreshTeam();
		}
	}
}
