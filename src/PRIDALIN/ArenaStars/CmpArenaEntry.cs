/*
 * Builds and fills one arena row for the arena ladder list. Spawn gets an instance under a parent
 * through ObjFromPrefab. On first use it binds the named child components and wraps the princess
 * and arena-image widgets for highlight effects. SetContent stores the arena definition and lock
 * state and fills in the princess portrait, the gold range and one portrait per troop or spell
 * card unlocked there. It then calls SetImageAndTitle, which draws image, title, tier and trophy
 * text from the stored def and locked fields. ShowUnlockCR replays the entry as newly unlocked
 * with staggered highlight and pop effects, and Destroy hands the object back to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public class CmpArenaEntry : TinyCmp
	{
		const string CMP_NAME = "CmpArenaEntry";
		static GameObject prefab;

		/// <summary>
		/// Set true by Instafind. Spawn checks it so that field binding and effect wrapping run
		/// only once per object, even when the same object comes back through Spawn again.
		/// </summary>
		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D CmpArenaEntry_BoxCollider2D;
		[NonSerialized] public BoxCollider2D PrincessSprite_BoxCollider2D;
		[NonSerialized] public TinyButton PrincessSprite_TinyButton;
		[NonSerialized] public TinyLabel trophyLabel_TinyLabel;
		[NonSerialized] public TinyLabel messageLabel_TinyLabel;
		[NonSerialized] public TinyLabel goldWinningVal_TinyLabel;
		[NonSerialized] public TinyLabel titleLabel_TinyLabel;
		[NonSerialized] public TinyLabel arenaTierLabel_TinyLabel;
		[NonSerialized] public Transform CmpArenaEntry_Transform;
		[NonSerialized] public Transform PrincessBorderBacking_Transform;
		[NonSerialized] public Transform PrincessBorder_Transform;
		[NonSerialized] public Transform PrincessSprite_Transform;
		[NonSerialized] public Transform TroopUnlockedGrid_Transform;
		[NonSerialized] public Transform ImageContainer_Transform;
		[NonSerialized] public Transform imageWhiteBacking_Transform;
		[NonSerialized] public Transform imageBlackBacking_Transform;
		[NonSerialized] public Transform imageArena_Transform;
		[NonSerialized] public Transform trophyBacking_Transform;
		[NonSerialized] public Transform trophyIcon_Transform;
		[NonSerialized] public Transform trophyLabel_Transform;
		[NonSerialized] public Transform messageLabel_Transform;
		[NonSerialized] public Transform LockIcon_Transform;
		[NonSerialized] public Transform goldWinningBacking_Transform;
		[NonSerialized] public Transform goldWinningVal_Transform;
		[NonSerialized] public Transform goldIcon_Transform;
		[NonSerialized] public Transform TitleContainer_Transform;
		[NonSerialized] public Transform titleWhiteBacking_Transform;
		[NonSerialized] public Transform titleBlackBacking_Transform;
		[NonSerialized] public Transform titleLabel_Transform;
		[NonSerialized] public Transform arenaTierLabel_Transform;
		[NonSerialized] public UIDragScrollView CmpArenaEntry_UIDragScrollView;
		[NonSerialized] public UIGrid TroopUnlockedGrid_UIGrid;
		[NonSerialized] public UILabel trophyLabel_UILabel;
		[NonSerialized] public UILabel messageLabel_UILabel;
		[NonSerialized] public UILabel goldWinningVal_UILabel;
		[NonSerialized] public UILabel titleLabel_UILabel;
		[NonSerialized] public UILabel arenaTierLabel_UILabel;
		[NonSerialized] public UISprite PrincessBorderBacking_UISprite;
		[NonSerialized] public UISprite PrincessBorder_UISprite;
		[NonSerialized] public UISprite PrincessSprite_UISprite;
		[NonSerialized] public UISprite imageWhiteBacking_UISprite;
		[NonSerialized] public UISprite imageBlackBacking_UISprite;
		[NonSerialized] public UISprite imageArena_UISprite;
		[NonSerialized] public UISprite trophyBacking_UISprite;
		[NonSerialized] public UISprite trophyIcon_UISprite;
		[NonSerialized] public UISprite LockIcon_UISprite;
		[NonSerialized] public UISprite goldWinningBacking_UISprite;
		[NonSerialized] public UISprite goldIcon_UISprite;
		[NonSerialized] public UISprite titleWhiteBacking_UISprite;
		[NonSerialized] public UISprite titleBlackBacking_UISprite;
		[NonSerialized] public UIWidget CmpArenaEntry_UIWidget;
		
		/// <summary>
		/// Fills each field from a dictionary of this object's components, keyed by strings of the
		/// form object name, underscore, type name, matching the field names. It then records each
		/// widget's depth in _initialDepths.
		/// </summary>
		private void Instafind()
		{
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set<BoxCollider2D>(ref CmpArenaEntry_BoxCollider2D, "CmpArenaEntry_BoxCollider2D", dic);
			InstaFinderUtils.Set<BoxCollider2D>(ref PrincessSprite_BoxCollider2D, "PrincessSprite_BoxCollider2D", dic);
			InstaFinderUtils.Set<TinyButton>(ref PrincessSprite_TinyButton, "PrincessSprite_TinyButton", dic);
			InstaFinderUtils.Set<TinyLabel>(ref trophyLabel_TinyLabel, "trophyLabel_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref messageLabel_TinyLabel, "messageLabel_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref goldWinningVal_TinyLabel, "goldWinningVal_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref titleLabel_TinyLabel, "titleLabel_TinyLabel", dic);
			InstaFinderUtils.Set<TinyLabel>(ref arenaTierLabel_TinyLabel, "arenaTierLabel_TinyLabel", dic);
			InstaFinderUtils.Set<Transform>(ref CmpArenaEntry_Transform, "CmpArenaEntry_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref PrincessBorderBacking_Transform, "PrincessBorderBacking_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref PrincessBorder_Transform, "PrincessBorder_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref PrincessSprite_Transform, "PrincessSprite_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref TroopUnlockedGrid_Transform, "TroopUnlockedGrid_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref ImageContainer_Transform, "ImageContainer_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref imageWhiteBacking_Transform, "imageWhiteBacking_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref imageBlackBacking_Transform, "imageBlackBacking_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref imageArena_Transform, "imageArena_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref trophyBacking_Transform, "trophyBacking_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref trophyIcon_Transform, "trophyIcon_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref trophyLabel_Transform, "trophyLabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref messageLabel_Transform, "messageLabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref LockIcon_Transform, "LockIcon_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref goldWinningBacking_Transform, "goldWinningBacking_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref goldWinningVal_Transform, "goldWinningVal_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref goldIcon_Transform, "goldIcon_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref TitleContainer_Transform, "TitleContainer_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref titleWhiteBacking_Transform, "titleWhiteBacking_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref titleBlackBacking_Transform, "titleBlackBacking_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref titleLabel_Transform, "titleLabel_Transform", dic);
			InstaFinderUtils.Set<Transform>(ref arenaTierLabel_Transform, "arenaTierLabel_Transform", dic);
			InstaFinderUtils.Set<UIDragScrollView>(ref CmpArenaEntry_UIDragScrollView, "CmpArenaEntry_UIDragScrollView", dic);
			InstaFinderUtils.Set<UIGrid>(ref TroopUnlockedGrid_UIGrid, "TroopUnlockedGrid_UIGrid", dic);
			InstaFinderUtils.Set<UILabel>(ref trophyLabel_UILabel, "trophyLabel_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref messageLabel_UILabel, "messageLabel_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref goldWinningVal_UILabel, "goldWinningVal_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref titleLabel_UILabel, "titleLabel_UILabel", dic);
			InstaFinderUtils.Set<UILabel>(ref arenaTierLabel_UILabel, "arenaTierLabel_UILabel", dic);
			InstaFinderUtils.Set<UISprite>(ref PrincessBorderBacking_UISprite, "PrincessBorderBacking_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref PrincessBorder_UISprite, "PrincessBorder_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref PrincessSprite_UISprite, "PrincessSprite_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref imageWhiteBacking_UISprite, "imageWhiteBacking_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref imageBlackBacking_UISprite, "imageBlackBacking_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref imageArena_UISprite, "imageArena_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref trophyBacking_UISprite, "trophyBacking_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref trophyIcon_UISprite, "trophyIcon_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref LockIcon_UISprite, "LockIcon_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref goldWinningBacking_UISprite, "goldWinningBacking_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref goldIcon_UISprite, "goldIcon_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref titleWhiteBacking_UISprite, "titleWhiteBacking_UISprite", dic);
			InstaFinderUtils.Set<UISprite>(ref titleBlackBacking_UISprite, "titleBlackBacking_UISprite", dic);
			InstaFinderUtils.Set<UIWidget>(ref CmpArenaEntry_UIWidget, "CmpArenaEntry_UIWidget", dic);

			// GetComponentsInChildren includes the root's own widget and skips inactive children,
			// so only widgets active at lookup time get a recorded depth.
			UIWidget[] widgets = CmpArenaEntry_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach( w => {
				_initialDepths.Add( w, w.depth );
			});
		}

		/// <summary>
		/// Passes the static prefab by ref to ObjFromPrefab. Only on the first pass for an object
		/// does it bind fields and build the two TinySprite arrays that ShowUnlockCR highlights.
		/// </summary>
		public static CmpArenaEntry Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpArenaEntry>( ref prefab, CMP_NAME, parent ) as CmpArenaEntry;
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.princessEffects = TinySprite.Init(new UIWidget[] { cmp.PrincessBorderBacking_UISprite,
													 cmp.PrincessBorder_UISprite,
													 cmp.PrincessSprite_UISprite });
				// nameEffects covers every active widget under ImageContainer, which includes the
				// arena image and its backings.
				cmp.nameEffects = TinySprite.Init(cmp.ImageContainer_Transform.GetComponentsInChildren<UIWidget>());
			}
			return cmp;
		}
		
		/// <summary>
		/// Must run before SetImageAndTitle or ShowUnlockCR, since both read the def and locked
		/// fields set here. The arena with id 0 is never shown locked and hides its tier label.
		/// </summary>
		public void SetContent(ArenaDefinition def, bool locked)
		{
			if(def.id == 0)
			{
				locked = false;
			}
			this.locked = locked;
			this.def = def;
			// The princess is the first enabled Hero card whose arenaUnlockId equals this arena's
			// id, in GetDefs order. With no match, the whole princess frame is hidden.
			var cardDefList = TinyDefinition.GetDefs<CardDef>().Where(p => p.enabled && p.arenaUnlockId == def.id && p.cardType == eCardType.Hero).ToList();

			CardDef princessCardDef = cardDefList.Count > 0 ? cardDefList[0] : null;
			PrincessBorderBacking_Transform.SetActive( princessCardDef != null );
			if( princessCardDef != null)
			{
				var inst = PlayerManager.cards.GetInst(princessCardDef.id);
				PrincessSprite_UISprite.spriteName = princessCardDef.IconName;
				// A null instance means the player has no copy of the card, so the portrait is
				// drawn in the disabled color.
				PrincessSprite_UISprite.color = inst == null ? Colors.DISABLED_COLOR : Color.white;
			}

			// The instance is looked up again at click time, so the details popup reflects
			// ownership when clicked rather than when the row was filled.
			PrincessSprite_TinyButton.clickCallback = ()=> {
				var inst = PlayerManager.cards.GetInst(princessCardDef.id);
				TinyUI.Show<PopupUnitDetails>(false, true,
							new PopupUnitDetailsRequest {
								card = inst,
								cardDef = princessCardDef,
								hideUpgradeButton = true,
							});
			};

			// A goldWinMax of zero or less blanks the label. Otherwise both bounds are formatted
			// by ToCommaString and joined as min-max.
			goldWinningVal_UILabel.text = def.goldWinMax <= 0 ? string.Empty : $"{def.goldWinMin.ToCommaString()}-{def.goldWinMax.ToCommaString()}";
			arenaTierLabel_Transform.SetActive( def.id != 0);

			// The previous call's portraits go to CleanupTinyCmpList before the list is refilled,
			// since the loop below only appends.
			TinyCmp.CleanupTinyCmpList( foundTroopCmps );
			// Enabled Troop and Spell cards unlocked in this arena, sorted by rarity ascending.
			// OrderBy is stable, so cards of equal rarity keep GetDefs order.
			var unlocksDefList = TinyDefinition.GetDefs<CardDef>().Where(c => c.enabled && (c.cardType == eCardType.Troop || c.cardType == eCardType.Spell) && c.arenaUnlockId == def.id).OrderBy(f => f.rarity).ToList();

			if(def.id == 0)
			{
				GlobalGameDefs globalGameDefs = DefManager.globalGameDefs;
				// For id 0 the list is rebuilt with the same troop-or-spell, enabled and
				// unlock-id-0 test.
				unlocksDefList = TinyDefinition.GetDefs<CardDef>().Where(c => (c.cardType == eCardType.Troop || c.cardType == eCardType.Spell) && c.arenaUnlockId == 0 && c.enabled).OrderBy(f => f.rarity).ToList();
			}

			for (int i = 0; i < unlocksDefList.Count ; i++)
			{
				// cardDef and cardInst are declared inside the loop body, so each click callback
				// captures its own card. cardInst is fixed here, unlike the princess button, so
				// the popup gets the instance as it was when the row was filled.
				var cardDef = unlocksDefList[i];
				var cardInst = PlayerManager.cards.GetInst(cardDef.id);
                var cmp = CmpUnitRosterPortrait.Spawn( TroopUnlockedGrid_Transform );
				// The final argument is a lambda that reads PopupArenaLadder.instance.hasFocus
				// each time it is called, not a value fixed now.
				cmp.SetContent(cardDef, cardInst, null, null, null, true, ()=> PopupArenaLadder.instance.hasFocus );
				// The mana cost and progress docks are hidden and center-on-click is turned off,
				// leaving the portrait as a button that opens the details popup.
				cmp.ManaCostDock_Transform.SetActive( false);
				cmp.UnitProgressDock_Transform.SetActive( false );
				foundTroopCmps.Add(cmp);
				cmp.TeamFighterSprite_TinyButton.EnableButton(true);
                cmp.TeamFighterSprite_TinyCenterOnClick.enabled = false;
                
                cmp.TeamFighterSprite_TinyButton.clickCallback = ()=> {
                    TinyUI.Show<PopupUnitDetails>(false, true,
                                                  new PopupUnitDetailsRequest {
                                                      card = cardInst,
                                                      cardDef = cardDef,
                                                      hideUpgradeButton = true,
                                                  });};

                // The collider and button component are switched on so the click callback above
                // can fire.
                cmp.TeamFighterSprite_BoxCollider2D.enabled = true;
                cmp.TeamFighterSprite_TinyButton.enabled = true;
		   }
		 
			// Laid out once, after every portrait has been parented to the grid.
			TroopUnlockedGrid_UIGrid.Reposition();

			// Runs after def and locked are assigned above, because it reads both.
			SetImageAndTitle();
			messageLabel_UILabel.text = TinyLoc.GetText("ui_cards_unlocked_at_arena");
		}

		/// <summary>
		/// Tints image, title and tier text by locked. The white backings appear only when
		/// def.tierNumber equals the player's ArenaTier and the entry is unlocked. For example,
		/// with ArenaTier 3, an unlocked tier-3 entry shows them and a locked one hides them.
		/// </summary>
		void SetImageAndTitle()
		{
			int currentTierNum = PlayerManager.ArenaTier;
			bool isCurrentTier = currentTierNum == def.tierNumber;

			imageWhiteBacking_Transform.SetActive( isCurrentTier && !locked );
			titleWhiteBacking_Transform.SetActive( isCurrentTier && !locked );

			var color = locked ? Colors.DISABLED_COLOR : Color.white;
						
			imageArena_UISprite.spriteName = def.LargeImage;
			titleLabel_UILabel.text = def.Name;
			arenaTierLabel_UILabel.text = def.TierName;
			// Negative limits are clamped, so a limit of -1 is shown as 0.
			trophyLabel_UILabel.text = Mathf.Max(0, def.trophyUpperLimit).ToCommaString();

			LockIcon_Transform.SetActive(locked);
			imageArena_UISprite.color = color;
			imageWhiteBacking_UISprite.color = color;
			titleLabel_UILabel.color = color;
			arenaTierLabel_UILabel.color = color;
			titleWhiteBacking_UISprite.color = color;
		}

		/// <summary>
		/// Runs the base teardown, then despawns under CMP_NAME, the same name Spawn uses.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn( this, CMP_NAME );
		}		

		/// <summary>
		/// Clears locked and redraws, then flashes the name widgets and pops the title and image.
		/// After half a second it flashes and pops the princess, then schedules each troop
		/// portrait's reveal.
		/// </summary>
		public IEnumerator ShowUnlockCR()
		{
			locked = false;
			SetImageAndTitle();

			nameEffects.RunFuncOnAll( cmp =>
			{
				cmp.Highlight( GameDefinition.buttonClickHighlight );
			});

			// Not yielded, unlike the image pop below, so the coroutine moves straight on to the
			// sound and the image pop.
			TinyCR.Pop(TitleContainer_Transform, 0.2f, 0.2f);

			Game.PlaySound(eSoundFXType.ArenaUnlockSound);
			yield return TinyCR.Pop(ImageContainer_Transform, 0.2f, 0.2f);
			yield return new WaitForSeconds(0.5f);

			princessEffects.RunFuncOnAll( cmp =>
			{
				cmp.Highlight( GameDefinition.buttonClickHighlight );
			});
			yield return TinyCR.Pop(PrincessBorderBacking_Transform, 0.2f, 0.2f);
			

			// Each portrait turns white at once, and its effect and fade are scheduled 0.15 s
			// apart; the third (i = 2) starts at 0.3 s. cmp is declared in the loop body, so each
			// delayed call gets its own portrait.
			for (int i = 0; i < foundTroopCmps.Count; i++)
			{
				var cmp =	foundTroopCmps[i];
				cmp.TeamFighterSprite_UISprite.color = Color.white;
				MonoBehaviorUtility.DelayedFunction( () =>
				{
					cmp.RunEffect();
					cmp.FadeToCurrentColor( 1 );
				}, 0.15f * i );
				
			}
			// The coroutine ends after one more frame without waiting for the delayed reveals.
			yield return null;
		}



		/// <summary>
		/// Built once in Spawn and highlighted by ShowUnlockCR: the three princess frame widgets,
		/// then every active widget under the image container.
		/// </summary>
		public TinySprite[] princessEffects;
		public TinySprite[] nameEffects;
		/// <summary>
		/// Portraits spawned by the latest SetContent, kept so the next call can clean them up and
		/// ShowUnlockCR can reveal them.
		/// </summary>
		public List<CmpUnitRosterPortrait> foundTroopCmps = new List<CmpUnitRosterPortrait>();
		/// <summary>
		/// Set by SetContent and read by SetImageAndTitle; ShowUnlockCR also clears locked.
		/// </summary>
		public ArenaDefinition def;
		public bool locked;
	}
}
