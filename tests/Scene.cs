using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The tests share the engine stand-in's one scene.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Starts the example's graveyard the way its host does, and runs frames, of 1/60 s unless told otherwise.
/// </summary>
static class Scene {
	public static GameController Host (int gamemode = 0, int players = 1) => Join (gamemode, players, true);

	public static GameController Client (int players = 1) => Join (0, players, false);

	static GameController Join (int gamemode, int players, bool host) {
		Graveyard.Build (gamemode, players);
		PlayerPrefs.SetFloat ("MusicVolume", 0.7f);
		NetworkManager manager = GameObject.Find ("Network_Manager").GetComponent<NetworkManager> ();
		if (host) manager.StartHost ();
		else manager.StartClient ();
		Random.InitState (7);
		Run (1);
		return GameObject.Find ("GameControl").GetComponent<GameController> ();
	}

	public static void Run (int frames, float deltaTime = 1 / 60f) {
		for (int i = 0; i < frames; i++) Engine.Step (deltaTime);
	}

	public static HUDControl Hud => GameObject.Find ("HUDControl").GetComponent<HUDControl> ();

	public static GameObject[] Tagged (string tag) => GameObject.FindGameObjectsWithTag (tag);

	public static bool Playing (GameObject gameObject, string state) => gameObject.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName (state);

	// A hooligan from its prefab, started by one frame.
	public static Hooligan_HyperControl Hooligan (Vector3 position) {
		GameObject hooligan = GameObject.Instantiate (Resources.Load ("Prefabs/Hooligan_Basic") as GameObject, position, Quaternion.identity);
		Run (1);
		return hooligan.GetComponent<Hooligan_HyperControl> ();
	}

	// Ends the wave; the next begins 600 ticks later.
	public static void NextWave (GameController game) {
		game.enemyCount = 0;
		Run (601);
	}
}
