// Part of the stand-in for Unity's engine: scene management and the UI event system (names the game's usings need).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name => "Main";
		public bool isLoaded => true;
		public int buildIndex => 0;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene();
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current { get; set; }
	}
}
