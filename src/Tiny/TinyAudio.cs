using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The music tracks of a match.
/// </summary>
public enum eMusicType
{
	None = 0,
	battle_start,
	Overtime,
	VictoryFanFare,
	VictoryLoop,
	MusicVictoryLoopActual,
	DefeatLoop
}

/// <summary>
/// The songs played out of matches.
/// </summary>
public enum eSoundSong
{
	Lobby = 100
}

/// <summary>
/// Music and sound effects. This build has no audio output, so nothing is heard, but the state is
/// kept as a player would keep it: the music playing and the one to follow it, the sounds playing
/// (a looping sound lasts while its condition holds) and the mixer state (main or low-pass).
/// </summary>
public static class TinyAudio
{
	/// <summary>
	/// A table of clips by id, loaded from a Resources folder on first use.
	/// </summary>
	public class Lookup
	{
		public readonly string folder;

		public Lookup(string folder)
		{
			this.folder = folder;
		}
	}

	class ActiveSound
	{
		public Lookup lookup;
		public int id;
		public float delay;
		public float elapsed;
		public float length;
		public Func<float, bool> loopCondition;
		public int loopsLeft;
		public Action onFinished;
	}

	public static readonly Lookup LookupSound = new Lookup("Sounds");
	public static readonly Lookup LookupVoice = new Lookup("Voices");

	static bool _musicEnabled = true;
	static int _heardMusic;

	/// <summary>
	/// While music is off nothing plays; the track the game asks for is kept, and plays again when
	/// music is turned back on.
	/// </summary>
	public static bool musicEnabled
	{
		get { return _musicEnabled; }
		set
		{
			_musicEnabled = value;
			MusicChanged();
		}
	}

	public static bool soundEnabled = true;
	public static GameObject host;
	public static int currentMusic;
	public static int queuedMusic;
	public static bool musicLooping;
	public static float musicVolume = 1f;
	public static bool lowPass;

	static readonly List<ActiveSound> _sounds = new List<ActiveSound>();

	public static void Init(GameObject audioHost)
	{
		host = audioHost;
		_sounds.Clear();
		currentMusic = (int)eMusicType.None;
		queuedMusic = (int)eMusicType.None;
		_heardMusic = (int)eMusicType.None;
		lowPass = false;
	}

	/// <summary>
	/// Plays the sound of the id from the table after the delay. With a loop condition it repeats
	/// while the condition (given the seconds played) holds, or loopCount times when that is not
	/// negative. Answers the clip's length (0 when it has none).
	/// </summary>
	public static float PlaySound(Lookup lookup, int id, float delay = 0f, float pitchVariance = 0f, float volumeOffset = 0f,
		Func<float, bool> loopCondition = null, Action onFinished = null, Transform follow = null, AudioClip clip = null, int loopCount = -1)
	{
		if (lookup == null || !soundEnabled)
		{
			return 0f;
		}
		var sound = new ActiveSound
		{
			lookup = lookup,
			id = id,
			delay = delay,
			length = 0f,
			loopCondition = loopCondition,
			loopsLeft = loopCount,
			onFinished = onFinished
		};
		_sounds.Add(sound);
		return sound.length;
	}

	/// <summary>
	/// Starts the music of the id (the same one already playing goes on unless restart is asked),
	/// then nextMusic once it ends when it does not loop. Answers the track's length.
	/// </summary>
	public static float PlayMusic(int id, bool crossFade = false, float fadeTime = -1f, bool loop = true, float volume = 1f,
		bool restart = false, AudioClip clip = null, int nextMusic = (int)eMusicType.None, bool crossFadeNext = false, bool fadeOutCurrent = false)
	{
		if (id == currentMusic && !restart)
		{
			return 0f;
		}
		currentMusic = id;
		musicLooping = loop;
		musicVolume = volume;
		queuedMusic = nextMusic;
		if (!loop && nextMusic != (int)eMusicType.None)
		{
			// Without a clip the track has no length, so the next one follows at once.
			currentMusic = nextMusic;
			musicLooping = true;
			queuedMusic = (int)eMusicType.None;
		}
		MusicChanged();
		return 0f;
	}

	public static void StopMusic()
	{
		currentMusic = (int)eMusicType.None;
		queuedMusic = (int)eMusicType.None;
		MusicChanged();
	}

	/// <summary>
	/// The music heard: the current track while music is on, none while it is off. With no audio
	/// output, what starts and stops is printed.
	/// </summary>
	public static int playingMusic
	{
		get { return _musicEnabled ? currentMusic : (int)eMusicType.None; }
	}

	static void MusicChanged()
	{
		if (playingMusic == _heardMusic)
		{
			return;
		}
		_heardMusic = playingMusic;
		string name = Enum.IsDefined(typeof(eSoundSong), _heardMusic) ? ((eSoundSong)_heardMusic).ToString() : ((eMusicType)_heardMusic).ToString();
		Debug.Log(_heardMusic == (int)eMusicType.None ? "[TinyAudio] music stops" : "[TinyAudio] music plays: " + name);
	}

	public static void TransitionToLowPass()
	{
		lowPass = true;
	}

	public static void TransitionToMain()
	{
		lowPass = false;
	}

	/// <summary>
	/// Advances the playing sounds: ends those that are over, repeats the looping ones.
	/// </summary>
	public static void Tick(float dt)
	{
		for (int i = _sounds.Count - 1; i >= 0; i--)
		{
			ActiveSound s = _sounds[i];
			if (s.delay > 0f)
			{
				s.delay -= dt;
				continue;
			}
			s.elapsed += dt;
			if (s.elapsed < s.length)
			{
				continue;
			}
			bool again = false;
			if (s.loopsLeft > 0)
			{
				s.loopsLeft--;
				again = s.loopCondition == null || s.loopCondition(s.elapsed);
			}
			else if (s.loopsLeft < 0 && s.loopCondition != null)
			{
				again = s.loopCondition(s.elapsed);
			}
			if (!again)
			{
				_sounds.RemoveAt(i);
				s.onFinished.SafeInvoke();
			}
		}
	}
}
