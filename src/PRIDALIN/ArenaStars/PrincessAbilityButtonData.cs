using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// An ability button of the battle HUD. Between two server frames the cooldown shown slides
	/// from cooldown to nextCooldown over lerpDelta seconds.
	/// </summary>
	public class PrincessAbilityButtonData
	{
		public int slotIndex;
		public int abilityDefId;
		public float cooldown;
		public bool canUse;

		public bool lerping;
		public float nextCooldown;
		public float lerpDelta;
		public float elapsed;

		/// <summary>
		/// Starts sliding towards the next frame's cooldown.
		/// </summary>
		public void BeginLerp(float toCooldown, float duration)
		{
			nextCooldown = toCooldown;
			lerpDelta = duration;
			elapsed = 0f;
			lerping = duration > 0f && toCooldown != cooldown;
		}

		/// <summary>
		/// Advances the slide by dt and answers the share of the ability's full cooldown still to
		/// run, 0 to 1. Example: sliding 4 s to 2 s of a 10 s cooldown, halfway gives 0.3.
		/// </summary>
		public float LerpPercent(float dt, AbilityDef def)
		{
			elapsed += dt;
			float t = lerpDelta > 0f ? Mathf.Clamp01(elapsed / lerpDelta) : 1f;
			float shown = Mathf.Lerp(cooldown, nextCooldown, t);
			return def.coolDown > 0f ? Mathf.Clamp01(shown / def.coolDown) : 0f;
		}
	}
}
