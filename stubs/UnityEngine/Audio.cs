// Part of the stand-in for Unity's engine: AudioClip (nothing is heard).
namespace UnityEngine
{
	public sealed class AudioClip : Object { }
}
