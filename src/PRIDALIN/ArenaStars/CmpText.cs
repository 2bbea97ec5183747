using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A line of text that rises from a point (or from an object it follows), fades out in the
	/// second half of its life and then returns to the pool.
	/// </summary>
	public class CmpText : TinyCmp
	{
		const string CMP_NAME = "CmpText";
		static GameObject prefab;

		public float lifeTime = 1.2f;
		/// <summary>
		/// How far the text rises over its life, in UI world units.
		/// </summary>
		public float riseDistance = 0.15f;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpText_Transform;
		[NonSerialized] public Transform Text_Transform;
		[NonSerialized] public TinyLabel Text_TinyLabel;
		[NonSerialized] public UILabel Text_UILabel;
		[NonSerialized] public UIWidget CmpText_UIWidget;

		private Transform _follow;
		private Vector2 _start;
		private float _age;
		private Coroutine _riseCR;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpText_Transform, "CmpText_Transform", dic);
			InstaFinderUtils.Set(ref Text_Transform, "Text_Transform", dic);
			InstaFinderUtils.Set(ref Text_TinyLabel, "Text_TinyLabel", dic);
			InstaFinderUtils.Set(ref Text_UILabel, "Text_UILabel", dic);
			InstaFinderUtils.Set(ref CmpText_UIWidget, "CmpText_UIWidget", dic);
		}

		/// <summary>
		/// With follow set, the text starts over that object's screen point and keeps up with it;
		/// otherwise it starts at position. A depth above 0 puts the label at that depth. A null
		/// text only readies a pooled instance.
		/// </summary>
		public static CmpText Spawn(Transform parent, Vector2 position, string text, Transform follow, eLabelColorType color = eLabelColorType.White, int depth = 0)
		{
			var cmp = ObjFromPrefab<CmpText>(ref prefab, CMP_NAME, parent) as CmpText;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			if (text == null)
			{
				return cmp;
			}

			cmp.Text_UILabel.text = text;
			cmp.Text_TinyLabel.SetColor(color);
			if (depth > 0)
			{
				cmp.Text_UILabel.depth = depth;
			}
			cmp.CmpText_UIWidget.alpha = 1f;
			cmp._follow = follow;
			cmp._start = position;
			cmp._age = 0f;
			cmp.Place(0f);
			cmp._riseCR = GAME.RunCR(cmp.RiseCR());
			return cmp;
		}

		private System.Collections.IEnumerator RiseCR()
		{
			while (_age < lifeTime)
			{
				yield return null;
				_age += Time.deltaTime;
				float p = Mathf.Clamp01(_age / lifeTime);
				Place(p);
				// Fully visible for the first half, then fading to nothing.
				CmpText_UIWidget.alpha = p < 0.5f ? 1f : 1f - (p - 0.5f) * 2f;
			}
			_riseCR = null;
			Destroy();
		}

		private void Place(float p)
		{
			Vector2 basePos = _follow != null ? (Vector2)TinyUI.WorldToUI(_follow.position) : _start;
			CmpText_Transform.position = new Vector3(basePos.x, basePos.y + riseDistance * p, CmpText_Transform.position.z);
		}

		public override void Destroy()
		{
			GAME.StopCR(ref _riseCR);
			_follow = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
