using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A prop placed in the arena (a mine, a drone...). It follows the server frames like a
	/// projectile and is disposed of when a frame says so or the game drops it.
	/// </summary>
	public class PropAvatar : MonoBehaviour, IDirectional
	{
		[System.NonSerialized] public MatchUpdate.Prop lastFrame;
		[System.NonSerialized] public uint propId;
		[System.NonSerialized] public bool disposed;

		private PropDef _def;
		private GenEffect _visual;
		private Vector3 _from;
		private Vector3 _to;
		private float _lerpTime;
		private float _lerpLength;
		private eUnitFacingDirection _facing;
		private int _teamId;

		public eUnitFacingDirection FacingDirection()
		{
			return _facing;
		}

		public void SetContent(MatchUpdate.Prop propData)
		{
			_def = TinyDefinition.LookupDefinition<PropDef>(propData.defId);
			propId = propData.id;
			_teamId = (int)propData.teamId;
			lastFrame = propData;
			disposed = false;
			_lerpTime = 0f;
			_lerpLength = 0f;
			transform.position = propData.position;
			_from = _to = transform.position;
			_facing = eUnitFacingDirection.Right;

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

		public void DirectUpdate(MatchUpdate.Prop propData)
		{
			lastFrame = propData;
			transform.position = propData.position;
			_from = _to = transform.position;
			_lerpLength = 0f;
		}

		/// <summary>
		/// Moves from where the prop is to lastFrame's position over frameGap seconds.
		/// </summary>
		public void LerpUpdates(float frameGap)
		{
			_from = transform.position;
			_to = lastFrame.position;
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
			if (disposed)
			{
				return;
			}
			if (lastFrame.disposed)
			{
				OnDeath();
				return;
			}
			_lerpTime += dt;
			float p = _lerpLength > 0f ? Mathf.Clamp01(_lerpTime / _lerpLength) : 1f;
			transform.position = Vector3.Lerp(_from, _to, p);
		}

		/// <summary>
		/// Plays the def's death effect and sound, marks the prop disposed and returns it to the
		/// pool. A second call does nothing.
		/// </summary>
		public void OnDeath()
		{
			if (disposed)
			{
				return;
			}
			if (_def != null)
			{
				if (_def.deathEffectType != ePrefabEffectType.None)
				{
					Game.instance.CreatePrefabEffect(_def.deathEffectType, transform.position, false, 0, 0, 0, false, _teamId);
				}
				Game.PlaySound(_def.deathSound);
			}
			Cleanup();
		}

		public void Cleanup()
		{
			disposed = true;
			GenEffect.Kill(ref _visual);
			_def = null;
			TinyObjectPooling.Despawn(this);
		}
	}
}
