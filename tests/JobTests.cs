using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;
using static Scene;

/// <summary>
/// One test for each thing the game does, started as the engine or the host starts it.
/// </summary>
public class JobTests {
	/// <summary>
	/// Epitaphs use '$' where the stone text breaks a line, so swapping in '\n' gives the strings a
	/// grave's TextMesh is expected to show.
	/// </summary>
	static string[] Stones (GameController game) => game.epitaphs.Select (e => e.Replace ('$', '\n')).ToArray ();

	[Fact]
	public void RoundStart () {
		Graveyard.Build (1);
		// Set before StartHost, so the test can check that the music player starts at this saved
		// 0.4 rather than the 0.7 that the Scene helpers store.
		PlayerPrefs.SetFloat ("MusicVolume", 0.4f);
		GameObject.Find ("Network_Manager").GetComponent<NetworkManager> ().StartHost ();
		Run (1);
		GameController game = GameObject.Find ("GameControl").GetComponent<GameController> ();
		Assert.Equal (1, game.gameType);
		Assert.Equal (0.4f, game.musicPlayer.volume);
		Assert.True (game.musicPlayer.isPlaying);
		// Nine graves are expected, and each must bear one of the game's epitaphs.
		Assert.Equal (9, Tagged ("Grave").Length);
		Assert.All (Tagged ("Grave"), g => Assert.Contains (g.GetComponentInChildren<TextMesh> ().text, Stones (game)));
	}

	[Fact]
	public void HooliganWaves () {
		GameController game = Host ();
		// With Host's own frame this reaches frame 599 of the round with no hooligan yet; the
		// 600th frame brings the first one out at a spawner's position.
		Run (598);
		Assert.Empty (Tagged ("Enemy"));
		Run (1);
		Assert.Contains (Tagged ("Enemy") [0].transform.position, Tagged ("Spawner").Select (s => s.transform.position));
		// The first few arrive close together: a second at frame 605 and a third at frame 610. A
		// gap of 800 frames then puts the fourth at frame 1410.
		Run (4);
		Assert.Single (Tagged ("Enemy"));
		Run (1);
		Assert.Equal (2, Tagged ("Enemy").Length);
		Run (5);
		Assert.Equal (3, Tagged ("Enemy").Length);
		Run (799);
		Assert.Equal (3, Tagged ("Enemy").Length);
		Run (1);
		Assert.Equal (4, Tagged ("Enemy").Length);
		// Wave 0 stops at ten hooligans, both on the field and in enemiesSpawned, and 3000 more
		// frames do not raise it.
		Run (3000);
		Assert.Equal (10, Tagged ("Enemy").Length);
		Assert.Equal (10, game.enemiesSpawned);
	}

	[Fact]
	public void WaveOverNextWave () {
		GameController game = Host ();
		// Two kicks damage the first grave. Zeroing enemyCount ends the wave on the next frame,
		// which plays the HUD's wave-over state and is expected to mend the grave back to 5.
		GraveControl grave = Tagged ("Grave") [0].GetComponent<GraveControl> ();
		grave.getKicked ();
		grave.getKicked ();
		game.enemyCount = 0;
		Run (1);
		Assert.True (Playing (Hud.gameObject, "HUD_WaveOver"));
		Assert.Equal (5, grave.health);
		// Half a second into the rest, the music has dropped below Host's 0.7 and the wind has
		// started.
		Run (30);
		Assert.True (game.musicPlayer.volume < 0.7f);
		Assert.True (game.windPlayer.volume > 0);
		// Frames 1 + 30 + 569 = 600 after the wave ends still show wave 0. The 601st starts wave 1
		// with 15 hooligans and a 770-frame delay, which is the timing NextWave relies on.
		Run (569);
		Assert.Equal (0, game.wave);
		Run (1);
		Assert.Equal (1, game.wave);
		Assert.Equal (15, game.enemyCount);
		Assert.Equal (770, game.hooliganDelay);
	}

	[Fact]
	public void BossWave () {
		// In game mode 0 the seventh wave is the boss wave: it switches to the Apache track,
		// spawns the helicopter and sets enemyCount to 99.
		GameController game = Host (0);
		game.wave = 6;
		NextWave (game);
		Assert.Equal (7, game.wave);
		Assert.Equal ("GS2_Apache", game.musicPlayer.clip.name);
		Assert.NotNull (GameObject.Find ("Apache_Parent(Clone)"));
		Assert.Equal (99, game.enemyCount);
	}

	[Fact]
	public void TheBoss () {
		// Two players, so the rocket target can be checked against the player list.
		Host (0, 2);
		GameObject heli = GameObject.Instantiate (Resources.Load ("Prefabs/Apache_Parent") as GameObject, new Vector3 (-10, 10, 0), Quaternion.identity);
		ApacheControl boss = heli.GetComponent<ApacheControl> ();
		// Steps one frame at a time, up to 3000 frames, until the first volley appears. The volley
		// is expected to hold two rockets at speed 0.3, aimed at a player and fired with the
		// helicopter level.
		for (int i = 0; i < 3000 && Tagged ("Rocket").Length == 0; i++) Run (1);
		Assert.Equal (2, Tagged ("Rocket").Length);
		Assert.All (Tagged ("Rocket"), r => Assert.Equal (0.3f, r.GetComponent<RocketControl> ().speed));
		Assert.Contains (boss.rocketTarg, Tagged ("Player"));
		Assert.Equal (0, heli.transform.rotation.eulerAngles.x, 3);
		// Once a leg has begun, a stop from a speed of 0.3 coasts about 22.7 units, at 30 fps as at 60.
		Run ((int)boss.destTimer + 1);
		// Waiting out destTimer lets a leg begin. Forcing reachDest and a speed of 0.3 then starts
		// the stop, and 90 frames of 1/30 s give it three seconds to coast.
		boss.reachDest = true;
		boss.vel = 0.3f;
		Vector3 from = heli.transform.position;
		Run (90, 1 / 30f);
		Assert.InRange ((heli.transform.position - from).magnitude, 22f, 23.5f);
		// One hit takes health to 19 and plays the impact state. Nineteen more hits bring it to
		// zero, and within 300 frames the helicopter is gone, the mushroom effect is spawned and
		// the HUD shows the win line.
		boss.getHit ();
		Assert.Equal (19, boss.health);
		Assert.True (Playing (heli, "Apache_Impact"));
		for (int i = 0; i < 19; i++) boss.getHit ();
		Run (300);
		Assert.True (heli == null);
		Assert.NotNull (GameObject.Find ("Effect_Mushroom(Clone)"));
		Assert.Equal ("THE GRAVEYARD IS SAVED!", Hud.respawnTimer.text);
	}

	[Fact]
	public void Win () {
		GameController game = Host (0, 2);
		Hooligan_HyperControl hooligan = Hooligan (new Vector3 (-40, 0, 0));
		// playerStats holds three four-slot arrays in a row: doots at 0–3, kills at 4–7 and smacks
		// at 8–11. So doots[1]=3 lands at index 1, kills[2]=2 at index 6 and smacks[3]=4 at index
		// 11.
		game.doots [1] = 3;
		game.kills [2] = 2;
		game.smacks [3] = 4;
		game.ApacheCrash ();
		Assert.Equal (new[] { 0, 3, 0, 0, 0, 0, 2, 0, 0, 0, 0, 4 }, game.playerStats);
		Assert.True (hooligan.stunned);
		Assert.Equal ("THE GRAVEYARD IS SAVED!", Hud.respawnTimer.text);
		// Clearing the live count after the crash shows that the results read the snapshot, so the
		// doot column still reads 3.
		game.doots [1] = 0;
		// Results open exactly 480 frames after ApacheCrash.
		Run (479);
		Assert.False (Hud.results);
		Run (1);
		Assert.True (Hud.results);
		Assert.Equal ("3", Hud.dootCounts [1].text);
	}

	[Fact]
	public void Defeat () {
		GameController game = Host (0, 2);
		Hooligan_HyperControl hooligan = Hooligan (new Vector3 (-40, 0, 0));
		game.kills [0] = 6;
		// Losing every grave ends the round within two frames. kills[0]=6 lands at index 4 of the
		// snapshot, the failure track plays, hooligans celebrate and every player is set to
		// gameOver.
		foreach (GameObject grave in Tagged ("Grave")) NetworkServer.Destroy (grave);
		Run (2);
		Assert.Equal (new[] { 0, 0, 0, 0, 6, 0, 0, 0, 0, 0, 0, 0 }, game.playerStats);
		Assert.Equal ("GS2_Failure", game.musicPlayer.clip.name);
		Assert.True (Playing (hooligan.gameObject, "Hooligan_Victory"));
		Assert.All (Tagged ("Player"), p => Assert.True (p.GetComponent<PlayerControl> ().gameOver));
		// Counting the two frames above, the results open on frame 481 after the graves are
		// destroyed.
		Run (478);
		Assert.False (Hud.results);
		Run (1);
		Assert.True (Hud.results);
	}

	[Fact]
	public void ResultsAndRestart () {
		GameController game = Host (0, 2);
		// A hooligan, a moved player, a missing grave, wave 2 and a kill give the restart
		// something to undo.
		Hooligan (new Vector3 (-40, 0, 0));
		Tagged ("Player") [1].transform.position = new Vector3 (50, 0, 50);
		NetworkServer.Destroy (Tagged ("Grave") [0]);
		game.wave = 2;
		game.kills [1] = 5;
		// Called directly rather than waiting for a round to end. Two waves take the numbered
		// wording, and players are named Digger plus their slot counted from one.
		Hud.startResults ();
		Assert.Equal ("YOU SURVIVED 2 WAVES!", Hud.wavesSurvived.text);
		Assert.Equal ("Digger 2", Hud.playerNames [1].text);
		Assert.Equal ("5", Hud.killCounts [1].text);
		// The countdown starts at 15.0. After 1 + 899 = 900 frames (15 s) the round is rebuilt:
		// nine graves, no enemies, wave and kills back to 0, the player on its spawn point and the
		// HUD back in play layout.
		Run (1);
		Assert.Equal ("NEXT GAME STARTS IN 15.0", Hud.restartText.text);
		Run (899);
		Assert.False (Hud.results);
		Assert.Equal (9, Tagged ("Grave").Length);
		Assert.Empty (Tagged ("Enemy"));
		Assert.Equal (0, game.wave);
		Assert.Equal (0, game.kills [1]);
		Assert.Equal (game.spawnPoints [1].transform.position, Tagged ("Player") [1].transform.position);
		Assert.False (Hud.resultsGroup.activeSelf);
		Assert.True (Hud.waveCount.enabled);
	}

	[Fact]
	public void LeaveTheMatch () {
		Host ();
		Hud.disconnectFrom ();
		Assert.False (NetworkServer.active);
		Assert.Equal ("Scene_Lobby", SceneManager.GetActiveScene ().name);
		Assert.Null (GameObject.Find ("GameControl"));

		// The client's manager is kept in a local before leaving, because the scene load empties
		// the scene that holds it.
		Client ();
		NetworkManager client = NetworkManager.singleton;
		Hud.disconnectFrom ();
		Assert.False (client.isNetworkActive);
		Assert.Equal ("Scene_Lobby", SceneManager.GetActiveScene ().name);
	}

	[Fact]
	public void HudReadouts () {
		Host ();
		Run (20);
		HUDControl hud = Hud;
		// Each readout closes half its gap every frame. Health sits 25 above 50 and shows 75, then
		// 12.5 above and shows 62.5, truncated to 62 with fill 0.625. The bob offset goes from 8
		// to 4.
		hud.healthTo = 50;
		hud.calciumLevel = 3;
		hud.healthY = 8;
		Vector3 rest = hud.healthGroup.transform.position;
		Run (1);
		Assert.Equal ("75", hud.healthText.text);
		Assert.Equal (0.75, hud.healthFill.fillAmount, 4);
		Assert.Equal (rest.y + 8, hud.healthGroup.transform.position.y);
		Run (1);
		Assert.Equal ("62", hud.healthText.text);
		Assert.Equal (0.625, hud.healthFill.fillAmount, 4);
		Assert.Equal (rest.y + 4, hud.healthGroup.transform.position.y, 4);
		Assert.Equal ("3", hud.calciumText.text);
		// Wave 0 shows ten enemies.
		Assert.Equal ("10", hud.enemyCount.text);
		Assert.Equal ("WAVE 0", hud.waveCount.text);
		// At 30 fps the bobs still settle.
		hud.healthY = 8;
		// Thirty frames of 1/30 s make one second, after which both offsets must be exactly 0.
		hud.calciumY = 8;
		Run (30, 1 / 30f);
		Assert.Equal (0, hud.healthY);
		Assert.Equal (0, hud.calciumY);
	}

	/// <summary>
	/// Name plates carry no tag, so they are picked out of the untagged objects by their clone
	/// name.
	/// </summary>
	static GameObject[] Plates () => Tagged ("Untagged").Where (g => g.name == "Player_NamePlate(Clone)").ToArray ();

	[Fact]
	public void NamePlates () {
		Host (0, 2);
		Run (1);
		// There is one plate per player, placed at the screen point two units above that player.
		Assert.Equal (new[] { "Digger 1", "Digger 2" }, Plates ().Select (p => p.GetComponent<UnityEngine.UI.Text> ().text));
		Assert.Equal (Tagged ("Player").Select (p => Camera.main.WorldToScreenPoint (p.transform.position + Vector3.up * 2)), Plates ().Select (p => p.transform.position));
		// Hiding a player's third-person renderer removes its plate within two frames.
		Tagged ("Player") [1].GetComponent<PlayerControl> ().thirdpersonModel.GetComponent<Renderer> ().enabled = false;
		Run (2);
		Assert.Single (Plates ());
	}

	[Fact]
	public void PauseMenu () {
		Host (0, 2);
		Run (1);
		// Cancel toggles the pause menu. The first press opens it, shows and frees the cursor and
		// sets menu on every player; the second press closes it.
		Engine.Press ("Cancel");
		Run (1);
		Assert.True (Hud.pauseGroup.activeSelf);
		Assert.True (Cursor.visible);
		Assert.Equal (CursorLockMode.None, Cursor.lockState);
		Assert.All (Tagged ("Player"), p => Assert.True (p.GetComponent<PlayerControl> ().menu));
		Engine.Press ("Cancel");
		Run (1);
		Assert.False (Hud.pauseGroup.activeSelf);
		Assert.All (Tagged ("Player"), p => Assert.False (p.GetComponent<PlayerControl> ().menu));
		Engine.Press ("Cancel");
		Run (1);
		// After a third press reopens the menu, the resume button closes it and also hides and
		// relocks the cursor.
		Hud.resumeGame ();
		Assert.All (Tagged ("Player"), p => Assert.False (p.GetComponent<PlayerControl> ().menu));
		Assert.False (Hud.pauseGroup.activeSelf);
		Assert.False (Cursor.visible);
		Assert.Equal (CursorLockMode.Locked, Cursor.lockState);
	}

	[Fact]
	public void HooliganAtTheGraves () {
		Host ();
		// Only two graves are left, so the hooligan's switch to the last grave can be seen.
		foreach (GameObject grave in Tagged ("Grave").Skip (2)) NetworkServer.Destroy (grave);
		Run (1);
		Hooligan_HyperControl hooligan = Hooligan (new Vector3 (-5, 0, -20));
		Animator anim = hooligan.GetComponent<Animator> ();
		// Waits up to 600 frames for the kick animation, then ten more, by which time the hooligan
		// must stand within 0.8 of its grave.
		for (int i = 0; i < 600 && !anim.GetBool ("Kicking"); i++) Run (1);
		Run (10);
		GraveControl kicked = hooligan.graveTarg.GetComponent<GraveControl> ();
		Assert.True ((hooligan.transform.position - kicked.transform.position).magnitude < 0.8f);
		// castKick is sent by hand, and each one takes a point: 5 to 4 here.
		hooligan.gameObject.SendMessage ("castKick");
		Assert.Equal (4, kicked.health);
		// Kicks again every 60 frames, for up to 60 rounds, until the grave falls. On the frame
		// after, the hooligan targets the one grave left.
		for (int i = 0; i < 60 && Tagged ("Grave").Length == 2; i++) {
			Run (60);
			if (anim.GetBool ("Kicking")) hooligan.gameObject.SendMessage ("castKick");
		}
		Run (1);
		Assert.Single (Tagged ("Grave"));
		Assert.Equal (Tagged ("Grave") [0], hooligan.graveTarg);
	}

	[Fact]
	public void SlapsAndStuns () {
		Host ();
		Hooligan_HyperControl hooligan = Hooligan (new Vector3 (-40, 0, 0));
		// Two slaps play the smacked state. The third stuns the hooligan, moves it to layer 13 and
		// throws it along the slap direction at 28.
		hooligan.getSlapped (Vector3.forward);
		hooligan.getSlapped (Vector3.forward);
		Assert.False (hooligan.stunned);
		Assert.True (Playing (hooligan.gameObject, "Hooligan_Smacked"));
		hooligan.getSlapped (Vector3.forward);
		Assert.True (hooligan.stunned);
		Assert.Equal (13, hooligan.gameObject.layer);
		Assert.Equal (28, hooligan.GetComponent<Rigidbody> ().velocity.z, 3);
		// The stun lasts 600 frames, after which the hooligan is back on layer 9 and its agent
		// moves again.
		Run (599);
		Assert.True (hooligan.stunned);
		Run (1);
		Assert.False (hooligan.stunned);
		Assert.Equal (9, hooligan.gameObject.layer);
		Assert.False (hooligan.GetComponent<NavMeshAgent> ().isStopped);

		// A hooligan hit by another moving at 5 is stunned.
		Hooligan_HyperControl bumped = Hooligan (new Vector3 (-40, 0, 5));
		hooligan.GetComponent<Rigidbody> ().velocity = new Vector3 (5, 0, 0);
		bumped.gameObject.SendMessage ("OnCollisionEnter", new Collision { gameObject = hooligan.gameObject, contacts = new[] { new ContactPoint () } });
		Assert.True (bumped.stunned);

		// An explosion 2 units away along z throws the hooligan at twenty times its offset from
		// the blast, about 40 along z.
		Hooligan_HyperControl blasted = Hooligan (new Vector3 (-40, 0, 10));
		GameObject explosion = new GameObject ("Explosion");
		explosion.tag = "Explosion";
		explosion.transform.position = new Vector3 (-40, 0, 8);
		blasted.gameObject.SendMessage ("OnTriggerEnter", explosion.AddComponent<BoxCollider> ());
		Assert.True (blasted.stunned);
		Assert.Equal (((blasted.transform.position - explosion.transform.position) * 20).z, blasted.GetComponent<Rigidbody> ().velocity.z, 3);
	}

	[Fact]
	public void HooliganDeath () {
		GameController game = Host ();
		Hooligan_HyperControl thrown = Hooligan (new Vector3 (-40, 0, 0));
		Hooligan_HyperControl unthrown = Hooligan (new Vector3 (-40, 0, 5));
		Hooligan_HyperControl fallen = Hooligan (new Vector3 (-40, 0, 10));
		GameObject oob = new GameObject ("OOB");
		oob.tag = "OOB";
		Collider bounds = oob.AddComponent<BoxCollider> ();
		// Both hooligans are stunned, but only one has a thrower. Both leave play on the OOB
		// trigger, taking enemyCount from 10 to 8, yet only player 1 gets a kill.
		thrown.stunned = unthrown.stunned = true;
		thrown.thrownBy = 1;
		thrown.gameObject.SendMessage ("OnTriggerStay", bounds);
		unthrown.gameObject.SendMessage ("OnTriggerStay", bounds);
		Assert.Equal (8, game.enemyCount);
		Assert.Equal (new[] { 0, 1, 0, 0 }, game.kills);
		// A hooligan that drops to y = -5 is removed on the next frame, lowering enemyCount
		// without a kill.
		fallen.transform.position = new Vector3 (-40, -5, 10);
		Run (1);
		Assert.Equal (7, game.enemyCount);
		Assert.Empty (Tagged ("Enemy"));
	}

	[Fact]
	public void HooliganEndAndEvents () {
		Host ();
		Hooligan_HyperControl dancer = Hooligan (new Vector3 (-40, 0, 0));
		// gameEnd makes the hooligan celebrate and turns its agent off.
		dancer.gameObject.SendMessage ("gameEnd");
		Assert.True (Playing (dancer.gameObject, "Hooligan_Victory"));
		Assert.False (dancer.GetComponent<NavMeshAgent> ().enabled);

		Hooligan_HyperControl loser = Hooligan (new Vector3 (-40, 0, 5));
		// After gameWin the hooligan is still stunned on layer 13 at 700 frames, longer than the
		// 600-frame slap stun.
		loser.gameObject.SendMessage ("gameWin");
		Run (700);
		Assert.True (loser.stunned);
		Assert.Equal (13, loser.gameObject.layer);

		Hooligan_HyperControl hooligan = Hooligan (new Vector3 (-40, 0, 10));
		// A slap halts the agent until the animation event stopSmack resumes it. Being grabbed
		// puts the hooligan on layer 13.
		hooligan.getSlapped (Vector3.forward);
		Assert.True (hooligan.GetComponent<NavMeshAgent> ().isStopped);
		hooligan.gameObject.SendMessage ("stopSmack");
		Assert.False (hooligan.GetComponent<NavMeshAgent> ().isStopped);
		hooligan.gameObject.SendMessage ("getGrabbed");
		Assert.Equal (13, hooligan.gameObject.layer);
		// Step and slurp sounds share stepPlayer, and steps get a random pitch between 0.8 and
		// 1.2.
		hooligan.gameObject.SendMessage ("stepSound");
		Assert.Equal ("Snd_EnemyStep", hooligan.stepPlayer.clip.name);
		Assert.InRange (hooligan.stepPlayer.pitch, 0.8f, 1.2f);
		hooligan.gameObject.SendMessage ("playSlurp");
		Assert.Equal ("Snd_Slurp", hooligan.stepPlayer.clip.name);
		Assert.True (hooligan.stepPlayer.isPlaying);
	}

	[Fact]
	public void ClientSide () {
		// On a client the RPCs drive the music: 30 frames after a wave ends the volume is 0.4, and
		// 10 frames after the next starts it is 0.5.
		GameController game = Client (2);
		game.gameObject.SendMessage ("RpcEndWave", 1);
		Run (30);
		Assert.Equal (0.4, game.musicPlayer.volume, 3);
		game.gameObject.SendMessage ("RpcStartWave");
		Run (10);
		Assert.Equal (0.5, game.musicPlayer.volume, 3);

		GameObject hooligan = Hooligan (new Vector3 (-40, 0, 0)).gameObject;
		foreach (GameObject player in Tagged ("Player")) player.transform.position = new Vector3 (50, 0, 50);
		// On a client, restartGame clears hooligans within a frame, returns each player to its
		// spawn point and restarts the groove track.
		game.restartGame ();
		Run (1);
		Assert.True (hooligan == null);
		Assert.Equal (new[] { game.spawnPoints [0].transform.position, game.spawnPoints [1].transform.position }, Tagged ("Player").Select (p => p.transform.position));
		Assert.Equal ("GS2_GraveyardGroove", game.musicPlayer.clip.name);
		Assert.True (game.musicPlayer.isPlaying);
	}

	[Fact]
	public void EpitaphsAgain () {
		GameController game = Host ();
		// Blanking every stone shows that writeStones gives each grave an epitaph again.
		foreach (GameObject grave in Tagged ("Grave")) grave.GetComponentInChildren<TextMesh> ().text = "";
		game.writeStones ();
		Assert.All (Tagged ("Grave"), g => Assert.Contains (g.GetComponentInChildren<TextMesh> ().text, Stones (game)));
	}

	[Fact]
	public void CameraDepth () {
		Host ();
		Camera camera = Camera.main;
		Assert.Equal (DepthTextureMode.Depth, camera.depthTextureMode);
		// OnValidate sets or clears only the Depth flag, as RenderDepth says, and leaves other
		// flags such as MotionVectors alone.
		camera.depthTextureMode |= DepthTextureMode.MotionVectors;
		camera.GetComponent<TCP2_CameraDepth> ().RenderDepth = false;
		camera.gameObject.SendMessage ("OnValidate");
		Assert.Equal (DepthTextureMode.MotionVectors, camera.depthTextureMode);
		camera.GetComponent<TCP2_CameraDepth> ().RenderDepth = true;
		camera.gameObject.SendMessage ("OnValidate");
		Assert.Equal (DepthTextureMode.Depth | DepthTextureMode.MotionVectors, camera.depthTextureMode);
	}
}
