using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Waiting spinner: its icon turns at a steady rate while its owner ticks it.
	/// </summary>
	public class CmpSpinner : TinyCmp
	{
		const string CMP_NAME = "CmpSpinner";
		static GameObject prefab;

		/// <summary>
		/// Degrees per second, clockwise.
		/// </summary>
		public float degreesPerSecond = 360f;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpSpinner_Transform;
		[NonSerialized] public Transform Spinner_Transform;
		[NonSerialized] public UISprite Spinner_UISprite;
		[NonSerialized] public UIWidget CmpSpinner_UIWidget;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpSpinner_Transform, "CmpSpinner_Transform", dic);
			InstaFinderUtils.Set(ref Spinner_Transform, "Spinner_Transform", dic);
			InstaFinderUtils.Set(ref Spinner_UISprite, "Spinner_UISprite", dic);
			InstaFinderUtils.Set(ref CmpSpinner_UIWidget, "CmpSpinner_UIWidget", dic);
		}

		public static CmpSpinner Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpSpinner>(ref prefab, CMP_NAME, parent) as CmpSpinner;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			cmp.Spinner_Transform.localRotation = Quaternion.identity;
			return cmp;
		}

		/// <summary>
		/// Draws the spinner at the given depth, above whatever sits below it.
		/// </summary>
		public void SetDepth(int depth)
		{
			CmpSpinner_UIWidget.depth = depth;
			Spinner_UISprite.depth = depth + 1;
		}

		public void Tick(float dt)
		{
			Spinner_Transform.localRotation *= Quaternion.Euler(0f, 0f, -degreesPerSecond * dt);
		}

		public override void Destroy()
		{
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
