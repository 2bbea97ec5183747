using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One unit of the mana bar. Its glow lights up when the unit fills and fades back.
	/// </summary>
	public class CmpManaChunk : TinyCmp
	{
		const string CMP_NAME = "CmpManaChunk";
		static GameObject prefab;

		public float flashTime = 0.4f;

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpManaChunk_Transform;
		[NonSerialized] public Transform Glow_Transform;
		[NonSerialized] public UISprite Glow_UISprite;
		[NonSerialized] public UIWidget CmpManaChunk_UIWidget;

		private Coroutine _flashCR;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpManaChunk_Transform, "CmpManaChunk_Transform", dic);
			InstaFinderUtils.Set(ref Glow_Transform, "Glow_Transform", dic);
			InstaFinderUtils.Set(ref Glow_UISprite, "Glow_UISprite", dic);
			InstaFinderUtils.Set(ref CmpManaChunk_UIWidget, "CmpManaChunk_UIWidget", dic);
		}

		public static CmpManaChunk Spawn(Transform parent)
		{
			var cmp = ObjFromPrefab<CmpManaChunk>(ref prefab, CMP_NAME, parent) as CmpManaChunk;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			cmp.Glow_UISprite.alpha = 0f;
			return cmp;
		}

		/// <summary>
		/// Lights the glow fully and fades it out over flashTime; a new flash restarts the fade.
		/// </summary>
		public void Flash()
		{
			GAME.StopCR(ref _flashCR);
			_flashCR = GAME.RunCR(TinyCR.Fade((a) => Glow_UISprite.alpha = a, 1f, 0f, flashTime));
			TinyCR.Pop(CmpManaChunk_Transform, 0.1f, 0.1f);
		}

		public override void Destroy()
		{
			GAME.StopCR(ref _flashCR);
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
