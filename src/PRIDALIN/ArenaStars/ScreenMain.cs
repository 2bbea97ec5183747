/*
 * Drives the main lobby screen, which has three parts: a bar of five navigation buttons, a
 * horizontally swiped grid of three inner screens, and a 3D management arena with pooled princess
 * and fighter props behind the UI. Awake fills the component fields from a name lookup, spawns the
 * arena and props, and wires the buttons. SetContent must run before Init, because Init reads the
 * starting screen from the stored content. Whether the grid is swiped or CenterTo is called, the
 * centering component reports the result through OnCenter and IsCenteredTab. Those update
 * selected, selectedInnerScreen and the button highlights. Layout sizes, bounds, props and the
 * arena are static, so static helpers and other screens share them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Handles all main screen behaviors, navigation flow and "inner screens", etc.
	/// </summary>
	public partial class ScreenMain : UIBase
	{
		/// <summary>
		/// Set in Awake; static helpers such as ShowNavButtons and ShowMainHudElements reach the
		/// screen's instance members through it.
		/// </summary>
		public static ScreenMain instance;

		public static bool showStoreOnTransIn = false;

		public MainNavigationButton[] navigationButtons;

		/// <summary>
		/// Distance range and scale range for unit UI; the four values pair a minimum distance with
		/// a minimum scale and a maximum distance with a maximum scale.
		/// </summary>
		public float unitUIScaleMinDist = 12.0f;
		public float unitUIScaleMaxDist = 19.0f;
		public float unitUIScaleMin = 0.5f;
		public float unitUIScaleMax = 1.0f;

		/// <summary>
		/// Used as the centering spring strength from the first Init's setup until
		/// originalSpringStrength is restored later in the same Init.
		/// </summary>
		public const float INSTANT_SPRING_STRENGTH = 100000000.0f; // Don't mess with this unless you know what you're doing!
		/// <summary>
		/// Holds the centering component's spring strength as read during the first Init, before it
		/// is replaced by INSTANT_SPRING_STRENGTH; every Init writes it back before centering.
		/// </summary>
		public float originalSpringStrength; // Don't mess with this unless you know what you're doing!

		public const float TIME_SANITY_CHECK = 300.0f;

		/// <summary>
		/// The current tab. Its integer value indexes innerScreens in CenterTo, OnCenter and
		/// IsCenteredTab, so it must name one of the three screens built in Init before those run.
		/// </summary>
		public eMainSelectionType selected = eMainSelectionType.None;

		/// <summary>
		/// Loaded inner screen prefabs keyed by selection type, filled once in the first Init.
		/// </summary>
		private Dictionary<eMainSelectionType, UIInnerScreen> innerScreenPrefabs;
		/// <summary>
		/// Static so the three instantiated inner screens are shared; entry i is the screen built
		/// for (eMainSelectionType)i in Init.
		/// </summary>
		static List<UIInnerScreen> innerScreens = null;
		/// <summary>
		/// Only this screen gets Tick calls from this class's Tick; the others only get
		/// SetVisibility.
		/// </summary>
		public static UIInnerScreen selectedInnerScreen = null; // The currently selected (i.e. centered) innerscreen in the main screen scrolling grid...

		/// <summary>
		/// Unity does not serialize this flag, so it is not stored with the scene or prefab; the
		/// first Init builds the inner screens and subscribes to centering events, then sets it so
		/// later Inits only re-initialise.
		/// </summary>
		[NonSerialized]
		public bool initialized;

		/// <summary>
		/// Local size of one inner screen cell including side padding, computed in
		/// SetScreenSettings and used for cell width, panel rect, collider width and container
		/// widgets.
		/// </summary>
		public static Vector2 finalLocalInnerScreenSize;

		/// <summary>
		/// World-space conversions of the padded and unpadded local sizes, made in
		/// SetScreenSettings by treating each size as a local point.
		/// </summary>
		public static Vector2 finalWorldInnerScreenSize;
		public static Vector2 finalWorldInnerScreenSizeNoPad;

		// NOTE: All this `NoPad` silliness is needed because we pad the inner screens
		//  on the side with additional space, presumably for potential scrolling
		//  inside inner screens.  BUT, any calculations using these sizes need to
		//  consider the "No Pad" (i.e. `NoPad`) variations...
		public static float HeightNoPad;
		/// <summary>
		/// X components of the unpadded and padded world sizes, taken from the two vectors above.
		/// </summary>
		public static float WidthNoPad;
		public static float Width;

		/// <summary>
		/// Padded and unpadded world boxes centred on the UI camera position; IsVisible tests
		/// against the padded one.
		/// </summary>
		public static Bounds bounds;
		public static Bounds boundsNoPad;

		/// <summary>
		/// Fighter props shared across instances; Awake tops the list up to six entries, so a later
		/// Awake finds it full and spawns no more.
		/// </summary>
		public static List<SceneProp> currentDisplayUnits = new List<SceneProp>();
		/// <summary>
		/// Number of princess props spawned in Awake and the capacity first given to
		/// princessDisplays.
		/// </summary>
		public const int TOTAL_PRINCESS_DISPLAY_UNITS = 10;

		/// <summary>
		/// Stack of princess props; SetCurrentPrincessStack re-initialises it with a different
		/// visible count over the same prop list.
		/// </summary>
		public static TinyClassStack<SceneProp> princessDisplays = new TinyClassStack<SceneProp>();
		/// <summary>
		/// The ten pooled princess props created in Awake, owned here and handed to
		/// princessDisplays on every Init of the stack.
		/// </summary>
		public static List<SceneProp> princessSceneProps = new List<SceneProp>();
		/// <summary>
		/// Maps the cycle grid's selection to a visible princess prop. A negative index is made
		/// positive before wrapping: with selectedIndex -7 and 5 divisions the index is 7 % 5 = 2.
		/// </summary>
		public static SceneProp currentPrincessDisplayUnit{ get{ return princessDisplays.GetVisibleAtIndex(Mathf.Abs(cycleGrid.selectedIndex) % cycleGrid.divisions); }  }

		public static bool inSideScreenTransition = false;

		public GameObject arenaPrefab;
		public GameObject displayUnitPrefab;

		/// <summary>
		/// Pooled arena object; UpdateManagementArena despawns it and sets it null before
		/// CreateManagementArena spawns a new one.
		/// </summary>
		public static GameObject currentDisplayArena;
		/// <summary>
		/// Camera component found inside the arena object. It is replaced each time the arena is
		/// created, so every fighter billboard must be re-pointed at its cam.
		/// </summary>
		public static CamBoundsFocus managementCamera;
		/// <summary>
		/// Cycle grid found inside the arena object; currentPrincessDisplayUnit reads its
		/// selectedIndex and divisions.
		/// </summary>
		public static TinyCmpCycleGrid cycleGrid;

		/// <summary>
		/// True while the inner screen scroll view is dragged or its spring panel is enabled; Tick
		/// recomputes it every frame.
		/// </summary>
		public bool scrollViewIsMoving;
		/// <summary>
		/// Seconds the scroll view has been moving without a break. Tick adds dt each moving frame
		/// and resets to zero on the first still frame, so four 0.1 s moving frames give 0.4.
		/// </summary>
		public float scrollViewMovingTimer;
		/// <summary>
		/// A threshold in seconds to compare against scrollViewMovingTimer.
		/// </summary>
		public const float SCROLL_VIEW_FULLY_MOVING_TIME = 0.5f;

		// Holding off converting these into auto-properties for right now, due to the potential need for them to be settable in our current editors.
		public Vector3 princessDisplayPosition;
		/// <summary>
		/// Offset and padding for the display unit bounds that OnDrawGizmos draws as
		/// displayUnitsBounds.
		/// </summary>
		public Vector3 displayUnitsBoundsOffset;
		public Vector2 displayUnitsBoundsPadding;
		public static Bounds displayUnitsBounds;
		public Vector3 princessBoundsSize;
		public Vector3 princessBoundsOffset;
		public float princessUpgradeYOffset;
		/// <summary>
		/// Inspector size and centre copied into the static totalDisplayBounds by OnDrawGizmos;
		/// Init centres the management camera on that static box.
		/// </summary>
		public Vector3 totalDisplayBoundsSize;
		public Vector3 totalDisplayBoundsCenter;
		public static Bounds princessBounds;
		public static Bounds totalDisplayBounds;
		public Vector3 displayCamStartPosition;
		public Vector2 lightSelectionOffset;

		// Diorama (3D background) management...
		public bool showingDiorama;

		// Navigation button management...
		public bool showingNavButtons = false;
		/// <summary>
		/// True while a show or hide coroutine for the nav buttons runs. It blocks
		/// NOT_IN_TRANSITION and lets ToggleNavigationButtons stop the running coroutine before
		/// starting another.
		/// </summary>
		public bool inNavButtonTransition = false;
		/// <summary>
		/// Handle of the running nav button coroutine, kept so ToggleNavigationButtons can stop it;
		/// each coroutine clears it when it finishes.
		/// </summary>
		public Coroutine navButtonCR;
		/// <summary>
		/// Content given to SetContent, cast with as, so it is null for any other type; Init reads
		/// its startingScreen.
		/// </summary>
		ScreenMainContent _content;

		/// <summary>
		/// Set when the Store tab is selected; RefreshNotifFlags hides the daily deal badge while
		/// it is true.
		/// </summary>
		bool _clickedShop = false;

		/// <summary>
		/// Holder objects for the inner screens, in the same order as innerScreens;
		/// UpdateStoreSection uses entry 2.
		/// </summary>
		private List<Transform> innerScreenContainers = new List<Transform>();


		/// <summary>
		/// Raised after each finished centering, once the selected inner screen has been told
		/// through OnCentered.
		/// </summary>
		public event Action onCenterFinished;


		//--------------------------------------------------------------------------------
		public void Awake()
		{
			// Builds a name-to-component dictionary for this object, then assigns each component
			// field by its string name. Everything below and every later method relies on these
			// fields being filled here.
			Dictionary<string, Component> components;
			InstaFinderUtils.Dic(gameObject, out components);
			InstaFinderUtils.Set<BoxCollider2D>(ref eventsButton_BoxCollider2D, "eventsButton_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref teamButton_BoxCollider2D, "teamButton_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref homeButton_BoxCollider2D, "homeButton_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref storeButton_BoxCollider2D, "storeButton_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref guildButton_BoxCollider2D, "guildButton_BoxCollider2D", components);
			InstaFinderUtils.Set<BoxCollider2D>(ref InnerScreenGrid_BoxCollider2D, "InnerScreenGrid_BoxCollider2D", components);
			InstaFinderUtils.Set<ScreenMain>(ref ScreenMain_ScreenMain, "ScreenMain_ScreenMain", components);
			InstaFinderUtils.Set<TinyButton>(ref eventsButton_TinyButton, "eventsButton_TinyButton", components);
			InstaFinderUtils.Set<TinyButton>(ref teamButton_TinyButton, "teamButton_TinyButton", components);
			InstaFinderUtils.Set<TinyButton>(ref homeButton_TinyButton, "homeButton_TinyButton", components);
			InstaFinderUtils.Set<TinyButton>(ref storeButton_TinyButton, "storeButton_TinyButton", components);
			InstaFinderUtils.Set<TinyButton>(ref guildButton_TinyButton, "guildButton_TinyButton", components);
			InstaFinderUtils.Set<TinyLabel>(ref activeScreenLabel_TinyLabel, "activeScreenLabel_TinyLabel", components);
			InstaFinderUtils.Set<TinyLabel>(ref DailyDealLabel_TinyLabel, "DailyDealLabel_TinyLabel", components);
			InstaFinderUtils.Set<Transform>(ref ScreenMain_Transform, "ScreenMain_Transform", components);
			InstaFinderUtils.Set<Transform>(ref BottomRight_Transform, "BottomRight_Transform", components);
			InstaFinderUtils.Set<Transform>(ref BottomLeft_Transform, "BottomLeft_Transform", components);
			InstaFinderUtils.Set<Transform>(ref BottomCenter_Transform, "BottomCenter_Transform", components);
			InstaFinderUtils.Set<Transform>(ref BottomBarBg_Transform, "BottomBarBg_Transform", components);
			InstaFinderUtils.Set<Transform>(ref NavigationBar_Transform, "NavigationBar_Transform", components);
			InstaFinderUtils.Set<Transform>(ref activeScreenSelect_Transform, "activeScreenSelect_Transform", components);
			InstaFinderUtils.Set<Transform>(ref activeScreenLabel_Transform, "activeScreenLabel_Transform", components);
			InstaFinderUtils.Set<Transform>(ref activeScreenLeftSprite_Transform, "activeScreenLeftSprite_Transform", components);
			InstaFinderUtils.Set<Transform>(ref activeScreenRightSprite_Transform, "activeScreenRightSprite_Transform", components);
			InstaFinderUtils.Set<Transform>(ref navButtons_Transform, "navButtons_Transform", components);
			InstaFinderUtils.Set<Transform>(ref eventsButton_Transform, "eventsButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref eventsButtonNotif_Transform, "eventsButtonNotif_Transform", components);
			InstaFinderUtils.Set<Transform>(ref teamButton_Transform, "teamButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref teamButtonNotif_Transform, "teamButtonNotif_Transform", components);
			InstaFinderUtils.Set<Transform>(ref homeButton_Transform, "homeButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref homeButtonNotif_Transform, "homeButtonNotif_Transform", components);
			InstaFinderUtils.Set<Transform>(ref storeButton_Transform, "storeButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref DailyDealNotif_Transform, "DailyDealNotif_Transform", components);
			InstaFinderUtils.Set<Transform>(ref Shadow_Transform, "Shadow_Transform", components);
			InstaFinderUtils.Set<Transform>(ref TailShadow_Transform, "TailShadow_Transform", components);
			InstaFinderUtils.Set<Transform>(ref Tail_Transform, "Tail_Transform", components);
			InstaFinderUtils.Set<Transform>(ref DailyDealLabel_Transform, "DailyDealLabel_Transform", components);
			InstaFinderUtils.Set<Transform>(ref storeButtonNotif_Transform, "storeButtonNotif_Transform", components);
			InstaFinderUtils.Set<Transform>(ref guildButton_Transform, "guildButton_Transform", components);
			InstaFinderUtils.Set<Transform>(ref guildButtonNotif_Transform, "guildButtonNotif_Transform", components);
			InstaFinderUtils.Set<Transform>(ref TopRight_Transform, "TopRight_Transform", components);
			InstaFinderUtils.Set<Transform>(ref TopLeft_Transform, "TopLeft_Transform", components);
			InstaFinderUtils.Set<Transform>(ref TopCenter_Transform, "TopCenter_Transform", components);
			InstaFinderUtils.Set<Transform>(ref TopBarBg_Transform, "TopBarBg_Transform", components);
			InstaFinderUtils.Set<Transform>(ref MidLeft_Transform, "MidLeft_Transform", components);
			InstaFinderUtils.Set<Transform>(ref MidRight_Transform, "MidRight_Transform", components);
			InstaFinderUtils.Set<Transform>(ref Center_Transform, "Center_Transform", components);
			InstaFinderUtils.Set<Transform>(ref InnerScreens_Transform, "InnerScreens_Transform", components);
			InstaFinderUtils.Set<Transform>(ref InnerScreenGrid_Transform, "InnerScreenGrid_Transform", components);
			InstaFinderUtils.Set<UICenterOnChild>(ref InnerScreenGrid_UICenterOnChild, "InnerScreenGrid_UICenterOnChild", components);
			InstaFinderUtils.Set<UIDragScrollView>(ref eventsButton_UIDragScrollView, "eventsButton_UIDragScrollView", components);
			InstaFinderUtils.Set<UIDragScrollView>(ref teamButton_UIDragScrollView, "teamButton_UIDragScrollView", components);
			InstaFinderUtils.Set<UIDragScrollView>(ref homeButton_UIDragScrollView, "homeButton_UIDragScrollView", components);
			InstaFinderUtils.Set<UIDragScrollView>(ref storeButton_UIDragScrollView, "storeButton_UIDragScrollView", components);
			InstaFinderUtils.Set<UIDragScrollView>(ref guildButton_UIDragScrollView, "guildButton_UIDragScrollView", components);
			InstaFinderUtils.Set<UIDragScrollView>(ref InnerScreenGrid_UIDragScrollView, "InnerScreenGrid_UIDragScrollView", components);
			InstaFinderUtils.Set<UIGrid>(ref navButtons_UIGrid, "navButtons_UIGrid", components);
			InstaFinderUtils.Set<UIGrid>(ref InnerScreenGrid_UIGrid, "InnerScreenGrid_UIGrid", components);
			InstaFinderUtils.Set<UILabel>(ref activeScreenLabel_UILabel, "activeScreenLabel_UILabel", components);
			InstaFinderUtils.Set<UILabel>(ref DailyDealLabel_UILabel, "DailyDealLabel_UILabel", components);
			InstaFinderUtils.Set<UILiveEffect>(ref eventsButton_UILiveEffect, "eventsButton_UILiveEffect", components);
			InstaFinderUtils.Set<UILiveEffect>(ref teamButton_UILiveEffect, "teamButton_UILiveEffect", components);
			InstaFinderUtils.Set<UILiveEffect>(ref homeButton_UILiveEffect, "homeButton_UILiveEffect", components);
			InstaFinderUtils.Set<UILiveEffect>(ref storeButton_UILiveEffect, "storeButton_UILiveEffect", components);
			InstaFinderUtils.Set<UILiveEffect>(ref guildButton_UILiveEffect, "guildButton_UILiveEffect", components);
			InstaFinderUtils.Set<UIPanel>(ref ScreenMain_UIPanel, "ScreenMain_UIPanel", components);
			InstaFinderUtils.Set<UIPanel>(ref InnerScreens_UIPanel, "InnerScreens_UIPanel", components);
			InstaFinderUtils.Set<UIScrollView>(ref InnerScreens_UIScrollView, "InnerScreens_UIScrollView", components);
			InstaFinderUtils.Set<UISprite>(ref BottomBarBg_UISprite, "BottomBarBg_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref activeScreenLeftSprite_UISprite, "activeScreenLeftSprite_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref activeScreenRightSprite_UISprite, "activeScreenRightSprite_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref eventsButton_UISprite, "eventsButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref eventsButtonNotif_UISprite, "eventsButtonNotif_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref teamButton_UISprite, "teamButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref teamButtonNotif_UISprite, "teamButtonNotif_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref homeButton_UISprite, "homeButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref homeButtonNotif_UISprite, "homeButtonNotif_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref storeButton_UISprite, "storeButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref DailyDealNotif_UISprite, "DailyDealNotif_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref Shadow_UISprite, "Shadow_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref TailShadow_UISprite, "TailShadow_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref Tail_UISprite, "Tail_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref storeButtonNotif_UISprite, "storeButtonNotif_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref guildButton_UISprite, "guildButton_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref guildButtonNotif_UISprite, "guildButtonNotif_UISprite", components);
			InstaFinderUtils.Set<UISprite>(ref TopBarBg_UISprite, "TopBarBg_UISprite", components);
			InstaFinderUtils.Set<UIWidget>(ref BottomRight_UIWidget, "BottomRight_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref BottomLeft_UIWidget, "BottomLeft_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref BottomCenter_UIWidget, "BottomCenter_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref NavigationBar_UIWidget, "NavigationBar_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref activeScreenSelect_UIWidget, "activeScreenSelect_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref TopRight_UIWidget, "TopRight_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref TopLeft_UIWidget, "TopLeft_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref TopCenter_UIWidget, "TopCenter_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref MidLeft_UIWidget, "MidLeft_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref MidRight_UIWidget, "MidRight_UIWidget", components);
			InstaFinderUtils.Set<UIWidget>(ref Center_UIWidget, "Center_UIWidget", components);

			// Publishes this screen for static access before anything below needs instance.
			instance = this;
			showingDiorama = true;

			// Initialize the bottom navigation buttons...
			navigationButtons = new MainNavigationButton[] {
				new MainNavigationButton(eventsButton_TinyButton, eventsButton_UILiveEffect, eMainSelectionType.None, OnNavigationSelection),
				new MainNavigationButton(teamButton_TinyButton, teamButton_UILiveEffect, eMainSelectionType.Team, OnNavigationSelection),
				new MainNavigationButton(homeButton_TinyButton, homeButton_UILiveEffect, eMainSelectionType.Home, OnNavigationSelection),
				new MainNavigationButton(guildButton_TinyButton, guildButton_UILiveEffect, eMainSelectionType.None, OnNavigationSelection),
				new MainNavigationButton(storeButton_TinyButton, storeButton_UILiveEffect, eMainSelectionType.Store, OnNavigationSelection)
			};

			// Colours the store button for the current training arena state as soon as the buttons
			// exist.
			RefreshStoreButton();

			eventsButton_TinyButton.clickCallback = ComingSoonPopup;
			guildButton_TinyButton.clickCallback = ComingSoonPopup;

			arenaPrefab = TinyRes.LoadRes<GameObject>("ManagementArena");
			// Must run before the fighter loop below, because it assigns managementCamera, whose
			// cam each fighter billboard is pointed at.
			CreateManagementArena();

			displayUnitPrefab = TinyRes.LoadRes<GameObject>("SceneProp");
			// Spawns the princess props inactive and names them by index; princessDisplays decides
			// which of them are visible.
			for(int i = 0;i < TOTAL_PRINCESS_DISPLAY_UNITS;i++)
			{
				SceneProp sceneProp = TinyObjectPooling.Spawn(displayUnitPrefab, "PrincessProp", Vector3.zero, default(Quaternion), null).GetComponent<SceneProp>();
				sceneProp.transform.name = "PrincessDisplay_" + i;
				sceneProp.gameObject.SetActive(false);
				princessSceneProps.Add(sceneProp);
			}

			princessDisplays.Init(princessSceneProps, TOTAL_PRINCESS_DISPLAY_UNITS);

			int j = 0;

			// Tops the shared static fighter list up to six props, numbering each new one with j
			// and giving it a selection light and a billboard facing the management camera.
			while(currentDisplayUnits.Count < 6)
			{
				SceneProp sceneProp2 = TinyObjectPooling.Spawn(displayUnitPrefab, "FighterProp", Vector3.zero, default(Quaternion), null).GetComponent<SceneProp>();
				sceneProp2.index = j;
				sceneProp2.AddSelectionLight();
				currentDisplayUnits.Add(sceneProp2);
				sceneProp2.SpineRenderer_SpineBillboard.focus = managementCamera.cam;
				j++;
			}
		}
		//--------------------------------------------------------------------------------
		public static void SetCurrentPrincessStack(int totalSkinCount = 5)
		{
			// Re-initialises the princess stack over the same ten pooled props with a new visible
			// count; the default of 5 is used when no count is passed.
			princessDisplays.Init(princessSceneProps, totalSkinCount);
		}

		//--------------------------------------------------------------------------------
		public void RefreshStoreButton()
		{
			// Greys the store button while the player is in the training arena and restores the
			// normal colour otherwise.
			storeButton_UISprite.color = PlayerManager.InTrainingArena ? Colors.DISABLED_COLOR : Colors.NORMAL_COLOR;
		}

		//--------------------------------------------------------------------------------
		public override void OnGainFocus()
		{
			base.OnGainFocus();

			// Only the topmost UI changes scrolling, so focus gained while another screen sits on
			// top leaves the scroll view as it was.
			if (TinyUI.IsTopUI<ScreenMain>())
				EnableScrolling(ArenaStars.GameDefinition.useInnerScreenScrolling);
		}

		//--------------------------------------------------------------------------------
		public void EnableScrolling(bool enable)
		{
			// Enabling or disabling the scroll view component turns swiping between inner screens
			// on or off.
			InnerScreens_UIScrollView.enabled = enable;
		}

		//--------------------------------------------------------------------------------
		public void ComingSoonPopup()
		{
			// Does nothing during a scripted tutorial battle; otherwise plays the locked sound and
			// shows a localized one-button dialogue.
			if (TutorialManager.InScriptedBattle)
				return;

			Game.PlaySound(eSoundFXType.UIUnitLocked);
			TinyUI.Show<PopupDialogue>(false, true, new PopupDialogueContent()
			{
				title = TinyLoc.GetText("ui_coming_soon_title"),
				message = TinyLoc.GetText("ui_coming_soon_body"),
				buttonText = TinyLoc.GetText("ui_common_ok")
			});
		}

		//--------------------------------------------------------------------------------
		void CreateManagementArena()
		{
			// Spawns the pooled arena object, finds its container, cycle grid and camera by child
			// name, and hides the old arena child. It then instantiates the arena for the player's
			// current tier under the container, hides its FG child when present, and applies that
			// arena definition's render settings.
			currentDisplayArena = TinyObjectPooling.Spawn(arenaPrefab, "arena", Vector3.zero, default(Quaternion), null);

			GameObject arenaContainer = currentDisplayArena.GetChild("ArenaContainer");

			cycleGrid = currentDisplayArena.GetChild("CycleGrid").GetComponent<TinyCmpCycleGrid>();

			GameObject oldArena = currentDisplayArena.GetChild("OldManagementArena");

			oldArena.SetActive(false);

			managementCamera = currentDisplayArena.GetChild("ManagementArenaCamera").GetComponent<CamBoundsFocus>();


			bool isDefault = false;

			// isDefault is filled by the lookup but not read here.
			ArenaDefinition arenaDef = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier, out isDefault);

			// The arena is parented under ArenaContainer inside the pooled arena object, which
			// UpdateManagementArena returns to its pool after destroying this arena.
			Arena arena = UnityEngine.Object.Instantiate(ArenaStars.instance.arenaPrefab, Vector3.zero, Quaternion.identity, arenaContainer.transform);

			arena.SetContent(arenaDef);

			GameObject childFG = arena.gameObject.GetChild("FG", true);

			if(childFG != null)
			{
				childFG.SetActive(false);
			}

			arenaDef.ApplyRenderSettings(arena);
		}

		//--------------------------------------------------------------------------------
		public static void UpdateManagementArena()
		{
			// Rebuilds the management arena for the current tier. After a new arena exists, every
			// fighter billboard is re-pointed at the new camera; without that they would keep
			// following the despawned arena's camera.
			if(currentDisplayArena != null)
			{
				// The arena built for the old tier is destroyed and the pooled arena object is
				// returned to its pool; CreateManagementArena respawns it for the current ArenaTier.
				Destroy(currentDisplayArena.GetChild("ArenaContainer").GetComponentInChildren<Arena>(true).gameObject);
				TinyObjectPooling.Despawn(currentDisplayArena, "arena");
				currentDisplayArena = null;
			}

			// With no screen instance yet, the old arena is only removed; Awake creates the next
			// one.
			if(instance != null)
			{
				instance.CreateManagementArena();

				for(int i = 0; i < currentDisplayUnits.Count; i++)
				{
					currentDisplayUnits[i].SpineRenderer_SpineBillboard.focus = managementCamera.cam;
				}
			}
		}

		//--------------------------------------------------------------------------------
		public static void ShowManagementArenaAndUnits(bool show)
		{
			// Toggles the arena object when one exists, then the props, which are toggled either
			// way.
			if(currentDisplayArena != null)
			{
				currentDisplayArena.gameObject.SetActive(show);
			}

			SetScenePropsStatus(show);
		}

		//--------------------------------------------------------------------------------
		public static void SetScenePropsStatus(bool enabled)
		{
			// Shows or hides the visible princess props and all fighter props together.
			ShowPrincessSkins(enabled);
			ShowFighters(enabled);
		}

		//--------------------------------------------------------------------------------
		public static void ShowPrincessSkins(bool show)
		{
			// Only props the stack currently marks visible are toggled; the hidden princess props
			// are left alone.
			princessDisplays.RunFuncOnVisible((prop, index) => { prop.Show(show); });
		}

		//--------------------------------------------------------------------------------
		public static void ShowFighters(bool show)
		{
			currentDisplayUnits.RunFuncOnAll(x => { x.Show(show); });
		}

		//--------------------------------------------------------------------------------
		public static bool IsVisible(Bounds other)
		{
			// True when the given box overlaps the padded inner screen bounds computed in
			// SetScreenSettings.
			return bounds.Intersects(other);
		}

		//--------------------------------------------------------------------------------
		public MainNavigationButton GetNavButton(eMainSelectionType type)
		{
			// Linear search that returns the first button of the given type, or null. Events and
			// guild both use None, so None returns the events button.
			MainNavigationButton selectedNavButton = null;

			for(int i = 0; i < navigationButtons.Length; i++)
			{
				MainNavigationButton checkNavButton = navigationButtons[i];

				if(checkNavButton.type == type)
				{
					selectedNavButton = checkNavButton;

					break;
				}
			}

			return selectedNavButton;
		}

		//--------------------------------------------------------------------------------
		public void Deselect(MainNavigationButton navButton)
		{
			// Method-group wrappers so RunFuncOnAll can deselect or hide every button.
			navButton.Select(false);
		}

		//--------------------------------------------------------------------------------
		public void Hide(MainNavigationButton navButton)
		{
			navButton.Hide();
		}

		//--------------------------------------------------------------------------------
		public void OnNavigationSelection(eMainSelectionType type)
		{
			// Ignored outside the main screen state and during a scripted battle, so selected and
			// the button highlights stay unchanged in those cases.
			if(ArenaStars.State != ApplicationState.MainScreen)
				return;

			if(TutorialManager.InScriptedBattle)
				return;

			// Select the selected and de-select the others
			for(int i = 0; i < navigationButtons.Length; i++)
			{
				// Exactly the buttons whose type equals the request are highlighted; for None this
				// highlights both the events and guild buttons.
				MainNavigationButton navButton = navigationButtons[i];
				navButton.Select(type == navButton.type);
			}

			// Show the selection tab and set text...
			activeScreenSelect_UIWidget.alpha = 1.0f;
			// Stored as a delegate capturing type, so the label can produce fresh text when the
			// language changes.
			activeScreenLabel_UILabel.localizer = () =>
			{
				return type.Localized();
			};
			activeScreenSelect_Transform.Pop();
			// Tab taps are tracked only when moving from a real tab to a different one. The first
			// selection from None and re-selecting the same tab send nothing.
			if(selected != eMainSelectionType.None && selected != type)
			{
				// Maps each tab to a tracking id: Home 0, Team 1, Store 2. Any other type keeps -1
				// and is skipped.
				int trackID = -1;

				switch(type)
				{
					case eMainSelectionType.Team: trackID = 1; break;
					case eMainSelectionType.Home: trackID = 0; break;
					case eMainSelectionType.Store: trackID = 2; break;
				}

				if(trackID >= 0 && ArenaStars.GameDefinition.trackMenuTabTaps)
					TinyApiServer.SendRequest("player/trackTabClick", new TrackTabClickRequest(trackID));
			}

			// Stored only after the tracking check above, which compares against the previous
			// value.
			selected = type;


			if(selected == eMainSelectionType.Store)
			{
				_clickedShop = true;
			}


			// Badges depend on selected and _clickedShop, so they are refreshed after both change.
			RefreshNotifFlags();
		}

		//--------------------------------------------------------------------------------
		public override void Init()
		{
			base.Init();

			// Clears any damage overlay and switches rendering to the management camera each time
			// the screen is initialised.
			ScreenOverlay.SetDamageOverlayAmount(0);

			ArenaStars.instance.MakeManagementCameraMainCamera();

			if(!initialized)
			{
				// Sizes must be computed before the containers below, which take their widget
				// dimensions from finalLocalInnerScreenSize.
				SetScreenSettings();

				// Set center on child nextPageThreshold (i.e. How much swipe is needed over a screen before the centered screen rolls to the next
				// since we're using different widths (i.e. screen sizes), we need to use different thresholds (e.g. Wider screens can't
				// rely on the same amount of drag and still find the correct screen.
				InnerScreenGrid_UICenterOnChild.nextPageThreshold = TinyUI.CurrentSettings.nextPageThreshold;

				innerScreens = new List<UIInnerScreen>();
				innerScreenContainers = new List<Transform>();

				innerScreenPrefabs = new Dictionary<eMainSelectionType, UIInnerScreen>();
				// Builds the three inner screens. Each loop index is cast to the selection enum
				// and gives both the prefab name and the list slot, which is why the enum's
				// integer value can later index innerScreens.
				for(int i = 0; i < 3; i++)
				{
					eMainSelectionType type = ((eMainSelectionType)i);
					string prefabName = type.ToString();
					string path = TinyUI.InnerScreensPath + "/" + prefabName;

					UIInnerScreen innerScreenPrefab = TinyRes.LoadRes<UIInnerScreen>(path);
					// The loaded prefab's index is set too, so copies made from it start with the
					// same index.
					innerScreenPrefab.index = i;
					innerScreenPrefabs[type] = innerScreenPrefab;

					// Each screen lives inside its own sized container under the grid; OnCenter
					// unwraps these containers when one of them is reported as centred.
					Transform container = MakeInnerScreenContainer(prefabName, InnerScreenGrid_UIGrid.transform);
					innerScreenContainers.Add(container);

					// Instantiate the screen...
					UIInnerScreen innerScreen = Instantiate(innerScreenPrefab, Vector3.zero, Quaternion.identity, container) as UIInnerScreen;
					innerScreen.Init(true);
					innerScreen.transform.Reset();
					innerScreen.index = i;
					innerScreen.name = prefabName;
					innerScreen.Tick(0); // Force the inner screen to tick!!! CRITICAL!!!
					innerScreens.Add(innerScreen);
				}

				// Needs innerScreenContainers filled, since it reads entry 2.
				UpdateStoreSection();

				// Subscribed only on the first Init, so repeated Inits do not add duplicate
				// handlers.
				InnerScreenGrid_UICenterOnChild.onCenter += OnCenter;
				InnerScreenGrid_UICenterOnChild.onFinished += OnFinished; // Used for the Tutorial System to know when we are done centering
				originalSpringStrength = InnerScreenGrid_UICenterOnChild.springStrength;
				// The stronger spring replaces the normal one until originalSpringStrength is put
				// back below, before CenterTo runs.
				InnerScreenGrid_UICenterOnChild.springStrength = INSTANT_SPRING_STRENGTH;

				SetScrollViewToCurrentScreen();

				initialized = true;
			}
			else
			{
				// Later Inits reuse the existing screens and only re-initialise them with false.
				for(int i = 0; i < innerScreens.Count; i++)
				{
					innerScreens[i].Init(false);
				}

				UpdateStoreSection();
			}

			// Runs on every Init, so the camera and hidden props are reset even when the screens
			// already existed.
			managementCamera.CenterOnBounds(totalDisplayBounds);
			SetScenePropsStatus(false);

			InnerScreenGrid_UICenterOnChild.springStrength = originalSpringStrength;

			// _content must be set by SetContent before this point, or this dereference fails.
			CenterTo(_content.startingScreen);

			// InnerScreenHome.instance must exist here, which the screen creation above makes
			// possible on the first Init.
			InnerScreenHome.instance.ShowChestSlots(true);

			if(_content.startingScreen == eMainSelectionType.Home)
			{
				selected = eMainSelectionType.Home;
			}
			else
			{
				selected = _content.startingScreen;
			}

			RefreshNotifFlags();
		}

		//--------------------------------------------------------------------------------
		public void UpdateStoreSection()
		{
			// Entry 2 is the third container built in Init. In the training arena it is
			// deactivated and detached from the grid, so Reposition lays out only the remaining
			// screens; outside it, the container is put back under the grid.
			Transform containerTrans = innerScreenContainers[2];
			containerTrans.gameObject.SetActive(!PlayerManager.InTrainingArena);
			containerTrans.parent = PlayerManager.InTrainingArena ? null : InnerScreenGrid_UIGrid.transform;

			InnerScreenGrid_UIGrid.Reposition();
		}

		//--------------------------------------------------------------------------------
		public void SaveSettings()
		{
			// Saves settings locally, then queues the same save to the server.
			ArenaStars.SaveSettingsLocally();
			ArenaStars.QueueSaveSettingsToServer();
		}

		//--------------------------------------------------------------------------------
		void SetScreenSettings()
		{
			// Put our transform in the scene and line up its center with the scene's center
			TinyUISettings settings = TinyUI.CurrentSettings;
			// Temporarily puts the screen at x 0 so the local-to-world conversions below give
			// sizes about the scene centre; the original x is restored at the end.
			transform.Reset();
			float xOff = transform.position.x;
			transform.SetX(0f);

			// Find out how much wider (in local units) we need to expand due to device resolution's aspect ratio...
			Vector2 defaultCachedSize = TinyUI.cachedSize;
			// Extra width the current settings have beyond the cached default. For example, with
			// Width 1136, a cached x of 960 and a padding of 40, widthDif is 176, pad becomes 216
			// and the padded local width is 1176. When widthDif is zero or negative only the base
			// padding is added.
			float widthDif = (settings.Width - defaultCachedSize.x);
			float pad = settings.innerScreenPadding;
			if(widthDif > 0)
				pad += widthDif;

			// Let's calculate the new local area of our paddedFinal local screen...
			finalLocalInnerScreenSize = defaultCachedSize.AddX(pad);

			// Transfer local sizes into world sizing...
			// (...first our non-padded locals)...
			finalWorldInnerScreenSizeNoPad = transform.TransformPoint(defaultCachedSize);
			// (...then our padded locals)...
			finalWorldInnerScreenSize = transform.TransformPoint(finalLocalInnerScreenSize);

			WidthNoPad = finalWorldInnerScreenSizeNoPad.x;
			HeightNoPad = finalWorldInnerScreenSizeNoPad.y;
			Width = finalWorldInnerScreenSize.x;

			// Both boxes share the UI camera's position as centre and differ only in width,
			// through the padding.
			bounds = new Bounds(TinyUI.uiCamera.transform.position, finalWorldInnerScreenSize);
			boundsNoPad = new Bounds(TinyUI.uiCamera.transform.position, finalWorldInnerScreenSizeNoPad);

			// Finally, put our initial transform back into its original position...
			transform.SetX(xOff);
		}

		//--------------------------------------------------------------------------------
		void SetScrollViewToCurrentScreen()
		{
			// The grid is enabled only long enough for Reposition to lay out its children, then
			// disabled again so it does not keep repositioning.
			InnerScreenGrid_UIGrid.enabled = true;
			// The panel is resized to exactly one padded screen width so only one inner screen
			// shows at a time.
			InnerScreens_UIPanel.SetRect(0f, 0f, finalLocalInnerScreenSize.x, InnerScreens_UIPanel.height);

			// The drag collider is made five screen widths wide, and the same size is copied into
			// dimensions.
			InnerScreenGrid_BoxCollider2D.size = new Vector2(finalLocalInnerScreenSize.x * 5, InnerScreenGrid_BoxCollider2D.size.y);
			dimensions = InnerScreenGrid_BoxCollider2D.size;

			// One cell per padded screen width keeps each inner screen centred on its own page
			// when the grid is repositioned.
			InnerScreenGrid_UIGrid.cellWidth = finalLocalInnerScreenSize.x;
			InnerScreenGrid_UIGrid.Reposition();
			InnerScreenGrid_UIGrid.enabled = false;
		}

		//--------------------------------------------------------------------------------
		public override void LocalizationChanged(eTinyLocLanguage newLanguage)
		{
			// Forwards the language change to each inner screen after the base class handles it.
			base.LocalizationChanged(newLanguage);

			for(int i = 0; i < innerScreens.Count; i++)
			{
				innerScreens[i].OnLanguageChanged();
			}
		}

		//--------------------------------------------------------------------------------
		public override void OnScreenSizeChange()
		{
			// Sizes, panel and cell widths are recomputed for the new resolution, and the current
			// tab is re-centred because its position moved.
			base.OnScreenSizeChange();
			SetScreenSettings();
			SetScrollViewToCurrentScreen();

			CenterTo(selected);
		}

		//--------------------------------------------------------------------------------
		public Transform MakeInnerScreenContainer(string prefabName, Transform containerParent)
		{
			// Creates an empty holder named after the screen, parents and resets it, and gives it
			// a widget one padded screen in size; the dimensions are truncated to whole units.
			Transform container = new GameObject(prefabName + "Container").transform;
			container.SetParent(containerParent);
			container.Reset();
			UIWidget widget = container.gameObject.AddComponent<UIWidget>();
			widget.SetDimensions((int)finalLocalInnerScreenSize.x, (int)finalLocalInnerScreenSize.y);

			return container;
		}

		//--------------------------------------------------------------------------------
		public bool NOT_IN_TRANSITION() { return hasFocus && ArenaStars.State == ApplicationState.MainScreen && state == DisplayState.Focused && !inNavButtonTransition && !TinyUI.TransitionInProgress() && !ScreenOverlay.instance.inScreenTransition; }
		/// <summary>
		/// Requires every NOT_IN_TRANSITION condition, no tutorial chest opening or scripted
		/// battle, and no pending tier unlock display, and is true only on the frame Escape goes
		/// down.
		/// </summary>
		public bool CAN_EXIT() { return NOT_IN_TRANSITION() && !TutorialManager.InFirstChestOpen && !TutorialManager.InScriptedBattle && !PlayerManager.persistentDeviceData.showUnlockedTier && Input.GetKeyDown(KeyCode.Escape); }
		//--------------------------------------------------------------------------------
		public override void Tick(float dt)
		{
			// Escape handling comes first. On Home it asks for confirmation before quitting; on
			// Team it returns Home only when the team view is centred on nothing or on the whole
			// team; on any other tab it returns Home. When the overlay's back button is showing,
			// Escape presses that button instead.
			base.Tick(dt);

			// Check if the escape key is pressed while the back button is not showing, then go back
			if(CAN_EXIT() && !ScreenOverlay.instance.backBG_UISprite.gameObject.activeInHierarchy)
			{
				if(selected == eMainSelectionType.Home)
				{
					Action callback = () =>
					{
						Application.Quit();
					};
					string dialogText = TinyLoc.GetText("ui_quit_title");
					GAME.ShowYesNo(callback, null, dialogText, null, null, TinyLoc.GetText("ui_quit_confirm"));
				}
				else if(selected == eMainSelectionType.Team)
				{
					if(InnerScreenTeam.centeredState == TeamEditCenteredState.None || InnerScreenTeam.centeredState == TeamEditCenteredState.Entire)
					{
						CenterTo(eMainSelectionType.Home);
					}
				}
				else
				{
					CenterTo(eMainSelectionType.Home);
				}
			}
			else if(Input.GetKeyDown(KeyCode.Escape) && ScreenOverlay.instance.backBG_UISprite.gameObject.activeInHierarchy)
			{
				ScreenOverlay.instance.OnBackButtonClick();
			}


			// Only the centred inner screen ticks, while every inner screen updates its visibility
			// each frame.
			if(selectedInnerScreen != null)
			{
				selectedInnerScreen.Tick(dt);
			}

			// Set visibility based on whether or not any inner screen is in the current frame...
			for(int i = 0; i < innerScreens.Count; i++)
			{
				UIInnerScreen ins = innerScreens[i];
				ins.SetVisibility();
			}

			for(int i = 0; i < navigationButtons.Length; i++)
			{
				navigationButtons[i].Tick(dt);
			}

			// The diorama is shown on every tab except Team.
			ArenaStars.EnableDiorama(selected != eMainSelectionType.Team);

			// Team UI state follows the centred team view. While dragging, levelling up, or
			// centred on nothing, the team UI is hidden and the princess slideout shows except
			// during level up. Fighters shows the team UI only; Princess hides both; any other
			// state, such as Entire, shows both. While the versus popup is up nothing here
			// changes, and off the Team tab both are hidden.
			if(InnerScreenTeam.instance != null)
			{
				if(selected == eMainSelectionType.Team)
				{
					bool showingVersusPopup = TinyUI.IsShowingUI<PopupVersus>();

					if(!showingVersusPopup)
					{
						if(InnerScreens_UIScrollView.isDragging || ScreenLevelUp.inLevelUpSequence || InnerScreenTeam.centeredState == TeamEditCenteredState.None)
						{
							InnerScreenTeam.instance.SetTeamUIActive(false);

							// Props stay as they are during the level up sequence and are hidden
							// otherwise.
							if(!ScreenLevelUp.inLevelUpSequence)
							{
								SetScenePropsStatus(false);
							}

							InnerScreenTeam.ShowPrincessSlideout(!ScreenLevelUp.inLevelUpSequence);
						}
						else if(InnerScreenTeam.centeredState == TeamEditCenteredState.Fighters)
						{
							InnerScreenTeam.instance.SetTeamUIActive(true);
							InnerScreenTeam.ShowPrincessSlideout(false);

						}
						else if(InnerScreenTeam.centeredState == TeamEditCenteredState.Princess)
						{
							InnerScreenTeam.instance.SetTeamUIActive(false);
							InnerScreenTeam.ShowPrincessSlideout(false);
						}
						else
						{
							InnerScreenTeam.instance.SetTeamUIActive(true);
							InnerScreenTeam.ShowPrincessSlideout(true);
						}
					}
				}
				else
				{
					InnerScreenTeam.instance.SetTeamUIActive(false);
					InnerScreenTeam.ShowPrincessSlideout(false);
				}

				// Keeps each display unit's UI following its unit every frame, whichever tab is
				// selected.
				InnerScreenTeam.instance.displayUnitsUI.RunFuncOnAll(x => x.UpdateFollowPos());


				// Unless the team edit screen is open, every fighter prop is deselected each
				// frame.
				if(!TinyUI.IsShowingUI<ScreenTeamEdit>())
				{
					for(int i = 0; i < currentDisplayUnits.Count; i++)
					{
						SceneProp sceneProp = currentDisplayUnits[i];
						sceneProp.SetSelected(false);
					}
				}
			}


			// Releasing Space sets the tier unlock flag, saves it and runs the unlock sequence.
			if(Input.GetKeyUp(KeyCode.Space))
			{
				PlayerManager.persistentDeviceData.showUnlockedTier = true;
				PlayerManager.persistentDeviceData.Save();
				TryShowUnlockArena();
			}

			// The scroll view counts as moving while a finger drags it or while its spring panel
			// is still animating toward a page.
			scrollViewIsMoving = (InnerScreens_UIScrollView.isDragging || (InnerScreens_UIScrollView.SpringPanel != null && InnerScreens_UIScrollView.SpringPanel.enabled));

			// The home quest component is only asked to hide while the scroll view is still and
			// another tab is selected.
			if(!scrollViewIsMoving && selected != eMainSelectionType.Home && InnerScreenHome.instance != null)
			{
				InnerScreenHome.instance.PossiblyHideQuestComponent();
			}

			if(scrollViewIsMoving)
			{
				scrollViewMovingTimer += dt;

				// While the view moves on Home, the info box is kept snapped to its centre.
				if(instance.selected == eMainSelectionType.Home)
					InnerScreenHome.instance.cmpInfoBox.SnapScrollviewToCenter();
			}
			else
			{
				scrollViewMovingTimer = 0f;
			}
		}


		//--------------------------------------------------------------------------------
		public void RefreshNotifFlags()
		{
			// Events, home, store and guild badges are switched off first; the store badge is then
			// set again below and the team badge at the end.
			eventsButtonNotif_Transform.SetActive(false);
			homeButtonNotif_Transform.SetActive(false);
			storeButtonNotif_Transform.SetActive(false);
			guildButtonNotif_Transform.SetActive(false);

			//------------------------------------------------------------------------
			// Show new arena badge...
			int highestArenaSeen = PlayerManager.persistentDeviceData.highestArenaSeen;
			int highestArenaTier = PlayerManager.HighestArenaTier;

			bool showNewArenaBadge = false;

			// -1 marks a device that has never recorded a seen arena: the current highest tier is
			// stored and no badge shows that time. Later, a badge shows whenever the highest tier
			// passes the stored one.
			if(highestArenaSeen == -1)
			{
				PlayerManager.persistentDeviceData.highestArenaSeen = highestArenaTier;
				PlayerManager.persistentDeviceData.Save();
			}
			else if(highestArenaTier > highestArenaSeen)
			{
				showNewArenaBadge = true;
			}

			ScreenOverlay.instance.NewArenaUnlocked_Transform.SetActive(showNewArenaBadge);

			//------------------------------------------------------------------------
			// Show new icon badge...

			ScreenOverlay.instance.NewIconUnlocked_Transform.SetActive(ShouldShowNewIcon());

			//------------------------------------------------------------------------
			// Show daily item badges...

			int lastSeenDailyTimestamp = PlayerManager.persistentDeviceData.lastSeenDailyItemsUnixStamp;
			// A badge is due when the stored timestamp differs from the current data, in either
			// direction. The store's expiry and the ad's next-day time are compared separately.
			int lastSeenAdEndTimestamp = PlayerManager.persistentDeviceData.lastSeenAdEndUnixStamp;

			PlayerDailyStoreData dailyStoreData = PlayerManager.playerData.dailyStoreData;
			AdData dailyAdData = PlayerManager.playerData.currentAdData;

			bool showDailyItems = false;
			bool showNewAd = false;
			// In the training arena both daily flags stay false, so no store badges show.
			if(!PlayerManager.InTrainingArena)
			{
				if(dailyStoreData != null && lastSeenDailyTimestamp != dailyStoreData.expiresAtUnixTimestamp)
				{
					showDailyItems = true;
				}

				if(dailyAdData != null && lastSeenAdEndTimestamp != dailyAdData.nextDayDatetimeUNIX)
				{
					showNewAd = true;
				}
			}

			// The daily deal badge needs the nav buttons visible, new daily items, and the Store
			// tab not yet chosen.
			DailyDealNotif_Transform.SetActive(showingNavButtons && showDailyItems && !_clickedShop);

			// The store button badge shows for either new daily items or a new ad.
			storeButtonNotif_Transform.SetActive(showDailyItems || showNewAd);

			teamButtonNotif_Transform.SetActive(PlayerManager.persistentDeviceData.HasNewCards());
		}

		//--------------------------------------------------------------------------------
		public bool ShouldShowNewIcon()
		{
			// Collects the ids of every profile icon the player owns. If no icons were stored yet,
			// it saves that list and reports nothing new. Otherwise it returns true when any owned
			// id is missing from the stored list: stored {1, 2} with owned {1, 2, 5} gives true.
			bool showNew = false;
			List<int> icons = PlayerManager.persistentDeviceData.currentIcons;
			string lockedText = string.Empty;
			List<int> icon = TinyDefinition.GetDefs<PlayerProfileIconDef>().Where(x => x.PlayerOwns(out lockedText)).Select(x => x.id).ToList();
			if(icons.Count == 0)
			{
				PlayerManager.persistentDeviceData.currentIcons = icon;
				PlayerManager.persistentDeviceData.Save();
			}
			else
			{
				for(int i = 0; i < icon.Count; i++)
				{
					if(!icons.Contains(icon[i]))
					{
						showNew = true;
					}
				}
			}

			return showNew;
		}

		//--------------------------------------------------------------------------------
		public void TryShowUnlockArena()
		{
			// Takes focus away from this screen before starting the unlock sequence, and does
			// nothing when the flag is off.
			if(PlayerManager.persistentDeviceData.showUnlockedTier)
			{
				SetFocus(false);
				GAME.RunCR(UnlockArenaCR());
			}
		}


		//--------------------------------------------------------------------------------
		IEnumerator UnlockArenaCR()
		{
			//-----------------------------------------
			// Setup logic...
			bool oldIsDefault = false;
			// Looks up the arenas one tier below and at the player's tier; the sequence only plays
			// when the current tier's lookup did not fall back to a default.
			ArenaDefinition oldArena = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier - 1, out oldIsDefault);

			bool isDefault = false;
			ArenaDefinition currentArena = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier, out isDefault);
			const float TROPHY_COUNT_TIME = 0.6f;

			// The labels start on the previous arena's names, or the current one's when there is
			// no previous tier, so the swap to the new names later is visible.
			if(!isDefault)
			{
				// Set markers so the user sees the current trophy count already progressed before the arena animation...
				ScreenOverlay.instance.ArenaTierLabel_UILabel.text = oldArena != null ? oldArena.TierName : currentArena.TierName;
				ScreenOverlay.instance.ArenaLabel_UILabel.text = oldArena != null ? oldArena.Name : currentArena.Name;

				ScreenOverlay.instance.ArenaBarFill_UISprite.FlashAndPop(0.2f, 0.2f);
				ScreenOverlay.instance.trophyCurVal_UILabel.FlashAndPop(0.2f, 0.2f);

				// Start the animation for trophies filling the whole bar to meet the current arena trophy ceiling...
				yield return TinyCR.FloatCounter(val =>
				{
					// The bar fill is the counter's value over the current arena's upper limit,
					// clamped to 0..1, while the label shows that upper limit throughout.
					float ceiling = currentArena.trophyUpperLimit;
					float lerped = Mathf.Clamp01(val / ceiling);

					ScreenOverlay.instance.ArenaBarFill_UISprite.fillAmount = lerped;
					ScreenOverlay.instance.trophyCurVal_UILabel.text = ceiling.ToString();
				}, currentArena.trophyUpperLimit, 0, TROPHY_COUNT_TIME, TinyUI.curves.reallyFastToSlow);

				// Flash the arena title and name...
				ScreenOverlay.instance.ArenaTierLabel_UILabel.FlashAndPop(0.2f, 0.2f);
				ScreenOverlay.instance.ArenaLabel_UILabel.FlashAndPop(0.2f, 0.2f);

				// Flash the arena icon as well...
				ScreenOverlay.instance.trophyCurIcon_UISprite.FlashAndPop(0.2f, 0.2f);

				// Swap out the title and name for the NEW arena promotion...
				ScreenOverlay.instance.ArenaTierLabel_UILabel.text = currentArena.TierName;
				ScreenOverlay.instance.ArenaLabel_UILabel.text = currentArena.Name;

				// Find the "next" arena for logic's sake...
				bool nextIsDefault = false;
				// The next tier up is looked up only to size the second fill below.
				ArenaDefinition nextArena = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier + 1, out nextIsDefault);

				// Spend a moment filling the bar to zero minus the new arena floor...
				ScreenOverlay.instance.trophyCurVal_UILabel.CountUp((int)currentArena.trophyUpperLimit, (int)PlayerManager.Trophies, TROPHY_COUNT_TIME, TinyUI.curves.reallyFastToSlow);
				yield return TinyCR.FloatCounter(val =>
				{
					// Fill the bar partly depending on what the next arena's floor will be...
					float offset = PlayerManager.Trophies - currentArena.trophyLowerLimit;
					float upCeil = nextArena.trophyUpperLimit - currentArena.trophyLowerLimit;
					float lerped = Mathf.Clamp01(offset / upCeil);

					ScreenOverlay.instance.ArenaBarFill_UISprite.fillAmount = lerped;
				}, 0, PlayerManager.Trophies, TROPHY_COUNT_TIME, TinyUI.curves.reallyFastToSlow);

				// Flash bar and trophies once more before showing the popup...
				ScreenOverlay.instance.ArenaBarFill_UISprite.FlashAndPop(0.2f, 0.2f);
				// Waits for the last flash before opening the arena ladder popup.
				yield return ScreenOverlay.instance.trophyCurVal_UILabel.FlashAndPop(0.2f, 0.2f);

				TinyUI.Show<PopupArenaLadder>();
			}
		}

		//--------------------------------------------------------------------------------
		public void CenterTo(eMainSelectionType innerScreen)
		{
			// The enum's integer value picks the inner screen, matching the order in which Init
			// built them.
			Transform innerScreenTransform = innerScreens[(int)innerScreen].transform;
			InnerScreenGrid_UICenterOnChild.CenterOn(innerScreenTransform);
		}

		//--------------------------------------------------------------------------------
		public void OnFinished()
		{
			// Tells the centred screen it has arrived, then raises onCenterFinished.
			selectedInnerScreen.OnCentered();

			onCenterFinished.SafeInvoke();
		}

		//--------------------------------------------------------------------------------
		public void OnCenter(GameObject centeredObj)
		{
			// A null report means nothing was centred, so the selection stays as it is.
			if(centeredObj == null)
			{
				return;
			}

			// Useful when more than one tab is tapped quickly, so it doesn't crash
			if(centeredObj.transform.name.Contains("Container"))
			{
				// A container from MakeInnerScreenContainer holds its inner screen as first child,
				// so the screen itself is used; an empty container ends the call.
				centeredObj = centeredObj.GetFirstChild();

				if(centeredObj == null)
				{
					return;
				}
			}

			// The centred screen is activated if needed so it can be compared and initialised
			// below.
			if(!centeredObj.activeInHierarchy)
			{
				centeredObj.gameObject.SetActive(true);
			}

			// Set the current screen if different (i.e. we're scrolling/swiping the nav screen or clicking a nav button and THEN make the CenterOn(...) call
			// which ultimately segues to this OnCenter callback when we've arrived at our destination center)
			IsCenteredTab(centeredObj, eMainSelectionType.Team);
			IsCenteredTab(centeredObj, eMainSelectionType.Home);
			IsCenteredTab(centeredObj, eMainSelectionType.Store);

			// Init(false) runs only when the centred screen changed, so repeated reports for the
			// same screen do not re-initialise it.
			UIInnerScreen lastSelectedInnerScreen = selectedInnerScreen;
			selectedInnerScreen = innerScreens[(int)selected];

			if(lastSelectedInnerScreen != selectedInnerScreen)
			{
				selectedInnerScreen.Init(false);
			}
		}

		//--------------------------------------------------------------------------------
		bool IsCenteredTab(GameObject selectedObj, eMainSelectionType type)
		{
			// Compares the centred object's transform with the screen built for this type.
			bool isSelected = selectedObj.transform == innerScreens[(int)type].transform;

			if(isSelected)
			{
				// OnNavigationSelection runs only on a change, to update the buttons, label and
				// tracking. Because it can return early, selected is still assigned just after so
				// it always follows the centred screen.
				if(selected != type)
					OnNavigationSelection(type);

				selected = type;
			}

			return isSelected;
		}

		//--------------------------------------------------------------------------------
		public override void Cleanup()
		{
			base.Cleanup();
		}

		//--------------------------------------------------------------------------------
		public override void SetContent(object content = null)
		{
			// Starts the lobby music whenever content is set, then keeps the content for Init.
			base.SetContent(content);

			TinyAudio.PlayMusic((int)eSoundSong.Lobby, true, 0.5f, true);
			// Yields null when the content is not a ScreenMainContent.
			_content = content as ScreenMainContent;
		}

		//--------------------------------------------------------------------------------
		public static void ShowNavButtons(bool show)
		{
			// Static entry that needs the instance set in Awake.
			instance.ToggleNavigationButtons(show);
		}

		//--------------------------------------------------------------------------------
		public void ToggleNavigationButtons(bool show)
		{
			if(inNavButtonTransition && navButtonCR != null)
			{
				StopCoroutine(navButtonCR);
				inNavButtonTransition = false;
				navButtonCR = null;
				// A transition was stopped partway, so the flag is set opposite to the request.
				// This lets the checks below start the requested animation.
				showingNavButtons = !show; // Set the state opposite to the request so the requested animation runs...
			}

			// A request that matches the current state does nothing. Otherwise the flag is updated
			// immediately and the matching coroutine is started and remembered.
			if(show && !showingNavButtons)
			{
				inNavButtonTransition = true;
				showingNavButtons = true;
				navButtonCR = StartCoroutine(ShowNavButtonsCR());
			}
			else if(!show && showingNavButtons)
			{
				inNavButtonTransition = true;
				showingNavButtons = false;
				navButtonCR = StartCoroutine(HideNavButtonsCR());
			}
		}

		//--------------------------------------------------------------------------------
		IEnumerator ShowNavButtonsCR()
		{
			// The selection tab is hidden and all buttons are deselected first. Each button's show
			// animation starts in array order, with a yield between starts so they appear
			// staggered.
			activeScreenSelect_UIWidget.alpha = 0f;
			navigationButtons.RunFuncOnAll(Deselect);
			for(int i = 0; i < navigationButtons.Length; i++)
			{
				GAME.RunCR(navigationButtons[i].ShowCR());
				yield return 0.05f;
			}
			// Clearing the handle here means a later toggle has nothing to stop.
			inNavButtonTransition = false;
			navButtonCR = null;

			// Re-selecting the current tab puts back the highlight and the selection tab alpha
			// cleared at the start.
			OnNavigationSelection(selected);
			instance.RefreshNotifFlags();
		}

		//--------------------------------------------------------------------------------
		IEnumerator HideNavButtonsCR()
		{
			// Badges are refreshed first; when reached through ToggleNavigationButtons,
			// showingNavButtons is already false, so the daily deal badge turns off.
			instance.RefreshNotifFlags();
			activeScreenSelect_UIWidget.alpha = 0f;
			navigationButtons.RunFuncOnAll(Deselect);

			// Every collider is disabled before any hide animation starts, so the buttons cannot
			// be tapped while they leave.
			for(int i = 0; i < navigationButtons.Length; i++)
			{
				MainNavigationButton navBtn = navigationButtons[i];
				Deselect(navBtn);
				navBtn.button.boxCollider.enabled = false;
			}

			// Buttons hide in reverse array order, the mirror of ShowNavButtonsCR.
			for(int i = navigationButtons.Length - 1; i > -1; i--)
			{
				GAME.RunCR(navigationButtons[i].HideCR());
				yield return 0.05f;
			}

			inNavButtonTransition = false;
			navButtonCR = null;
		}


		//--------------------------------------------------------------------------------
		public override IEnumerator TransInCR()
		{
			// Every button starts deselected and hidden before the screen animates in.
			navigationButtons.RunFuncOnAll(Deselect);
			activeScreenSelect_UIWidget.alpha = 0f;
			navigationButtons.RunFuncOnAll(Hide);

			InnerScreenHome.instance.cmpInfoBox.SnapScrollviewToCenter();

			// The staggered show is awaited only on Home and only when no other nav transition is
			// running.
			if(selected == eMainSelectionType.Home && !inNavButtonTransition)
			{
				yield return ShowNavButtonsCR();
			}

			//-----------------------------
			if(PlayerManager.persistentDeviceData.showUnlockedTier)
			{
				// When a tier unlock is pending, the overlay is preset to the previous arena's
				// names, a full bar and the current ceiling, so the unlock sequence starts from
				// that state.
				bool oldIsDefault = false;
				bool isDefault = false;
				ArenaDefinition currentArena = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier, out isDefault);
				ArenaDefinition oldArena = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier - 1, out oldIsDefault);

				ScreenOverlay.instance.ArenaTierLabel_UILabel.text = oldArena != null ? oldArena.TierName : string.Empty;
				ScreenOverlay.instance.ArenaLabel_UILabel.text = oldArena != null ? oldArena.Name : string.Empty;

				ScreenOverlay.instance.ArenaBarFill_UISprite.fillAmount = 1;
				ScreenOverlay.instance.trophyCurVal_UILabel.text = currentArena.trophyUpperLimit.ToString();

				// Tier 0 below the current arena means the player has just left the training
				// arena, so the tutorial tap on the arena tier is started; past it, the unlock
				// sequence runs.
				if(oldArena != null && oldArena.tierNumber == 0)
				{
					MonoBehaviorUtility.StartCR(CompletedTrainingArenaCR());
				}
				else
				{
					TryShowUnlockArena();
				}
			}
			//-----------------------------
			showingNavButtons = true;
			OnNavigationSelection(selected);
			activeScreenSelect_UIWidget.alpha = 1.0f;

			ShowMainHudElements();
			ScreenOverlay.instance.TryShowBountyContainer();
		}

		/// <summary>
		/// Shows the completion dialogue, shields other input, waits out any overlay transition,
		/// then waits for a tap on the arena tier label and runs the trophy icon button's action.
		/// </summary>
		IEnumerator CompletedTrainingArenaCR()
		{
			yield return TutorialManager.WaitForDialogCR(new List<DialogData>()
			{
				new DialogData("completed_training_dialog_1", eSoundFXType.None)
			});

			ScreenOverlay.instance.EnableTutorialClickShield(true);
			while(ScreenOverlay.instance.inScreenTransition)
			{
				yield return null;
			}

			// The label's world position is converted into the overlay's local space, where the
			// tap area is measured.
			Vector3 arenaComponentPos = ScreenOverlay.instance.ScreenOverlay_Transform.InverseTransformPoint(ScreenOverlay.instance.ArenaTierLabel_Transform.position);

			// The tap area is centred on the tier label and sized like the trophy icon's collider.
			yield return ScreenOverlay.instance.WaitForAreaTapCR(arenaComponentPos, ScreenOverlay.instance.trophyCurIcon_BoxCollider2D.size, ScreenOverlay.instance.trophyCurIcon_TinyButton);
			ScreenOverlay.instance.trophyCurIcon_TinyButton.RunButtonCode();
		}

		//--------------------------------------------------------------------------------
		public static void ShowMainHudElements()
		{
			// Nothing changes during a scripted battle.
			if(TutorialManager.InScriptedBattle)
			{
				return;
			}

			// The Store tab delegates to the store screen; Team shows currencies, profile tab and
			// test deck.
			if(instance.selected == eMainSelectionType.Store)
			{
				InnerScreenStore.instance.ShowStoreElementBits();
			}
			else if(instance.selected == eMainSelectionType.Team)
			{
				GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab | OverlayElementType.testDeckContainer);
			}
			else
			{
				// Every other tab shows currencies, profile tab and arena container. Bounties are
				// added only outside the training arena and after the bounty unlock has been
				// shown.
				if(PlayerManager.InTrainingArena || !PlayerManager.persistentDeviceData.shownBountysUnlocked)
				{
					GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab | OverlayElementType.arenaContainer);
				}
				else
				{
					GAME.ShowOverlayBits(OverlayElementType.currencies | OverlayElementType.playerProfileTab | OverlayElementType.arenaContainer | OverlayElementType.bountiesContainer);
				}
			}
		}

		//--------------------------------------------------------------------------------
		public override IEnumerator TransOutCR()
		{
			// Waits for every button to hide, then clears the flag, which is already false when
			// the hide came through ToggleNavigationButtons.
			yield return HideNavButtonsCR();
			showingNavButtons = false;
		}

		//--------------------------------------------------------------------------------
		public void AlphaHide()
		{
			// Fades this screen's panel out or in with the fade coroutines, started on this
			// component.
			StartCoroutine(FadeOutCR(panel));
		}

		//--------------------------------------------------------------------------------
		public void AlphaShow()
		{
			StartCoroutine(FadeInCR(panel));
		}

		//--------------------------------------------------------------------------------
		void OnDrawGizmos()
		{
			// Draws the three display boxes in green when an instance exists. It also copies the
			// inspector size and centre into the static totalDisplayBounds, so edits to those
			// fields reach the box that Init centres the management camera on.
			if(instance != null)
			{
				Gizmos.color = Color.green;
				Gizmos.DrawWireCube(displayUnitsBounds.center, displayUnitsBounds.size);
				Gizmos.DrawWireCube(princessBounds.center, princessBounds.size);
				Gizmos.DrawWireCube(totalDisplayBounds.center, totalDisplayBounds.size);

				//----------------------
				// UPDATE BOUNDS!!!
				//----------------------
				totalDisplayBounds.size = instance.totalDisplayBoundsSize;
				totalDisplayBounds.center = instance.totalDisplayBoundsCenter;
			}
		}
	}
}
