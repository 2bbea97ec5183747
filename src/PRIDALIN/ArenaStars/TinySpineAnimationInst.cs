using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Plays a unit's animations by type on a Spine skeleton: loads the unit's skeleton and skin,
	/// maps each eSpineAnimationType to the skeleton's animation, starts clips part way through
	/// for server-timed animations, mirrors for facing, and reports the end of a clip once. With
	/// event handling on, the skeleton's events play their sounds, run their spine effects on the
	/// owning unit and go to the added handlers.
	/// </summary>
	public class TinySpineAnimationInst
	{
		public SkeletonAnimation spineSkeleton;

		private readonly UnitAvatar _owner;
		private readonly SpineAnimationDef _animationDef;
		private readonly bool _handleEvents;
		private readonly List<Action<ProcessedSpineEventData>> _eventHandlers = new List<Action<ProcessedSpineEventData>>();

		private eSpineAnimationType _current = eSpineAnimationType.None;
		private TrackEntry _currentTrack;
		private Action _onComplete;
		private bool _completed;
		private bool _loop;
		private float _time;
		private float _duration;
		private float _timeScale = 1f;

		public TinySpineAnimationInst(UnitAvatar owner, SpineAnimationDef animationDef, UnitDef def, SkeletonAnimation skeleton, bool handleEvents = false)
		{
			_owner = owner;
			_animationDef = animationDef;
			spineSkeleton = skeleton;
			_handleEvents = handleEvents;
		}

		/// <summary>
		/// Puts the unit's skeleton on the renderer with the named skin (empty keeps the default)
		/// and faces it. Anything that was playing is dropped without a completion call.
		/// </summary>
		public void Initialize(eUnitFacingDirection facing, string skinName)
		{
			if (_animationDef != null && !string.IsNullOrEmpty(_animationDef.skeletonDataAsset))
			{
				var asset = TinyRes.LoadRes<SkeletonDataAsset>(_animationDef.skeletonDataAsset);
				if (asset != null)
				{
					spineSkeleton.skeletonDataAsset = asset;
				}
			}
			spineSkeleton.Initialize(true);

			if (!string.IsNullOrEmpty(skinName) && spineSkeleton.Skeleton != null)
			{
				spineSkeleton.Skeleton.SetSkin(skinName);
				spineSkeleton.Skeleton.SetToSetupPose();
			}

			if (_handleEvents && spineSkeleton.AnimationState != null)
			{
				spineSkeleton.AnimationState.Event -= OnSpineEvent;
				spineSkeleton.AnimationState.Event += OnSpineEvent;
			}

			DetachTrack();
			_current = eSpineAnimationType.None;
			_onComplete = null;
			SetFacingDirection(facing);
		}

		/// <summary>
		/// Starts the animation on track 0 and answers its length in seconds at that time scale.
		/// A negative startOffset means the clip began that long ago, so it starts part way
		/// through. onComplete runs once when a clip that does not loop ends; a type the skeleton
		/// lacks completes at once and answers 0.
		/// </summary>
		public float PlayAnimation(eSpineAnimationType anim, float startOffset = 0f, float timeScale = 1f, bool loop = false, Action onComplete = null)
		{
			DetachTrack();
			_current = anim;
			_onComplete = onComplete;
			_completed = false;
			_loop = loop;
			_timeScale = timeScale;
			_time = 0f;

			string name = AnimationName(anim);
			Spine.Animation animation = FindAnimation(name);
			if (animation == null || spineSkeleton.AnimationState == null)
			{
				_duration = 0f;
				Complete();
				return 0f;
			}

			_duration = animation.Duration;
			_currentTrack = spineSkeleton.AnimationState.SetAnimation(0, name, loop);
			_currentTrack.TimeScale = timeScale;
			if (startOffset < 0f)
			{
				_time = -startOffset * timeScale;
				_currentTrack.TrackTime = _time;
			}
			_currentTrack.Complete += OnTrackComplete;
			spineSkeleton.Update(0f);

			return timeScale > 0f ? _duration / timeScale : _duration;
		}

		/// <summary>
		/// Length in seconds at normal speed; 0 for a type the skeleton lacks.
		/// </summary>
		public float GetAnimationLength(eSpineAnimationType anim)
		{
			Spine.Animation animation = FindAnimation(AnimationName(anim));
			return animation != null ? animation.Duration : 0f;
		}

		/// <summary>
		/// Mirrors the skeleton for a left facing; a flipped match view mirrors it once more.
		/// </summary>
		public void SetFacingDirection(eUnitFacingDirection direction)
		{
			if (spineSkeleton == null || spineSkeleton.Skeleton == null)
			{
				return;
			}
			bool left = direction == eUnitFacingDirection.Left;
			if (_owner != null && Game.instance != null && Game.instance.visuallyFlip)
			{
				left = !left;
			}
			spineSkeleton.Skeleton.FlipX = left;
		}

		public void UpdateTimeScale(float timeScale)
		{
			_timeScale = timeScale;
			if (_currentTrack != null)
			{
				_currentTrack.TimeScale = timeScale;
			}
		}

		/// <summary>
		/// Keeps the clip's own clock, so a clip that ends while its renderer is not updating
		/// still reports its completion.
		/// </summary>
		public void Tick(float dt)
		{
			if (_current == eSpineAnimationType.None || _completed || _loop)
			{
				return;
			}
			_time += dt * _timeScale;
			if (_time >= _duration)
			{
				Complete();
			}
		}

		public void AddAnimationEventHandler(Action<ProcessedSpineEventData> handler)
		{
			if (handler != null && !_eventHandlers.Contains(handler))
			{
				_eventHandlers.Add(handler);
			}
		}

		public void RemoveAnimationEventHandler(Action<ProcessedSpineEventData> handler)
		{
			_eventHandlers.Remove(handler);
		}

		private string AnimationName(eSpineAnimationType anim)
		{
			string name = _animationDef != null ? _animationDef.GetAnimationName(anim) : null;
			return string.IsNullOrEmpty(name) ? anim.ToString() : name;
		}

		private Spine.Animation FindAnimation(string name)
		{
			if (spineSkeleton == null || spineSkeleton.Skeleton == null || spineSkeleton.Skeleton.Data == null)
			{
				return null;
			}
			return spineSkeleton.Skeleton.Data.FindAnimation(name);
		}

		private void OnTrackComplete(TrackEntry entry)
		{
			if (entry == _currentTrack && !_loop)
			{
				Complete();
			}
		}

		private void Complete()
		{
			if (_completed)
			{
				return;
			}
			_completed = true;
			Action callback = _onComplete;
			_onComplete = null;
			if (callback != null)
			{
				callback();
			}
		}

		private void DetachTrack()
		{
			if (_currentTrack != null)
			{
				_currentTrack.Complete -= OnTrackComplete;
				_currentTrack = null;
			}
		}

		private void OnSpineEvent(TrackEntry entry, Spine.Event e)
		{
			ProcessedSpineEventData data = ProcessedSpineEventData.FromEvent(e, _current);

			if (data.sound != eSoundFXType.None)
			{
				Game.PlaySound(data.sound);
			}
			// An event may carry a spine effect as JSON for the unit to run.
			if (_owner != null && !string.IsNullOrEmpty(data.stringValue) && data.stringValue.TrimStart().StartsWith("{"))
			{
				_owner.RunSpineEffect(data.stringValue);
			}

			for (int i = 0; i < _eventHandlers.Count; i++)
			{
				_eventHandlers[i](data);
			}
		}
	}
}
