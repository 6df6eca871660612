// A stand-in for the Unity engine, written for this project; not Unity's code.
// Scenes are not written: loading one empties the scene and records its name.
namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
	}

	public static class SceneManager {
		static string loaded;

		public static void LoadScene (string sceneName) {
			Engine.Clear ();
			loaded = sceneName;
		}

		public static Scene GetActiveScene () {
			return new Scene { name = loaded };
		}
	}
}
