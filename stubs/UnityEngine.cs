// Stand-in for the Unity engine, which is not rebuilt here: only the members the game's scripts use.
namespace UnityEngine
{
	public class Object
	{
		// There are no scenes here for an object to survive.
		static public void DontDestroyOnLoad(Object Target)
		{
		}
	}
	
	public class MonoBehaviour : Object
	{
	}
	
	public static class Time
	{
		// Set by the host (the example) before each frame.
		static public float deltaTime = 0.0f;
	}
}
