using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pooled effect prefab placed in the arena: it may follow a unit's bone, show only during
	/// some of that unit's animations, face the camera, and ends after its def's lifetime, when
	/// its particles die out, or when killed. Tick answers true once the owner should despawn it.
	/// </summary>
	public class PrefabEffect : MonoBehaviour
	{
		/// <summary>
		/// The prefab's own rotation, used unless the creator overrides it.
		/// </summary>
		public Vector3 eulers;

		[NonSerialized] public UnitAvatar toFollow;
		[NonSerialized] public string followBoneName;
		[NonSerialized] public Vector3 followOffset;
		[NonSerialized] public eSpineAnimationType[] activeOn;
		[NonSerialized] public int refBackId = -1;
		[NonSerialized] public bool isKill;
		[NonSerialized] public bool isAPreloading;

		private PrefabEffects _def;
		private float _age;
		private bool _billboard;
		private Vector3 _eulers;
		private bool _shown = true;
		private ParticleSystem[] _particles;

		public bool BillBoard
		{
			get { return _billboard; }
			set
			{
				_billboard = value;
				ApplyRotation();
			}
		}

		public Vector3 Eulers
		{
			get { return _eulers; }
			set
			{
				_eulers = value;
				ApplyRotation();
			}
		}

		/// <summary>
		/// Resets everything a pooled instance may carry from its last use.
		/// </summary>
		public void SetContent(PrefabEffects def)
		{
			_def = def;
			_age = 0f;
			isKill = false;
			isAPreloading = false;
			refBackId = -1;
			toFollow = null;
			followBoneName = null;
			followOffset = Vector3.zero;
			activeOn = null;
			_billboard = false;
			_eulers = eulers;
			SetShown(true);
			_particles = GetComponentsInChildren<ParticleSystem>();
		}

		public bool Tick(float dt)
		{
			if (isKill)
			{
				return true;
			}

			_age += dt;

			if (toFollow != null)
			{
				if (toFollow.Disposed)
				{
					Kill();
					return true;
				}

				bool hasBone = !string.IsNullOrEmpty(followBoneName) && followBoneName != "None";
				transform.position = (hasBone ? toFollow.GetBonePosition(followBoneName) : toFollow.transform.position) + followOffset;
				SetShown(IsActiveOn(toFollow.CurrentAnimation()));
			}

			if (_billboard)
			{
				ApplyRotation();
			}

			if (_def != null && _def.loop)
			{
				return false;
			}

			if (_def != null && _def.lifeTime > 0f)
			{
				if (_age >= _def.lifeTime)
				{
					Kill();
					return true;
				}
				return false;
			}

			if (!AnyParticleAlive())
			{
				Kill();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Marks the effect finished and stops its particles; the owner despawns it on its next
		/// Tick.
		/// </summary>
		public void Kill()
		{
			isKill = true;
			refBackId = -1;
			toFollow = null;
			if (_particles != null)
			{
				for (int i = 0; i < _particles.Length; i++)
				{
					_particles[i].Stop();
				}
			}
		}

		public static void Kill(ref PrefabEffect effect)
		{
			if (effect != null)
			{
				effect.Kill();
				effect = null;
			}
		}

		private bool IsActiveOn(eSpineAnimationType anim)
		{
			if (activeOn == null || activeOn.Length == 0)
			{
				return true;
			}
			return Array.IndexOf(activeOn, anim) >= 0;
		}

		private bool AnyParticleAlive()
		{
			if (_particles == null)
			{
				return false;
			}
			for (int i = 0; i < _particles.Length; i++)
			{
				if (_particles[i].IsAlive())
				{
					return true;
				}
			}
			return false;
		}

		private void SetShown(bool shown)
		{
			if (_shown == shown)
			{
				return;
			}
			_shown = shown;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(shown);
			}
		}

		private void ApplyRotation()
		{
			if (_billboard)
			{
				Camera cam = Camera.main;
				if (cam != null)
				{
					transform.rotation = cam.transform.rotation;
				}
			}
			else
			{
				transform.rotation = Quaternion.Euler(_eulers);
			}
		}
	}
}
