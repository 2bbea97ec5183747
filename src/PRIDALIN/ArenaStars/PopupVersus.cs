/*
 * Runs the versus popup shown while the player waits for an online match. Init resets state, fills
 * and slides in the local player's hero on one side, subscribes to ArenaStars connection events
 * and then asks ArenaStars to connect. OnServerStateChange and OnServerEvent update a status label
 * as the connection moves from pinging servers to searching to joining a room, and return to the
 * main screen on timeout, failed connection, version mismatch, disconnect or leaving matchmaking.
 * Tick animates trailing dots while searching, forwards Escape to the cancel path and, after a
 * delay, can show a connection warning and press cancel once on heavy packet loss. When a room is
 * joined, ShowOpponentCR shows the opponent on the other side, plays the VS animation, fades to
 * white and hands off to ArenaStars to load the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// UIBase subclass that overrides Init, SetContent, Tick, Cleanup, TransInCR, TransOutCR and
	/// CanCloseWithEscape. Its component fields are filled by name lookup in Awake, not by the
	/// inspector, so Awake must have run before Init, Tick or any handler touches them.
	/// </summary>
	public class PopupVersus : UIBase 
	{
        public static PopupVersus instance;

        /// <summary>
        /// Localisation key for the status text that gets trailing dots. It is set to the searching
        /// key when the connection enters ConnectToMatchServerState and cleared in Init. Tick
        /// re-reads its text on every dot update and only uses it while _searching is true.
        /// </summary>
        private string _token = string.Empty;
        /// <summary>
        /// Upper bound on trailing dots. Tick wraps _dotCount modulo maxDotCount + 1, so with the
        /// default 4 the label cycles through 0, 1, 2, 3 and 4 dots and then starts again at 0.
        /// </summary>
        public int maxDotCount = 4;
        /// <summary>
        /// Seconds between dot updates while searching. With the default 0.5, one full cycle of
        /// five dot states takes 2.5 seconds.
        /// </summary>
        public float dotInterval = 0.5f;
        /// <summary>
        /// Gates both CanCloseWithEscape and the Escape handling in Tick. It is cleared when the
        /// multiplayer server connects after a match is found. It is set true again in Start, on
        /// any other connect and in ExitToMainScreen.
        /// </summary>
        public bool canEscape = true;
        /// <summary>
        /// Colours and name colour for the local player's side, passed by Init to SetLeftSideData
        /// or SetRightSideData.
        /// </summary>
        public Color ourBgColor;
        public Color ourDarkBgColor;
        public eLabelColorType ourNameColor;
        /// <summary>
        /// Colours and name colour for the opponent's side, passed by ShowOpponentCR together with
        /// useAltSkin true.
        /// </summary>
        public Color theirBgColor;
        public Color theirDarkBgColor;
        public eLabelColorType theirNameColor;

        /// <summary>
        /// Spinner spawned under SpinnerContainer in Awake and ticked by hand in Tick. Every use is
        /// null-checked, so the popup still works if Spawn returns null.
        /// </summary>
        private CmpSpinner _spinner;
        /// <summary>
        /// Layout values captured once in Awake from the scene. Init writes them back on every
        /// opening so both sides start off-screen again, and the slide-in coroutines tween out from
        /// them.
        /// </summary>
        private Vector3 _leftPlayerBgStartPos;
        private Vector3 _leftPlayerSpineStartPos;
        private float _leftPlayerInfoStartAnchor;
        private Vector3 _rightPlayerBgStartPos;
        private Vector3 _rightPlayerSpineStartPos;
        private float _rightPlayerInfoStartAnchor;
        /// <summary>
        /// Set when Init fills and slides in our own side, and cleared only by SetContent. The
        /// own-side slide-in therefore plays once per SetContent, not on every Init.
        /// </summary>
        private bool _shownOurSlideIn = false;
        /// <summary>
        /// Guard that lets only one leave-matchmaking request go out. OnCancelClicked sets it. It
        /// is cleared when the LeftMatchMaking event arrives, in Init and in SetContent.
        /// </summary>
        private bool _leavingMatchMaking = false;
        /// <summary>
        /// Spine animation wrappers and PrincessDefs for each side. SetLeftSideData and
        /// SetRightSideData replace them. Init uses the remembered defs to strip material swaps,
        /// then nulls the defs.
        /// </summary>
        private TinySpineAnimationInst _leftAnimations;
        private PrincessDef _leftPrincessDef = null;
        private TinySpineAnimationInst _rightAnimations;
        private PrincessDef _rightPrincessDef = null;
        /// <summary>
        /// True only between entering ConnectToMatchServerState and either a JoinMultiServerState
        /// connect or state change, or the next Init. It drives the dot animation and the voice
        /// cooldown, and it is passed to Game.TryShowConnectionWarning.
        /// </summary>
        private bool _searching = false;
        private int _dotCount = 0;
        private float _dotTimer = 0;
        private string _dots;
        /// <summary>
        /// Cooldown applied after each accepted voice callout. _voiceClickTime is decremented in
        /// Tick only inside the _searching branch, so the countdown advances only while searching.
        /// </summary>
        private const float VOICECLICKTIME = 3f;
        private float _voiceClickTime = 0;

        /// <summary>
        /// Seconds the connection must spend outside PingServersState before Tick starts the
        /// connection-warning check. _curPingTestTime counts toward it and drops back to 0 whenever
        /// the state is PingServersState.
        /// </summary>
        private const float PING_TESTING_TIME = 10.0f;
        private float _curPingTestTime = 0;

        /// <summary>
        /// Passed by ref to Game.TryShowConnectionWarning every frame once the ping delay has
        /// passed, so anything that call writes into it carries over to the next frame.
        /// </summary>
        float wirelessAlphaV = 0f;
        /// <summary>
        /// Makes the packet-loss cancel in Tick fire at most once. Init clears it.
        /// </summary>
        private bool _triedCancellingBecauseOfPacketLosss = false;

        /// <summary>
        /// Resting local position of the bottom container, captured in Awake. TransInCR tweens the
        /// container from hiddenPos up to here.
        /// </summary>
        public Vector2 startPos;
        /// <summary>
        /// Off-screen position for the bottom container, recomputed in Init from the container's
        /// height. Init snaps the container there, and entering JoinMultiServerState slides it back
        /// there.
        /// </summary>
        public Vector2 hiddenPos;

        /// <summary>
        /// This and every following component field is NonSerialized and assigned in Awake from a
        /// dictionary key equal to the field's own name. A field stays at its previous value, null
        /// here, if the key is missing.
        /// </summary>
        [System.NonSerialized]
        public BoxCollider2D TopDim_BoxCollider2D;
        [System.NonSerialized]
        public BoxCollider2D BottomDim_BoxCollider2D;
        [System.NonSerialized]
        public BoxCollider2D CancelButton_BoxCollider2D;
        [System.NonSerialized]
        public BoxCollider2D AiButton_BoxCollider2D;
        [System.NonSerialized]
        public MeshFilter LeftPlayerSpineSkeleton_MeshFilter;
        [System.NonSerialized]
        public MeshFilter Banner_MeshFilter;
        [System.NonSerialized]
        public MeshFilter RightPlayerSpineSkeleton_MeshFilter;
        [System.NonSerialized]
        public MeshFilter VSAnimation_MeshFilter;
        [System.NonSerialized]
        public MeshRenderer LeftPlayerSpineSkeleton_MeshRenderer;
        [System.NonSerialized]
        public MeshRenderer Banner_MeshRenderer;
        [System.NonSerialized]
        public MeshRenderer RightPlayerSpineSkeleton_MeshRenderer;
        [System.NonSerialized]
        public MeshRenderer VSAnimation_MeshRenderer;
        [System.NonSerialized]
        public PopupVersus PopupVersus_PopupVersus;
        [System.NonSerialized]
        public Spine.Unity.SkeletonAnimation LeftPlayerSpineSkeleton_SkeletonAnimation;
        [System.NonSerialized]
        public Spine.Unity.SkeletonAnimation Banner_SkeletonAnimation;
        [System.NonSerialized]
        public Spine.Unity.SkeletonAnimation RightPlayerSpineSkeleton_SkeletonAnimation;
        [System.NonSerialized]
        public Spine.Unity.SkeletonAnimation VSAnimation_SkeletonAnimation;
        [System.NonSerialized]
        public TinyButton TopDim_TinyButton;
        [System.NonSerialized]
        public TinyButton BottomDim_TinyButton;
        [System.NonSerialized]
        public TinyButton CancelButton_TinyButton;
        [System.NonSerialized]
        public TinyButton AiButton_TinyButton;
        [System.NonSerialized]
        public TinyLabel WirelessWarningLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel LeftPlayerLevel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel LeftPlayerHeroName_TinyLabel;
        [System.NonSerialized]
        public TinyLabel LeftPlayerName_TinyLabel;
        [System.NonSerialized]
        public TinyLabel LeftPlayerTrophyCount_TinyLabel;
        [System.NonSerialized]
        public TinyLabel RightPlayerLevel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel RightPlayerHeroName_TinyLabel;
        [System.NonSerialized]
        public TinyLabel RightPlayerName_TinyLabel;
        [System.NonSerialized]
        public TinyLabel RightPlayerTrophyCount_TinyLabel;
        [System.NonSerialized]
        public TinyLabel StatusLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel NumSearchingLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel CancelButtonLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel AiCancelButtonLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel TipLabel_TinyLabel;
        [System.NonSerialized]
        public Transform PopupVersus_Transform;
        [System.NonSerialized]
        public Transform BackPanel_Transform;
        [System.NonSerialized]
        public Transform TopDim_Transform;
        [System.NonSerialized]
        public Transform BottomDim_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerBgContainer_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerBG_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerDarkBG_Transform;
        [System.NonSerialized]
        public Transform RightPlayerBgContainer_Transform;
        [System.NonSerialized]
        public Transform RightPlayerBG_Transform;
        [System.NonSerialized]
        public Transform RightPlayerDarkBG_Transform;
        [System.NonSerialized]
        public Transform MidPanel_Transform;
        [System.NonSerialized]
        public Transform LeftPlayer_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerSpineSkeleton_Transform;
        [System.NonSerialized]
        public Transform Banner_Transform;
        [System.NonSerialized]
        public Transform RightPlayer_Transform;
        [System.NonSerialized]
        public Transform RightPlayerSpineSkeleton_Transform;
        [System.NonSerialized]
        public Transform TopPanel_Transform;
        [System.NonSerialized]
        public Transform WirelessWarning_Transform;
        [System.NonSerialized]
        public Transform WirelessDim_Transform;
        [System.NonSerialized]
        public Transform WirelessWarningLabel_Transform;
        [System.NonSerialized]
        public Transform WirelessContainer_Transform;
        [System.NonSerialized]
        public Transform WirelessIcon1_Transform;
        [System.NonSerialized]
        public Transform WirelessIcon2_Transform;
        [System.NonSerialized]
        public Transform WirelessIcon3_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerInfoContainer_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerInfoBg_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerIconBG_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerIcon_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerLevelBg_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerLevel_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerHeroName_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerName_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerTrophyIcon_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerTrophyCount_Transform;
        [System.NonSerialized]
        public Transform PlayLevelShape_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerInfoBgLower_Transform;
        [System.NonSerialized]
        public Transform RightPlayerInfoContainer_Transform;
        [System.NonSerialized]
        public Transform RightPlayerInfoBg_Transform;
        [System.NonSerialized]
        public Transform RightPlayerIconBG_Transform;
        [System.NonSerialized]
        public Transform RightPlayerIcon_Transform;
        [System.NonSerialized]
        public Transform RightPlayerLevelBg_Transform;
        [System.NonSerialized]
        public Transform RightPlayerLevel_Transform;
        [System.NonSerialized]
        public Transform RightPlayerHeroName_Transform;
        [System.NonSerialized]
        public Transform RightPlayerName_Transform;
        [System.NonSerialized]
        public Transform RightPlayerTrophyIcon_Transform;
        [System.NonSerialized]
        public Transform RightPlayerTrophyCount_Transform;
        [System.NonSerialized]
        public Transform LeftPlayerInfoBgLowerRight_Transform;
        [System.NonSerialized]
        public Transform PlayLevelShapeRight_Transform;
        [System.NonSerialized]
        public Transform SearchingContainer_Transform;
        [System.NonSerialized]
        public Transform SpinnerContainer_Transform;
        [System.NonSerialized]
        public Transform StatusLabel_Transform;
        [System.NonSerialized]
        public Transform BottomContainer_Transform;
        [System.NonSerialized]
        public Transform NumSearchingLabel_Transform;
        [System.NonSerialized]
        public Transform CancelButton_Transform;
        [System.NonSerialized]
        public Transform Colour_Transform;
        [System.NonSerialized]
        public Transform ColourTwo_Transform;
        [System.NonSerialized]
        public Transform CancelButtonLabel_Transform;
        [System.NonSerialized]
        public Transform AiButton_Transform;
        [System.NonSerialized]
        public Transform AiColour_Transform;
        [System.NonSerialized]
        public Transform AiColourTwo_Transform;
        [System.NonSerialized]
        public Transform AiCancelButtonLabel_Transform;
        [System.NonSerialized]
        public Transform TipLabel_Transform;
        [System.NonSerialized]
        public Transform VersusContainer_Transform;
        [System.NonSerialized]
        public Transform VSAnimation_Transform;
        [System.NonSerialized]
        public UILabel WirelessWarningLabel_UILabel;
        [System.NonSerialized]
        public UILabel LeftPlayerLevel_UILabel;
        [System.NonSerialized]
        public UILabel LeftPlayerHeroName_UILabel;
        [System.NonSerialized]
        public UILabel LeftPlayerName_UILabel;
        [System.NonSerialized]
        public UILabel LeftPlayerTrophyCount_UILabel;
        [System.NonSerialized]
        public UILabel RightPlayerLevel_UILabel;
        [System.NonSerialized]
        public UILabel RightPlayerHeroName_UILabel;
        [System.NonSerialized]
        public UILabel RightPlayerName_UILabel;
        [System.NonSerialized]
        public UILabel RightPlayerTrophyCount_UILabel;
        [System.NonSerialized]
        public UILabel StatusLabel_UILabel;
        [System.NonSerialized]
        public UILabel NumSearchingLabel_UILabel;
        [System.NonSerialized]
        public UILabel CancelButtonLabel_UILabel;
        [System.NonSerialized]
        public UILabel AiCancelButtonLabel_UILabel;
        [System.NonSerialized]
        public UILabel TipLabel_UILabel;
        [System.NonSerialized]
        public UILiveEffect WirelessDim_UILiveEffect;
        [System.NonSerialized]
        public UILiveEffect WirelessIcon1_UILiveEffect;
        [System.NonSerialized]
        public UILiveEffect WirelessIcon2_UILiveEffect;
        [System.NonSerialized]
        public UILiveEffect WirelessIcon3_UILiveEffect;
        [System.NonSerialized]
        public UIPanel PopupVersus_UIPanel;
        [System.NonSerialized]
        public UIPanel BackPanel_UIPanel;
        [System.NonSerialized]
        public UIPanel MidPanel_UIPanel;
        [System.NonSerialized]
        public UIPanel TopPanel_UIPanel;
        [System.NonSerialized]
        public UISprite TopDim_UISprite;
        [System.NonSerialized]
        public UISprite BottomDim_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerBG_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerDarkBG_UISprite;
        [System.NonSerialized]
        public UISprite RightPlayerBG_UISprite;
        [System.NonSerialized]
        public UISprite RightPlayerDarkBG_UISprite;
        [System.NonSerialized]
        public UISprite WirelessDim_UISprite;
        [System.NonSerialized]
        public UISprite WirelessIcon1_UISprite;
        [System.NonSerialized]
        public UISprite WirelessIcon2_UISprite;
        [System.NonSerialized]
        public UISprite WirelessIcon3_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerInfoBg_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerIconBG_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerIcon_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerLevelBg_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerTrophyIcon_UISprite;
        [System.NonSerialized]
        public UISprite PlayLevelShape_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerInfoBgLower_UISprite;
        [System.NonSerialized]
        public UISprite RightPlayerInfoBg_UISprite;
        [System.NonSerialized]
        public UISprite RightPlayerIconBG_UISprite;
        [System.NonSerialized]
        public UISprite RightPlayerIcon_UISprite;
        [System.NonSerialized]
        public UISprite RightPlayerLevelBg_UISprite;
        [System.NonSerialized]
        public UISprite RightPlayerTrophyIcon_UISprite;
        [System.NonSerialized]
        public UISprite LeftPlayerInfoBgLowerRight_UISprite;
        [System.NonSerialized]
        public UISprite PlayLevelShapeRight_UISprite;
        [System.NonSerialized]
        public UISprite CancelButton_UISprite;
        [System.NonSerialized]
        public UISprite Colour_UISprite;
        [System.NonSerialized]
        public UISprite ColourTwo_UISprite;
        [System.NonSerialized]
        public UISprite AiButton_UISprite;
        [System.NonSerialized]
        public UISprite AiColour_UISprite;
        [System.NonSerialized]
        public UISprite AiColourTwo_UISprite;
        [System.NonSerialized]
        public UIWidget LeftPlayerBgContainer_UIWidget;
        [System.NonSerialized]
        public UIWidget RightPlayerBgContainer_UIWidget;
        [System.NonSerialized]
        public UIWidget LeftPlayer_UIWidget;
        [System.NonSerialized]
        public UIWidget RightPlayer_UIWidget;
        [System.NonSerialized]
        public UIWidget WirelessWarning_UIWidget;
        [System.NonSerialized]
        public UIWidget LeftPlayerInfoContainer_UIWidget;
        [System.NonSerialized]
        public UIWidget RightPlayerInfoContainer_UIWidget;
        [System.NonSerialized]
        public UIWidget BottomContainer_UIWidget;

		/// <summary>
		/// Unity calls this once when the object is created. It resolves every component field,
		/// spawns the spinner, records the starting layout and wires the AI and dim-band buttons.
		/// Init depends on the values recorded here.
		/// </summary>
		public void Awake()
		{
            Dictionary<string, Component> tempGameObjDic;
            // One name-to-component dictionary is built from this gameObject and shared by all the
            // Set calls below. Renaming a child object therefore means changing the matching key
            // string too.
            InstaFinderUtils.Dic(gameObject, out tempGameObjDic);
            InstaFinderUtils.Set<BoxCollider2D>(ref TopDim_BoxCollider2D, "TopDim_BoxCollider2D", tempGameObjDic);
            InstaFinderUtils.Set<BoxCollider2D>(ref BottomDim_BoxCollider2D, "BottomDim_BoxCollider2D", tempGameObjDic);
            InstaFinderUtils.Set<BoxCollider2D>(ref CancelButton_BoxCollider2D, "CancelButton_BoxCollider2D", tempGameObjDic);
            InstaFinderUtils.Set<BoxCollider2D>(ref AiButton_BoxCollider2D, "AiButton_BoxCollider2D", tempGameObjDic);
            InstaFinderUtils.Set<MeshFilter>(ref LeftPlayerSpineSkeleton_MeshFilter, "LeftPlayerSpineSkeleton_MeshFilter", tempGameObjDic);
            InstaFinderUtils.Set<MeshFilter>(ref Banner_MeshFilter, "Banner_MeshFilter", tempGameObjDic);
            InstaFinderUtils.Set<MeshFilter>(ref RightPlayerSpineSkeleton_MeshFilter, "RightPlayerSpineSkeleton_MeshFilter", tempGameObjDic);
            InstaFinderUtils.Set<MeshFilter>(ref VSAnimation_MeshFilter, "VSAnimation_MeshFilter", tempGameObjDic);
            InstaFinderUtils.Set<MeshRenderer>(ref LeftPlayerSpineSkeleton_MeshRenderer, "LeftPlayerSpineSkeleton_MeshRenderer", tempGameObjDic);
            InstaFinderUtils.Set<MeshRenderer>(ref Banner_MeshRenderer, "Banner_MeshRenderer", tempGameObjDic);
            InstaFinderUtils.Set<MeshRenderer>(ref RightPlayerSpineSkeleton_MeshRenderer, "RightPlayerSpineSkeleton_MeshRenderer", tempGameObjDic);
            InstaFinderUtils.Set<MeshRenderer>(ref VSAnimation_MeshRenderer, "VSAnimation_MeshRenderer", tempGameObjDic);
            // Looks up this popup's own component under the key 'PopupVersus_PopupVersus', using
            // the same mechanism as every other field.
            InstaFinderUtils.Set<PopupVersus>(ref PopupVersus_PopupVersus, "PopupVersus_PopupVersus", tempGameObjDic);
            InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref LeftPlayerSpineSkeleton_SkeletonAnimation, "LeftPlayerSpineSkeleton_SkeletonAnimation", tempGameObjDic);
            InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref Banner_SkeletonAnimation, "Banner_SkeletonAnimation", tempGameObjDic);
            InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref RightPlayerSpineSkeleton_SkeletonAnimation, "RightPlayerSpineSkeleton_SkeletonAnimation", tempGameObjDic);
            InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref VSAnimation_SkeletonAnimation, "VSAnimation_SkeletonAnimation", tempGameObjDic);
            InstaFinderUtils.Set<TinyButton>(ref TopDim_TinyButton, "TopDim_TinyButton", tempGameObjDic);
            InstaFinderUtils.Set<TinyButton>(ref BottomDim_TinyButton, "BottomDim_TinyButton", tempGameObjDic);
            InstaFinderUtils.Set<TinyButton>(ref CancelButton_TinyButton, "CancelButton_TinyButton", tempGameObjDic);
            InstaFinderUtils.Set<TinyButton>(ref AiButton_TinyButton, "AiButton_TinyButton", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref WirelessWarningLabel_TinyLabel, "WirelessWarningLabel_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref LeftPlayerLevel_TinyLabel, "LeftPlayerLevel_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref LeftPlayerHeroName_TinyLabel, "LeftPlayerHeroName_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref LeftPlayerName_TinyLabel, "LeftPlayerName_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref LeftPlayerTrophyCount_TinyLabel, "LeftPlayerTrophyCount_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref RightPlayerLevel_TinyLabel, "RightPlayerLevel_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref RightPlayerHeroName_TinyLabel, "RightPlayerHeroName_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref RightPlayerName_TinyLabel, "RightPlayerName_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref RightPlayerTrophyCount_TinyLabel, "RightPlayerTrophyCount_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref StatusLabel_TinyLabel, "StatusLabel_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref NumSearchingLabel_TinyLabel, "NumSearchingLabel_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref CancelButtonLabel_TinyLabel, "CancelButtonLabel_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref AiCancelButtonLabel_TinyLabel, "AiCancelButtonLabel_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<TinyLabel>(ref TipLabel_TinyLabel, "TipLabel_TinyLabel", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref PopupVersus_Transform, "PopupVersus_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref BackPanel_Transform, "BackPanel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref TopDim_Transform, "TopDim_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref BottomDim_Transform, "BottomDim_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerBgContainer_Transform, "LeftPlayerBgContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerBG_Transform, "LeftPlayerBG_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerDarkBG_Transform, "LeftPlayerDarkBG_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerBgContainer_Transform, "RightPlayerBgContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerBG_Transform, "RightPlayerBG_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerDarkBG_Transform, "RightPlayerDarkBG_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref MidPanel_Transform, "MidPanel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayer_Transform, "LeftPlayer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerSpineSkeleton_Transform, "LeftPlayerSpineSkeleton_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref Banner_Transform, "Banner_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayer_Transform, "RightPlayer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerSpineSkeleton_Transform, "RightPlayerSpineSkeleton_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref TopPanel_Transform, "TopPanel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref WirelessWarning_Transform, "WirelessWarning_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref WirelessDim_Transform, "WirelessDim_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref WirelessWarningLabel_Transform, "WirelessWarningLabel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref WirelessContainer_Transform, "WirelessContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref WirelessIcon1_Transform, "WirelessIcon1_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref WirelessIcon2_Transform, "WirelessIcon2_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref WirelessIcon3_Transform, "WirelessIcon3_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerInfoContainer_Transform, "LeftPlayerInfoContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerInfoBg_Transform, "LeftPlayerInfoBg_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerIconBG_Transform, "LeftPlayerIconBG_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerIcon_Transform, "LeftPlayerIcon_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerLevelBg_Transform, "LeftPlayerLevelBg_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerLevel_Transform, "LeftPlayerLevel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerHeroName_Transform, "LeftPlayerHeroName_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerName_Transform, "LeftPlayerName_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerTrophyIcon_Transform, "LeftPlayerTrophyIcon_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerTrophyCount_Transform, "LeftPlayerTrophyCount_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref PlayLevelShape_Transform, "PlayLevelShape_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerInfoBgLower_Transform, "LeftPlayerInfoBgLower_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerInfoContainer_Transform, "RightPlayerInfoContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerInfoBg_Transform, "RightPlayerInfoBg_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerIconBG_Transform, "RightPlayerIconBG_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerIcon_Transform, "RightPlayerIcon_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerLevelBg_Transform, "RightPlayerLevelBg_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerLevel_Transform, "RightPlayerLevel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerHeroName_Transform, "RightPlayerHeroName_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerName_Transform, "RightPlayerName_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerTrophyIcon_Transform, "RightPlayerTrophyIcon_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref RightPlayerTrophyCount_Transform, "RightPlayerTrophyCount_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref LeftPlayerInfoBgLowerRight_Transform, "LeftPlayerInfoBgLowerRight_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref PlayLevelShapeRight_Transform, "PlayLevelShapeRight_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref SearchingContainer_Transform, "SearchingContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref SpinnerContainer_Transform, "SpinnerContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref StatusLabel_Transform, "StatusLabel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref BottomContainer_Transform, "BottomContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref NumSearchingLabel_Transform, "NumSearchingLabel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref CancelButton_Transform, "CancelButton_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref Colour_Transform, "Colour_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref ColourTwo_Transform, "ColourTwo_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref CancelButtonLabel_Transform, "CancelButtonLabel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref AiButton_Transform, "AiButton_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref AiColour_Transform, "AiColour_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref AiColourTwo_Transform, "AiColourTwo_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref AiCancelButtonLabel_Transform, "AiCancelButtonLabel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref TipLabel_Transform, "TipLabel_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref VersusContainer_Transform, "VersusContainer_Transform", tempGameObjDic);
            InstaFinderUtils.Set<Transform>(ref VSAnimation_Transform, "VSAnimation_Transform", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref WirelessWarningLabel_UILabel, "WirelessWarningLabel_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref LeftPlayerLevel_UILabel, "LeftPlayerLevel_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref LeftPlayerHeroName_UILabel, "LeftPlayerHeroName_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref LeftPlayerName_UILabel, "LeftPlayerName_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref LeftPlayerTrophyCount_UILabel, "LeftPlayerTrophyCount_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref RightPlayerLevel_UILabel, "RightPlayerLevel_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref RightPlayerHeroName_UILabel, "RightPlayerHeroName_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref RightPlayerName_UILabel, "RightPlayerName_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref RightPlayerTrophyCount_UILabel, "RightPlayerTrophyCount_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref StatusLabel_UILabel, "StatusLabel_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref NumSearchingLabel_UILabel, "NumSearchingLabel_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref CancelButtonLabel_UILabel, "CancelButtonLabel_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref AiCancelButtonLabel_UILabel, "AiCancelButtonLabel_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILabel>(ref TipLabel_UILabel, "TipLabel_UILabel", tempGameObjDic);
            InstaFinderUtils.Set<UILiveEffect>(ref WirelessDim_UILiveEffect, "WirelessDim_UILiveEffect", tempGameObjDic);
            InstaFinderUtils.Set<UILiveEffect>(ref WirelessIcon1_UILiveEffect, "WirelessIcon1_UILiveEffect", tempGameObjDic);
            InstaFinderUtils.Set<UILiveEffect>(ref WirelessIcon2_UILiveEffect, "WirelessIcon2_UILiveEffect", tempGameObjDic);
            InstaFinderUtils.Set<UILiveEffect>(ref WirelessIcon3_UILiveEffect, "WirelessIcon3_UILiveEffect", tempGameObjDic);
            InstaFinderUtils.Set<UIPanel>(ref PopupVersus_UIPanel, "PopupVersus_UIPanel", tempGameObjDic);
            InstaFinderUtils.Set<UIPanel>(ref BackPanel_UIPanel, "BackPanel_UIPanel", tempGameObjDic);
            InstaFinderUtils.Set<UIPanel>(ref MidPanel_UIPanel, "MidPanel_UIPanel", tempGameObjDic);
            InstaFinderUtils.Set<UIPanel>(ref TopPanel_UIPanel, "TopPanel_UIPanel", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref TopDim_UISprite, "TopDim_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref BottomDim_UISprite, "BottomDim_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerBG_UISprite, "LeftPlayerBG_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerDarkBG_UISprite, "LeftPlayerDarkBG_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref RightPlayerBG_UISprite, "RightPlayerBG_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref RightPlayerDarkBG_UISprite, "RightPlayerDarkBG_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref WirelessDim_UISprite, "WirelessDim_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref WirelessIcon1_UISprite, "WirelessIcon1_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref WirelessIcon2_UISprite, "WirelessIcon2_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref WirelessIcon3_UISprite, "WirelessIcon3_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerInfoBg_UISprite, "LeftPlayerInfoBg_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerIconBG_UISprite, "LeftPlayerIconBG_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerIcon_UISprite, "LeftPlayerIcon_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerLevelBg_UISprite, "LeftPlayerLevelBg_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerTrophyIcon_UISprite, "LeftPlayerTrophyIcon_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref PlayLevelShape_UISprite, "PlayLevelShape_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerInfoBgLower_UISprite, "LeftPlayerInfoBgLower_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref RightPlayerInfoBg_UISprite, "RightPlayerInfoBg_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref RightPlayerIconBG_UISprite, "RightPlayerIconBG_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref RightPlayerIcon_UISprite, "RightPlayerIcon_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref RightPlayerLevelBg_UISprite, "RightPlayerLevelBg_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref RightPlayerTrophyIcon_UISprite, "RightPlayerTrophyIcon_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref LeftPlayerInfoBgLowerRight_UISprite, "LeftPlayerInfoBgLowerRight_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref PlayLevelShapeRight_UISprite, "PlayLevelShapeRight_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref CancelButton_UISprite, "CancelButton_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref Colour_UISprite, "Colour_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref ColourTwo_UISprite, "ColourTwo_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref AiButton_UISprite, "AiButton_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref AiColour_UISprite, "AiColour_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UISprite>(ref AiColourTwo_UISprite, "AiColourTwo_UISprite", tempGameObjDic);
            InstaFinderUtils.Set<UIWidget>(ref LeftPlayerBgContainer_UIWidget, "LeftPlayerBgContainer_UIWidget", tempGameObjDic);
            InstaFinderUtils.Set<UIWidget>(ref RightPlayerBgContainer_UIWidget, "RightPlayerBgContainer_UIWidget", tempGameObjDic);
            InstaFinderUtils.Set<UIWidget>(ref LeftPlayer_UIWidget, "LeftPlayer_UIWidget", tempGameObjDic);
            InstaFinderUtils.Set<UIWidget>(ref RightPlayer_UIWidget, "RightPlayer_UIWidget", tempGameObjDic);
            InstaFinderUtils.Set<UIWidget>(ref WirelessWarning_UIWidget, "WirelessWarning_UIWidget", tempGameObjDic);
            InstaFinderUtils.Set<UIWidget>(ref LeftPlayerInfoContainer_UIWidget, "LeftPlayerInfoContainer_UIWidget", tempGameObjDic);
            InstaFinderUtils.Set<UIWidget>(ref RightPlayerInfoContainer_UIWidget, "RightPlayerInfoContainer_UIWidget", tempGameObjDic);
            InstaFinderUtils.Set<UIWidget>(ref BottomContainer_UIWidget, "BottomContainer_UIWidget", tempGameObjDic);
            
            // Spawned once per popup object. After this, Init and ShowOpponentCR only switch the
            // spinner's transform on and off.
            _spinner = CmpSpinner.Spawn(SpinnerContainer_Transform);
            
            // Captures the left side's background and spine positions before anything moves them,
            // so Init can undo the slide-in from any earlier match.
            _leftPlayerBgStartPos = LeftPlayerBG_Transform.localPosition;
            // Only the left anchor's absolute offset is recorded. Init and the slide-in coroutines
            // write this single value to both the left and right anchors, so both edges of the
            // container move together.
            _leftPlayerInfoStartAnchor = LeftPlayerInfoContainer_UIWidget.leftAnchor.absolute;
            _leftPlayerSpineStartPos = LeftPlayerSpineSkeleton_Transform.localPosition;

            _rightPlayerBgStartPos = RightPlayerBG_Transform.localPosition;
            _rightPlayerInfoStartAnchor = RightPlayerInfoContainer_UIWidget.leftAnchor.absolute;
            _rightPlayerSpineStartPos = RightPlayerSpineSkeleton_Transform.localPosition;

            // The AI button only has an effect while the connection is in
            // ConnectToMatchServerState. Its visibility follows a debug flag set in Init and
            // SetContent.
            AiButton_TinyButton.clickCallback = StartAiMatch;

            // Captured here, before Init moves the container to hiddenPos, so it holds the
            // authored resting position.
            startPos = BottomContainer_Transform.localPosition;
            // Tapping either dimmed band plays a random voice line and swaps the tip, subject to
            // the voice cooldown.
            TopDim_TinyButton.clickCallback = TryPlayingVoiceCallout;
            BottomDim_TinyButton.clickCallback = TryPlayingVoiceCallout;
		}
        
        /// <summary>
        /// Runs once after Awake. Unlike the connection listeners, which Init re-hooks on every
        /// opening, the VS animation's event hook here is added only once per popup object.
        /// </summary>
        public void Start()
        {
            canEscape = true;
            // Forwards spine events from the VS animation to GAME.HandleAnimationEvent, so any
            // events keyed in the 'VSIcon' animation reach the game while it plays.
            VSAnimation_SkeletonAnimation.AnimationState.Event += GAME.HandleAnimationEvent;

            _curPingTestTime = 0;
        }

        /// <summary>
        /// Tap handler for the dimmed bands. When the cooldown has run out, it restarts the
        /// cooldown at 3 seconds, plays one of four voice types at random for the player's current
        /// princess, and replaces the tip with a fade. Taps during the cooldown do nothing.
        /// </summary>
        public void TryPlayingVoiceCallout()
        {
            PrincessVoiceType[] VoiceTypes = { PrincessVoiceType.Move, PrincessVoiceType.TapAttack,  PrincessVoiceType.Attack, PrincessVoiceType.Equiped };

            if(_voiceClickTime <= 0)
            {
                _voiceClickTime = VOICECLICKTIME;
                
                // The PrincessDef is reached through the current card's typeDefId, the same lookup
                // OnServerConnect uses for the match-found voice.
                PrincessDef cardTypeDef = TinyDefinition.LookupDefinition<PrincessDef>(PlayerManager.CurrentPrincessCardDef.typeDefId);
                cardTypeDef.PlayVoice(VoiceTypes.RandElement());

                // The tip is swapped inside the 0.25s fade-out callback, so the change is never
                // visible mid-fade. The fade back in to alpha 1 starts only after SetTipText has
                // written the new text.
                GAME.RunCR(FadeOutCR(TipLabel_UILabel, 0.25f, delegate () {
                    SetTipText();
                    GAME.RunCR(FadeInCR(TipLabel_UILabel, 1f, 0.25f, null));
                }));
            }
        }

        /// <summary>
        /// Init calls RemoveConnectionListeners just before this. Removing a delegate that is not
        /// subscribed is a no-op for C# events, so repeated Init calls leave exactly one
        /// subscription to each handler.
        /// </summary>
        public void HookupConnectionListeners()
        {
            ArenaStars.instance.OnServerEvent += OnServerEvent;
            ArenaStars.instance.OnServerStateChange += OnServerStateChange;
        }

        /// <summary>
        /// Also called first thing in ShowOpponentCR. After that point, disconnects or timeouts no
        /// longer reach ExitToMainScreen while the opponent reveal and game load proceed.
        /// </summary>
        public void RemoveConnectionListeners()
        {
            ArenaStars.instance.OnServerEvent -= OnServerEvent;
            ArenaStars.instance.OnServerStateChange -= OnServerStateChange;
        }

        /// <summary>
        /// Routes each connection event to its handler. Any event value not listed is ignored.
        /// </summary>
        private void OnServerEvent(eServerConnectionEvent e, ConnectionState state)
        {
            switch (e)
            {
                case eServerConnectionEvent.Connect:
                    OnServerConnect(state);
                    break;
                case eServerConnectionEvent.ConnectTimeout:
                    OnServerConnectTimeout(state);
                    break;
                case eServerConnectionEvent.FailedToConnect:
                    OnServerFailedToConnect(state);
                    break;
                case eServerConnectionEvent.Disconnect:
                    OnServerDisconnect(state);
                    break;
                case eServerConnectionEvent.LeftMatchMaking:
                    OnLeftMatchMaking(state);
                    break;
                case eServerConnectionEvent.VersionMismatch:
                    OnVersionMismatch(state);
                    break;
            }
        }

        /// <summary>
        /// A connect to the match server means searching has begun. A connect to the multiplayer
        /// server means a match was found, so escape is locked, the dot animation stops and the
        /// princess plays her MatchFound voice. A connect from any other state re-enables escape.
        /// </summary>
        private void OnServerConnect(ConnectionState state)
        {
            if (state is ConnectToMatchServerState)
            {
                SetConnectionStatusLabel(TinyLoc.GetText("ui_connection_state_searching"));
            }
            else if (state is JoinMultiServerState)
            {
                canEscape = false;
                // Stops Tick from overwriting the match-found text with dotted searching text on
                // its next dot update.
                _searching = false;
                SetConnectionStatusLabel(TinyLoc.GetText("ui_connection_state_match_found"));

                PrincessDef cardTypeDef = TinyDefinition.LookupDefinition<PrincessDef>(PlayerManager.CurrentPrincessCardDef.typeDefId);
                cardTypeDef.PlayVoice(PrincessVoiceType.MatchFound);
            }
            else
            {
                canEscape = true;
            }
        }

        /// <summary>
        /// Shared exit for every failure path and for leaving matchmaking. It restores the main
        /// screen's HUD, nav buttons, scrolling, chest slots and play button, re-shows the team
        /// screen's elements if that tab is selected, resets escape, and closes this popup.
        /// </summary>
        private void ExitToMainScreen()
        {
            ScreenMain.ShowMainHudElements();
            ScreenMain.ShowNavButtons(true);
            ScreenMain.instance.EnableScrolling(ArenaStars.GameDefinition.useInnerScreenScrolling);
            InnerScreenHome.instance.ShowChestSlots(true);
            InnerScreenHome.instance.ShowLogoAndPlayButton(true);
            // Resetting the ping timer means the next opening waits the full PING_TESTING_TIME
            // before the wireless warning can appear.
            _curPingTestTime = 0;

            // Only the Team selection needs its elements brought back. Any other selection falls
            // through with nothing to do.
            switch (ScreenMain.instance.selected)
            {
                case ScreenMain.eSelect.Team:
                    InnerScreenTeam.instance.ShowMainElements(true);
                    break;
            }
            // Restored before Close so the popup is escapable again the next time it opens.
            canEscape = true;
            Close();
        }

        /// <summary>
        /// Queues an OK dialogue about the timeout, sets the timed-out status text and leaves. The
        /// dialogue is queued, so it can appear after this popup has closed.
        /// </summary>
        private void OnServerConnectTimeout(ConnectionState state)
        {
            ArenaStars.QueuePopupDialogue(new PopupDialogueContent()
            {
                title = TinyLoc.GetText("ui_connection_timed_out_title"),
                message = TinyLoc.GetText("ui_connection_timed_out_message"),
                buttonText = TinyLoc.GetText("ui_common_ok")
            });
            SetConnectionStatusLabel(TinyLoc.GetText("ui_connection_timed_out"));
            ExitToMainScreen();
        }

        /// <summary>
        /// Same sequence as the timeout path, with the failed-to-connect dialogue and status text.
        /// </summary>
        private void OnServerFailedToConnect(ConnectionState state)
        {
            ArenaStars.QueuePopupDialogue(new PopupDialogueContent()
            {
                title = TinyLoc.GetText("ui_connection_failed_to_connect_title"),
                message = TinyLoc.GetText("ui_connection_failed_to_connect_message"),
                buttonText = TinyLoc.GetText("ui_common_ok")
            });
            SetConnectionStatusLabel(TinyLoc.GetText("ui_connection_failed_to_connect"));
            ExitToMainScreen();
        }

        /// <summary>
        /// Shows the version-mismatch dialogue but reuses the failed-to-connect status text, then
        /// exits like the other failure paths.
        /// </summary>
        private void OnVersionMismatch(ConnectionState state)
        {
            ArenaStars.QueuePopupDialogue(new PopupDialogueContent()
            {
                title = TinyLoc.GetText("ui_connection_version_mismatch_title"),
                message = TinyLoc.GetText("ui_connection_version_mismatch_message"),
                buttonText = TinyLoc.GetText("ui_common_ok")
            });
            SetConnectionStatusLabel(TinyLoc.GetText("ui_connection_failed_to_connect"));
            ExitToMainScreen();
        }

        /// <summary>
        /// A disconnect returns to the main screen without queuing any dialogue.
        /// </summary>
        private void OnServerDisconnect(ConnectionState state)
        {
            ExitToMainScreen();
        }

        /// <summary>
        /// Confirmation that leaving matchmaking finished. It clears the guard so a later cancel
        /// can be sent, tells ArenaStars the leave succeeded, and returns to the main screen.
        /// </summary>
        private void OnLeftMatchMaking(ConnectionState state)
        {
            _leavingMatchMaking = false;
            ArenaStars.instance.SuccessfullyLeftMatchMaking();
            ExitToMainScreen();
        }

        /// <summary>
        /// Follows the connection state machine. Entering PingServersState shows the
        /// finding-servers text. Entering ConnectToMatchServerState starts the dot animation and
        /// registers the searching-count callback. Entering JoinMultiServerState stops the dots,
        /// slides the bottom container away and registers OnJoinedRoom. When the old state was
        /// ConnectToMatchServerState, its count callback is cleared afterwards.
        /// </summary>
        private void OnServerStateChange(ConnectionState newState, ConnectionState oldState)
        {
            if (newState is PingServersState)
            {
                SetConnectionStatusLabel(TinyLoc.GetText("ui_connection_state_finding_servers"));
            }
            else if (newState is ConnectToMatchServerState)
            {
                _searching = true;
                // Stored so Tick can rebuild the same text with dots every dotInterval seconds
                // while _searching stays true.
                _token = "ui_connection_state_searching";
                SetConnectionStatusLabel(TinyLoc.GetText(_token));
                ConnectToMatchServerState ms = newState as ConnectToMatchServerState;
                // Assigned with = rather than +=, so this popup replaces any callback already on
                // that state object.
                ms.OnNumSearchingUpdated = OnNumSearchingUpdated;
                
            }
            else if (newState is JoinMultiServerState)
            {
                _searching = false;
                // Slides the bottom container from wherever it currently is down to hiddenPos over
                // windowTransSpeed, using the transIn curve.
                GAME.RunCR(TinyCR.Move(BottomContainer_Transform, BottomContainer_Transform.localPosition, hiddenPos, windowTransSpeed, TinyUI.curves.transIn, false, 0));
                SetConnectionStatusLabel(TinyLoc.GetText("ui_connection_state_joining_game"));
                JoinMultiServerState ms = newState as JoinMultiServerState;
                // The server's join response will start the opponent reveal through OnJoinedRoom.
                ms.OnJoinedRoom = OnJoinedRoom;      
            }

            // Detaching the count callback from the state being left means that state object no
            // longer updates this popup's label.
            if (oldState is ConnectToMatchServerState)
            {
                (oldState as ConnectToMatchServerState).OnNumSearchingUpdated = null;
            }
        }

        /// <summary>
        /// Writes the server's searching count into a label whose transform is active only when the
        /// showSearchingCount debug flag is set. The prefix text is not localised.
        /// </summary>
        private void OnNumSearchingUpdated(fb.NetMatchNumSearchingUpdate msg)
        {
            NumSearchingLabel_UILabel.text = "Num Searching: " + msg.NumSearching;
        }

        /// <summary>
        /// Asks the connection to start an AI match, but only if its current state is
        /// ConnectToMatchServerState. In any other state the 'as' cast yields null and the click
        /// does nothing.
        /// </summary>
        private void StartAiMatch()
        {
            ConnectToMatchServerState ms = ArenaStars.instance.serverConnection.state as ConnectToMatchServerState;
            if (ms != null)
            {
                ms.StartAiMatch();
            }
        }

        /// <summary>
        /// Callback from JoinMultiServerState. The reveal runs as a coroutine so it can wait
        /// between its steps.
        /// </summary>
        private void OnJoinedRoom(fb.NetMultiJoinRoomResponse msg)
        {
            MonoBehaviorUtility.StartCR(ShowOpponentCR(msg));
        }

        /// <summary>
        /// Opponent reveal. It detaches from connection events, hides the cancel button, spinner,
        /// count label and AI button, and waits 1 second. It then fills the free side with the
        /// first other player, slides that side in, plays the VS animation for 2 seconds, fades to
        /// white, and passes the join response to ArenaStars before LoadGame.
        /// </summary>
        private IEnumerator ShowOpponentCR(fb.NetMultiJoinRoomResponse msg)
        {
            // Listeners are removed before any waiting, so no connection event can close the popup
            // partway through the reveal.
            RemoveConnectionListeners();
            CancelButton_Transform.SetActive(false);
            if (_spinner != null)
            {
                _spinner.CmpSpinner_Transform.SetActive(false);
            }
            NumSearchingLabel_Transform.SetActive(false);
            AiButton_Transform.SetActive(false);

            yield return new WaitForSeconds(1);

            // Clears the 'joining game' text, so the panels and VS animation show with no status
            // label.
            SetConnectionStatusLabel(string.Empty);
            // Entries with no value or with our own id are skipped, and the loop breaks after the
            // first opponent. In a room of more than two players, only the first other player is
            // shown. If no entry qualifies, the VS animation still plays.
            for (int i = 0; i < msg.GameData.Value.PlayerDataLength; i++)
            {
                fb.PlayerData? pd = msg.GameData.Value.PlayerData(i);
                if (pd.HasValue && pd.Value.Id != PlayerManager.playerData.id)
                {
                    //Opponent
                    int heroCardDefId = pd.Value.HeroCardInst.Value.CardDefId;
                    // Opponent details read straight from the room data. The skin id is turned
                    // into a skin name below, and the icon id into a sprite after the side is
                    // filled.
                    int heroSkinDefId = pd.Value.HeroSkinDefId;
                    string name = pd.Value.Name;
                    ulong trophies = pd.Value.Trophies;
                    int profileIconId = pd.Value.ProfileIconId;
                    uint playerLevel = pd.Value.PlayerLevel;

                    // If no PlayerProfileIconDef exists for this id, the icon sprite is left as
                    // Init set it.
                    PlayerProfileIconDef iconDef = TinyDefinition.LookupDefinition<PlayerProfileIconDef>(pd.Value.ProfileIconId);
                    #region skin stuff
                    // Falls back to the skin name 'Standard' when the skin id has no SkinDef.
                    string skinName = "Standard";
                    SkinDef skinDef = TinyDefinition.LookupDefinition<SkinDef>(heroSkinDefId);
                    if (skinDef != null)
                    {
                        skinName = skinDef.SkinName;
                    }
                    #endregion
                    Game.PlaySound(eSoundFXType.VsScreenPlayer_2);

                    // The opponent takes the side we did not. When we prefer the left, Init put us
                    // on the left and the opponent goes right, and the other way round.
                    if (PlayerManager.PreferLeftSide())
                    {
                        //right side
                        SetRightSideData(heroCardDefId, skinName, name, trophies, profileIconId, playerLevel, theirBgColor, theirDarkBgColor, theirNameColor, true);
                        if (iconDef != null)
                        {
                            RightPlayerIcon_UISprite.spriteName = iconDef.SpriteName;
                        }
                        // Yielding the slide coroutine holds the VS animation until the info
                        // container's tween ends, while the background and spine tweens run
                        // alongside it.
                        yield return SlideRightSideInCR();
                    }
                    else
                    {
                        //left side
                        SetLeftSideData(heroCardDefId, skinName, name, trophies, profileIconId, playerLevel, theirBgColor, theirDarkBgColor, theirNameColor, true);
                        if (iconDef != null)
                        {
                            LeftPlayerIcon_UISprite.spriteName = iconDef.SpriteName;
                        }
                        yield return SlideLeftSideInCR();
                    }

                    break;
                }
            }

            // Turns on the VS container and skeleton, re-initialises the skeleton, and sets
            // 'VSIcon' on track 0 without looping. LateUpdate is called directly so the skeleton's
            // mesh is updated for the new animation in this same frame.
            Game.PlaySound(eSoundFXType.VsScreen);
            VersusContainer_Transform.SetActive(true);
            VSAnimation_SkeletonAnimation.SetActive(true);
            VSAnimation_SkeletonAnimation.Initialize(true);
            VSAnimation_SkeletonAnimation.AnimationState.SetAnimation(0, "VSIcon", false);
            VSAnimation_SkeletonAnimation.LateUpdate();

            // Holds the VS screen for 2 seconds, then waits for the overlay fade to white before
            // the join response goes to ArenaStars and the game load starts.
            yield return new WaitForSeconds(2.0f);
            yield return ScreenOverlay.instance.FadeOverlayCR(Color.white, 0, 1.0f, 0.1f);
            ArenaStars.instance.OnJoinedRoom(msg);
            ArenaStars.instance.LoadGame();
        }
        
        /// <summary>
        /// Runs each time the popup is shown. It resets the per-opening counters and guards,
        /// re-subscribes to connection events, and puts both sides back at their Awake layout. It
        /// also strips material swaps, slides in our own side if SetContent allowed it, resets the
        /// buttons and debug widgets, parks the bottom container at hiddenPos and picks a tip. The
        /// server connection is requested near the end, after the listeners are hooked.
        /// </summary>
        public override void Init()
        {
            base.Init();
            _voiceClickTime = 0;
            _triedCancellingBecauseOfPacketLosss = false;
            _curPingTestTime = 0;
            _searching = false;
            _token = string.Empty;
            _dotCount = 0;
            _dotTimer = 0;
            _dots = string.Empty;
            _leavingMatchMaking = false;

            // Remove-then-add keeps a single subscription, however many times Init runs.
            RemoveConnectionListeners();
            HookupConnectionListeners();

            LeftPlayerBG_Transform.localPosition = _leftPlayerBgStartPos;
            LeftPlayerSpineSkeleton_Transform.localPosition = _leftPlayerSpineStartPos;
            // The captured anchor is a float and NGUI's absolute offset is an int, so it is
            // truncated. Both anchors get the same value, matching how the slide-in coroutines
            // move them.
            LeftPlayerInfoContainer_UIWidget.leftAnchor.absolute = (int)_leftPlayerInfoStartAnchor;
            LeftPlayerInfoContainer_UIWidget.rightAnchor.absolute = (int)_leftPlayerInfoStartAnchor;

            RightPlayerBG_Transform.localPosition = _rightPlayerBgStartPos;
            RightPlayerSpineSkeleton_Transform.localPosition = _rightPlayerSpineStartPos;
            RightPlayerInfoContainer_UIWidget.leftAnchor.absolute = (int)_rightPlayerInfoStartAnchor;
            RightPlayerInfoContainer_UIWidget.rightAnchor.absolute = (int)_rightPlayerInfoStartAnchor;

            // Every skeleton and def pairing is cleared. RemoveAltSkin skips a null def and any
            // material the skeleton has no override for, so unused pairings do nothing, and on the
            // first opening, when both defs are null, all four calls do nothing.
            RemoveAltSkin(LeftPlayerSpineSkeleton_SkeletonAnimation, _leftPrincessDef);
            RemoveAltSkin(LeftPlayerSpineSkeleton_SkeletonAnimation, _rightPrincessDef);
            RemoveAltSkin(RightPlayerSpineSkeleton_SkeletonAnimation, _leftPrincessDef);
            RemoveAltSkin(RightPlayerSpineSkeleton_SkeletonAnimation, _rightPrincessDef);

            //Sometimes these game objects can be unassigned atlases if the user clicked away from this dialoge before
            //the server said "Join that room" so we handle that
            if (PlayerManager.PreferLeftSide())
            {
                // Our own icon goes on the side we prefer, the same side the own-side slide-in
                // below uses.
                LeftPlayerIcon_UISprite.spriteName = PlayerManager.PlayerProfileIcon;
            }
            else
            {
                RightPlayerIcon_UISprite.spriteName = PlayerManager.PlayerProfileIcon;
            }
            
            //These get assigned in SetLeftSideData and SetRightSideData, but since we use them after the first one, set them to null
            _leftPrincessDef = null;
            _rightPrincessDef = null;

            //Show our "slide in"
            if (_shownOurSlideIn == false)
            {
                // Set before the side is filled, so this block will not run again until SetContent
                // clears the flag.
                _shownOurSlideIn = true;
                // Passes the card def's own id. The side-data methods look up the CardDef and then
                // follow its typeDefId to the PrincessDef.
                int heroCardDefId = PlayerManager.CurrentPrincessCardDef.id;
                string name = PlayerManager.playerData.name;
                ulong trophies = (ulong)PlayerManager.Trophies;
                int profileIconId = PlayerManager.ProfileIconId;
                uint playerLevel = PlayerManager.PlayerLevel;
                string heroSkinName = PlayerManager.GetEquippedSkinNameForHeroCardDefId(heroCardDefId);
                if (PlayerManager.PreferLeftSide())
                {
                    // Our own side uses the 'our' colours and the default useAltSkin false, so no
                    // material swaps are applied to our hero.
                    SetLeftSideData(heroCardDefId, heroSkinName, name, trophies, profileIconId, playerLevel, ourBgColor, ourDarkBgColor, ourNameColor);
                    MonoBehaviorUtility.StartCR(SlideLeftSideInCR());
                    
                    // Empties the other side's skeleton by clearing its data asset and
                    // re-initialising it, so no hero from an earlier match is drawn there while
                    // searching.
                    RightPlayerSpineSkeleton_SkeletonAnimation.skeletonDataAsset = null;
                    RightPlayerSpineSkeleton_SkeletonAnimation.Initialize(true);
                }
                else
                {
                    SetRightSideData(heroCardDefId, heroSkinName, name, trophies, profileIconId, playerLevel, ourBgColor, ourDarkBgColor, ourNameColor);
                    MonoBehaviorUtility.StartCR(SlideRightSideInCR());
                    
                    LeftPlayerSpineSkeleton_SkeletonAnimation.skeletonDataAsset = null;
                    LeftPlayerSpineSkeleton_SkeletonAnimation.Initialize(true);
                }

                Game.PlaySound(eSoundFXType.VsScreenPlayer_1);
            }

            SetConnectionStatusLabel(TinyLoc.GetText("ui_connection_state_connecting"));
            // Assigned on every Init. Repeated Inits simply overwrite the same callback.
            CancelButton_TinyButton.clickCallback = OnCancelClicked;

            CancelButton_Transform.SetActive(true);
            if (_spinner != null)
            {
                _spinner.CmpSpinner_Transform.SetActive(true);
            }
            // The AI button and searching-count label follow debug flags, the same two flags
            // SetContent applies.
            AiButton_Transform.SetActive(DefManager.globalGameDefs.debugFlags.showMakeAiGoNow);
            NumSearchingLabel_Transform.SetActive(DefManager.globalGameDefs.debugFlags.showSearchingCount);
            // The VS container and animation stay hidden until ShowOpponentCR turns them on.
            VersusContainer_Transform.SetActive(false);
            VSAnimation_SkeletonAnimation.SetActive(false);

            // Places hiddenPos below the screen's local bottom-middle point by the container
            // height divided by 1.8. For example, a container 360 units high ends up 200 units
            // below that point.
            hiddenPos = TinyUI.LocalMidBot().AddY(-(BottomContainer_UIWidget.height / 1.8f));    //Different enough to warrant local calculation
            // Snapped here now so TransInCR can tween it up to startPos.
            BottomContainer_Transform.localPosition = hiddenPos;
            
            // Shows a new tip on every opening, which also pops one tip from the saved stack.
            SetTipText();

            // The wireless warning starts fully transparent each opening, and
            // Game.TryShowConnectionWarning fades it in from there later in Tick.
            WirelessWarning_UIWidget.alpha = 0;
            ArenaStars.instance.ConnectToServer();
            TinyUI.SetMaxDimensions(WirelessWarning_UIWidget);
        }

        /// <summary>
        /// Refuses Escape closing while canEscape is false, which is after a match has been found.
        /// Otherwise the base class decides.
        /// </summary>
        public override bool CanCloseWithEscape()
        {
            if (!canEscape)
            {
                return false;
            }
            return base.CanCloseWithEscape();
        }

        /// <summary>
        /// Pops the next tip key from a shuffled stack kept in local settings, so tips do not
        /// repeat until the stack runs out. The stack is rebuilt and saved when it is missing, when
        /// it is empty, or when the player's arena tier differs from the tier it was built for. A
        /// rebuild merges every 'ui_loading_tip_' key with the 'arena_tip_' keys for the current
        /// tier.
        /// </summary>
        private void SetTipText()
        {
            TipData tipData = ArenaStars.localSettings.tipData;
            if (tipData == null || tipData.currentPlayerTier != PlayerManager.ArenaTier || tipData.currentTips == null || tipData.currentTips.Count == 0)
            {
                List<string> genericTips = TinyLoc.GetTokensBeginningWith("ui_loading_tip_");
                tipData = new TipData();
                tipData.currentPlayerTier = PlayerManager.ArenaTier;
                tipData.currentTips = new Stack<string>();
                // Tier-specific keys are found by the 'arena_tip_' prefix followed by the tier
                // value. A null result adds nothing, leaving only the generic tips.
                List<string> arenaTipsForThisTier = TinyLoc.GetTokensBeginningWith("arena_tip_" + tipData.currentPlayerTier);
                if (arenaTipsForThisTier != null)
                {
                    for (int i = 0; i < arenaTipsForThisTier.Count; i++)
                    {
                        genericTips.Add(arenaTipsForThisTier[i]);
                    }
                }
                // The list is shuffled before pushing, so the pop order is random. Pushing
                // reverses the list, which makes no difference after a shuffle.
                genericTips.Shuffle();
                for (int i = 0; i < genericTips.Count; i++)
                {
                    tipData.currentTips.Push(genericTips[i]);
                }
                // Only the rebuilt stack is saved here. A pop on a stack that already existed
                // changes the in-memory settings object.
                ArenaStars.localSettings.tipData = tipData;
                ArenaStars.SaveSettingsLocally();
            }

            // If neither prefix matched any key, the stack is empty and the label keeps its
            // previous text. The empty stack also makes the next call try to rebuild.
            if(tipData.currentTips.Count > 0)
            {
                string tip = tipData.currentTips.Pop();
                TipLabel_UILabel.text = TinyLoc.GetText(tip);
            }
        }

        /// <summary>
        /// Sends at most one leave request. Further clicks, Escape presses or the packet-loss
        /// cancel are ignored until the LeftMatchMaking event, Init or SetContent clears the guard.
        /// </summary>
        private void OnCancelClicked()
        {
            if (!_leavingMatchMaking)
            {
                _leavingMatchMaking = true;
                ArenaStars.instance.LeaveMatchMaking();
            }
        }

        private void SetConnectionStatusLabel(string text)
        {
            StatusLabel_UILabel.text = text;
        }

        /// <summary>
        /// Changes only the x of the searching container's local position, keeping y and z as they
        /// are.
        /// </summary>
        private void SetSearchingContainerXPos(float x)
        {
            Vector3 pos = SearchingContainer_Transform.localPosition;
            pos.x = x;
            SearchingContainer_Transform.localPosition = pos;
        }

        /// <summary>
        /// Adds each of the def's material swaps to the skeleton's override map. If an original
        /// material already has an entry, its existing replacement is kept rather than overwritten,
        /// so applying the same def twice changes nothing.
        /// </summary>
        private void ApplyAltSkin(Spine.Unity.SkeletonAnimation skeleton, PrincessDef def)
        {
            for (int i = 0; i < def.materialSwaps.Length; i++)
            {
                UnitMaterialSwap swap = def.materialSwaps[i];
                if(skeleton.CustomMaterialOverride.ContainsKey(swap.OriginalMaterial) == false)
                {
                    skeleton.CustomMaterialOverride.Add(swap.OriginalMaterial, swap.NewMaterial);
                }
            }
        }

        /// <summary>
        /// Removes the override entry for each original material in the def's swap list, whatever
        /// replacement it currently maps to. A null def does nothing, which Init relies on for
        /// sides that were never filled.
        /// </summary>
        private void RemoveAltSkin(Spine.Unity.SkeletonAnimation skeleton, PrincessDef def)
        {
            if(def != null)
            {
                for (int i = 0; i < def.materialSwaps.Length; i++)
                {
                    UnitMaterialSwap swap = def.materialSwaps[i];
                    if (skeleton.CustomMaterialOverride.ContainsKey(swap.OriginalMaterial))
                    {
                        skeleton.CustomMaterialOverride.Remove(swap.OriginalMaterial);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the left panel. It sets the background colours, builds a new spine animation
        /// instance facing right that loops the ScreenVersus animation, optionally applies material
        /// swaps, and sets the hero name, player name and colour, trophy count and level labels.
        /// The icon sprite is set by the callers, not here.
        /// </summary>
        public void SetLeftSideData(int heroCardDefId, string heroSkinName, string playerName, ulong trophies, int playerIconId, uint playerLevel, Color bgColor, Color darkBgColor, eLabelColorType playerNameColor, bool useAltSkin = false)
        {
            LeftPlayerBG_UISprite.color = bgColor;
            LeftPlayerDarkBG_UISprite.color = darkBgColor;

            // The CardDef is looked up first, and its typeDefId leads to the PrincessDef. That def
            // is remembered so the next Init can strip its swaps from the skeleton.
            CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(heroCardDefId);
            PrincessDef cardTypeDef = TinyDefinition.LookupDefinition<PrincessDef>(cardDef.typeDefId);
            _leftPrincessDef = cardTypeDef;
            // A new TinySpineAnimationInst replaces any previous one on every call, bound to the
            // left skeleton component.
            _leftAnimations = new TinySpineAnimationInst(null, cardTypeDef.animationDef, cardTypeDef, LeftPlayerSpineSkeleton_SkeletonAnimation);
            _leftAnimations.Initialize(eUnitFacingDirection.Right, heroSkinName);
            _leftAnimations.PlayAnimation(eSpineAnimationType.ScreenVersus, 0, 1, true);
            // Only ShowOpponentCR passes true. Init's own-side calls use the default false.
            if (useAltSkin)
            {
                ApplyAltSkin(LeftPlayerSpineSkeleton_SkeletonAnimation, cardTypeDef);
            }
            LeftPlayerHeroName_UILabel.text = cardDef.Name;

            LeftPlayerName_UILabel.text = playerName;
            LeftPlayerName_TinyLabel.SetColor(playerNameColor);
            LeftPlayerTrophyCount_UILabel.text = ((int)trophies).ToCommaString();

            // The level text comes from the 'generic_level' string with every '{LEVEL}' replaced
            // by the number. For example, level 7 puts '7' wherever that placeholder appears.
            LeftPlayerLevel_UILabel.text = TinyLoc.GetText("generic_level").Replace("{LEVEL}", playerLevel.ToString());
        }

        /// <summary>
        /// Runs three tweens, each 0.2s on the overshoot curve and staggered by 0.1s. The
        /// background moves from its start to the origin at once, the spine moves to x = 200 after
        /// 0.1s, and the info anchors move from their start to 500 after 0.2s. Only the last tween
        /// is yielded, so the coroutine ends when the info container lands, about 0.4s after
        /// starting.
        /// </summary>
        private IEnumerator SlideLeftSideInCR()
        {
            float delay = 0.1f;
            MonoBehaviorUtility.StartCR(TinyCR.Move(LeftPlayerBG_Transform, _leftPlayerBgStartPos, Vector3.zero, 0.2f, TinyUI.CurrentSettings.curves.hugeOverShoot));

            Vector3 spineEndPos = _leftPlayerSpineStartPos;
            // Only x changes. y and z stay at the captured start position.
            spineEndPos.x = 200;
            MonoBehaviorUtility.StartCR(TinyCR.Move(LeftPlayerSpineSkeleton_Transform, _leftPlayerSpineStartPos, spineEndPos, 0.2f, TinyUI.CurrentSettings.curves.hugeOverShoot, false, delay));

            float anchorEndPos = 500.0f;
            // FloatCounter calls back with each interpolated value. It is truncated to int and
            // written to both anchors, so both edges of the container move together.
            yield return TinyCR.FloatCounter(delegate (float val)
            {
                LeftPlayerInfoContainer_UIWidget.leftAnchor.absolute = (int)val;
                LeftPlayerInfoContainer_UIWidget.rightAnchor.absolute = (int)val;
            }, _leftPlayerInfoStartAnchor, anchorEndPos, 0.2f, TinyUI.CurrentSettings.curves.hugeOverShoot, 2 * delay);
        }

        /// <summary>
        /// Mirror of SetLeftSideData for the right panel. The spine faces left and the 'right'
        /// fields and def are used.
        /// </summary>
        public void SetRightSideData(int heroCardDefId, string heroSkinName, string playerName, ulong trophies, int playerIconId, uint playerLevel, Color bgColor, Color darkBgColor, eLabelColorType playerNameColor, bool useAltSkin = false)
        {
            RightPlayerBG_UISprite.color = bgColor;
            RightPlayerDarkBG_UISprite.color = darkBgColor;

            CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(heroCardDefId);
            PrincessDef cardTypeDef = TinyDefinition.LookupDefinition<PrincessDef>(cardDef.typeDefId);
            _rightPrincessDef = cardTypeDef;
            _rightAnimations = new TinySpineAnimationInst(null, cardTypeDef.animationDef, cardTypeDef, RightPlayerSpineSkeleton_SkeletonAnimation);
            _rightAnimations.Initialize(eUnitFacingDirection.Left, heroSkinName);
            _rightAnimations.PlayAnimation(eSpineAnimationType.ScreenVersus, 0, 1, true);
            if (useAltSkin)
            {
                ApplyAltSkin(RightPlayerSpineSkeleton_SkeletonAnimation, cardTypeDef);
            }
            RightPlayerHeroName_UILabel.text = cardDef.Name;

            RightPlayerName_UILabel.text = playerName;
            RightPlayerName_TinyLabel.SetColor(playerNameColor);
            RightPlayerTrophyCount_UILabel.text = ((int)trophies).ToCommaString();

            RightPlayerLevel_UILabel.text = TinyLoc.GetText("generic_level").Replace("{LEVEL}", playerLevel.ToString());
        }

        /// <summary>
        /// Mirror of SlideLeftSideInCR toward negative x. The spine ends at x = -200 and the
        /// anchors at -500, with the same 0.1s stagger and 0.2s durations.
        /// </summary>
        private IEnumerator SlideRightSideInCR()
        {
            float delay = 0.1f;
            MonoBehaviorUtility.StartCR(TinyCR.Move(RightPlayerBG_Transform, _rightPlayerBgStartPos, Vector3.zero, 0.2f, TinyUI.CurrentSettings.curves.hugeOverShoot));

            Vector3 spineEndPos = _rightPlayerSpineStartPos;
            spineEndPos.x = -200;
            MonoBehaviorUtility.StartCR(TinyCR.Move(RightPlayerSpineSkeleton_Transform, _rightPlayerSpineStartPos, spineEndPos, 0.2f, TinyUI.CurrentSettings.curves.hugeOverShoot, false, delay));

            float anchorEndPos = -500.0f;
            yield return TinyCR.FloatCounter(delegate (float val)
            {
                RightPlayerInfoContainer_UIWidget.leftAnchor.absolute = (int)val;
                RightPlayerInfoContainer_UIWidget.rightAnchor.absolute = (int)val;
            }, _rightPlayerInfoStartAnchor, anchorEndPos, 0.2f, TinyUI.CurrentSettings.curves.hugeOverShoot, 2 * delay);
        }

        /// <summary>
        /// Per-frame update with dt in seconds. In order, it runs the base tick and the spinner,
        /// handles Escape as a cancel, animates the dots and counts down the voice cooldown while
        /// searching, then runs the ping timer and the connection-warning check.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
            if (_spinner != null)
            {
                _spinner.Tick(dt);
            }

            // Escape while focused requests leaving matchmaking rather than just closing.
            // canEscape blocks this once a match is found, and the inner check keeps repeated
            // presses from sending more requests.
            if (state == DisplayState.Focused && Input.GetKeyUp(KeyCode.Escape) && canEscape && hasFocus)
            {
                if (!_leavingMatchMaking)
                {
                    OnCancelClicked();
                }
            }

            if (_searching)
            {
                // The voice cooldown counts down only here, inside the searching branch.
                _voiceClickTime -= dt;
                _dotTimer += dt;
                if (_dotTimer >= dotInterval)
                {
                    _dotTimer = 0;
                    // The dot string is built from the count before this update's increment, so
                    // the first update after searching starts shows the text with no dots.
                    _dots = new string('.', _dotCount);
                    // The localised text is fetched again from _token on every update, then the
                    // dots are appended.
                    string str = TinyLoc.GetText(_token) + _dots;
                    SetConnectionStatusLabel(str);
                    _dotCount++;
                    // The modulo keeps the count in the range 0 to maxDotCount. For example, with
                    // maxDotCount 4, a count of 4 becomes 5, and 5 % 5 = 0.
                    _dotCount = _dotCount % (maxDotCount + 1);
                }
            }

            // While servers are being pinged, the timer is held at zero. In any other state, and
            // when serverConnection is null, the timer counts up, and the warning check starts
            // once it reaches PING_TESTING_TIME.
            if (ArenaStars.instance.serverConnection != null && ArenaStars.instance.serverConnection.state is PingServersState)
            {
                _curPingTestTime = 0;
            }
            else
            {
                if (_curPingTestTime >= PING_TESTING_TIME)
                {
                    // The helper is given the warning widget, the smoothing value and whether we
                    // are searching. Its bool result gates the packet-loss check below.
                    bool show = Game.TryShowConnectionWarning(WirelessWarning_UIWidget, ref wirelessAlphaV, _searching);

                    if (show)
                    {
                        // packetLoss is divided by 65536 to give a fraction. Cancel is pressed
                        // once the warning is at least 0.97 opaque and the fraction is at least
                        // 0.15. For example, a packetLoss of 13107 gives 0.2, which qualifies.
                        float percentage = (float)ArenaStars.instance.serverConnection.clientPeer.packetLoss / 65536f;
                        if(!_triedCancellingBecauseOfPacketLosss && WirelessWarning_UIWidget.alpha >= 0.97f && percentage >= 0.15f)
                        {
                            // Set before pressing the button, so this fires once per Init. The
                            // press goes through OnCancelClicked, so the _leavingMatchMaking guard
                            // still applies.
                            _triedCancellingBecauseOfPacketLosss = true;
                            CancelButton_TinyButton.RunButtonCode();
                        }
                    }
                }
                else
                {
                    _curPingTestTime += dt;
                }
            }            
        }

        /// <summary>
        /// Only the base cleanup runs. Listener removal happens in Init and ShowOpponentCR.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

        }

        /// <summary>
        /// Clears the cancel guard and the own-slide-in flag, so the next Init fills and slides in
        /// our side again. It also applies the two debug flags to the AI button and the
        /// searching-count label.
        /// </summary>
        public override void SetContent(object content = null)
        {
            base.SetContent(content);

            _leavingMatchMaking = false;
            _shownOurSlideIn = false;
            AiButton_Transform.SetActive(DefManager.globalGameDefs.debugFlags.showMakeAiGoNow);
            NumSearchingLabel_Transform.SetActive(DefManager.globalGameDefs.debugFlags.showSearchingCount);
        }

        

        /// <summary>
        /// Makes the tip label visible, starts the bottom container's slide from hiddenPos up to
        /// startPos without waiting for it, and yields one frame.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            TipLabel_Transform.SetActive(true);
            GAME.RunCR(TinyCR.Move(BottomContainer_Transform, hiddenPos, startPos, windowTransSpeed, TinyUI.curves.transIn, false));
            yield return null;
        }

        /// <summary>
        /// Whenever the popup transitions out, resets Game's next-match deck index to -1 and clears
        /// the practice-match flag.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            Game.nextMatchDeckIndex = -1;
            Game.nextMatchIsPracticeMatch = false;
            yield return null;
        }
	}
}
