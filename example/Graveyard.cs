/*
 * Builds a graveyard round in code: Build loads the scene and registers the prefabs and clips
 * first. It then creates the network manager, camera, ground, graves, spawners, game controller,
 * HUD and players, and fills in their fields. RegisterAssets has to run before any Resources.Load,
 * or the music clip set later would come back null. Every GameObject here comes from Place, a root
 * object at a world position with a tag, or from Child, an object made at the world origin and
 * hung under a parent. Prefabs built here are handed to Engine.AddAsset, which takes them out of
 * the scene, so only their copies ever run.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: builds the graveyard scene that a Unity scene file would hold, with the values its
/// inspector would set, and registers the prefabs and clips that the scripts load. Art and audio are blank.
/// </summary>
public static class Graveyard {
	// The nine places that GameController.restartGame puts graves on.
	static readonly Vector3[] gravePlaces = {
		new Vector3 (-10.0f, 0.09f, -9.92f), new Vector3 (0.0f, 0.09f, -9.92f), new Vector3 (-20.0f, 0.09f, 0.08f),
		new Vector3 (-10.0f, 0.09f, -0.92f), new Vector3 (0.0f, 0.09f, -0.92f), new Vector3 (-20.0f, 0.09f, 9.92f),
		new Vector3 (-10.0f, 0.09f, 9.92f), new Vector3 (0.0f, 0.09f, 9.92f), new Vector3 (-20.0f, 0.09f, -9.92f)
	};

	/// <summary>
	/// players can be at most four: player i starts on game.spawnPoints[i], and there are four
	/// spawn points, four doot, kill and smack slots, and four rows of result labels.
	/// </summary>
	public static void Build (int gamemode, int players = 1) {
		SceneManager.LoadScene ("Scene_Graveyard");
		RegisterAssets ();
		// The inherited NetworkManager Awake runs on the first Engine.Step and stores this object
		// as NetworkManager.singleton.
		Place ("Network_Manager", Vector3.zero).AddComponent<NetworkControl> ().gamemode = gamemode;

		GameObject camera = Place ("Main Camera", new Vector3 (-10, 25, -40), "MainCamera");
		// The view vector drops 25 over 40 forward, a pitch of about 32 degrees down with no yaw,
		// so from (-10, 25, -40) the camera aims at (-10, 0, 0).
		camera.transform.rotation = Quaternion.LookRotation (new Vector3 (0, -25, 40));
		camera.AddComponent<Camera> ();
		camera.AddComponent<TCP2_CameraDepth> ();

		GameObject ground = Place ("Ground", Vector3.zero);
		ground.layer = 10;
		BoxCollider floor = ground.AddComponent<BoxCollider> ();
		// The box is 1 unit tall and centred half a unit down, so its top face lies at y = 0 and
		// it spans -200 to 200 in x and z.
		floor.center = new Vector3 (0, -0.5f, 0);
		floor.size = new Vector3 (400, 1, 400);

		foreach (Vector3 place in gravePlaces) {
			// Each grave is built at the origin, so moving it here carries its Epitaph child along
			// at a local offset of zero.
			Grave ().transform.position = place;
		}
		Place ("Spawner", new Vector3 (-45, 0, 0), "Spawner");
		Place ("Spawner", new Vector3 (25, 0, 0), "Spawner");
		Place ("Spawner", new Vector3 (-10, 0, 35), "Spawner");

		GameObject control = Place ("GameControl", Vector3.zero);
		GameController game = control.AddComponent<GameController> ();
		game.isLobby = false;
		game.musicPlayer = control.AddComponent<AudioSource> ();
		// This resolves only because RegisterAssets ran first; Resources.Load gives null for a
		// path that is not registered.
		game.musicPlayer.clip = Resources.Load ("Audio/GS2_GraveyardGroove") as AudioClip;
		game.musicPlayer.loop = true;
		game.windPlayer = control.AddComponent<AudioSource> ();
		game.epitaphs.AddRange (new[] { "HERE LIES$A GOOD DOG", "REST IN$PIECES", "BACK IN$FIVE MINUTES", "I TOLD YOU$I WAS ILL" });
		// Four slots each, one per spawn point and per row of result labels.
		game.doots = new int[4];
		game.kills = new int[4];
		game.smacks = new int[4];
		game.spawnPoints = new[] {
			Place ("SpawnPoint", new Vector3 (-25, 0, -5)), Place ("SpawnPoint", new Vector3 (5, 0, -5)),
			Place ("SpawnPoint", new Vector3 (-25, 0, 5)), Place ("SpawnPoint", new Vector3 (5, 0, 5))
		};

		GameObject hudObject = Place ("HUDControl", Vector3.zero);
		HUDControl hud = hudObject.AddComponent<HUDControl> ();
		hudObject.AddComponent<Animator> ();
		hud.gameControl = control;
		hud.healthTo = 100;
		hud.enemyCount = Label ("EnemyCount", hudObject);
		hud.waveCount = Label ("WaveCount", hudObject);
		hud.respawnTimer = Label ("RespawnTimer", hudObject);
		hud.healthGroup = Child ("HealthGroup", hudObject);
		hud.healthText = Label ("HealthText", hud.healthGroup);
		hud.healthFill = Child ("HealthFill", hud.healthGroup).AddComponent<Image> ();
		hud.calciumGroup = Child ("CalciumGroup", hudObject);
		hud.calciumText = Label ("CalciumText", hud.calciumGroup);
		hud.pauseGroup = Child ("PauseGroup", hudObject);
		// Because it starts inactive, GameObject.Find and Engine.Step skip it and everything under
		// it until it is activated.
		hud.pauseGroup.SetActive (false);
		hud.resultsGroup = Child ("ResultsGroup", hudObject);
		hud.wavesSurvived = Label ("WavesSurvived", hud.resultsGroup);
		hud.restartText = Label ("RestartText", hud.resultsGroup);
		hud.playerNames = Labels ("PlayerName", hud.resultsGroup);
		hud.dootCounts = Labels ("DootCount", hud.resultsGroup);
		hud.killCounts = Labels ("KillCount", hud.resultsGroup);
		hud.slapCounts = Labels ("SlapCount", hud.resultsGroup);

		for (int i = 0; i < players; i++) {
			// PlayerControl.Start runs on the first Engine.Step and enters the player in
			// GameController only if hosting has already started.
			PlayerControl player = Place ("Player", game.spawnPoints [i].transform.position, "Player").AddComponent<PlayerControl> ();
			player.userName = "Digger " + (i + 1);
			// The model is made after the player is placed, so it stays at the world origin: under
			// a player at (-25, 0, -5) its local position becomes (25, 0, 5).
			player.thirdpersonModel = Child ("ThirdPersonModel", player.gameObject);
			player.thirdpersonModel.AddComponent<Renderer> ();
		}
	}

	static void RegisterAssets () {
		GameObject hooligan = Place ("Hooligan", Vector3.zero, "Enemy");
		hooligan.layer = 9;
		hooligan.AddComponent<Rigidbody> ();
		hooligan.AddComponent<Animator> ();
		hooligan.AddComponent<NavMeshAgent> ();
		BoxCollider body = hooligan.AddComponent<BoxCollider> ();
		body.center = new Vector3 (0, 1, 0);
		body.size = new Vector3 (0.6f, 2, 0.6f);
		Hooligan_HyperControl enemy = hooligan.AddComponent<Hooligan_HyperControl> ();
		enemy.skeleton = Child ("Armature", hooligan);
		enemy.stepPlayer = hooligan.AddComponent<AudioSource> ();
		// All six enemy paths point at this one prefab, so every enemy kind that is loaded is a
		// copy of the same object.
		foreach (string name in new[] { "Hooligan_Basic", "Hooligan_Hyper", "Hooligan_Chubby", "Enemy_Dad", "Cop", "Soldier" }) {
			Engine.AddAsset ("Prefabs/" + name, hooligan);
		}

		GameObject apache = Place ("Apache_Parent", Vector3.zero);
		ApacheControl boss = apache.AddComponent<ApacheControl> ();
		apache.AddComponent<Rigidbody> ();
		apache.AddComponent<AudioSource> ();
		apache.AddComponent<Animator> ();
		boss.apache = Child ("Apache", apache);
		boss.topProp = Child ("TopProp", boss.apache);
		boss.tailProp = Child ("TailProp", boss.apache);
		boss.turretLeft = Child ("TurretLeft", boss.apache);
		// The parent sits at the origin, so the turrets end up 1.5 to either side of the Apache
		// child, 1 below it and 1 ahead.
		boss.turretLeft.transform.localPosition = new Vector3 (-1.5f, -1, 1);
		boss.turretRight = Child ("TurretRight", boss.apache);
		boss.turretRight.transform.localPosition = new Vector3 (1.5f, -1, 1);
		Engine.AddAsset ("Prefabs/Apache_Parent", apache);

		GameObject rocket = Place ("Rocket", Vector3.zero, "Rocket");
		rocket.AddComponent<RocketControl> ();
		Engine.AddAsset ("Prefabs/Rocket", rocket);
		GameObject plate = Place ("Player_NamePlate", Vector3.zero);
		plate.AddComponent<Text> ();
		Engine.AddAsset ("Prefabs/Player_NamePlate", plate);
		// A separate grave becomes the prefab and leaves the scene; the nine graves placed in
		// Build stay.
		Engine.AddAsset ("Prefabs/Graveyard_Grave", Grave ());
		foreach (string name in new[] { "Effect_Mushroom", "Effect_Slap", "Particles_Rocket_Fire", "Particles_Enemy_Death" }) {
			// Each effect is an empty named object, registered and then removed from the scene.
			Engine.AddAsset ("Effects/" + name, Place (name, Vector3.zero));
		}
		foreach (string name in new[] { "GS2_GraveyardGroove", "GS2_Apache", "GS2_Failure", "Apache_Crash", "Apache_Impact", "Snd_RocketLaunch", "Snd_EnemyStep", "Snd_Punch", "Snd_Slurp" }) {
			// The clips are blank and carry only their names.
			Engine.AddAsset ("Audio/" + name, new AudioClip { name = name });
		}
	}

	static GameObject Grave () {
		GameObject grave = Place ("Graveyard_Grave", Vector3.zero, "Grave");
		grave.AddComponent<GraveControl> ();
		grave.AddComponent<BoxCollider> ().size = new Vector3 (1, 2, 1);
		Child ("Epitaph", grave).AddComponent<TextMesh> ();
		return grave;
	}

	static GameObject Place (string name, Vector3 position, string tag = "Untagged") {
		GameObject gameObject = new GameObject (name);
		// Untagged is also the GameObject default, so leaving out the tag changes nothing.
		gameObject.tag = tag;
		gameObject.transform.position = position;
		return gameObject;
	}

	static GameObject Child (string name, GameObject parent) {
		GameObject child = new GameObject (name);
		// SetParent keeps the world position, so a child made at the origin gets a local position
		// equal to minus its parent's position when the parent is unrotated.
		child.transform.SetParent (parent.transform);
		return child;
	}

	static Text Label (string name, GameObject parent) {
		return Child (name, parent).AddComponent<Text> ();
	}

	static Text[] Labels (string name, GameObject parent) {
		// There are always four labels, named with a suffix from 1 to 4, for example PlayerName1
		// to PlayerName4.
		Text[] labels = new Text[4];
		for (int i = 0; i < 4; i++) {
			labels [i] = Label (name + (i + 1), parent);
		}
		return labels;
	}
}
