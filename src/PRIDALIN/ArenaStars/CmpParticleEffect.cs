using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A particle effect shown on the UI: the args' prefab placed at a point, scaled, turned and
	/// optionally tinted. A one-shot effect ends after the args' lifetime, or once its particles
	/// have died out when no lifetime is set; a looping one lasts until its looping is turned off
	/// or it is killed. All live effects are ticked together through TickCurrent.
	/// </summary>
	public class CmpParticleEffect : TinyCmp
	{
		const string CMP_NAME = "CmpParticleEffect";
		static GameObject prefab;
		static readonly List<CmpParticleEffect> current = new List<CmpParticleEffect>();

		[NonSerialized] public bool instafound;
		[NonSerialized] public Transform CmpParticleEffect_Transform;

		private ParticleEffectArgs _args;
		private GameObject _effect;
		private ParticleSystem[] _systems;
		private bool _loop;
		private float _age;

		void Instafind()
		{
			Dictionary<string, Component> dic;
			InstaFinderUtils.Dic(gameObject, out dic);
			instafound = true;
			InstaFinderUtils.Set(ref CmpParticleEffect_Transform, "CmpParticleEffect_Transform", dic);
		}

		public static CmpParticleEffect Spawn(ParticleEffectArgs args, Vector2 position, bool loop = false, Transform parent = null)
		{
			if (parent == null && ScreenOverlay.instance != null)
			{
				parent = ScreenOverlay.instance.transform;
			}
			var cmp = ObjFromPrefab<CmpParticleEffect>(ref prefab, CMP_NAME, parent) as CmpParticleEffect;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}

			cmp._args = args;
			cmp._loop = loop;
			cmp._age = 0f;

			Vector2 pos = position + args.spawnOffset;
			cmp.CmpParticleEffect_Transform.position = new Vector3(pos.x, pos.y, cmp.CmpParticleEffect_Transform.position.z);
			cmp.CmpParticleEffect_Transform.localRotation = Quaternion.Euler(args.rotation.x, args.rotation.y, 0f);
			float scale = (args.scale > 0f ? args.scale : 1f) + args.sizeOffset;
			cmp.CmpParticleEffect_Transform.localScale = new Vector3(scale, scale, scale);

			if (args.prefab != null)
			{
				cmp._effect = UnityEngine.Object.Instantiate(args.prefab, cmp.CmpParticleEffect_Transform);
				cmp._systems = cmp._effect.GetComponentsInChildren<ParticleSystem>();
			}
			else
			{
				cmp._systems = new ParticleSystem[0];
			}

			for (int i = 0; i < cmp._systems.Length; i++)
			{
				var system = cmp._systems[i];
				if (args.useOverrideColor)
				{
					var renderer = system.GetComponent<ParticleSystemRenderer>();
					if (renderer != null)
					{
						Game.SetRendererTintColor(renderer, args.overrideColor);
					}
				}
				if (args.useOverrideRateOverDist)
				{
					var emission = system.emission;
					emission.rateOverDistance = args.overrideRateOverDist;
				}
			}

			cmp.FaceCamera();
			current.Add(cmp);
			return cmp;
		}

		/// <summary>
		/// Advances every live effect and returns the finished ones to the pool.
		/// </summary>
		public static void TickCurrent(float dt)
		{
			for (int i = current.Count - 1; i >= 0; i--)
			{
				if (i >= current.Count)
				{
					continue;
				}
				var effect = current[i];
				if (effect.Tick(dt))
				{
					effect.Destroy();
				}
			}
		}

		private bool Tick(float dt)
		{
			_age += dt;
			FaceCamera();
			if (_loop)
			{
				return false;
			}
			if (_args != null && _args.lifeTime > 0f)
			{
				return _age >= _args.lifeTime;
			}
			for (int i = 0; i < _systems.Length; i++)
			{
				if (_systems[i].IsAlive())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Lets a looping effect finish: its particles stop emitting and it ends once they have
		/// died out.
		/// </summary>
		public void TurnOffLooping()
		{
			_loop = false;
			_age = 0f;
			if (_args != null)
			{
				_args = _args.Clone();
				_args.lifeTime = 0f;
			}
			for (int i = 0; i < _systems.Length; i++)
			{
				_systems[i].Stop();
			}
		}

		/// <summary>
		/// Removes the effect at once, particles and all.
		/// </summary>
		public void FullKill()
		{
			Destroy();
		}

		private void FaceCamera()
		{
			if (_args != null && _args.useBillboard && Camera.main != null)
			{
				CmpParticleEffect_Transform.rotation = Camera.main.transform.rotation;
			}
		}

		public override void Destroy()
		{
			if (!current.Remove(this))
			{
				return;
			}
			if (_effect != null)
			{
				UnityEngine.Object.Destroy(_effect);
				_effect = null;
			}
			_systems = null;
			_args = null;
			base.Destroy();
			TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
