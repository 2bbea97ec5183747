/*
 * Drives the in-match HUD: it binds its own child widgets, resets and rebuilds the shared
 * ScreenOverlay for a new match, runs the intro sequence, and then updates the timer, health bars,
 * mana, engine-death effects and ping every frame. Awake must run first, because it sets the
 * static instance and every widget reference. Content must then be set, as through SetContent,
 * before Init or Tick, since both read content.game. Init sets inHpFillEffect and hides the
 * overlay. GameReadyCR plays the intros, reveals the overlay and clears inHpFillEffect once the
 * bars have filled, and from then on Tick writes real values into the bars. The static helpers are
 * also used from outside and read ScreenOverlay.instance, Game.instance and ScreenGame.instance
 * directly.
 */
using TinyJSON;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
    public class ScreenGame : UIBase
    {
        /// <summary>
        /// Each reference below is filled by Awake from a lookup keyed by the child object's name
        /// joined to the component type. NonSerialized keeps Unity from saving these values with
        /// the object, so Awake is the only place that sets them here.
        /// </summary>
        [System.NonSerialized]
        public BoxCollider2D LeaveTestDeckButton_BoxCollider2D;
        [System.NonSerialized]
        public MeshFilter SpineAnim_MeshFilter;
        [System.NonSerialized]
        public MeshFilter StarBurstSpineAnim_MeshFilter;
        [System.NonSerialized]
        public MeshRenderer SpineAnim_MeshRenderer;
        [System.NonSerialized]
        public MeshRenderer StarBurstSpineAnim_MeshRenderer;
        [System.NonSerialized]
        public ScreenGame ScreenGame_ScreenGame;
        [System.NonSerialized]
        public Spine.Unity.SkeletonAnimation SpineAnim_SkeletonAnimation;
        [System.NonSerialized]
        public Spine.Unity.SkeletonAnimation StarBurstSpineAnim_SkeletonAnimation;
        [System.NonSerialized]
        public TinyButton LeaveTestDeckButton_TinyButton;
        [System.NonSerialized]
        public TinyLabel StateLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel DebugLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel StatusLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel LeaveTestDeckButtonLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel WaitingLabel_TinyLabel;
        [System.NonSerialized]
        public Transform ScreenGame_Transform;
        [System.NonSerialized]
        public Transform StateLabel_Transform;
        [System.NonSerialized]
        public Transform DebugLabel_Transform;
        [System.NonSerialized]
        public Transform SpineAnim_Transform;
        [System.NonSerialized]
        public Transform StarBurstSpineAnim_Transform;
        [System.NonSerialized]
        public Transform StatusLabel_Transform;
        [System.NonSerialized]
        public Transform LeaveTestDeckContainer_Transform;
        [System.NonSerialized]
        public Transform LeaveTestDeckButton_Transform;
        [System.NonSerialized]
        public Transform LeaveTestDeckButtonBacking2_Transform;
        [System.NonSerialized]
        public Transform LeaveTestDeckButtonInner_Transform;
        [System.NonSerialized]
        public Transform LeaveTestDeckButtonLabel_Transform;
        [System.NonSerialized]
        public Transform WaitingContainer_Transform;
        [System.NonSerialized]
        public Transform WaitingSpinnerContainer_Transform;
        [System.NonSerialized]
        public Transform WaitingLabel_Transform;
        [System.NonSerialized]
        public UILabel StateLabel_UILabel;
        [System.NonSerialized]
        public UILabel DebugLabel_UILabel;
        [System.NonSerialized]
        public UILabel StatusLabel_UILabel;
        [System.NonSerialized]
        public UILabel LeaveTestDeckButtonLabel_UILabel;
        [System.NonSerialized]
        public UILabel WaitingLabel_UILabel;
        [System.NonSerialized]
        public UIPanel ScreenGame_UIPanel;
        [System.NonSerialized]
        public UISprite LeaveTestDeckButton_UISprite;
        [System.NonSerialized]
        public UISprite LeaveTestDeckButtonBacking2_UISprite;
        [System.NonSerialized]
        public UISprite LeaveTestDeckButtonInner_UISprite;

        /// <summary>
        /// Set in Awake. Static helpers such as ShakeEngineHPBar read ScreenGame.instance.content,
        /// so they need a screen that has already woken and received content.
        /// </summary>
        public static ScreenGame instance;
        /// <summary>
        /// Set by SetContent through an as-cast, so it becomes null when the object passed is not a
        /// ScreenGameContent.
        /// </summary>
        public ScreenGameContent content;
        /// <summary>
        /// The whole second shown on the timer in the previous Tick. It starts at 0, and
        /// GameReadyCR puts it back to 0; that value is what lets Tick's first Match tick show the
        /// full length.
        /// </summary>
        int lastGameTime;

        /// <summary>
        /// Seconds the intro takes to count the timer label up from 0 to the match length.
        /// </summary>
        public float timerStartCountTime = 0.5f;

        /// <summary>
        /// hpBarFillTime is how long the intro fill of every bar from 0 to 1 lasts. hpBarFillWait
        /// is the pause after the fill before inHpFillEffect is cleared.
        /// </summary>
        public float hpBarFillTime = 0.75f;
        public float hpBarFillWait = 0.5f;
        /// <summary>
        /// Given in percent, 0 to 100. Tick divides it by 100 and compares the result with the
        /// local princess's health fraction to scale the damage overlay.
        /// </summary>
        public float damageOverlayStartPercent = 10f;

        [System.NonSerialized]
        public bool inHpFillEffect = false;

        [System.NonSerialized]
        public float lastMana = 0f;
        /// <summary>
        /// Tick reads these from myPlayerData, or drains currentMana to 0 after engine death, and
        /// then passes them to UpdateManaSection.
        /// </summary>
        public float currentMana = 0f;
        public float maxMana = 0f;
        /// <summary>
        /// These hold the velocity state for smoothing. manaDepleteV belongs to the mana
        /// behind-fill bar, and manaValDepleteV to draining currentMana towards 0 after our engine
        /// dies.
        /// </summary>
        public float manaDepleteV = 0f;
        public float manaValDepleteV = 0f;
        public float manaFillV = 0f;

        /// <summary>
        /// Used by Tick once the remaining time reaches the final warning, each time the displayed
        /// second drops.
        /// </summary>
        public ShakeParams onLowTimeShake;
        public TinySprite.HighlightArgs onLowTimeHighlight;
        public TinySprite.HighlightArgs onLowTimeStarHighlight;

        /// <summary>
        /// These flags form the engine-death sequence. handlingEngineDeath latches the first tick
        /// our engine is seen dead. spawnedInManaExplosion limits the jar explosion to one.
        /// finishedHandlingEngineDeath turns true once the tint transition completes. Init clears
        /// the first and last of these.
        /// </summary>
        public bool handlingEngineDeath = false;
        public bool spawnedInManaExplosion = false;
        public bool finishedHandlingEngineDeath = false;

        /// <summary>
        /// A countdown in seconds, lowered by dt on every tick once the intro fill is over. It is
        /// reset to 1 when death starts, and most death visuals wait until it reaches 0 or below.
        /// </summary>
        public float handlingEngineDeathWait = 1f;
        /// <summary>
        /// Seconds counted after the wait ends, divided by engineDeadTransTime to give the
        /// transition fraction.
        /// </summary>
        public float engineDeathHandleTime = 0f;
        /// <summary>
        /// Runs only after the transition finishes and drives the PingPong pulse of the dead mana
        /// bar and icons.
        /// </summary>
        public float engineDeathAccumTime = 0f;
        /// <summary>
        /// Counts down to the next spark. It starts at 0, so the first spark spawns on the first
        /// tick after the transition completes.
        /// </summary>
        public float engineDeathSparkTime = 0f;

        /// <summary>
        /// Both flags are cleared by Init for each new match.
        /// </summary>
        public bool shownIncreasedManaEffect = false;
        public bool shownOvertimeEffect = false;

        /// <summary>
        /// The three team fighter buttons from CreateTeamFighterButtons. A button's list position
        /// is the index into myPlayerData.cardButtons and is matched against
        /// SummonTeamFighterResponse.Index.
        /// </summary>
        List<CmpCardButton> _cardButtons = new List<CmpCardButton>();
        List<CmpAbilityButton> _abilityButtons = new List<CmpAbilityButton>();

        /// <summary>
        /// Spawned once in Awake and ticked by Tick only while it exists.
        /// </summary>
        CmpSpinner _waitingSpinner;

        /// <summary>
        /// Recomputed by Tick: it is set to false at the start of the engine section and changes
        /// only while the intro fill is over, so it stays false during the fill.
        /// </summary>
        public bool ourEngineDied = false;

        public ScreenGame()
        {
        }

        /// <summary>
        /// Builds the component dictionary once, then binds every reference field by its key before
        /// spawning the spinner and wiring the button.
        /// </summary>
        public void Awake()
        {
            Dictionary<string, Component> dic;
            InstaFinderUtils.Dic(gameObject, out dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButton_BoxCollider2D, "LeaveTestDeckButton_BoxCollider2D", dic);
            InstaFinderUtils.Set(ref SpineAnim_MeshFilter, "SpineAnim_MeshFilter", dic);
            InstaFinderUtils.Set(ref StarBurstSpineAnim_MeshFilter, "StarBurstSpineAnim_MeshFilter", dic);
            InstaFinderUtils.Set(ref SpineAnim_MeshRenderer, "SpineAnim_MeshRenderer", dic);
            InstaFinderUtils.Set(ref StarBurstSpineAnim_MeshRenderer, "StarBurstSpineAnim_MeshRenderer", dic);
            InstaFinderUtils.Set(ref ScreenGame_ScreenGame, "ScreenGame_ScreenGame", dic);
            InstaFinderUtils.Set(ref SpineAnim_SkeletonAnimation, "SpineAnim_SkeletonAnimation", dic);
            InstaFinderUtils.Set(ref StarBurstSpineAnim_SkeletonAnimation, "StarBurstSpineAnim_SkeletonAnimation", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButton_TinyButton, "LeaveTestDeckButton_TinyButton", dic);
            InstaFinderUtils.Set(ref StateLabel_TinyLabel, "StateLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref DebugLabel_TinyLabel, "DebugLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref StatusLabel_TinyLabel, "StatusLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButtonLabel_TinyLabel, "LeaveTestDeckButtonLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref WaitingLabel_TinyLabel, "WaitingLabel_TinyLabel", dic);
            InstaFinderUtils.Set(ref ScreenGame_Transform, "ScreenGame_Transform", dic);
            InstaFinderUtils.Set(ref StateLabel_Transform, "StateLabel_Transform", dic);
            InstaFinderUtils.Set(ref DebugLabel_Transform, "DebugLabel_Transform", dic);
            InstaFinderUtils.Set(ref SpineAnim_Transform, "SpineAnim_Transform", dic);
            InstaFinderUtils.Set(ref StarBurstSpineAnim_Transform, "StarBurstSpineAnim_Transform", dic);
            InstaFinderUtils.Set(ref StatusLabel_Transform, "StatusLabel_Transform", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckContainer_Transform, "LeaveTestDeckContainer_Transform", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButton_Transform, "LeaveTestDeckButton_Transform", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButtonBacking2_Transform, "LeaveTestDeckButtonBacking2_Transform", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButtonInner_Transform, "LeaveTestDeckButtonInner_Transform", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButtonLabel_Transform, "LeaveTestDeckButtonLabel_Transform", dic);
            InstaFinderUtils.Set(ref WaitingContainer_Transform, "WaitingContainer_Transform", dic);
            InstaFinderUtils.Set(ref WaitingSpinnerContainer_Transform, "WaitingSpinnerContainer_Transform", dic);
            InstaFinderUtils.Set(ref WaitingLabel_Transform, "WaitingLabel_Transform", dic);
            InstaFinderUtils.Set(ref StateLabel_UILabel, "StateLabel_UILabel", dic);
            InstaFinderUtils.Set(ref DebugLabel_UILabel, "DebugLabel_UILabel", dic);
            InstaFinderUtils.Set(ref StatusLabel_UILabel, "StatusLabel_UILabel", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButtonLabel_UILabel, "LeaveTestDeckButtonLabel_UILabel", dic);
            InstaFinderUtils.Set(ref WaitingLabel_UILabel, "WaitingLabel_UILabel", dic);
            InstaFinderUtils.Set(ref ScreenGame_UIPanel, "ScreenGame_UIPanel", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButton_UISprite, "LeaveTestDeckButton_UISprite", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButtonBacking2_UISprite, "LeaveTestDeckButtonBacking2_UISprite", dic);
            InstaFinderUtils.Set(ref LeaveTestDeckButtonInner_UISprite, "LeaveTestDeckButtonInner_UISprite", dic);

            // The spinner goes one depth below the waiting label, so the label draws over it.
            _waitingSpinner = CmpSpinner.Spawn(WaitingSpinnerContainer_Transform);
            _waitingSpinner.SetDepth(WaitingLabel_UILabel.depth - 1);

            // Assigned only after every reference and the spinner exist, so static callers never
            // get a half-bound screen.
            instance = this;

            // Clicking the leave button sends the leave request through LeaveTestDeck.
            LeaveTestDeckButton_TinyButton.clickCallback = LeaveTestDeck;
        }

        /// <summary>
        /// Runs the base handling first, then keeps a typed copy that Init, Tick and the static
        /// helpers use.
        /// </summary>
        public override void SetContent(object content = null)
        {
            base.SetContent(content);
            this.content = content as ScreenGameContent;
        }

        /// <summary>
        /// The intro runs as a coroutine on this MonoBehaviour, so Unity stops it if this object is
        /// deactivated.
        /// </summary>
        public void OnGameReady()
        {
            StartCoroutine(GameReadyCR());
        }

        /// <summary>
        /// Starts each engine's intro at the same time through MonoBehaviorUtility.StartCR, then
        /// waits until every engine reports finishedIntroAnimation. WaitWhile checks the predicate
        /// once per frame, and an empty list ends the wait at once because allFinished stays true.
        /// </summary>
        public static IEnumerator MoveEnginesInCR(List<EngineAvatar> engines)
        {
            for (int i = 0; i < engines.Count; i++)
            {
                EngineAvatar engine = engines[i];

                MonoBehaviorUtility.StartCR(engine.PlayEngineIntroSequenceCR());
            }

            yield return new WaitWhile(() =>
            {
                bool allFinished = true;
                for (int i = 0; i < engines.Count; i++)
                {
                    EngineAvatar engine = engines[i];
                    allFinished = allFinished && engine.finishedIntroAnimation;
                }

                return !allFinished;
            });
        }

        /// <summary>
        /// Works like MoveEnginesInCR but for princess avatars, waiting until each one's
        /// donePrincessIntro is true.
        /// </summary>
        public static IEnumerator SpawnPrincesesCR(List<UnitAvatar> princesses)
        {
            for (int i = 0; i < princesses.Count; i++)
            {
                UnitAvatar princess = princesses[i];

                MonoBehaviorUtility.StartCR(princess.PlayPrincessIntroSequenceCR());
            }

            yield return new WaitWhile(() =>
            {
                bool allFinished = true;
                for (int i = 0; i < princesses.Count; i++)
                {
                    UnitAvatar princess = princesses[i];
                    allFinished = allFinished && princess.donePrincessIntro;
                }

                return !allFinished;
            });
        }

        /// <summary>
        /// The intro runs in sequence: hide the spinner, fade out the waiting label, play engine
        /// intros, then princess intros, and reveal and zero the overlay. Next it starts the bar
        /// fill and timer count-up without waiting on them, shows Ready and Fight, and finally
        /// resets lastGameTime.
        /// </summary>
        IEnumerator GameReadyCR()
        {
            // Starting from 0 makes the first mana reading after the intro count as a gain, if it
            // floors above 0.
            lastMana = 0f;

            WaitingSpinnerContainer_Transform.SetActive(false);

            yield return TinyCR.Fade(FadeWaitingLabel, 1f, 0f, 0.5f);

            yield return MoveEnginesInCR(Game.instance.engines);

            List<UnitAvatar> princesses = new List<UnitAvatar>();
            princesses.Add(Game.currentPrincessAvatar);
            princesses.Add(Game.opponentPrincessAvatar);

            yield return SpawnPrincesesCR(princesses);

            ScreenOverlay.instance.NextTeamFighterContainer_Transform.SetActive(true);

            // The mask is built by OR-ing flags, so this one call reveals every listed overlay
            // element together. Init had hidden them all with None.
            GAME.ShowOverlayBits(OverlayElementType.leftInfo | OverlayElementType.rightInfo |
                                OverlayElementType.timer | OverlayElementType.abilities |
                                OverlayElementType.teamFighters | OverlayElementType.KOContainers);

            ScreenOverlay.instance.LeftEngineLabel_UILabel.text = string.Empty;
            ScreenOverlay.instance.RightEngineLabel_UILabel.text = string.Empty;

            // Every fill and behind-fill is zeroed here, so the count-up starts from empty bars
            // and not from the last match's values.
            ScreenOverlay.instance.ManaBarFill_UISprite.fillAmount = 0f;
            ScreenOverlay.instance.ManaBarBehindFill_UISprite.fillAmount = 0f;

            ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite.fillAmount = 0f;
            ScreenOverlay.instance.LeftPrincessHealthFill_UISprite.fillAmount = 0f;

            ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite.fillAmount = 0f;
            ScreenOverlay.instance.LeftEngineHealthFill_UISprite.fillAmount = 0f;

            ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite.fillAmount = 0f;
            ScreenOverlay.instance.RightPrincessHealthFill_UISprite.fillAmount = 0f;

            ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite.fillAmount = 0f;
            ScreenOverlay.instance.RightEngineHealthFill_UISprite.fillAmount = 0f;

            // Runs alongside the rest of the intro because GAME.RunCR is not yielded. It drives
            // SetHPBars from 0 to 1 over hpBarFillTime. After hpBarFillWait, the callback clears
            // inHpFillEffect, which hands the bars to Tick, then highlights and pops all four
            // bars.
            GAME.RunCR(TinyCR.FloatCounter((fillAmount) =>
                {
                    SetHPBars(fillAmount);
                },
                0f, 1f, hpBarFillTime, TinyUI.curves.reallyFastToSlow,
                hpBarFillWait, () =>
                {
                    inHpFillEffect = false;
                    ScreenOverlay.leftEngineHpBar.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
                    ScreenOverlay.rightEngineHpBar.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);

                    TinyCR.Pop(ScreenOverlay.leftEngineHpBar.widget.transform, 0.1f, 0.1f);
                    TinyCR.Pop(ScreenOverlay.rightEngineHpBar.widget.transform, 0.1f, 0.1f);

                    ScreenOverlay.leftPrincessHpBar.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
                    ScreenOverlay.rightPrincessHpBar.Highlight(ArenaStars.GameDefinition.buttonClickHighlight);
                    TinyCR.Pop(ScreenOverlay.leftPrincessHpBar.widget.transform, 0.1f, 0.1f);
                    TinyCR.Pop(ScreenOverlay.rightPrincessHpBar.widget.transform, 0.1f, 0.1f);
                }));

            // Also not yielded. It counts the timer label from 0 up to the match length; for
            // example, a length of 240 counts 0 to 240 over the default 0.5 s.
            GAME.RunCR(TinyCR.IntCounter((curVal) =>
                {
                    ScreenOverlay.instance.TimerLabel_UILabel.text = curVal + "";
                },
                0, (int)DefManager.battleDefsFile.matchLength, timerStartCountTime, TinyUI.curves.transIn,
                0, null));

            // Fills in names and levels once the intro reaches this point; Tick calls it again
            // every frame.
            RefreshTeamInfoSections(content.game);

            yield return new WaitForSeconds(0.5f);

            Game.PlaySound(eSoundFXType.UI_Ready);
            yield return ShowBannerCR(TinyLoc.GetText("ui_screen_game_ready"));
            Game.PlaySound(eSoundFXType.UI_Fight);
            yield return ShowStarCR(TinyLoc.GetText("ui_screen_game_fight"));

            // Back at 0, so the first Match tick takes Tick's special case and shows the full
            // starting second.
            lastGameTime = 0;
        }

        /// <summary>
        /// Plays the non-looping "Start" animation on track 0 and places the label at the same Y as
        /// the animation.
        /// </summary>
        public IEnumerator ShowStarCR(string text, float yOffset = 0f)
        {
            // 4. Animate Star
            SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Start", false);
            SpineAnim_Transform.SetLocalY(yOffset);
            StatusLabel_Transform.SetLocalY(yOffset);

            yield return ShowStatusLabel(text);
        }

        /// <summary>
        /// Same as ShowStarCR, but with the "Ready" animation and the label 30 units above the
        /// animation. The optional sound plays between the hold and the fade-out.
        /// </summary>
        public IEnumerator ShowBannerCR(string text, float yOffset = 0f, eSoundFXType sound = eSoundFXType.None)
        {
            // 4. Animate Star
            SpineAnim_SkeletonAnimation.state.SetAnimation(0, "Ready", false);
            SpineAnim_Transform.SetLocalY(yOffset);
            StatusLabel_Transform.SetLocalY(yOffset + 30f);

            yield return ShowStatusLabel(text, sound);
        }

        /// <summary>
        /// Like the banner, but the label holds for 1.25 s instead of the default 0.75 s.
        /// </summary>
        public IEnumerator ShowStellarVictoryCR(string text, float yOffset = 0f, eSoundFXType sound = eSoundFXType.None)
        {
            // 4. Animate Star
            SpineAnim_SkeletonAnimation.state.SetAnimation(0, "StellarVictory", false);
            SpineAnim_Transform.SetLocalY(yOffset);
            StatusLabel_Transform.SetLocalY(yOffset + 30f);

            yield return ShowStatusLabel(text, sound, 1.25f);
        }

        /// <summary>
        /// Runs through MonoBehaviorUtility.StartCR and not through this object's StartCoroutine.
        /// </summary>
        public void ShowOvertime()
        {
            MonoBehaviorUtility.StartCR(ShowOvertimeCR());
        }

        IEnumerator ShowOvertimeCR()
        {
            // The star burst is reset to its first animation before being switched on, so it
            // replays from the start each time.
            StarBurstSpineAnim_SkeletonAnimation.state.SetAnimation(0, "Start", false);
            StarBurstSpineAnim_SkeletonAnimation.SetActive(true);

            // Calc spine anim Y = time container.
            float localY = SpineAnim_Transform.LocalYRelativeTo(ScreenOverlay.instance.TimerLabel_Transform);

            // The banner's Y is localY minus 180, so it is placed 180 units below the Y value that
            // LocalYRelativeTo gives for the timer label.
            yield return ShowBannerCR(TinyLoc.GetText("ui_overtime_next_ko_wins"), localY - 180f);

            // turn off time label.
            var curMask = ScreenOverlay.currentMask;
            // Only the timer bit is cleared from the current mask, so every other visible overlay
            // element stays shown.
            curMask &= ~OverlayElementType.timer;
            GAME.ShowOverlayBits(curMask);
            yield break;
        }

        void FadeWaitingLabel(float alpha)
        {
            WaitingLabel_UILabel.alpha = alpha;
        }

        /// <summary>
        /// Sets the text, fades it in over 0.1 s, holds it, plays the sound if one is given, then
        /// fades out over 0.25 s. An overrideWaitTime of -1 means the default 0.75 s hold, which
        /// gives 1.1 s in all; any other value, 0 included, is used as the hold.
        /// </summary>
        IEnumerator ShowStatusLabel(string text, eSoundFXType sound = eSoundFXType.None, float overrideWaitTime = -1)
        {
            // 5. Show Status Label
            StatusLabel_UILabel.text = text;

            yield return TinyCR.Fade(FadeStatusLabel, 0, 1, 0.1f);
            yield return new WaitForSeconds((overrideWaitTime != -1) ? overrideWaitTime : 0.75f);

            if (sound != eSoundFXType.None)
            {
                Game.PlaySound(sound);
            }
            yield return TinyCR.Fade(FadeStatusLabel, 1, 0, 0.25f);
        }

        void FadeStatusLabel(float alpha)
        {
            StatusLabel_UILabel.alpha = alpha;
        }

        /// <summary>
        /// The container is activated before the fade starts, otherwise the alpha change would not
        /// be visible.
        /// </summary>
        void FadeInContainer(UIWidget container, float time)
        {
            container.gameObject.SetActive(true);
            StartCoroutine(TinyCR.Fade((alpha) =>
            {
                container.alpha = alpha;
            }, 0f, 1f, time));
        }

        /// <summary>
        /// Cleans up any old buttons in the list, then spawns exactly three under the team fighter
        /// grid. Each one gets its slot index and myPlayerData.cardButtons[i], so that list needs
        /// at least three entries.
        /// </summary>
        public static void CreateTeamFighterButtons(ref List<CmpCardButton> teamFighterButtons, Game game)
        {
            TinyCmp.CleanupTinyCmpList<CmpCardButton>(teamFighterButtons);
            for (int i = 0; i < 3; i++)
            {
                // Fill out all buttons.
                CmpCardButton button = CmpCardButton.Spawn(ScreenOverlay.instance.TeamFighters_UIGrid.transform);

                button.SetContent(
                    game.myPlayerData,
                    game.myPlayerData.cardButtons[i],
                    i);

                teamFighterButtons.Add(button);
            }

            // The grid is repositioned only after all buttons are added, so it lays them out in
            // one pass.
            ScreenOverlay.instance.TeamFighters_UIGrid.Reposition();
        }

        /// <summary>
        /// Spawns one button per entry in myPlayerData.abilityButtons; an empty list leaves the
        /// grid empty after cleanup.
        /// </summary>
        public static void CreateAbilityButtons(ref List<CmpAbilityButton> abilityButtonsList, Game game)
        {
            TinyCmp.CleanupTinyCmpList<CmpAbilityButton>(abilityButtonsList);
            for (int i = 0; i < game.myPlayerData.abilityButtons.Count; i++)
            {
                PrincessAbilityButtonData abilityButtonData = game.myPlayerData.abilityButtons[i];

                CmpAbilityButton button = CmpAbilityButton.Spawn(ScreenOverlay.instance.Abilities_UIGrid.transform);

                button.SetContent(abilityButtonData);

                abilityButtonsList.Add(button);
            }

            ScreenOverlay.instance.Abilities_UIGrid.Reposition();
        }

        void ManaChanged(float currentMana, float maxMana)
        {

        }

        /// <summary>
        /// Prepares the screen for a new match. It clears the death and effect flags and hides the
        /// overlay until GameReadyCR reveals it. It then rebuilds both button sets and undoes
        /// visuals a previous match could leave: rotations from shakes, glow and greyscale from
        /// engine death, and highlights.
        /// </summary>
        public override void Init()
        {
            base.Init();

            handlingEngineDeath = false;
            finishedHandlingEngineDeath = false;
            shownIncreasedManaEffect = false;
            shownOvertimeEffect = false;
            // Set to true so Tick leaves every bar alone until the intro fill callback clears it.
            inHpFillEffect = true;

            // hide overlay bits
            GAME.ShowOverlayBits(OverlayElementType.None);

            CreateTeamFighterButtons(ref _cardButtons, content.game);

            CreateAbilityButtons(ref _abilityButtons, content.game);

            PrincessPlayerData playerData = content.game.myPlayerData;

            // Removing before adding keeps repeated Init calls from subscribing twice. Removing a
            // handler that is not subscribed does nothing for a C# event.
            RemoveConnectionListeners();
            HookupConnectionListeners();

            ScreenOverlay.instance.ReconnectContainer_Transform.gameObject.SetActive(false);

            ScreenOverlay.instance.ManaLabel_UILabel.text = "0";

            WaitingLabel_UILabel.alpha = 1f;
            WaitingSpinnerContainer_Transform.SetActive(true);

            StatusLabel_UILabel.text = string.Empty;

            ScreenOverlay.instance.TimerLabel_TinyLabel.SetColor(eLabelColorType.White);

            StarBurstSpineAnim_SkeletonAnimation.SetActive(false);

            // Shakes rotate these containers, and one cut short could leave a tilt that carries
            // into the next match.
            ScreenOverlay.instance.LeftEngineInfo_Transform.localRotation = Quaternion.identity;
            ScreenOverlay.instance.RightEngineInfo_Transform.localRotation = Quaternion.identity;
            ScreenOverlay.instance.LeftPrincessInfo_Transform.localRotation = Quaternion.identity;
            ScreenOverlay.instance.RightPrincessInfo_Transform.localRotation = Quaternion.identity;

            // Screen State
            ScreenOverlay.instance.InitLifeContainers();
            // The mana container count comes from the player's maxMana, cast to int.
            ScreenOverlay.instance.InitManaContainers((int)playerData.maxMana);
            ScreenOverlay.instance.InitRankContainers();
            ScreenOverlay.instance.InitEmoteContainers();
            ScreenOverlay.instance.SetCurrentRanks(0, 0);

            ScreenOverlay.SetDamageOverlayAmount(0f);

            ScreenOverlay.timeLabel.ClearHighlight();
            ScreenOverlay.timeStar.ClearHighlight();
            ScreenOverlay.leftEngineHpBar.ClearHighlight();
            ScreenOverlay.rightEngineHpBar.ClearHighlight();
            ScreenOverlay.leftPrincessHpBar.ClearHighlight();
            ScreenOverlay.rightPrincessHpBar.ClearHighlight();
            ScreenOverlay.manaBar.ClearHighlight();

            // Engine death sets each chunk's glow to the dead tint with a pulsing alpha; this puts
            // every chunk back to a white, invisible glow.
            for (int i = 0; i < ScreenOverlay.instance.manaChunks.Count; i++)
            {
                CmpManaChunk currentManaBarChunk = ScreenOverlay.instance.manaChunks[i];
                currentManaBarChunk.Glow_UISprite.color = Color.white;
                currentManaBarChunk.Glow_UISprite.alpha = 0f;
            }

            // Greyscale was switched on for every card icon and the next-fighter icon when our
            // engine died.
            for (int i = 0; i < _cardButtons.Count; i++)
            {
                CmpCardButton cardButton = _cardButtons[i];
                cardButton.iconEffects.RunFuncOnAll((x) => x.UseGreyScale(false));
            }

            ScreenOverlay.instance.nextTeamFighterIcons.RunFuncOnAll((x) => x.UseGreyScale(false));

            SetBarColors();
            SetProfileIcons();

            // The ping and loss labels are shown only when the local setting is on; Tick also
            // writes them only in that case.
            var showPing = ArenaStars.localSettings.enableShowPing;
            ScreenOverlay.instance.PingVal_Transform.SetActive(showPing);
            ScreenOverlay.instance.LossVal_Transform.SetActive(showPing);

            ShowLeaveTestDeckButton(false);

            // One uniform scale from PlayerManager is applied to both button anchors.
            float scale = PlayerManager.ButtonScale();
            ScreenOverlay.instance.AbilityAnchor_Transform.localScale = new Vector3(scale, scale, scale);
            ScreenOverlay.instance.TeamFighterAnchor_Transform.localScale = new Vector3(scale, scale, scale);
        }

        public void AppendDebugLog(string s)
        {
        }

        /// <summary>
        /// When PreferLeftSide is true, the left bars get our colours and the right bars get
        /// theirs; otherwise the sides swap. The mana bar uses its own colours whatever the side.
        /// </summary>
        public void SetBarColors()
        {
            GameDef gameDef = ArenaStars.GameDefinition;
            bool preferLeftSide = PlayerManager.PreferLeftSide();

            ScreenOverlay.instance.LeftPrincessHealthBg_UISprite.color = preferLeftSide ? gameDef.ourPrincessColors.bg : gameDef.theirPrincessColors.bg;
            ScreenOverlay.instance.LeftPrincessHealthFill_UISprite.color = preferLeftSide ? gameDef.ourPrincessColors.fill : gameDef.theirPrincessColors.fill;
            ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite.color = preferLeftSide ? gameDef.ourPrincessColors.behindFill : gameDef.theirPrincessColors.behindFill;
            ScreenOverlay.instance.LeftPrincessLabel_UILabel.effectColor = preferLeftSide ? gameDef.ourPrincessColors.fontStrokeColor : gameDef.theirPrincessColors.fontStrokeColor;

            ScreenOverlay.instance.LeftEngineHealthBg_UISprite.color = preferLeftSide ? gameDef.ourEngineColors.bg : gameDef.theirEngineColors.bg;
            ScreenOverlay.instance.LeftEngineHealthFill_UISprite.color = preferLeftSide ? gameDef.ourEngineColors.fill : gameDef.theirEngineColors.fill;
            ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite.color = preferLeftSide ? gameDef.ourEngineColors.behindFill : gameDef.theirEngineColors.behindFill;
            ScreenOverlay.instance.LeftEngineLabel_UILabel.effectColor = preferLeftSide ? gameDef.ourEngineColors.fontStrokeColor : gameDef.theirEngineColors.fontStrokeColor;

            ScreenOverlay.instance.RightPrincessHealthBg_UISprite.color = preferLeftSide ? gameDef.theirPrincessColors.bg : gameDef.ourPrincessColors.bg;
            ScreenOverlay.instance.RightPrincessHealthFill_UISprite.color = preferLeftSide ? gameDef.theirPrincessColors.fill : gameDef.ourPrincessColors.fill;
            ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite.color = preferLeftSide ? gameDef.theirPrincessColors.behindFill : gameDef.ourPrincessColors.behindFill;
            ScreenOverlay.instance.RightPrincessLabel_UILabel.effectColor = preferLeftSide ? gameDef.theirPrincessColors.fontStrokeColor : gameDef.ourPrincessColors.fontStrokeColor;

            ScreenOverlay.instance.RightEngineHealthBg_UISprite.color = preferLeftSide ? gameDef.theirEngineColors.bg : gameDef.ourEngineColors.bg;
            ScreenOverlay.instance.RightEngineHealthFill_UISprite.color = preferLeftSide ? gameDef.theirEngineColors.fill : gameDef.ourEngineColors.fill;
            ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite.color = preferLeftSide ? gameDef.theirEngineColors.behindFill : gameDef.ourEngineColors.behindFill;
            ScreenOverlay.instance.RightEngineLabel_UILabel.effectColor = preferLeftSide ? gameDef.theirEngineColors.fontStrokeColor : gameDef.ourEngineColors.fontStrokeColor;

            ScreenOverlay.instance.ManaBarBg_UISprite.color = gameDef.manaBarColors.bg;
            ScreenOverlay.instance.ManaBarFill_UISprite.color = gameDef.manaBarColors.fill;
            ScreenOverlay.instance.ManaBarBehindFill_UISprite.color = gameDef.manaBarColors.behindFill;
        }

        /// <summary>
        /// Asks every team fighter button to cancel its pending targeted spell.
        /// </summary>
        public void CancelTargettedSpells()
        {
            for (int i = 0; i < _cardButtons.Count; i++)
            {
                CmpCardButton button = _cardButtons[i];
                button.CancelTargettedSpell();
            }
        }

        /// <summary>
        /// No bounds check: the index must be between 0 and the button count minus 1, or List
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public CmpCardButton GetCardButton(int index)
        {
            return _cardButtons[index];
        }

        /// <summary>
        /// Forwards the response only to the button whose list position equals msg.Index and stops
        /// there. An index with no button is ignored.
        /// </summary>
        public void HandleSummonTeamFighterResponse(SummonTeamFighterResponse msg)
        {
            for (int i = 0; i < _cardButtons.Count; i++)
            {
                CmpCardButton cardButton = _cardButtons[i];

                if (i == msg.Index)
                {
                    cardButton.HandleSummonTeamFighterResponse(msg);
                    return;
                }
            }
        }

        /// <summary>
        /// Works out which player sits on each side from PreferLeftSide, then sets each side's
        /// portrait sprite from that player's profile icon definition.
        /// </summary>
        public static void SetProfileIcons()
        {
            var settings = ArenaStars.localSettings;
            PrincessPlayerData leftPlayer = PlayerManager.PreferLeftSide() ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
            PrincessPlayerData rightPlayer = !PlayerManager.PreferLeftSide() ? Game.instance.myPlayerData : Game.instance.theirPlayerData;

            var leftIconDef = TinyDefinition.LookupDefinition<PlayerProfileIconDef>(leftPlayer.profileIconId);
            var rightIconDef = TinyDefinition.LookupDefinition<PlayerProfileIconDef>(rightPlayer.profileIconId);
            ScreenOverlay.instance.LeftPrincessSprite_UISprite.spriteName = leftIconDef.SpriteName;
            ScreenOverlay.instance.RightPrincessSprite_UISprite.spriteName = rightIconDef.SpriteName;
        }

        /// <summary>
        /// Runs each frame. Timer work happens only in Match or Overtime, and in PreMatch only
        /// icons and KO counts are refreshed. Engine and mana updates wait until the intro fill is
        /// over, while death effects, buttons, princess bars, spinner, team info and ping update
        /// every tick. base.Tick runs last.
        /// </summary>
        public override void Tick(float dt)
        {
            var localSettings = ArenaStars.localSettings;
            if (content.game.gameState == eGameState.PreMatch)
            {
                SetProfileIcons();

                PrincessPlayerData leftPlayer = PlayerManager.PreferLeftSide() ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
                PrincessPlayerData rightPlayer = !PlayerManager.PreferLeftSide() ? Game.instance.myPlayerData : Game.instance.theirPlayerData;

                // The KO display is given each side's hero lives, left first.
                ScreenOverlay.instance.SetKOS(leftPlayer.heroLives, rightPlayer.heroLives);
            }
            else if (content.game.gameState == eGameState.Match || content.game.gameState == eGameState.Overtime)
            {
                bool isOvertime = (content.game.gameState == eGameState.Overtime);
                // Overtime uses its own length. For example, a length of 240 and MatchTime 12.3
                // give floor(227.7) = 227; the clamp keeps the value from going below 0 after time
                // runs out.
                float targetGameLength = isOvertime ? DefManager.battleDefsFile.overtimeLength : DefManager.battleDefsFile.matchLength;

                int time = Mathf.FloorToInt(targetGameLength - content.game.MatchTime);
                time = Mathf.Max(0, time);

                // When we start the MatchTime, the server can send some updates 
                // before the first Tick of the client. Rounding errors can cause the first
                // ScreenOverlay.instance.UpdateTime() frame to send a time value of e.g. 239.85, which we 
                // floor to 239, and then set lastGameTime to 239 (from its inited value of 0).  In this
                // way, we never see the starting 240, and all as a result of an init value that may have been a bad choice.
                // This forces ScreenOverlay.instance.UpdateTime to set it to 240 the first time through.  All other
                // ticks of ScreenOverlay.instance.UpdateTime will be as expected.
                if (time > lastGameTime && lastGameTime == 0)
                {
                    // This num ends up getting over-ridden in the main loop.
                    lastGameTime = time;
                }

                UILabel timerLabel = ScreenOverlay.instance.TimerLabel_UILabel;
                UISprite timerBacker = ScreenOverlay.instance.TimerBacker_UISprite;
                TinyLabel timerTinyLabel = ScreenOverlay.instance.TimerLabel_TinyLabel;
                Transform timerTransform = ScreenOverlay.instance.TimerLabel_Transform;
                TinySprite timeLabelSprite = ScreenOverlay.timeLabel;

                var def = ArenaStars.GameDefinition;
                // Overtime colours win over last-round colours, and last-round colours win over
                // the normal ones.
                if (isOvertime)
                {
                    timerLabel.color = def.overTimeVal;
                    timerBacker.color = def.overTimeStar;
                }
                else if (Game.instance.onLastRound)
                {
                    timerLabel.color = def.increasedManaVal;
                    timerBacker.color = def.increasedManaStar;
                }
                else
                {
                    timerLabel.color = def.normalTimerVal;
                    timerBacker.color = def.normalTimerStar;
                }

                // Inside the final warning the label switches to the hurry colour. The highlight,
                // shake, pop and sound fire only on the tick where the displayed second drops, so
                // they happen once per second and not every frame.
                if (time <= DefManager.battleDefsFile.finalWarning)
                {
                    timerTinyLabel.SetColor(eLabelColorType.HurryUpHue);

                    if (lastGameTime > time)
                    {
                        ScreenOverlay.timeLabel.Highlight(onLowTimeHighlight);
                        GAME.Shake(timerTransform, onLowTimeShake);
                        TinyCR.Pop(timerTransform, 0.2f, 0.4f);

                        ScreenOverlay.timeLabel.Highlight(onLowTimeStarHighlight);

                        Game.PlaySound(eSoundFXType.UI_FinalCountDown);
                    }
                }

                // Showing the smaller value keeps the label from jumping up for a frame. For
                // example, if lastGameTime is 5 and time comes back as 6, the label shows 5, and
                // the next tick shows 6.
                timerLabel.text = Mathf.Min(time, lastGameTime).ToString();

                lastGameTime = time;
            }

            GameDef gameDef = ArenaStars.GameDefinition;
            // Reset each tick and set again only from our own engine below, so an opponent's dead
            // engine never sets it.
            ourEngineDied = false;

            if (!inHpFillEffect)
            {
                for (int i = 0; i < content.game.engines.Count; i++)
                {
                    EngineAvatar engine = content.game.engines[i];

                    // With PreferLeftSide, our engine's bar is on the left; otherwise our engine
                    // goes to the right and the opponent's to the left. Each side keeps its own
                    // smoothing velocity on ScreenOverlay.
                    if (PlayerManager.PreferLeftSide())
                    {
                        if (engine.TeamId == content.game.myPlayerData.team)
                        {
                            ourEngineDied = engine.dead;
                            EngineVisualUpdate(true, engine, ref ScreenOverlay.instance.leftEngineHpBarDepleteV);
                        }
                        else
                        {
                            EngineVisualUpdate(false, engine, ref ScreenOverlay.instance.rightEngineHpBarDepleteV);
                        }
                    }
                    else
                    {
                        if (engine.TeamId != content.game.myPlayerData.team)
                        {
                            EngineVisualUpdate(true, engine, ref ScreenOverlay.instance.leftEngineHpBarDepleteV);
                        }
                        else
                        {
                            ourEngineDied = engine.dead;
                            EngineVisualUpdate(false, engine, ref ScreenOverlay.instance.rightEngineHpBarDepleteV);
                        }
                    }
                }

                // Runs once per match, because handlingEngineDeath stays true until Init. It greys
                // every card and next-fighter icon and restarts the one-second wait before the
                // other death visuals.
                if (!handlingEngineDeath && ourEngineDied)
                {
                    engineDeathHandleTime = 0f;
                    handlingEngineDeath = true;
                    spawnedInManaExplosion = false;

                    for (int i = 0; i < _cardButtons.Count; i++)
                    {
                        CmpCardButton cardButton = _cardButtons[i];
                        cardButton.iconEffects.RunFuncOnAll((x) => x.UseGreyScale(true));
                    }

                    ScreenOverlay.instance.nextTeamFighterIcons.RunFuncOnAll((x) => x.UseGreyScale(true));

                    handlingEngineDeathWait = 1f;
                }

                // The countdown is lowered on every tick, even while our engine lives, and is only
                // set back to 1 when death starts.
                handlingEngineDeathWait -= dt;
                PrincessPlayerData currentPrincess = PlayerManager.PreferLeftSide() ? Game.instance.myPlayerData : Game.instance.theirPlayerData;
                PrincessPlayerData opponentPrincess = !PlayerManager.PreferLeftSide() ? Game.instance.myPlayerData : Game.instance.theirPlayerData;

                if (!ourEngineDied)
                {
                    // While alive, mana mirrors player data during Match or Overtime. Outside
                    // those states it is held at 0 and the bar smoothing is reset.
                    maxMana = Game.instance.myPlayerData.maxMana;
                    if (Game.instance.gameState == eGameState.Match || Game.instance.gameState == eGameState.Overtime)
                    {
                        currentMana = Game.instance.myPlayerData.Mana;
                    }
                    else
                    {
                        manaDepleteV = 0f;
                        currentMana = 0f;
                    }
                }
                else
                {
                    // After death, the mana value is frozen until the wait ends. Then a single jar
                    // explosion spawns at a random point inside the mana icon's bounds, and
                    // currentMana eases to 0 with the HP bar smoothing.
                    if (handlingEngineDeathWait <= 0f)
                    {
                        if (!spawnedInManaExplosion)
                        {
                            spawnedInManaExplosion = true;
                            var topLeft = gameDef.manaJarExplosion;
                            var pos = ScreenOverlay.instance.ManaIcon_UISprite.GetWorldBounds().RandomPointWithinBounds();
                            CmpParticleEffect.Spawn(topLeft, pos);
                        }

                        currentMana = NGUIExtensions.SmoothTo(currentMana, 0f, ref manaValDepleteV, gameDef.hpBarDepleteSmoothing);
                    }
                }

                // lastMana and manaDepleteV are passed by ref so the values it changes carry into
                // the next tick.
                UpdateManaSection(dt, currentMana, maxMana, ref lastMana, ourEngineDied, handlingEngineDeathWait, ref manaDepleteV);
            }

            // HANDLE ENGINE DEAD
            float deathPerc = Mathf.Clamp01(engineDeathHandleTime / gameDef.engineDeadTransTime);
            Color iconTint = handlingEngineDeath ? Color.Lerp(Color.white, gameDef.engineDeadColorTint, deathPerc) : Color.white;
            if (finishedHandlingEngineDeath)
            {
                engineDeathAccumTime += dt;
                // pulsePerc swings between 0 and 0.5 and glowPerc between 0 and 1, both at the
                // same speed.
                var pulsePerc = Mathf.PingPong(engineDeathAccumTime * gameDef.engineDeadPulseSpeed, 0.5f);
                var glowPerc = Mathf.PingPong(engineDeathAccumTime * gameDef.engineDeadPulseSpeed, 1f);

                // A lerp of at most 0.5 towards half alpha takes an opaque tint's alpha from 1
                // down to 0.75 and back.
                iconTint = Color.Lerp(iconTint, iconTint.SetAlpha(0.5f), pulsePerc);

                for (int i = 0; i < ScreenOverlay.instance.manaChunks.Count; i++)
                {
                    CmpManaChunk manaChunk = ScreenOverlay.instance.manaChunks[i];
                    manaChunk.Glow_UISprite.color = gameDef.engineDeadColorTint;
                    manaChunk.Glow_UISprite.alpha = glowPerc;
                }

                // When the countdown runs out it restarts at engineDeadSparkTime and spawns a
                // spark at a random point inside the mana bar background.
                engineDeathSparkTime -= dt;
                if (engineDeathSparkTime <= 0f)
                {
                    engineDeathSparkTime = ArenaStars.GameDefinition.engineDeadSparkTime;
                    var topLeft = gameDef.uiSparks;
                    var pos = ScreenOverlay.instance.ManaBarBg_UISprite.GetWorldBounds().RandomPointWithinBounds();
                    CmpParticleEffect.Spawn(topLeft, pos);
                }
            }

            for (int i = 0; i < _cardButtons.Count; i++)
            {
                CmpCardButton cardButton = _cardButtons[i];

                // A dead engine covers each card with a full dim. The dim is cooldown grey during
                // the wait and the pulsing death tint after it.
                if (ourEngineDied)
                {
                    cardButton.SpriteDim_UISprite.fillAmount = 1f;
                    cardButton.SpriteDim_UISprite.color = ourEngineDied && handlingEngineDeathWait <= 0f ? iconTint : Colors.cooldownGray;
                }

                // The card mana cost fades out as the death transition runs, reaching alpha 0 when
                // it completes.
                cardButton.ManaContainer_UIWidget.alpha = handlingEngineDeath ? 1f - deathPerc : 1f;

                // The colliders turn off on the first tick the engine is seen dead, with no wait,
                // so cards cannot be tapped at all.
                cardButton.Sprite_BoxCollider2D.enabled = !ourEngineDied;
                // The ready animation needs the engine alive and the countdown at or below 0, so
                // it stays off while that countdown is still running.
                cardButton.ReadyAnim_MeshRenderer.enabled = !ourEngineDied && handlingEngineDeathWait <= 0f;
            }

            ScreenOverlay.instance.NextTeamFighterSprite_UISprite.color = ourEngineDied && handlingEngineDeathWait <= 0f ? iconTint : Color.white;
            ScreenOverlay.instance.NextTeamFighterLabel_Transform.SetActive(!ourEngineDied);

            // A nextCardDefId of -1 means there is no next card. Otherwise the shown card is
            // replaced when the data flags a change, or when the overlay reports it shows nothing
            // (-1).
            if (Game.instance.myPlayerData.nextCardDefId != -1)
            {
                if (Game.instance.myPlayerData.nextCardChanged || ScreenOverlay.instance.CurrentlyShowingNextCard() == -1)
                {
                    ScreenOverlay.instance.ChangeNextCard(Game.instance.myPlayerData.nextCardDefId);
                }
            }

            // The mana label keeps its current colour unless death visuals are active, in which
            // case it takes the pulsing tint.
            ScreenOverlay.instance.ManaLabel_UILabel.color = ourEngineDied && handlingEngineDeathWait <= 0f ? iconTint : ScreenOverlay.instance.ManaLabel_UILabel.color;
            ScreenOverlay.instance.ManaIcon_UISprite.spriteName = ourEngineDied && handlingEngineDeathWait <= 0f ? "Icon_Mana_Broken" : "Icon_Mana";


            ScreenOverlay.instance.ManaBarBg_UISprite.color = ourEngineDied && handlingEngineDeathWait <= 0f ? gameDef.manaBarColors.disabledColor : gameDef.manaBarColors.bg;

            // The transition clock runs only after the wait. deathPerc was worked out earlier in
            // this tick from the previous time, so finished turns true one tick after the clock
            // passes engineDeadTransTime.
            if (handlingEngineDeath && handlingEngineDeathWait <= 0f)
            {
                engineDeathHandleTime += dt;
                finishedHandlingEngineDeath = deathPerc >= 1f;
            }

            // Both button sets tick after their state has been set above, so they see this frame's
            // collider and dim values.
            for (int i = 0; i < _abilityButtons.Count; i++)
            {
                CmpAbilityButton abilityButton = _abilityButtons[i];
                abilityButton.Tick(dt);
            }

            for (int i = 0; i < _cardButtons.Count; i++)
            {
                CmpCardButton cardButton = _cardButtons[i];
                cardButton.Tick(dt);
            }

            if (Game.currentPrincessAvatar != null)
            {
                if (Game.instance.gameState == eGameState.Match || Game.instance.gameState == eGameState.Overtime)
                {
                    // With the default 10, dmgStart is 0.1. Health 0.05 gives perc 0.5 and an
                    // overlay of 0.5, health 0 gives a full overlay, and anything at or above 0.1
                    // gives no overlay.
                    float dmgStart = damageOverlayStartPercent / 100f;
                    float princessHealth = Game.currentPrincessAvatar.healthPercent;
                    float perc = (princessHealth < dmgStart) ? princessHealth / dmgStart : 1f;
                    ScreenOverlay.SetDamageOverlayAmount(1f - perc);
                }
                else
                {
                    ScreenOverlay.SetDamageOverlayAmount(0f);
                }

                // Our princess uses the left bar when PreferLeftSide is true and the right bar
                // otherwise; the opponent's princess below takes the other side.
                if (PlayerManager.PreferLeftSide())
                {
                    PrincessVisualUpdate(true, Game.currentPrincessAvatar.healthPercent, Game.currentPrincessAvatar.lastHPPercent, ref ScreenOverlay.instance.leftHpBarDepletePrincessV, inHpFillEffect);
                }
                else
                {
                    PrincessVisualUpdate(false, Game.currentPrincessAvatar.healthPercent, Game.currentPrincessAvatar.lastHPPercent, ref ScreenOverlay.instance.rightHpBarDepletePrincessV, inHpFillEffect);
                }
                // Stored after the update, so the next tick compares against this frame's health.
                Game.currentPrincessAvatar.lastHPPercent = Game.currentPrincessAvatar.healthPercent;
            }

            if (Game.opponentPrincessAvatar != null)
            {
                if (PlayerManager.PreferLeftSide())
                {
                    PrincessVisualUpdate(false, Game.opponentPrincessAvatar.healthPercent, Game.opponentPrincessAvatar.lastHPPercent, ref ScreenOverlay.instance.rightHpBarDepletePrincessV, inHpFillEffect);
                }
                else
                {
                    PrincessVisualUpdate(true, Game.opponentPrincessAvatar.healthPercent, Game.opponentPrincessAvatar.lastHPPercent, ref ScreenOverlay.instance.leftHpBarDepletePrincessV, inHpFillEffect);

                }
                Game.opponentPrincessAvatar.lastHPPercent = Game.opponentPrincessAvatar.healthPercent;
            }

            if (_waitingSpinner != null)
            {
                _waitingSpinner.Tick(dt);
            }

            RefreshTeamInfoSections(content.game);

            // PING
            if (ArenaStars.localSettings.enableShowPing && ArenaStars.instance.serverConnection != null && ArenaStars.instance.serverConnection.clientPeer != null)
            {
                int ping = ArenaStars.instance.serverConnection.clientPeer.roundTripTime;
                float packetLoss = ArenaStars.instance.serverConnection.clientPeer.packetLoss / 65536f;
                var maxPing = gameDef.maxPing;

                var gradient = gameDef.pingPacketLossGrad;
                float pingLerpVal = (float)(Mathf.Max(0, ping) / maxPing);

                var pingColor = gradient.Evaluate(pingLerpVal);
                var packetColor = gradient.Evaluate(packetLoss);

                // The localised templates have "{VALUE}" replaced with the number.
                ScreenOverlay.instance.PingVal_UILabel.text = TinyLoc.GetText("ui_ping_val").Replace("{VALUE}", ping + "");
                ScreenOverlay.instance.LossVal_UILabel.text = TinyLoc.GetText("ui_loss_val").Replace("{VALUE}", (packetLoss * 100f).ToString("F1") + "");

                ScreenOverlay.instance.PingVal_UILabel.color = pingColor;
                ScreenOverlay.instance.LossVal_UILabel.color = packetColor;
            }

            base.Tick(dt);
        }

        /// <summary>
        /// Finds the side by identity. Our princess is on the left when PreferLeftSide is true, the
        /// opponent's is on the left otherwise, and any other avatar uses the right. Impact is
        /// clamped to 0..1.
        /// </summary>
        public static void ShakePrincessHPBar(UnitAvatar princess, float impact)
        {
            var gameDef = ArenaStars.GameDefinition;
            bool isLeft = false;
            var localSettings = ArenaStars.localSettings;
            if (princess == Game.currentPrincessAvatar)
            {
                if (PlayerManager.PreferLeftSide())
                {
                    isLeft = true;
                }
            }
            else if (princess == Game.opponentPrincessAvatar)
            {
                if (!PlayerManager.PreferLeftSide())
                {
                    isLeft = true;
                }
            }

            UISprite filler = isLeft ? ScreenOverlay.instance.LeftPrincessHealthFill_UISprite : ScreenOverlay.instance.RightPrincessHealthFill_UISprite;
            UISprite behindFiller = isLeft ? ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite : ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite;
            TinySprite yellowEmanation = isLeft ? ScreenOverlay.leftPrincessHpBar : ScreenOverlay.rightPrincessHpBar;
            Transform hpBarContainerTransform = isLeft ? ScreenOverlay.instance.LeftPrincessInfo_Transform : ScreenOverlay.instance.RightPrincessInfo_Transform;

            // The Z angle is zeroed before shaking so a new shake starts level even if an earlier
            // one is still running. The completion callback restores the rotation to identity.
            hpBarContainerTransform.eulerAngles = hpBarContainerTransform.eulerAngles.SetZ(0);
            yellowEmanation.Highlight(gameDef.onDamageHpBarHighlight);
            GAME.Shake(hpBarContainerTransform, gameDef.onDamageHpBarShake, Mathf.Clamp01(impact), false, () => { hpBarContainerTransform.localRotation = Quaternion.identity; });
        }

        /// <summary>
        /// Picks the side by team: our team's engine is on the left when PreferLeftSide is true,
        /// and the other team's engine is on the left otherwise.
        /// </summary>
        public static void ShakeEngineHPBar(UnitAvatar engine, float impact)
        {
            var localSettings = ArenaStars.localSettings;
            var gameDef = ArenaStars.GameDefinition;
            bool isLeft = false;
            if (PlayerManager.PreferLeftSide())
            {
                if (engine.TeamId == ScreenGame.instance.content.game.myPlayerData.team)
                {
                    isLeft = true;
                }
                else
                {
                    isLeft = false;
                }
            }
            else
            {
                if (engine.TeamId != ScreenGame.instance.content.game.myPlayerData.team)
                {
                    isLeft = true;
                }
                else
                {
                    isLeft = false;
                }
            }

            UISprite filler = isLeft ? ScreenOverlay.instance.LeftEngineHealthFill_UISprite : ScreenOverlay.instance.RightEngineHealthFill_UISprite;
            UISprite behindFiller = isLeft ? ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite : ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite;
            TinySprite yellowEmanation = isLeft ? ScreenOverlay.leftEngineHpBar : ScreenOverlay.rightEngineHpBar;
            Transform hpBarContainerTransform = isLeft ? ScreenOverlay.instance.LeftEngineInfo_Transform : ScreenOverlay.instance.RightEngineInfo_Transform;

            hpBarContainerTransform.eulerAngles = hpBarContainerTransform.eulerAngles.SetZ(0);
            yellowEmanation.Highlight(gameDef.onDamageHpBarHighlight);
            GAME.Shake(hpBarContainerTransform, gameDef.onDamageHpBarShake, Mathf.Clamp01(impact), false, () => { hpBarContainerTransform.localRotation = Quaternion.identity; });
        }

        /// <summary>
        /// The bar fill is currentMana / maxMana, and curVal is the floor of that times maxMana.
        /// For example, 4.7 of 10 gives 0.47 and curVal 4. When curVal exceeds lastMana and the
        /// engine lives, the label pops, the bar highlights, and chunk floor(9 × 0.47) = 4 flashes,
        /// clamped to the chunk list.
        /// </summary>
        public static void UpdateManaSection(float dt, float currentMana, float maxMana, ref float lastMana, bool ourEngineDied, float handlingEngineDeathWait, ref float manaDepleteV)
        {
            GameDef gameDef = ArenaStars.GameDefinition;

            float manaPerc = currentMana / maxMana;
            ScreenOverlay.instance.ManaBarFill_UISprite.fillAmount = currentMana / maxMana;
            int curVal = Mathf.FloorToInt(ScreenOverlay.instance.ManaBarFill_UISprite.fillAmount * maxMana);
            ScreenOverlay.instance.ManaBarFill_UISprite.SmoothFillMatch(ScreenOverlay.instance.ManaBarBehindFill_UISprite, ref manaDepleteV, gameDef.hpBarDepleteSmoothing);

            if (curVal > lastMana && !ourEngineDied)
            {
                TinyCR.Pop(ScreenOverlay.instance.ManaLabel_Transform, 0.1f, 0.1f);

                // Both branches show the floor of the mana, so 4.7 is shown as "4".
                ScreenOverlay.instance.ManaLabel_UILabel.text = Mathf.FloorToInt(currentMana).ToString("0");
                var idx = Mathf.FloorToInt(((float)maxMana - 1f) * ScreenOverlay.instance.ManaBarFill_UISprite.fillAmount);
                ScreenOverlay.manaBar.Highlight(ArenaStars.GameDefinition.manaGainHighlight);

                ScreenOverlay.instance.manaChunks.GetValueClampedAt(idx).Flash();
            }
            else
            {
                ScreenOverlay.instance.ManaLabel_UILabel.text = Mathf.FloorToInt(currentMana).ToString("0");
            }

            // Full mana shows gold with a yellow stroke, and anything below full shows white with
            // black. Once death visuals are active the label becomes red with black, whatever the
            // amount.
            bool maxManaExceeded = currentMana >= maxMana;
            eLabelColorType type = (maxManaExceeded) ? eLabelColorType.Gold : eLabelColorType.White;
            eLabelStrokeType strokeType = (maxManaExceeded) ? eLabelStrokeType.Yellow : eLabelStrokeType.Black;
            if (ourEngineDied && handlingEngineDeathWait <= 0f)
            {
                type = eLabelColorType.Red;
                strokeType = eLabelStrokeType.Black;
            }

            ScreenOverlay.instance.ManaLabel_TinyLabel.SetColorAndStroke(type, strokeType);

            // The full-mana overlay effect needs the engine alive and the death countdown at or
            // below 0.
            if (maxManaExceeded && !ourEngineDied && handlingEngineDeathWait <= 0f)
            {
                ScreenOverlay.instance.UpdateMaxMana(dt);
            }

            // Stores the floored value and not the raw one, so fractional growth inside one whole
            // number does not count as a gain.
            lastMana = curVal;
        }

        /// <summary>
        /// During the intro fill it leaves the fill amounts to SetHPBars but still sets the colour.
        /// After that, the fill jumps to the current health and the behind-fill eases towards it,
        /// which leaves a trail on damage.
        /// </summary>
        public static void PrincessVisualUpdate(bool left, float hpPercent, float lastHPPercent, ref float smoothV, bool inHpFillEffect)
        {
            GameDef gameDef = ArenaStars.GameDefinition;

            bool tookDamage = lastHPPercent > 0f && lastHPPercent > hpPercent;

            UISprite filler = left ? ScreenOverlay.instance.LeftPrincessHealthFill_UISprite : ScreenOverlay.instance.RightPrincessHealthFill_UISprite;
            UISprite behindFiller = left ? ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite : ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite;
            TinySprite yellowEmanation = left ? ScreenOverlay.leftPrincessHpBar : ScreenOverlay.rightPrincessHpBar;
            Transform hpBarContainerTransform = left ? ScreenOverlay.instance.LeftPrincessInfo_Transform : ScreenOverlay.instance.RightPrincessInfo_Transform;
            if (!inHpFillEffect)
            {
                filler.fillAmount = hpPercent;
                filler.SmoothFillMatch(behindFiller, ref smoothV, gameDef.hpBarDepleteSmoothing);
            }

            // NOTE: This only applies to the overall color since that is what will be updated and force-shifts the colors.
            bool preferLeftSide = PlayerManager.PreferLeftSide();
            Color c = Color.white;
            if (left)
            {
                c = preferLeftSide ? gameDef.ourPrincessColors.fill : gameDef.theirPrincessColors.fill;
            }
            else
            {
                c = preferLeftSide ? gameDef.theirPrincessColors.fill : gameDef.ourPrincessColors.fill;
            }

            // At or below hpLowGlowPercent, the side colour pulses up to halfway towards
            // hpLowColor, keeping the filler's alpha. Unscaled time keeps the pulse moving when
            // Time.timeScale is 0.
            if (hpPercent <= gameDef.hpLowGlowPercent)
            {
                var pulsePerc = Mathf.PingPong(Time.unscaledTime * gameDef.hpLowPulseSpeed, 0.5f);
                filler.color = Color.Lerp(c, gameDef.hpLowColor, pulsePerc).SetAlpha(filler.alpha);
            }
            else
            {
                filler.color = c;
            }
        }

        /// <summary>
        /// Swaps lastHPPercent before anything else, then sets the fill, eases the behind-fill and
        /// writes the engine label with lastHealth rounded and comma-grouped. The low-HP pulse
        /// works the same way as the princess bar.
        /// </summary>
        public static void EngineVisualUpdate(bool left, EngineAvatar engine, ref float smoothV)
        {
            GameDef gameDef = ArenaStars.GameDefinition;

            float lastPercentageThisFrame = engine.lastHPPercent;
            engine.lastHPPercent = engine.healthPercent;
            bool tookDamage = lastPercentageThisFrame > 0f && lastPercentageThisFrame > engine.healthPercent;

            UISprite filler = left ? ScreenOverlay.instance.LeftEngineHealthFill_UISprite : ScreenOverlay.instance.RightEngineHealthFill_UISprite;
            UISprite behindFiller = left ? ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite : ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite;
            UILabel engineLabel = left ? ScreenOverlay.instance.LeftEngineLabel_UILabel : ScreenOverlay.instance.RightEngineLabel_UILabel;
            TinySprite yellowEmanation = left ? ScreenOverlay.leftEngineHpBar : ScreenOverlay.rightEngineHpBar;
            Transform hpBarContainerTransform = left ? ScreenOverlay.instance.LeftEngineInfo_Transform : ScreenOverlay.instance.RightEngineInfo_Transform;

            filler.fillAmount = engine.healthPercent;
            filler.SmoothFillMatch(behindFiller, ref smoothV, gameDef.hpBarDepleteSmoothing);

            engineLabel.text = TinyLoc.GetText("ui_common_engine").Replace("{VALUE}", Mathf.RoundToInt(engine.lastHealth).ToCommaString());

            // NOTE: This only applies to the overall color since that is what will be updated and force-shifts the colors.
            if (engine.healthPercent <= gameDef.hpLowGlowPercent)
            {
                // NOTE: This only applies to the overall color since that is what will be updated and force-shifts the colors.
                bool preferLeftSide = PlayerManager.PreferLeftSide();
                Color c = Color.white;
                if (left)
                {
                    c = preferLeftSide ? gameDef.ourEngineColors.fill : gameDef.theirEngineColors.fill;
                }
                else
                {
                    c = preferLeftSide ? gameDef.theirEngineColors.fill : gameDef.ourEngineColors.fill;
                }

                var pulsePerc = Mathf.PingPong(Time.unscaledTime * gameDef.hpLowPulseSpeed, 0.5f);
                filler.color = Color.Lerp(c, gameDef.hpLowColor, pulsePerc).SetAlpha(filler.alpha);
            }
        }

        /// <summary>
        /// Fill and behind-fill get the same value, so no deplete trail appears while the intro
        /// fills the bars.
        /// </summary>
        public void SetHPBars(float hpPercent)
        {
            ScreenOverlay.instance.LeftEngineHealthFill_UISprite.fillAmount = hpPercent;
            ScreenOverlay.instance.RightEngineHealthFill_UISprite.fillAmount = hpPercent;
            ScreenOverlay.instance.LeftEngineHealthBehindFill_UISprite.fillAmount = hpPercent;
            ScreenOverlay.instance.RightEngineHealthBehindFill_UISprite.fillAmount = hpPercent;

            ScreenOverlay.instance.LeftPrincessHealthFill_UISprite.fillAmount = hpPercent;
            ScreenOverlay.instance.RightPrincessHealthFill_UISprite.fillAmount = hpPercent;
            ScreenOverlay.instance.LeftPrincessHealthBehindFill_UISprite.fillAmount = hpPercent;
            ScreenOverlay.instance.RightPrincessHealthBehindFill_UISprite.fillAmount = hpPercent;
        }

        /// <summary>
        /// Cleans up both button sets first. Test-deck games go straight back to the main menu.
        /// Other games wait resultPopupDelay, then queue the results popup with
        /// Game.instance.results.
        /// </summary>
        public IEnumerator OnGameFinishCR()
		{
            for (int i = 0; i < _abilityButtons.Count; i++)
            {
                CmpAbilityButton abilityButton = _abilityButtons[i];
                abilityButton.Cleanup();
            }

            for (int i = 0; i < _cardButtons.Count; i++)
            {
                CmpCardButton cardButton = _cardButtons[i];
                cardButton.Cleanup();
            }

            if (Game.instance.roomData.gameMode == eGameMode.TestDeck)
            {
                yield return PopupMatchResults.GoToMainMenu(eMainSelectionType.Team);
            }
            else
            {
                // HACK: we should not be doing this. I've inserted the delay so the last ability or card screen does not get cut off. 
                yield return new WaitForSeconds(ArenaStars.GameDefinition.resultPopupDelay);
                var results = Game.instance.results;
                var popup = TinyUI.Queue<PopupMatchResults>(true, results);
            }
            yield break;
        }

        /// <summary>
        /// Hides a side's engine info container when that side has no player data. Otherwise it
        /// writes the player's name and level for that side.
        /// </summary>
        public static void RefreshTeamInfoSections(Game game)
        {
            bool shouldFlip = !PlayerManager.PreferLeftSide();

            PrincessPlayerData leftPlayer = PlayerManager.PreferLeftSide() ? game.myPlayerData : game.theirPlayerData;
            ScreenOverlay.instance.LeftEngineInfo_Transform.gameObject.SetActive(leftPlayer != null);
            if (leftPlayer != null)
            {
                TeamColorDef leftTeamColors = game.GetTeamColor(leftPlayer.team);
                ScreenOverlay.instance.LeftPrincessLabel_UILabel.text = leftPlayer.name;
                ScreenOverlay.instance.LeftRankLvVal_UILabel.text = leftPlayer.playerLevel.ToString();
            }

            PrincessPlayerData rightPlayer = PlayerManager.PreferLeftSide() ? game.theirPlayerData : game.myPlayerData;
            ScreenOverlay.instance.RightEngineInfo_Transform.gameObject.SetActive(rightPlayer != null);
            if (rightPlayer != null)
            {
                TeamColorDef rightTeamColors = game.GetTeamColor(rightPlayer.team);
                ScreenOverlay.instance.RightPrincessLabel_UILabel.text = rightPlayer.name;
                ScreenOverlay.instance.RightRankLvVal_UILabel.text = rightPlayer.playerLevel.ToString();
            }
        }

        public static void InstaCamera()
        {
            GameDef gameDef = ArenaStars.GameDefinition;
            Transform cameraTransform = ArenaStars.BattleCamera.transform;

            Vector3 cameraEndPos = cameraTransform.position;
            Vector3 camStartPos = cameraEndPos + gameDef.initialCameraOffset;
        }

        /// <summary>
        /// The camera's current position is the end point and the start is offset by
        /// initialCameraOffset. The move is started without waiting, so this coroutine only waits
        /// for the white overlay to fade from 1 to 0.
        /// </summary>
        public static IEnumerator CameraPanCR()
        {
            GameDef gameDef = ArenaStars.GameDefinition;
            Transform cameraTransform = ArenaStars.BattleCamera.transform;

            Vector3 cameraEndPos = cameraTransform.position;
            Vector3 camStartPos = cameraEndPos + gameDef.initialCameraOffset;

            MonoBehaviorUtility.StartCR(TinyCR.Move(cameraTransform, camStartPos, cameraEndPos, gameDef.initialCameraMoveTime, gameDef.initialCameraMoveCurve));

            yield return ScreenOverlay.instance.FadeOverlayCR(Color.white, 1f, 0f, gameDef.overlayFadeInTime);
        }

        /// <summary>
        /// The server is told the client has loaded only after the pan's overlay fade completes.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            yield return CameraPanCR();
            ArenaStars.instance.SendClientLoaded();
            yield return null;
        }

        public void CleanupButtons()
        {
            TinyCmp.CleanupTinyCmpList<CmpAbilityButton>(_abilityButtons);
            TinyCmp.CleanupTinyCmpList<CmpCardButton>(_cardButtons);
        }

        /// <summary>
        /// Unsubscribing here stops connection events from toggling the reconnect panel after the
        /// screen leaves.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            RemoveConnectionListeners();
            yield return null;
        }

        /// <summary>
        /// Connect hides the reconnect panel and Disconnect shows it; any other event leaves it as
        /// it is.
        /// </summary>
        void OnServerEvent(eServerConnectionEvent e, ConnectionState state)
        {
            switch (e)
            {
                case eServerConnectionEvent.Connect:
                    ScreenOverlay.instance.ReconnectContainer_Transform.gameObject.SetActive(false);
                    break;
                case eServerConnectionEvent.Disconnect:
                    ScreenOverlay.instance.ReconnectContainer_Transform.gameObject.SetActive(true);
                    break;
            }
        }


        void HookupConnectionListeners()
        {
            ArenaStars.instance.OnServerEvent += OnServerEvent;
        }

        void RemoveConnectionListeners()
        {
            ArenaStars.instance.OnServerEvent -= OnServerEvent;
        }

        public void ShowLeaveTestDeckButton(bool show)
        {
            LeaveTestDeckContainer_Transform.SetActive(show);
        }

        /// <summary>
        /// Does nothing without a game. After sending, it hides the button so it cannot be pressed
        /// again.
        /// </summary>
        void LeaveTestDeck()
        {
            if (content.game != null)
            {
                content.game.SendLeaveTestDeck();
                ShowLeaveTestDeckButton(false);
            }
        }
    }
}
