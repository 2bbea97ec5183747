/*
 * Shows one deck button per player team plus a final button with no team and index -1, keeps
 * exactly one of them selected, and turns a press of the practice button into shared match
 * settings. Init clears Game.nextMatchIsPracticeMatch and spawns the buttons. TransInCR hides the
 * overlay, attaches the handlers and selects the first button. ClickedPractice writes the flag and
 * the chosen deck index to Game and closes. After the closing transition, OnClosed reads that flag
 * to decide whether to open the searching popup, so the flag is the only link between the click
 * and what follows.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using TinyTools;
namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// PopupDeckChoose
    /// </summary>
    public class PopupDeckChoose : UIBase
    {

		#region InstaFinderCode 
		/// <summary>
		/// InstaFinderCode to import content from a prefab
		/// </summary>
		[System.NonSerialized] 
		public UnityEngine.BoxCollider2D Dim_BoxCollider2D;
		[System.NonSerialized] 
		public  UnityEngine.BoxCollider2D PracticeButton_BoxCollider2D;
		[System.NonSerialized] 
		public  UnityEngine.BoxCollider2D Backing_BoxCollider2D;
		[System.NonSerialized] 
		public  UnityEngine.BoxCollider2D closeButton_BoxCollider2D;
		[System.NonSerialized] 
		public  PopupDeckChoose PopupDeckChoose_PopupDeckChoose;
		/// <summary>
		/// Gets Close only after the window has moved in and loses it before the window moves out.
		/// </summary>
		[System.NonSerialized] 
		public  TinyButton Dim_TinyButton;
		/// <summary>
		/// Its handler, ClickedPractice, is set only in TransInCR and cleared in TransOutCR.
		/// </summary>
		[System.NonSerialized] 
		public  TinyButton PracticeButton_TinyButton;
		[System.NonSerialized] 
		public  TinyButton closeButton_TinyButton;
		/// <summary>
		/// Parent grid for the deck buttons; Init lays them out once all have been spawned.
		/// </summary>
		[System.NonSerialized] 
		public  TinyCmpGrid ContentGrid_TinyCmpGrid;
		[System.NonSerialized] 
		public  TinyLabel yesButtonLabel_TinyLabel;
		[System.NonSerialized] 
		public  TinyLabel TitleLabel_TinyLabel;
		[System.NonSerialized] 
		public  TinyLabel TipLabel_TinyLabel;
		[System.NonSerialized] 
		public  UnityEngine.Transform PopupDeckChoose_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform Dim_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform Window_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform PracticeButton_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform yesButtonBorder_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform yesButtonBorderLight_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform yesButtonLabel_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform Backing_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform BackingInnerLight_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform BackingInner_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform closeButton_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform closeButtonInner_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform exitIcon_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform TitleContainer_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform TitleBacking_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform TitleLabel_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform TipLabel_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform WhiteDetailLeft_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform WhiteDetailRight_Transform;
		[System.NonSerialized] 
		public  UnityEngine.Transform ContentGrid_Transform;
		[System.NonSerialized] 
		public  UILabel yesButtonLabel_UILabel;
		[System.NonSerialized] 
		public  UILabel TitleLabel_UILabel;
		[System.NonSerialized] 
		public  UILabel TipLabel_UILabel;
		[System.NonSerialized] 
		public  UIPanel PopupDeckChoose_UIPanel;
		/// <summary>
		/// Faded to 0.75 on open and back out on close.
		/// </summary>
		[System.NonSerialized] 
		public  UISprite Dim_UISprite;
		[System.NonSerialized] 
		public  UISprite PracticeButton_UISprite;
		[System.NonSerialized] 
		public  UISprite yesButtonBorder_UISprite;
		[System.NonSerialized] 
		public  UISprite yesButtonBorderLight_UISprite;
		[System.NonSerialized] 
		public  UISprite Backing_UISprite;
		[System.NonSerialized] 
		public  UISprite BackingInnerLight_UISprite;
		[System.NonSerialized] 
		public  UISprite BackingInner_UISprite;
		[System.NonSerialized] 
		public  UISprite closeButton_UISprite;
		[System.NonSerialized] 
		public  UISprite closeButtonInner_UISprite;
		[System.NonSerialized] 
		public  UISprite exitIcon_UISprite;
		[System.NonSerialized] 
		public  UISprite TitleBacking_UISprite;
		[System.NonSerialized] 
		public  UISprite WhiteDetailLeft_UISprite;
		[System.NonSerialized] 
		public  UISprite WhiteDetailRight_UISprite;
		[System.NonSerialized] 
		public  UIWidget Window_UIWidget;
		[System.NonSerialized] 
		public  UIWidget TitleContainer_UIWidget;
		/// <summary>
		/// Each field is looked up under its own name in the component dictionary built over this
		/// game object, so the lookup strings must match the field names exactly.
		/// </summary>
		public void Awake()
		{
			Dictionary<string, UnityEngine.Component> dic; InstaFinderUtils.Dic(gameObject, out dic);
			InstaFinderUtils.Set<UnityEngine.BoxCollider2D>(ref Dim_BoxCollider2D,  "Dim_BoxCollider2D",dic);
			InstaFinderUtils.Set<UnityEngine.BoxCollider2D>(ref PracticeButton_BoxCollider2D,  "PracticeButton_BoxCollider2D",dic);
			InstaFinderUtils.Set<UnityEngine.BoxCollider2D>(ref Backing_BoxCollider2D,  "Backing_BoxCollider2D",dic);
			InstaFinderUtils.Set<UnityEngine.BoxCollider2D>(ref closeButton_BoxCollider2D,  "closeButton_BoxCollider2D",dic);
			InstaFinderUtils.Set<PopupDeckChoose>(ref PopupDeckChoose_PopupDeckChoose,  "PopupDeckChoose_PopupDeckChoose",dic);
			InstaFinderUtils.Set<TinyButton>(ref Dim_TinyButton,  "Dim_TinyButton",dic);
			InstaFinderUtils.Set<TinyButton>(ref PracticeButton_TinyButton,  "PracticeButton_TinyButton",dic);
			InstaFinderUtils.Set<TinyButton>(ref closeButton_TinyButton,  "closeButton_TinyButton",dic);
			InstaFinderUtils.Set<TinyCmpGrid>(ref ContentGrid_TinyCmpGrid,  "ContentGrid_TinyCmpGrid",dic);
			InstaFinderUtils.Set<TinyLabel>(ref yesButtonLabel_TinyLabel,  "yesButtonLabel_TinyLabel",dic);
			InstaFinderUtils.Set<TinyLabel>(ref TitleLabel_TinyLabel,  "TitleLabel_TinyLabel",dic);
			InstaFinderUtils.Set<TinyLabel>(ref TipLabel_TinyLabel,  "TipLabel_TinyLabel",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref PopupDeckChoose_Transform,  "PopupDeckChoose_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref Dim_Transform,  "Dim_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref Window_Transform,  "Window_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref PracticeButton_Transform,  "PracticeButton_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref yesButtonBorder_Transform,  "yesButtonBorder_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref yesButtonBorderLight_Transform,  "yesButtonBorderLight_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref yesButtonLabel_Transform,  "yesButtonLabel_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref Backing_Transform,  "Backing_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref BackingInnerLight_Transform,  "BackingInnerLight_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref BackingInner_Transform,  "BackingInner_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref closeButton_Transform,  "closeButton_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref closeButtonInner_Transform,  "closeButtonInner_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref exitIcon_Transform,  "exitIcon_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref TitleContainer_Transform,  "TitleContainer_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref TitleBacking_Transform,  "TitleBacking_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref TitleLabel_Transform,  "TitleLabel_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref TipLabel_Transform,  "TipLabel_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref WhiteDetailLeft_Transform,  "WhiteDetailLeft_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref WhiteDetailRight_Transform,  "WhiteDetailRight_Transform",dic);
			InstaFinderUtils.Set<UnityEngine.Transform>(ref ContentGrid_Transform,  "ContentGrid_Transform",dic);
			InstaFinderUtils.Set<UILabel>(ref yesButtonLabel_UILabel,  "yesButtonLabel_UILabel",dic);
			InstaFinderUtils.Set<UILabel>(ref TitleLabel_UILabel,  "TitleLabel_UILabel",dic);
			InstaFinderUtils.Set<UILabel>(ref TipLabel_UILabel,  "TipLabel_UILabel",dic);
			InstaFinderUtils.Set<UIPanel>(ref PopupDeckChoose_UIPanel,  "PopupDeckChoose_UIPanel",dic);
			InstaFinderUtils.Set<UISprite>(ref Dim_UISprite,  "Dim_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref PracticeButton_UISprite,  "PracticeButton_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref yesButtonBorder_UISprite,  "yesButtonBorder_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref yesButtonBorderLight_UISprite,  "yesButtonBorderLight_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref Backing_UISprite,  "Backing_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref BackingInnerLight_UISprite,  "BackingInnerLight_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref BackingInner_UISprite,  "BackingInner_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref closeButton_UISprite,  "closeButton_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref closeButtonInner_UISprite,  "closeButtonInner_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref exitIcon_UISprite,  "exitIcon_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref TitleBacking_UISprite,  "TitleBacking_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref WhiteDetailLeft_UISprite,  "WhiteDetailLeft_UISprite",dic);
			InstaFinderUtils.Set<UISprite>(ref WhiteDetailRight_UISprite,  "WhiteDetailRight_UISprite",dic);
			InstaFinderUtils.Set<UIWidget>(ref Window_UIWidget,  "Window_UIWidget",dic);
			InstaFinderUtils.Set<UIWidget>(ref TitleContainer_UIWidget,  "TitleContainer_UIWidget",dic);
		}	
		#endregion
        /// <summary>
        /// Null until TransInCR selects the first button; ClickedPractice reads its index, so
        /// practice must not be reachable before that.
        /// </summary>
        public CmpDeckButton currentSelection;
        /// <summary>
        /// Every spawned deck button in grid order, team buttons by team index and then the extra
        /// button; Init empties and refills it.
        /// </summary>
        public List<CmpDeckButton> cmps = new List<CmpDeckButton>();
        /// <summary>
        /// Overlay mask at the start of TransInCR, restored by TransOutCR.
        /// </summary>
        public OverlayElementType prevMask;
        /// <summary>
        /// Runs on every opening: resets the practice flag and rebuilds the buttons from the
        /// current team list.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Cleared on every open so that closing without pressing practice never triggers the
            // searching popup in OnClosed.
            Game.nextMatchIsPracticeMatch = false;
            TinyUI.SetMaxDimensions(Dim_UISprite);

            // Buttons from an earlier opening are cleaned up before new ones spawn, so the grid
            // never holds duplicates.
            TinyCmp.CleanupTinyCmpList(cmps);
            // Button order follows this list: the button at position i carries index i, so picking
            // the third team later stores 2 as the next match deck index.
            List<TeamInst> teams = PlayerManager.teams.GetList();
            for (int i = 0; i < teams.Count; i++)
            {
                CmpDeckButton c = CmpDeckButton.Spawn(this.ContentGrid_Transform);
                // The loop index is copied into a local so that each button gets its own value.
                int index = i;
                c.SetContent(teams[i],OnDeckButtonClick,index);
                cmps.Add(c);
            }
            {
                // The extra button sits in its own block so its variable does not clash with the
                // loop's. It has no team and index -1 and is always last, so the grid holds
                // teams.Count + 1 buttons; with no teams it is the only one.
                CmpDeckButton c = CmpDeckButton.Spawn(this.ContentGrid_Transform);
                c.SetContent(null, OnDeckButtonClick, -1);
                cmps.Add(c);
            }

            // The grid is initialised after all buttons have been spawned so that its layout
            // covers every entry.
            this.ContentGrid_TinyCmpGrid.Init();

        }

	    /// <summary>
	    /// Selects the tapped button and deselects all others; tapping the button that is already
	    /// selected returns early and changes nothing.
	    /// </summary>
	    public void OnDeckButtonClick(CmpDeckButton cmpIn)
	    {
	        // Compares references as objects to skip Unity's overloaded equality, which is the
	        // only comparison needed here.
	        if ((object)currentSelection == (object)cmpIn) return;

	        // Every button is visited, so after a click exactly one is selected and all others are
	        // cleared with both flags false.
	        foreach (var cmp in cmps)
	        {
	            if ((object)cmp == (object)cmpIn)
	            {
	                // currentSelection changes only when the tapped button is in cmps; a button
	                // not in the list deselects all of them and leaves the old selection stored.
	                currentSelection = cmpIn;
                    cmp.SetSelection(true, true);
	            }
	            else
	            {
                    cmp.SetSelection(false,false);
	            }
	        }
	    }



		/// <summary>
		/// Adds nothing to the base tick; the deck buttons are not ticked from here.
		/// </summary>
		public override void Tick(float dt)
        {
            base.Tick(dt);

        }

        /// <summary>
        /// Only the base cleanup runs; the deck buttons stay in cmps until the next Init releases
        /// them.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }
        /// <summary>
        /// Stores the practice flag and the chosen deck index for OnClosed and match setup; if the
        /// extra entry is selected, index -1 is stored.
        /// </summary>
        public void ClickedPractice()
        {
	        // Set before Close, so OnClosed, which runs after TransOutCR, finds it true.
	        Game.nextMatchIsPracticeMatch = true;
	        // With two teams, selecting the second button stores 1 here.
	        Game.nextMatchDeckIndex = this.currentSelection.index;
                    Close();
        }




        /// <summary>
        /// The content object is passed only to the base; this popup reads nothing from it.
        /// </summary>
        public override void SetContent(object content = null)
        {
            base.SetContent(content);
        }

        public override IEnumerator TransInCR()
        {
	        // Unlike PopupConfirmChoice, the mask is saved when the transition starts rather than
	        // in Init.
	        prevMask = ScreenOverlay.currentMask;
	        // Hides all overlay elements while the popup is open.
	        GAME.ShowOverlayBits(OverlayElementType.None);
			// The dim fades to 0.75 alongside the window's move; only the move is awaited.
			StartCoroutine (FadeInCR (this.Dim_UISprite, 0.75f));
			yield return MoveInCR (this.Window_Transform);
			// Click handlers are attached only after the window has moved in, so taps during the
			// opening animation do nothing.
			this.closeButton_TinyButton.clickCallback = this.Close;
			this.Dim_TinyButton.clickCallback = this.Close;
	        // The practice handler is attached in the same step as the default selection below,
	        // with no yield between them, so practice cannot be pressed while currentSelection is
	        // still null.
	        PracticeButton_TinyButton.clickCallback = ClickedPractice;

	        // The first button is selected by default without the second selection flag that user
	        // clicks pass. Because the extra entry always exists, the list is never empty here.
	        CmpDeckButton cmp = this.cmps.GetValueClampedAt(0);
			this.currentSelection = cmp;
	        cmp.SetSelection(true, false);
		}


		public override IEnumerator TransOutCR()
        {
	        // Restores the mask saved in TransInCR before the window leaves.
	        GAME.ShowOverlayBits(this.prevMask);
			// Handlers are removed before the closing animation so that a second tap cannot close
			// again or change the practice choice.
			this.closeButton_TinyButton.clickCallback =
				this.Dim_TinyButton.clickCallback  = this.PracticeButton_TinyButton.clickCallback = null;
			// The dim fades out alongside the move-out; only the move is awaited, so the close
			// completes when the window is gone.
			StartCoroutine (FadeOutCR (this.Dim_UISprite));
			yield return MoveOutCR (this.Window_Transform);
		}

        public override void OnClosed()
        {
            base.OnClosed();
	        // Opening the searching popup is deferred until this popup has fully closed, and it
	        // happens only when the practice button was the way it closed.
	        if (Game.nextMatchIsPracticeMatch)
	        {
				InnerScreenHome.instance.ShowSearchingPopup();
	        }
        }
    }
}
