// Part of the stand-in for Unity's engine: namespaces the game's usings name (no members are called).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour { }
}
