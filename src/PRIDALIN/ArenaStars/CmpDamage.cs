using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A damage or heal number over a unit: it pops in, drifts up beside the unit and fades away.
	/// Damage to our side (team 1) shows white, to theirs (team 2) red, and heals green.
	/// </summary>
	public class CmpDamage : TinyCmp
	{
		const string CMP_NAME = "CmpDamage";
		const string HEAL_PREFIX = "+";
		static GameObject prefab;

		static readonly Color OUR_DAMAGE = Color.white;
		static readonly Color THEIR_DAMAGE = new Color(1f, 0.32f, 0.32f, 1f);
		static readonly Color HEAL = new Color(0.35f, 1f, 0.35f, 1f);

		public float lifeTime = 0.9f;
		public float riseDistance = 0.12f;
		/// <summary>
		/// Numbers start this far above the unit's feet, a little to either side.
		/// </summary>
		public Vector2 startOffset = new Vector2(0f, 0.25f);
		public float sideJitter = 0.05f;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpDamage_Transform;
		[NonSerialized] public Transform Amount_Transform;
		[NonSerialized] public UILabel Amount_UILabel;
		[NonSerialized] public UIWidget CmpDamage_UIWidget;

		private Transform _target;
		private Vector3 _lastTargetPos;
		private Vector2 _offset;
		private Action _onFinished;
		private Coroutine _showCR;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpDamage_Transform, "CmpDamage_Transform", dic);
			InstaFinderUtils.Set(ref Amount_Transform, "Amount_Transform", dic);
			InstaFinderUtils.Set(ref Amount_UILabel, "Amount_UILabel", dic);
			InstaFinderUtils.Set(ref CmpDamage_UIWidget, "CmpDamage_UIWidget", dic);
		}

		/// <summary>
		/// The label reads prefix and amount ("-35", "+10"); outline is the label's outline
		/// colour. Without a target the instance is only readied for the pool.
		/// </summary>
		public static CmpDamage Spawn(Transform parent, Transform target, Action onFinished, int amount, Color outline, int team, string prefix)
		{
			var cmp = ObjFromPrefab<CmpDamage>(ref prefab, CMP_NAME, parent) as CmpDamage;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			if (target == null)
			{
				return cmp;
			}

			cmp._target = target;
			cmp._lastTargetPos = target.position;
			cmp._onFinished = onFinished;
			cmp._offset = cmp.startOffset + new Vector2(UnityEngine.Random.Range(-cmp.sideJitter, cmp.sideJitter), 0f);
			cmp.Amount_UILabel.text = prefix + amount;
			cmp.Amount_UILabel.color = NumberColor(team, prefix);
			cmp.Amount_UILabel.effectColor = outline;
			cmp.CmpDamage_UIWidget.alpha = 1f;
			cmp.Place(0f);
			TinyCR.Pop(cmp.CmpDamage_Transform, 0.1f, 0.2f);
			cmp._showCR = GAME.RunCR(cmp.ShowCR());
			return cmp;
		}

		static Color NumberColor(int team, string prefix)
		{
			if (prefix == HEAL_PREFIX)
			{
				return HEAL;
			}
			return team == 1 ? OUR_DAMAGE : THEIR_DAMAGE;
		}

		private System.Collections.IEnumerator ShowCR()
		{
			float age = 0f;
			while (age < lifeTime)
			{
				yield return null;
				age += Time.deltaTime;
				float p = Mathf.Clamp01(age / lifeTime);
				Place(p);
				CmpDamage_UIWidget.alpha = p < 0.6f ? 1f : 1f - (p - 0.6f) / 0.4f;
			}
			_showCR = null;
			Action finished = _onFinished;
			Destroy();
			finished.SafeInvoke();
		}

		/// <summary>
		/// Keeps to the unit's last known place, so a unit that is despawned mid-way does not drag
		/// its number away.
		/// </summary>
		private void Place(float p)
		{
			if (_target != null && _target.gameObject.activeInHierarchy)
			{
				_lastTargetPos = _target.position;
			}
			Vector2 ui = TinyUI.WorldToUI(_lastTargetPos);
			CmpDamage_Transform.position = new Vector3(ui.x + _offset.x, ui.y + _offset.y + riseDistance * p, CmpDamage_Transform.position.z);
		}

		public override void Destroy()
		{
			GAME.StopCR(ref _showCR);
			_target = null;
			_onFinished = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
