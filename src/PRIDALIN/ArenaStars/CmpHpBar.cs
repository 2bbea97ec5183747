/*
 * Drives one floating health bar that follows a battle unit or a tutorial unit on screen. Spawn
 * takes a pooled instance, looks up its child components once, and resets the highlight and HP
 * memory. SetUnit or SetTutorialUnit then picks colors and runs a first refresh, and the owner
 * calls Tick or TickTutorial each frame. Both ticks feed RefreshBar, which sets the fill,
 * position, damage reactions and low-HP pulse. The last HP values, the running highlight
 * coroutines and the accumulated time are carried from frame to frame. Destroy stops those
 * coroutines and returns the bar to the pool.
 */
namespace PRIDALIN.ArenaStars
{
	using System.Collections.Generic;
	using UnityEngine;

	public class CmpHpBar : TinyCmp
	{
		private const string CMP_NAME = "CmpHpBar";
		
		/// <summary>
		/// Shared by all bars; ObjFromPrefab receives it by ref, so the prefab is stored here for
		/// every later spawn.
		/// </summary>
		static private GameObject prefab;

		/// <summary>
		/// Set once Instafind has filled the fields below, so an instance that comes back for
		/// another Spawn skips the lookup and the one-time setup.
		/// </summary>
		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public TinyLabel Rank_TinyLabel;
		[System.NonSerialized] public Transform CmpHpBar_Transform;
		[System.NonSerialized] public Transform HpBar_Transform;
		[System.NonSerialized] public Transform BgBlack_Transform;
		[System.NonSerialized] public Transform Bg_Transform;
		[System.NonSerialized] public Transform BehindFill_Transform;
		[System.NonSerialized] public Transform Fill_Transform;
		[System.NonSerialized] public Transform GameObject_Transform;
		[System.NonSerialized] public Transform LevelBG_Transform;
		[System.NonSerialized] public Transform Rank_Transform;
		[System.NonSerialized] public Transform Selected_Transform;
		[System.NonSerialized] public UIAnimation Selected_UIAnimation;
		[System.NonSerialized] public UILabel Rank_UILabel;
		[System.NonSerialized] public UISprite BgBlack_UISprite;
		[System.NonSerialized] public UISprite Bg_UISprite;
		[System.NonSerialized] public UISprite BehindFill_UISprite;
		[System.NonSerialized] public UISprite Fill_UISprite;
		[System.NonSerialized] public UISprite LevelBG_UISprite;
		[System.NonSerialized] public UISprite Selected_UISprite;
		[System.NonSerialized] public UIWidget CmpHpBar_UIWidget;
		[System.NonSerialized] public UIWidget HpBar_UIWidget;
		
		/// <summary>
		/// Builds a name-to-component map of this object and copies each entry into the field of
		/// the same name.
		/// </summary>
		private void Instafind()
		{
			var g = new Dictionary<string, Component>();
			InstaFinderUtils.Dic(gameObject, out g);

			instafound = true;
			InstaFinderUtils.Set(ref Rank_TinyLabel              , "Rank_TinyLabel"              , g);
			InstaFinderUtils.Set(ref CmpHpBar_Transform          , "CmpHpBar_Transform"          , g);
			InstaFinderUtils.Set(ref HpBar_Transform             , "HpBar_Transform"             , g);
			InstaFinderUtils.Set(ref BgBlack_Transform           , "BgBlack_Transform"           , g);
			InstaFinderUtils.Set(ref Bg_Transform                , "Bg_Transform"                , g);
			InstaFinderUtils.Set(ref BehindFill_Transform        , "BehindFill_Transform"        , g);
			InstaFinderUtils.Set(ref Fill_Transform              , "Fill_Transform"              , g);
			InstaFinderUtils.Set(ref GameObject_Transform        , "GameObject_Transform"        , g);
			InstaFinderUtils.Set(ref LevelBG_Transform           , "LevelBG_Transform"           , g);
			InstaFinderUtils.Set(ref Rank_Transform              , "Rank_Transform"              , g);
			InstaFinderUtils.Set(ref Selected_Transform          , "Selected_Transform"          , g);
			InstaFinderUtils.Set(ref Selected_UIAnimation        , "Selected_UIAnimation"        , g);
			InstaFinderUtils.Set(ref Rank_UILabel                , "Rank_UILabel"                , g);
			InstaFinderUtils.Set(ref BgBlack_UISprite            , "BgBlack_UISprite"            , g);
			InstaFinderUtils.Set(ref Bg_UISprite                 , "Bg_UISprite"                 , g);
			InstaFinderUtils.Set(ref BehindFill_UISprite         , "BehindFill_UISprite"         , g);
			InstaFinderUtils.Set(ref Fill_UISprite               , "Fill_UISprite"               , g);
			InstaFinderUtils.Set(ref LevelBG_UISprite            , "LevelBG_UISprite"            , g);
			InstaFinderUtils.Set(ref Selected_UISprite           , "Selected_UISprite"           , g);
			InstaFinderUtils.Set(ref CmpHpBar_UIWidget           , "CmpHpBar_UIWidget"           , g);
			InstaFinderUtils.Set(ref HpBar_UIWidget              , "HpBar_UIWidget"              , g);
		}
		
		/// <summary>
		/// The block under the instafound check runs once per instance. It creates the TinySprite
		/// that highlights the fill, caches the game definition and takes the shake settings from
		/// it. The lines after it run on every spawn and clear state left by an earlier use.
		/// </summary>
		public static CmpHpBar Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab(ref prefab, CMP_NAME, parent) as CmpHpBar;
			if (!cmp.instafound)
			{
				cmp.Instafind();
                cmp.effect = new TinySprite();
                cmp.effect.Init(cmp.Fill_UISprite);
                cmp.gameDef = ArenaStars.GameDefinition;
                cmp.shake = cmp.gameDef.onTroopHpBarShake;
			}

			cmp.Selected_Transform.SetActive(false);

            // Clears any leftover highlight. Zeroing lastHp and lastHPPercent means the first
            // refresh sees no lost health and no drop in percent, so a new bar never shakes on its
            // first frame.
            cmp.effect.highlightAmount = 0f;
            cmp.effect.Apply();
            cmp.lastHp = 0f;
            cmp.lastHPPercent = 0f;
			
			return cmp;
		}

        public override void Destroy()
        {
            // Stops any highlight still running before the object goes back to the pool, so it
            // cannot tint a bar that is being reused.
            currentRoutines.RunFuncOnAll(x => GAME.StopCR(ref x));
            currentRoutines.Clear();
            base.Destroy();
            TinyObjectPooling.Despawn(this, CMP_NAME);

			// Drops the unit references so a pooled bar keeps no old unit alive.
			_unit = null;
            _tutorialUnit = null;
        }

        // Unit
        private UnitAvatar _unit;
        /// <summary>
        /// Carried between frames by ref through SmoothFillMatch, which moves the BehindFill sprite
        /// toward the real fill.
        /// </summary>
        public float depleteBarV = 0f;
        public BarColors colors;
        /// <summary>
        /// HP fraction seen on the last RefreshBar for a real unit; tutorial units keep their own
        /// copy instead.
        /// </summary>
        public float lastHPPercent;
        public float lastHp;
        public TinySprite effect;
        public ShakeParams shake;
        public GameDef gameDef;
        /// <summary>
        /// Total elapsed time across ticks; it drives the low-HP color pulse.
        /// </summary>
        public float accumTime = 0f;
        /// <summary>
        /// Coroutines started by damage highlights, kept so a new hit or Destroy can stop them.
        /// </summary>
        public List<Coroutine> currentRoutines = new List<Coroutine>();
        
        public void SetUnit(UnitAvatar unit)
        {
            _unit = unit;

            // A bar is our team's only when the unit's TeamId equals OurTeamId; every other team
            // gets the enemy palette.
            colors = unit.TeamId == Game.instance.OurTeamId ?
                ArenaStars.GameDefinition.ourTroopHpBarColors : ArenaStars.GameDefinition.theirTroopHpBarColors;
            Fill_UISprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;

            SetColors();
            // A zero-step tick places and fills the bar at once without advancing the pulse timer.
            Tick(0);
            lastHPPercent = _unit.healthPercent;
        }

        public void Tick(float dt)
        {
            if (_unit != null)
            {
                Rank_UILabel.text = _unit.Level.ToString();
            }

            // lastHPPercent is passed by ref, so RefreshBar both compares against it and updates
            // it.
            RefreshBar(dt, _unit.healthPercent, ref lastHPPercent, _unit.lastHealth, _unit.Position, _unit.HpBarOffset, _unit.UnitDef.hpBarPerspectiveRatio);
        }

        /// <summary>
        /// Gives one refresh of the bar. Two tests catch damage: a falling percent while the last
        /// percent was above zero, or a drop in raw HP. Either one restarts the highlight, and a
        /// hit large enough also shakes and bulges the bar. The fill gets its team color, or a
        /// pulse toward the low-HP color at or below the threshold.
        /// </summary>
        void RefreshBar(float dt, float hpPercent, ref float lastHPPercent, float hp, Vector3 unitPos, Vector2 hpBarOffset, float hpBarPerspectiveRatio)
        {
            // This local is read for the smoothing, highlight and low-HP values, while the shake
            // limits come from the gameDef field; both are taken from ArenaStars.GameDefinition.
            var gameDef = ArenaStars.GameDefinition;

            var takenDamage = lastHPPercent > 0f && lastHPPercent > hpPercent;
            lastHPPercent = hpPercent;

            accumTime += dt;

            // Show the HP Bar
            HpBar_UIWidget.alpha = hpPercent < 1f ? 1 : 0;
            
            // Health of 0.75 gives alpha 1 and a three-quarter fill; at exactly 1 the bar is
            // hidden.
            Fill_UISprite.fillAmount = hpPercent;

            Fill_UISprite.SmoothFillMatch(BehindFill_UISprite, ref depleteBarV, gameDef.hpBarDepleteSmoothing);

            // Set position
            var uiPos = TinyUI.WorldToUI(unitPos);
            // The unit's z times the perspective ratio is added to the vertical offset, so units
            // further along z get a taller bar offset.
            CmpHpBar_Transform.position = uiPos.AddOffset(hpBarOffset.x, hpBarOffset.y + unitPos.z * hpBarPerspectiveRatio);

            // Only decreases count. With lastHp 100 and hp 70, lostHealth is 30; healing gives 0.
            var lostHealth = Mathf.Max(0f, lastHp - hp);
            lastHp = hp;

            // REACTIONS

            if (takenDamage || lostHealth > 0)
            {
                // Ends the previous highlight first so overlapping hits restart the effect instead
                // of stacking it.
                currentRoutines.RunFuncOnAll(x => GAME.StopCR(ref x));
                currentRoutines.Clear();
                currentRoutines.Add(effect.Highlight(gameDef.onDamageHpBarHighlight));

                // Maps lost health onto 0..1 between the min and max shake thresholds. With min
                // 10, max 50 and 30 lost, the result is (30-10)/(50-10) = 0.5; a loss of 10 or
                // less gives 0 and no shake.
                var lostPercentMaxed = Mathf.Clamp01((lostHealth - this.gameDef.minTroopDmgHpShake) / (this.gameDef.maxTroopDmgHpShake - this.gameDef.minTroopDmgHpShake));

                if (lostPercentMaxed > 0)
                {
                    // Zeroing the z rotation first means each shake starts from an upright bar,
                    // not from a tilt left by an earlier shake.
                    CmpHpBar_Transform.localEulerAngles = CmpHpBar_Transform.localEulerAngles.SetZ(0f);
                    GAME.Shake(CmpHpBar_Transform, shake, lostPercentMaxed);
                    TinyCR.Pop(CmpHpBar_Transform, this.gameDef.troopHpBarBulgeTime, this.gameDef.maxTroopHpBarBulge * lostPercentMaxed);
                }
            }

            if (hpPercent <= gameDef.hpLowGlowPercent)
            {
                // PingPong with length 0.5 keeps t between 0 and 0.5, so the fill moves at most
                // halfway to the low-HP color. The sprite's current alpha is kept.
                var t = Mathf.PingPong(accumTime * gameDef.hpLowPulseSpeed, 0.5f);
                Fill_UISprite.color = Color.Lerp(colors.fill, gameDef.hpLowColor, t).SetAlpha(Fill_UISprite.alpha);
            }
            else
            {
                Fill_UISprite.color = colors.fill;
            }
        }
       
        public void SetColors()
        {
            Fill_UISprite.color = colors.fill;
            BehindFill_UISprite.color = colors.behindFill;
            Bg_UISprite.color = colors.bg;
        }

		/// <summary>
		/// Gives five consecutive depths, drawn from background to label, and advances the caller's
		/// counter past them. Starting at 10, Bg gets 10 and Rank 14, and the counter ends at 15.
		/// </summary>
		public void SetHpBarDepth (ref int currentDepth)
		{
			Bg_UISprite.depth                 = currentDepth; currentDepth += 1;
			BehindFill_UISprite.depth         = currentDepth; currentDepth += 1;
			Fill_UISprite.depth               = currentDepth; currentDepth += 1;
			LevelBG_UISprite.depth            = currentDepth; currentDepth += 1;
			Rank_UILabel.depth                = currentDepth; currentDepth += 1;
		}

        // Tutorial Version

        TutorialUnit _tutorialUnit;

        /// <summary>
        /// Tutorial units always use the enemy palette and always show rank "1".
        /// </summary>
        public void SetTutorialUnit(TutorialUnit tu)
        {
            _tutorialUnit = tu;

            colors = ArenaStars.GameDefinition.theirTroopHpBarColors;
            Fill_UISprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;

            SetColors();
            TickTutorial(0);
            lastHPPercent = _tutorialUnit.hpPercent;
            Rank_UILabel.text = "1";
        }

        public void TickTutorial(float dt)
        {
            if (_tutorialUnit != null)
            {
                // The tutorial unit stores its own last percent. The offset is fixed at (0, 0.4),
                // and a perspective ratio of 0 makes z have no effect on the height.
                RefreshBar(dt, _tutorialUnit.hpPercent, ref _tutorialUnit.lastHpPercent, _tutorialUnit.health, _tutorialUnit.transform.position, new Vector2(0f, 0.4f), 0);
            }
        }
    }
}
