// Stand-in for the Spine runtime (namespace Spine): skeletons, bones, animations and the animation state that plays them on tracks over time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class BoneData
	{
		public string name;
		public BoneData parent;
		/// <summary>Setup position relative to the parent bone.</summary>
		public float x, y;

		public BoneData(string name, BoneData parent, float x, float y)
		{
			this.name = name;
			this.parent = parent;
			this.x = x;
			this.y = y;
		}
	}

	public class Bone
	{
		public BoneData data;
		public Bone parent;
		/// <summary>Position in the skeleton's space, set by Skeleton.UpdateWorldTransform.</summary>
		public float worldX, worldY;

		public Bone(BoneData data, Bone parent)
		{
			this.data = data;
			this.parent = parent;
		}

		/// <summary>Where the bone is in the world, for a skeleton drawn under <paramref name="skeletonTransform"/>.</summary>
		public Vector3 GetWorldPosition(Transform skeletonTransform)
		{
			return skeletonTransform.TransformPoint(worldX, worldY, 0f);
		}
	}

	/// <summary>A named point in an animation; fires on the animation state when playback passes it.</summary>
	public class EventData
	{
		public string Name { get; }

		public EventData(string name)
		{
			Name = name;
		}
	}

	public class Event
	{
		public EventData Data { get; }
		/// <summary>The animation time it sits at, in seconds.</summary>
		public float Time { get; }
		public int Int;
		public float Float;
		public string String;

		public Event(float time, EventData data)
		{
			Time = time;
			Data = data;
		}
	}

	public class Animation
	{
		public string Name { get; }
		/// <summary>Length of one play-through, in seconds.</summary>
		public float Duration { get; set; }
		/// <summary>The events it fires, each at its own time.</summary>
		public List<Event> Events { get; } = new List<Event>();

		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}
	}

	/// <summary>A named set of attachments (a look) a skeleton can wear.</summary>
	public class Skin
	{
		public string Name { get; }

		public Skin(string name)
		{
			Name = name;
		}
	}

	/// <summary>The bones and animations of one character. Art that was never exported (a stand-in asset) has no bones, and any animation or skin asked for exists (animations with the default length).</summary>
	public class SkeletonData
	{
		public const float DefaultAnimationDuration = 1f;

		public string Name;
		public List<BoneData> Bones { get; } = new List<BoneData>();
		public List<Animation> Animations { get; } = new List<Animation>();
		public List<Skin> Skins { get; } = new List<Skin>();

		public Skin FindSkin(string skinName)
		{
			if (string.IsNullOrEmpty(skinName))
				return null;
			Skin skin = Skins.Find(x => x.Name == skinName);
			if (skin == null)
				Skins.Add(skin = new Skin(skinName));
			return skin;
		}

		public Animation FindAnimation(string animationName)
		{
			if (string.IsNullOrEmpty(animationName))
				return null;
			Animation a = Animations.Find(x => x.Name == animationName);
			if (a == null)
			{
				a = new Animation(animationName, DefaultAnimationDuration);
				Animations.Add(a);
			}
			return a;
		}
	}

	/// <summary>One posed instance of skeleton data: bones, a tint, mirroring.</summary>
	public class Skeleton
	{
		public SkeletonData Data { get; }
		public List<Bone> Bones { get; } = new List<Bone>();
		public float R = 1f, G = 1f, B = 1f, A = 1f;
		public bool FlipX;
		public Skin Skin { get; private set; }

		public Skeleton(SkeletonData data)
		{
			Data = data;
			foreach (BoneData bd in data.Bones)
				Bones.Add(new Bone(bd, bd.parent == null ? null : Bones.Find(b => b.data == bd.parent)));
			UpdateWorldTransform();
		}

		public Bone FindBone(string boneName)
		{
			return Bones.Find(b => b.data.name == boneName);
		}

		/// <summary>Dresses the skeleton in the named skin; null takes the skin off.</summary>
		public void SetSkin(string skinName)
		{
			Skin = skinName == null ? null : Data.FindSkin(skinName);
		}

		/// <summary>Puts every bone back where the data sets it up.</summary>
		public void SetToSetupPose()
		{
			UpdateWorldTransform();
		}

		public void SetColor(Color color)
		{
			R = color.r;
			G = color.g;
			B = color.b;
			A = color.a;
		}

		/// <summary>Works out each bone's place in the skeleton's space from its parents, mirrored when FlipX.</summary>
		public void UpdateWorldTransform()
		{
			foreach (Bone b in Bones)
			{
				float x = FlipX ? -b.data.x : b.data.x;
				b.worldX = (b.parent != null ? b.parent.worldX : 0f) + x;
				b.worldY = (b.parent != null ? b.parent.worldY : 0f) + b.data.y;
			}
		}
	}

	/// <summary>One animation playing on a track.</summary>
	public class TrackEntry
	{
		public int TrackIndex { get; internal set; }
		public Animation Animation { get; internal set; }
		public bool Loop;
		/// <summary>Playback speed of this entry, on top of the state's TimeScale.</summary>
		public float timeScale = 1f;
		/// <summary>Seconds this entry has played (set it to start further in).</summary>
		public float TrackTime;
		/// <summary>For a queued entry: seconds after the previous entry started at which this one takes over.</summary>
		public float Delay;
		internal TrackEntry next;
		internal bool completed;

		public float TimeScale { get => timeScale; set => timeScale = value; }

		public event AnimationState.TrackEntryDelegate Start, End, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		internal void OnStart() => Start?.Invoke(this);
		internal void OnEnd() => End?.Invoke(this);
		internal void OnComplete() => Complete?.Invoke(this);
		internal void OnEvent(Spine.Event e) => Event?.Invoke(this, e);

		public override string ToString() => Animation == null ? "<none>" : Animation.Name;
	}

	/// <summary>Plays animations on numbered tracks: each track has a current entry and a queue after it; time passed to Update moves them on and fires their events.</summary>
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

		public event TrackEntryDelegate Start, End, Complete;
		public event TrackEntryEventDelegate Event;

		public float TimeScale = 1f;

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		readonly List<Action> pending = new List<Action>();

		public AnimationState(SkeletonData data)
		{
			this.data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>Plays <paramref name="animationName"/> on the track at once, ending what played there and dropping its queue.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation animation = data.FindAnimation(animationName);
			if (animation == null)
				throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
			var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			TrackEntry old = tracks[trackIndex];
			tracks[trackIndex] = entry;
			if (old != null)
				Ended(old);
			Started(entry);
			Drain();
			return entry;
		}

		/// <summary>Queues <paramref name="animationName"/> after the last entry on the track; it starts <paramref name="delay"/> seconds after that entry does (0 or less: when that entry's animation ends).</summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				TrackEntry first = SetAnimation(trackIndex, animationName, loop);
				first.Delay = delay;
				return first;
			}
			while (last.next != null)
				last = last.next;
			Animation animation = data.FindAnimation(animationName);
			if (animation == null)
				throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
			var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
			entry.Delay = delay <= 0f ? Math.Max(0f, last.Animation.Duration + delay) : delay;
			last.next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry e = tracks[i];
				tracks[i] = null;
				if (e != null)
					Ended(e);
			}
			tracks.Clear();
			Drain();
		}

		/// <summary>Moves every track on by <paramref name="delta"/> seconds (times the scales): fires events passed, Complete at each end of an animation (each loop when looping), and starts queued entries when due.</summary>
		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry e = tracks[i];
				if (e == null)
					continue;
				float step = delta * e.timeScale;
				float before = e.TrackTime, after = before + step;
				e.TrackTime = after;
				Passed(e, before, after);
				TrackEntry next = e.next;
				if (next != null && after >= next.Delay)
				{
					tracks[i] = next;
					next.TrackTime = after - next.Delay;
					Ended(e);
					Started(next);
					Passed(next, 0f, next.TrackTime);
				}
			}
			Drain();
		}

		/// <summary>Poses the skeleton for the current entries; answers whether any track was playing.</summary>
		public bool Apply(Skeleton skeleton)
		{
			skeleton.UpdateWorldTransform();
			return tracks.Exists(t => t != null);
		}

		// Queues the events and completions an entry reaches between two track times.
		void Passed(TrackEntry e, float before, float after)
		{
			float d = e.Animation.Duration;
			if (after <= before)
				return;
			if (!e.Loop)
			{
				Fire(e, before, Math.Min(after, d), 0f, before == 0f);
				if (!e.completed && after >= d)
				{
					e.completed = true;
					Completed(e);
				}
				return;
			}
			if (d <= 0f)
			{
				Completed(e);
				return;
			}
			int loopBefore = (int)Math.Floor(before / d), loopAfter = (int)Math.Floor(after / d);
			for (int loop = loopBefore; loop <= loopAfter; loop++)
			{
				float start = Math.Max(before, loop * d), end = Math.Min(after, (loop + 1) * d);
				Fire(e, start, end, loop * d, loop * d > before || before == 0f);
				if (end >= (loop + 1) * d && (loop + 1) * d > before)
					Completed(e);
			}
		}

		// Events between start (included when fromLoopStart) and end, for the play-through that began at loopStart.
		void Fire(TrackEntry e, float start, float end, float loopStart, bool fromLoopStart)
		{
			foreach (Spine.Event ev in e.Animation.Events)
			{
				float at = loopStart + ev.Time;
				if ((at > start || (fromLoopStart && at == start)) && at <= end)
					pending.Add(() => { e.OnEvent(ev); Event?.Invoke(e, ev); });
			}
		}

		void Started(TrackEntry e) => pending.Add(() => { e.OnStart(); Start?.Invoke(e); });

		void Ended(TrackEntry e) => pending.Add(() => { e.OnEnd(); End?.Invoke(e); });

		void Completed(TrackEntry e) => pending.Add(() => { e.OnComplete(); Complete?.Invoke(e); });

		// Listeners run after the tracks are settled, so one may set a new animation from inside.
		void Drain()
		{
			var now = pending.ToArray();
			pending.Clear();
			foreach (Action a in now)
				a();
		}
	}
}
