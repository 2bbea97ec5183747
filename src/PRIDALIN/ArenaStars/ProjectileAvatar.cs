using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A projectile in flight. Between two server frames it moves from where it is to the newer
	/// frame's position over the frames' time gap; its visual faces the way it travels. A
	/// projectile missing from several updates in a row is hidden.
	/// </summary>
	public class ProjectileAvatar : MonoBehaviour, IDirectional
	{
		const int MAX_MISSED_UPDATES = 10;

		[System.NonSerialized] public MatchUpdate.Projectile lastFrame;
		[System.NonSerialized] public MatchUpdate.Projectile nextFrame;
		/// <summary>
		/// Lerps begun since a frame last carried this projectile.
		/// </summary>
		[System.NonSerialized] public int notUpdated;

		private ProjectileDef _def;
		private GenEffect _visual;
		private Vector3 _from;
		private Vector3 _to;
		private float _lerpTime;
		private float _lerpLength;
		private eUnitFacingDirection _facing;

		public eUnitFacingDirection FacingDirection()
		{
			return _facing;
		}

		public void SetContent(MatchUpdate.Projectile projData)
		{
			_def = TinyDefinition.LookupDefinition<ProjectileDef>(projData.defId);
			lastFrame = projData;
			nextFrame = projData;
			notUpdated = 0;
			_lerpTime = 0f;
			_lerpLength = 0f;
			transform.position = projData.position;
			_from = _to = transform.position;
			_facing = eUnitFacingDirection.Right;
			gameObject.SetActive(true);

			GenEffect.Kill(ref _visual);
			if (_def != null && _def.genEffectType != eGenEffectType.None)
			{
				GenEffectDef effectDef = null;
				GenEffectDef.LoadAndCacheGenEffectDef(_def.genEffectType, ref effectDef);
				if (effectDef != null)
				{
					var follow = new GenEffectScriptData(transform, true, Vector3.zero, true, false, null);
					_visual = Game.instance.CreateGenEffect(effectDef, transform.position, null, follow, this);
				}
			}
		}

		/// <summary>
		/// Snaps to the frame's position.
		/// </summary>
		public void DirectUpdate(MatchUpdate.Projectile projData)
		{
			lastFrame = projData;
			notUpdated = 0;
			transform.position = projData.position;
			_from = _to = transform.position;
			_lerpLength = 0f;
		}

		/// <summary>
		/// Starts the move towards nextFrame, taking frameGap seconds.
		/// </summary>
		public void LerpUpdates(float frameGap)
		{
			notUpdated++;
			if (notUpdated > MAX_MISSED_UPDATES)
			{
				gameObject.SetActive(false);
				return;
			}

			_from = transform.position;
			_to = nextFrame.position;
			_lerpTime = 0f;
			_lerpLength = frameGap;

			float dx = _to.x - _from.x;
			if (dx != 0f)
			{
				_facing = dx < 0f ? eUnitFacingDirection.Left : eUnitFacingDirection.Right;
			}
		}

		public void Tick(float dt)
		{
			_lerpTime += dt;
			float p = _lerpLength > 0f ? Mathf.Clamp01(_lerpTime / _lerpLength) : 1f;
			transform.position = Vector3.Lerp(_from, _to, p);
		}

		/// <summary>
		/// Plays the def's death effect and sound where the projectile is (unless silent), then
		/// returns it to the pool.
		/// </summary>
		public void OnDeath(bool silent)
		{
			if (!silent && _def != null && gameObject.activeSelf)
			{
				if (_def.deathEffectType != ePrefabEffectType.None)
				{
					Game.instance.CreatePrefabEffect(_def.deathEffectType, transform.position, _facing == eUnitFacingDirection.Left, 0, 0, 0, false, lastFrame.teamId);
				}
				Game.PlaySound(_def.deathSound);
			}
			Cleanup();
		}

		public void Cleanup()
		{
			GenEffect.Kill(ref _visual);
			_def = null;
			TinyObjectPooling.Despawn(this);
		}
	}
}
