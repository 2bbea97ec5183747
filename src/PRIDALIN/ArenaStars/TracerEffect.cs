using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A quick streak from an attacker to its target, tinted with the attacker's team colour.
	/// It travels for travelTime, lingers on the target for lingerTime, and Tick then answers true
	/// so the game despawns it. It also ends early when the target is gone.
	/// </summary>
	public class TracerEffect : MonoBehaviour
	{
		public float travelTime = 0.12f;
		public float lingerTime = 0.08f;
		/// <summary>
		/// Aim point above the target's feet.
		/// </summary>
		public Vector3 targetOffset = new Vector3(0f, 0.5f, 0f);

		private UnitAvatar _target;
		private Vector3 _start;
		private Vector3 _end;
		private float _time;

		public void SetContent(int teamId, UnitAvatar target)
		{
			_target = target;
			_start = transform.position;
			_end = target.Position + targetOffset;
			_time = 0f;

			Color tint = Game.instance.GetTeamColor(teamId).colorTint;
			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].color = tint;
			}
		}

		public bool Tick(float dt)
		{
			_time += dt;
			if (_target != null && !_target.Disposed)
			{
				_end = _target.Position + targetOffset;
			}
			else if (_time < travelTime)
			{
				// The target died before the streak reached it.
				return true;
			}

			float p = travelTime > 0f ? Mathf.Clamp01(_time / travelTime) : 1f;
			transform.position = Vector3.Lerp(_start, _end, p);
			return _time >= travelTime + lingerTime;
		}
	}
}
