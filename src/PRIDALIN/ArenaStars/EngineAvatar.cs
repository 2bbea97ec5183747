using System.Collections;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A team's engine. Before the match it rolls in from behind its spot and stops; when
	/// destroyed it explodes and stays in the arena as a wreck.
	/// </summary>
	public class EngineAvatar : UnitAvatar
	{
		/// <summary>
		/// How far behind its spot the engine starts its entrance, away from the arena centre.
		/// </summary>
		public float introDistance = 3f;
		public float introTime = 1.2f;

		[System.NonSerialized]
		public bool finishedIntroAnimation;

		public override void SetContent(MatchUpdate.Unit unit, ulong packetId)
		{
			finishedIntroAnimation = false;
			base.SetContent(unit, packetId);
		}

		public IEnumerator PlayEngineIntroSequenceCR()
		{
			finishedIntroAnimation = false;
			Vector3 end = transform.position;
			float side = end.x >= 0f ? 1f : -1f;
			Vector3 start = end + new Vector3(side * introDistance, 0f, 0f);

			SetAnimation(eSpineAnimationType.Move, 0f, 1f, side > 0f ? eUnitFacingDirection.Left : eUnitFacingDirection.Right, true);
			float t = 0f;
			while (t < introTime)
			{
				t += Time.deltaTime;
				transform.position = Vector3.Lerp(start, end, Mathf.Clamp01(t / introTime));
				yield return null;
			}
			transform.position = end;

			float stopLength = _animations.PlayAnimation(eSpineAnimationType.EngineStopFromWalk);
			Game.instance.CreatePrefabEffect(ePrefabEffectType.Engine, end, false, 0, 0, 0, false, TeamId);
			yield return new WaitForSeconds(stopLength);

			_animations.PlayAnimation(eSpineAnimationType.Idle, 0f, 1f, true);
			finishedIntroAnimation = true;
		}

		/// <summary>
		/// An engine does not fade away: it explodes, shakes the camera and holds its destroyed
		/// pose until the match is cleaned up.
		/// </summary>
		public override void PlayDeathAnimation(bool playAnimationsAndSounds = true)
		{
			if (_disposed)
			{
				return;
			}

			CommonDeathCleanup();

			if (playAnimationsAndSounds)
			{
				Game.instance.CreatePrefabEffect(ePrefabEffectType.EngineExplosion, transform.position, false, 0, 0, 0, false, TeamId);
				GAME.LargeCamShake();
				Game.PlaySound(_unitDef.deathSound);
			}
			_animations.PlayAnimation(eSpineAnimationType.EngineDestroyed, 0f, 1f, false);
		}
	}
}
