// Part of the stand-in for Unity's engine: AudioClip and AudioSource; play state follows time, nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[System.NonSerialized] bool playing, paused;
		[System.NonSerialized] float startedAt, pausedAt;

		// Playing until the clip's length has passed in unscaled time, unless looping.
		public bool isPlaying => playing && !paused && (loop || clip == null || Time.unscaledTime - startedAt < clip.length / System.Math.Max(pitch, 0.01f));
		public float time
		{
			get => clip == null || !playing ? 0f : ((paused ? pausedAt : Time.unscaledTime) - startedAt) * pitch % System.Math.Max(clip.length, 0.0001f);
			set => startedAt = Time.unscaledTime - value / System.Math.Max(pitch, 0.01f);
		}

		internal override void EngineActivated() { if (playOnAwake && clip != null && enabled) Play(); }
		internal override void EngineDeactivated() => Stop();

		public void Play() { playing = true; paused = false; startedAt = Time.unscaledTime; }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.unscaledTime; } }
		public void UnPause() { if (paused) { paused = false; startedAt += Time.unscaledTime - pausedAt; } }
	}
}
