/*
 * Drives a networked wave-survival round: the server counts timers in sixtieths of a second,
 * spawns enemies in bursts, ends each wave when enemyCount reaches zero, and starts the next wave
 * after a pause. It syncs wave, enemyCount, isWave and playerCount to clients through SyncVars,
 * and sends one-off events through ClientRpc methods. Each machine fades music and wind from its
 * own copy of isWave. Losing every grave, or a call to ApacheCrash, packs the four-player stats
 * into playerStats. After a countdown the results screen opens, and restartGame rebuilds the
 * graveyard and resets the fields to their starting values.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class GameController : NetworkBehaviour {
	/// <summary>
	/// Reused by spawnHooligan as a weighted pool of enemy prefabs, cleared and refilled on every
	/// spawn.
	/// </summary>
	private List<GameObject> enemyList = new List<GameObject>();
	private List<GameObject> spawnerList;
	public GameObject[] spawnPoints;
	/// <summary>
	/// Counted down by 60 per second, so the first value of 600 is about ten seconds before the
	/// first spawn.
	/// </summary>
	public float hooliganTimer = 600;
	public string userName = "Player";
	public int hooliganDelay = 800;
	[SyncVar]
	public int enemyCount = 10;
	public int enemyQuota = 10;
	[SyncVar]
	public int wave;
	public int enemiesSpawned = 0;
	/// <summary>
	/// Spawns left in the current burst; a burst holds repeat + 1 enemies spaced five ticks apart.
	/// </summary>
	private int repeat = 2;
	/// <summary>
	/// Kept as a float so it can grow by 0.5 per wave; the burst size only rises every second wave,
	/// when the floor changes.
	/// </summary>
	private float repeatQuota = 2;
	[SyncVar]
	private bool isWave = true;
	public float waveTimer;
	private bool failure = false;
	/// <summary>
	/// About eight seconds, in sixtieths of a second, between the failure music starting and the
	/// results screen.
	/// </summary>
	private float failTime = 480;
	public bool isLobby = true;
	public AudioSource musicPlayer;
	public AudioSource windPlayer;
	private float musicVol = 1;
	private float musicMax;
	private float maxVol = 0.7f;
	private float maxSfxVol = 0.7f;
	public int maxWaves = 7;
	//end stats
	public GameObject manager;
	[SyncVar]
	public int playerCount; //how many players in this round?
	/// <summary>
	/// Flattened stats: indices 0-3 hold doots, 4-7 kills and 8-11 smacks for players 0-3. The
	/// server fills it and RpcResults reads it back.
	/// </summary>
	public SyncListInt playerStats = new SyncListInt(); //dootsCount/kills/smacks
	public int[] doots;
	public int[] kills;
	public int[] smacks;
	public int wavesDone;
	//end stats
	public List<string> epitaphs = new List<string>();
	public int gameType;

	public List<string> playerNames = new List<string>();

	// Use this for initialization
	void Start () {
		// Also caps the fade-in level used by Update, so the saved music setting limits volume for
		// the whole round.
		maxVol = PlayerPrefs.GetFloat("MusicVolume");
		musicVol = maxVol;
		spawnerList = new List<GameObject>();
		List<GameObject> gravesList = new List<GameObject>();
		List<string> stoneList = new List<string>(epitaphs);
		gravesList.AddRange(GameObject.FindGameObjectsWithTag("Grave")); //find graves
		musicPlayer.volume = PlayerPrefs.GetFloat("MusicVolume");
		// Needs an object named "Network_Manager" holding a NetworkControl; the selected gamemode
		// decides whether a boss ends the round.
		manager = GameObject.Find ("Network_Manager");
		//get menu settings
		gameType = manager.GetComponent<NetworkControl>().gamemode;

		musicPlayer.Play ();
		//play music

		stoneList = epitaphs;
		//get epitaphs

		//check for grave existence
		if (gravesList.Count > 0) {
			foreach (GameObject grave in gravesList) {//write epitaphs
				// Spreads a float over 0 .. Count-0.6 and rounds it, which stays inside the list.
				// With 5 epitaphs, 0..4.4 rounds to an index from 0 to 4.
				int stoneSelect = Mathf.RoundToInt (Random.Range (0, stoneList.Count - 0.6f));
				// A '$' in an epitaph marks a line break on the stone.
				string stone = stoneList [stoneSelect].Replace ('$', '\n');
				grave.GetComponentInChildren<TextMesh> ().text = (stone);
			}
		}

	}
	
	// Update is called once per frame
	void Update () {
		// Nothing runs until isLobby is cleared elsewhere.
		if (!isLobby) {

			if (this.isServer) {
				if (!failure) {
					// The timer only runs during a wave and while the quota isn't met, so spawning
					// pauses between waves.
					if (hooliganTimer >= 0 && enemiesSpawned < enemyQuota && isWave == true) {
						// Time.deltaTime * 60 turns frame time into sixtieth-second ticks, so
						// timing doesn't depend on frame rate.
						hooliganTimer -= 1 * (Time.deltaTime * 60);
						if (hooliganTimer <= 0) {
							if (enemiesSpawned < enemyQuota) {
								spawnHooligan ();
							}
							// Trace with repeat = 2: the spawns leave repeat at 1, then 0, and the
							// third spawn resets it to 2 with a long delay, so the burst holds
							// three enemies.
							if (repeat <= 0) {
								hooliganTimer = hooliganDelay;
								repeat = Mathf.FloorToInt (repeatQuota);
							} else {
								repeat -= 1;
								hooliganTimer = 5;
							}
						}
					}
					// The countdown above only runs while the timer is at least zero, so a
					// negative value would stall it; this pulls it back to a short wait.
					if (hooliganTimer < 0) {
						hooliganTimer = 5;
					}
					//spawn code
	

					if (isWave == false) { // wave to wave
						// Music fades by 0.01 per tick, so full volume reaches zero in about 100
						// ticks, roughly 1.7 seconds. Wind below rises by 0.01 per frame, not per
						// tick.
						if (musicVol > 0) {
							musicVol -= 0.01f * (Time.deltaTime * 60);
						} else {
							musicPlayer.Stop ();
						}
						//fade music out

						if (windPlayer.volume < maxSfxVol) {
							windPlayer.volume += 0.01f;
						}
						//fade wind in
						

						waveTimer -= 1 * (Time.deltaTime * 60);
						// waveTimer is set to 600 when a wave ends, so the pause between waves is
						// about ten seconds.
						if (waveTimer <= 0) {
							// Gamemode 1 never runs out of waves; gamemode 0 only advances while
							// wave is below maxWaves.
							if (gameType == 1 || (gameType == 0 && wave < maxWaves)) {
								wave = (wave + 1);
								isWave = true;
								// The quota grows by five per wave: wave 3 needs 10 + 15 = 25
								// kills.
								enemyCount = 10 + wave * 5;
								enemyQuota = enemyCount;
								// repeatQuota must rise before repeat is recomputed from it two
								// lines down.
								repeatQuota += 0.5f;
								RpcStartWave ();
								repeat = Mathf.FloorToInt (repeatQuota);
								// Wave 3 gives 800 - 90 = 710 ticks between bursts. The clamp at
								// 60 only comes into play from wave 25 on.
								hooliganDelay = 800 - wave * 30;
								hooliganDelay = Mathf.Clamp (hooliganDelay, 60, 800);
								enemiesSpawned = 0;
								hooliganTimer = hooliganDelay;
							}
							// This check runs right after the increment above, so the step that
							// brings wave up to maxWaves also starts the boss in the same frame.
							// After that, isWave stays true and this block is not reached again.
							if (gameType == 0 && wave >= maxWaves) {
								RpcStartBosswave ();
								musicPlayer.Stop ();
								musicPlayer.clip = Resources.Load ("Audio/GS2_Apache") as AudioClip;
								musicPlayer.Play ();

								GameObject apache = Instantiate (Resources.Load ("Prefabs/Apache_Parent") as GameObject, new Vector3 (-10.3f, 11.92f, -158.8f), Quaternion.Euler (0, 0, 0));//create the boss
								NetworkServer.Spawn (apache);




							}
						}

					}
					//wave to wave

					if (isWave == true) { //wave running
						// The server keeps its own copy of the music and wind fades, mirroring the
						// client branch further down.
						if (musicVol < maxVol) {
							musicVol += 0.01f * (Time.deltaTime * 60);
						}
						//fade music in

						if (windPlayer.volume > 0) {
							windPlayer.volume -= 0.01f;
						} else {
							windPlayer.Stop ();
						}
						//fade wind out

						if (gameType == 0 && wave >= maxWaves) {
							// During the boss wave the count is held at 99, so the wave can't end
							// by kills; ApacheCrash ends the round instead.
							enemyCount = 99;
						}
					}
					//during wave stuff

					musicPlayer.volume = Mathf.Clamp (musicVol, 0, maxVol);

					// When a wave is over, the server pauses, tells clients, plays the HUD
					// wave-over animation and repairs every remaining grave.
					if (enemyCount <= 0 && isWave == true) {
						isWave = false;
						waveTimer = 600;
						RpcEndWave (wave);
						GameObject.Find ("HUDControl").GetComponent<Animator> ().Play ("HUD_WaveOver");
						//end wave

						List<GameObject> repairList = new List<GameObject>();
						// Only graves that still exist are repaired; destroyed ones stay gone
						// until restartGame.
						repairList.AddRange (GameObject.FindGameObjectsWithTag ("Grave")); //find graves
						if (repairList.Count > 0) {
							foreach (GameObject grave in repairList) {//repair them
								grave.GetComponent<GraveControl> ().repairGrave();
							}
						}

					}


				
					List<GameObject> graveList = new List<GameObject>();
					graveList.AddRange (GameObject.FindGameObjectsWithTag ("Grave")); //find graves
					// Checked every frame; losing the last grave is the defeat condition, and
					// failure keeps this from firing twice.
					if (graveList.Count == 0 && !failure) {
						failure = true;
						playerStats.Clear ();
						//i am sorry for doing this manually
						playerStats.Add (doots [0]);
						playerStats.Add (doots [1]);
						playerStats.Add (doots [2]);
						playerStats.Add (doots [3]);
						playerStats.Add (kills [0]);
						playerStats.Add (kills [1]);
						playerStats.Add (kills [2]);
						playerStats.Add (kills [3]);
						playerStats.Add (smacks [0]);
						playerStats.Add (smacks [1]);
						playerStats.Add (smacks [2]);
						playerStats.Add (smacks [3]);


						musicPlayer.Stop ();



						musicPlayer.clip = Resources.Load ("Audio/GS2_Failure") as AudioClip;
						musicPlayer.loop = false;
						musicPlayer.volume = 1;
						musicPlayer.Play ();

						RpcEndGame ();

						List<GameObject> enemyList = new List<GameObject>();
						enemyList.AddRange (GameObject.FindGameObjectsWithTag ("Enemy")); //find enemies

						foreach (GameObject obj in enemyList) {//end the game for them
							obj.SendMessage ("gameEnd");

						}

						List<GameObject> playerList = new List<GameObject>();
						playerList.AddRange (GameObject.FindGameObjectsWithTag ("Player")); //find players

						foreach (GameObject obj in playerList) {//end the game for them
							obj.SendMessage ("endGame");

						}

					}

				}

				// This sits outside the !failure block so the countdown keeps running after defeat
				// or a win; it fires once because failTime ends at zero or below.
				if (failure && failTime > 0) {
					failTime -= 1 * (Time.deltaTime * 60);
					if (failTime <= 0) {
						GameObject.Find ("HUDControl").GetComponent<HUDControl> ().startResults (); 
						RpcResults (); //send results
					}
				}

				//end stats/restart
			}//server stuff

			// Clients receive isWave through the SyncVar and fade their own audio from it.
			if (!this.isServer) {
				if (isWave == false) { // wave to wave
					
						
					
					
					if (musicVol > 0) {
						musicVol -= 0.01f * (Time.deltaTime * 60);
					} else {
						musicPlayer.Stop ();
					}
					//fade music out

					if (windPlayer.volume < maxSfxVol) {
						windPlayer.volume += 0.01f;
					}
					//fade wind in
					
					
					
				}
				//wave to wave
				
				if (isWave == true) { //wave running
					if (musicVol < maxVol) {
						musicVol += 0.01f * (Time.deltaTime * 60);
					}
					//fade music in
					
					if (windPlayer.volume > 0) {
						windPlayer.volume -= 0.01f;
					} else {
						windPlayer.Stop ();
					}
					//fade wind out
				}
				musicPlayer.volume = Mathf.Clamp (musicVol, 0, maxVol);
			
			} //client wave effects
		}//end if not lobby
	}//end update

	//restart
	public void restartGame () {

		// The server removes networked objects through NetworkServer.Destroy so clients drop them
		// too, then respawns the graves and resets the round.
		if (this.isServer) {
			GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
			foreach (GameObject enemy in enemies) {
				NetworkServer.Destroy (enemy);

			}
			// Milk is removed with a plain Destroy on each machine, unlike the other tags.
			GameObject[] milks = GameObject.FindGameObjectsWithTag ("Milk");
			foreach (GameObject milk in milks) {
				Destroy (milk);
				
			}
			GameObject[] graves = GameObject.FindGameObjectsWithTag ("Grave");
			foreach (GameObject grave in graves) {
				NetworkServer.Destroy (grave);
					
			}
			GameObject[] rockets = GameObject.FindGameObjectsWithTag ("Rocket");
			foreach (GameObject rocket in rockets) {
				NetworkServer.Destroy (rocket);

			}
			// Player numbers follow the order FindGameObjectsWithTag returns, so one player may
			// get a different number after a restart.
			GameObject[] playerList = GameObject.FindGameObjectsWithTag ("Player");
			int playerNum = 0;
			foreach (GameObject player in playerList) {
				player.GetComponent<PlayerControl>().gameRestart (playerNum);
				playerNum++;
			}


			//spawn the new graves
			GameObject replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (-10.0f, 0.09f, -9.92f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
		
			replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (0.0f, 0.09f, -9.92f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
			
			replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (-20.0f, 0.09f, 0.08f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
			
			replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (-10.0f, 0.09f, -0.92f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
			
			replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (0.0f, 0.09f, -0.92f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
			
			replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (-20.0f, 0.09f, 9.92f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
			
			replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (-10.0f, 0.09f, 9.92f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
			
			replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (0.0f, 0.09f, 9.92f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
			
			replaceGrave = Instantiate (Resources.Load ("Prefabs/Graveyard_Grave") as GameObject, new Vector3 (-20.0f, 0.09f, -9.92f), Quaternion.Euler (-90, 0, 0));//create the grave
			NetworkServer.Spawn (replaceGrave);
		
			// These values match the field initialisers, so the next round starts like the first.
			hooliganDelay = 800;
			hooliganTimer = 600;
			enemyCount = 10;
			wave = 0;
			enemyQuota = 10;
			enemiesSpawned = 0;
			waveTimer = 0;
			repeat = 2;
			repeatQuota = 2;
			isWave = true;
			failure = false;
			failTime = 480;

			// Runs on the clients and writes epitaphs on their copies of the new graves; the
			// server writes its own below.
			RpcEpitaphs ();
			//restore epitaphs

			doots [0] = 0;
			doots [1] = 0;
			doots [2] = 0;
			doots [3] = 0;
			kills [0] = 0;
			kills [1] = 0;
			kills [2] = 0;
			kills [3] = 0;
			smacks [0] = 0;
			smacks [1] = 0;
			smacks [2] = 0;
			smacks [3] = 0;
			wavesDone = 0;
			//restart stats

			GameObject.Find ("HUDControl").GetComponent<HUDControl> ().resultsGroup.SetActive (false);
			GameObject.Find ("HUDControl").GetComponent<HUDControl> ().waveCount.enabled = true;
			//end results screen, show waves

			List<GameObject> graveListStone = new List<GameObject>();
			List<string> stoneList = new List<string>(epitaphs);
			graveListStone.AddRange (GameObject.FindGameObjectsWithTag ("Grave")); //find graves
			musicPlayer.volume = PlayerPrefs.GetFloat("MusicVolume");

			musicPlayer.clip = Resources.Load ("Audio/GS2_GraveyardGroove") as AudioClip;
			musicPlayer.loop = true;

			musicPlayer.Play ();
			//music
			
			stoneList = epitaphs;
			
			if (graveListStone.Count > 0) {
				foreach (GameObject grave in graveListStone) {//write epitaphs
					int stoneSelect = Mathf.RoundToInt (Random.Range (0, stoneList.Count - 0.6f));
					string stone = stoneList [stoneSelect].Replace ('$', '\n');
					grave.GetComponentInChildren<TextMesh> ().text = (stone);
				}
			}

		}//end if server

		// Clients clear their local objects and restart their players and music; round state comes
		// back through SyncVars.
		if (!isServer) {

			GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
			foreach (GameObject enemy in enemies) {
				Destroy (enemy);

			}
			GameObject[] milks = GameObject.FindGameObjectsWithTag ("Milk");
			foreach (GameObject milk in milks) {
				Destroy (milk);
				
			}
			GameObject[] graves = GameObject.FindGameObjectsWithTag ("Grave");
			foreach (GameObject grave in graves) {
				Destroy (grave);
				
			}
			GameObject[] rockets = GameObject.FindGameObjectsWithTag ("Rocket");
			foreach (GameObject rocket in rockets) {
				Destroy (rocket);
				
			}
			GameObject[] playerList = GameObject.FindGameObjectsWithTag ("Player");
			int playerNum = 0;
			foreach (GameObject player in playerList) {
				player.GetComponent<PlayerControl>().gameRestart (playerNum);
				playerNum++;
			}

			musicPlayer.volume = PlayerPrefs.GetFloat("MusicVolume");
			musicPlayer.clip = Resources.Load ("Audio/GS2_GraveyardGroove") as AudioClip;
			musicPlayer.loop = true;
			
			musicPlayer.Play ();
		}

	}//reset the game

	public void spawnHooligan () {
		// With twenty or more enemies alive nothing spawns, and enemiesSpawned doesn't advance, so
		// the skipped spawn still counts against the quota later.
		if (GameObject.FindGameObjectsWithTag ("Enemy").Length < 20) {

		enemiesSpawned += 1;
		spawnerList.Clear();
		spawnerList.AddRange (GameObject.FindGameObjectsWithTag ("Spawner")); //find spawner points
		enemyList.Clear ();




		// Random.Range with int arguments excludes the maximum, so this is 0 or 1: about a half
		// chance from wave 2 on.
		if (wave >= 2 && Mathf.RoundToInt (Random.Range (0, 2)) >= 1) {
			enemyList.Add (Resources.Load ("Prefabs/Hooligan_Hyper") as GameObject);
			enemyList.Add (Resources.Load ("Prefabs/Hooligan_Chubby") as GameObject);
		}	

		// Prefabs go in pairs, so the pool works as weights. At wave 4 with the extra pair drawn,
		// the pool is Hyper, Chubby, Basic, Dad, Basic, Cop, so Basic comes up 2 times in 6.
		if (wave < 2) {
			enemyList.Add (Resources.Load ("Prefabs/Hooligan_Basic") as GameObject);
			enemyList.Add (Resources.Load ("Prefabs/Hooligan_Basic") as GameObject);
		}

		if (wave >= 2) {//the next enemy wave
			enemyList.Add (Resources.Load ("Prefabs/Hooligan_Basic") as GameObject);
			enemyList.Add (Resources.Load ("Prefabs/Enemy_Dad") as GameObject);
		}

		if (wave >= 4) {
			enemyList.Add (Resources.Load ("Prefabs/Hooligan_Basic") as GameObject);
			enemyList.Add (Resources.Load ("Prefabs/Cop") as GameObject);
		}

		if (wave >= 6) {
			enemyList.Add (Resources.Load ("Prefabs/Hooligan_Basic") as GameObject);
			enemyList.Add (Resources.Load ("Prefabs/Soldier") as GameObject);
		}

			// Picks a random prefab and spawner with the same rounding as the epitaphs; the enemy
			// takes this controller's rotation.
			GameObject enemySpawn = Instantiate(enemyList[Mathf.RoundToInt(Random.Range(0,enemyList.Count - 0.6f))], spawnerList[Mathf.RoundToInt(Random.Range(0,spawnerList.Count - 0.6f))].transform.position, transform.rotation);//create the enemy
			NetworkServer.Spawn(enemySpawn);

		} else {
			hooliganTimer = 30;
		}
	
	}

	/// <summary>
	/// Sets the wave state on clients, starts the wind at volume 0 so it can fade in, and plays the
	/// wave-over HUD animation.
	/// </summary>
	[ClientRpc]
	void RpcEndWave (int newWave) {

		isWave = false;
		wave = newWave;

		enemiesSpawned = 0;
		//end wave

		windPlayer.volume = 0;
		windPlayer.Play ();
		GameObject.Find ("HUDControl").GetComponent<Animator> ().Play ("HUD_WaveOver");
		//start wind
					
	}

	/// <summary>
	/// Unpacks playerStats back into the three arrays using the 0-3, 4-7, 8-11 layout, then opens
	/// the results screen.
	/// </summary>
	[ClientRpc]
	void RpcResults () {
		doots [0] = playerStats [0];
		doots [1] = playerStats [1];
		doots [2] = playerStats [2];
		doots [3] = playerStats [3];

		kills [0] = playerStats [4];
		kills [1] = playerStats [5];
		kills [2] = playerStats [6];
		kills [3] = playerStats [7];

		smacks [0] = playerStats [8];
		smacks [1] = playerStats [9];
		smacks [2] = playerStats [10];
		smacks [3] = playerStats [11];
		//i am sorry again

		GameObject.Find ("HUDControl").GetComponent<HUDControl> ().startResults (); 
		//start results
	}

	/// <summary>
	/// Plays the defeat music once at full volume and sends endGame to every player object, as the
	/// server does.
	/// </summary>
	[ClientRpc]
	void RpcEndGame () {
		musicPlayer.Stop ();
		
		
		
		musicPlayer.clip = Resources.Load("Audio/GS2_Failure") as AudioClip;
		musicPlayer.loop = false;
		musicPlayer.volume = 1;
		musicPlayer.Play(); 

		List<GameObject> playerList = new List<GameObject>();
		playerList.AddRange (GameObject.FindGameObjectsWithTag ("Player")); //find players
		
		foreach (GameObject obj in playerList) {//end the game for them
			obj.SendMessage("endGame");
		}
		//disable player controls
		
	}
	//end game for all clients

	[ClientRpc]
	void RpcStartWave () {
		musicPlayer.Play();
		isWave = true;

	}
	//start wave for all clients

	[ClientRpc]
	void RpcStartBosswave () {
		musicPlayer.Stop();
		
	
		
		musicPlayer.clip = Resources.Load("Audio/GS2_Apache") as AudioClip;
		musicPlayer.Play(); 

	}
	//start boss for all clients

	//exit match
	public void disconnectFrom () {
		if (!this.isServer) {//normal clients
			NetworkManager.singleton.StopClient ();
		} 

		// The host asks the remaining clients to leave and load the lobby while its server still
		// runs, then stops its server and client.
		if (this.isServer) {//for the host
			RpcStopServer();
			NetworkManager.singleton.StopHost ();
		} 
		//disconnect

		SceneManager.LoadScene ("Scene_Lobby");
		//return to lobby
	}

	/// <summary>
	/// Sent by the host before it stops, so clients leave while the server can still reach them.
	/// </summary>
	[ClientRpc]
	void RpcStopServer () {
		NetworkManager.singleton.StopClient ();
		//disconnect from server
		SceneManager.LoadScene ("Scene_Lobby");
		//return to lobby
	}




	/// <summary>
	/// Each machine draws its own random epitaphs, so the same grave can show different text on
	/// different machines.
	/// </summary>
	public void writeStones () {
		List<GameObject> gravesList = new List<GameObject>();
		List<string> stoneList = new List<string>(epitaphs);
		gravesList.AddRange (GameObject.FindGameObjectsWithTag ("Grave")); //find graves
		
		if (gravesList.Count > 0) {
			stoneList = epitaphs;
			foreach (GameObject grave in gravesList) {//write epitaphs
				int stoneSelect = Mathf.RoundToInt (Random.Range (0, stoneList.Count - 0.6f));
				string stone = stoneList [stoneSelect].Replace ('$', '\n');
				grave.GetComponentInChildren<TextMesh> ().text = (stone);
			}
		}

		RpcEpitaphs ();
	}

	/// <summary>
	/// Same selection as writeStones, run on every client.
	/// </summary>
	[ClientRpc]
	void RpcEpitaphs () {
		List<GameObject> gravesList = new List<GameObject>();
		List<string> stoneList = new List<string>(epitaphs);
		gravesList.AddRange (GameObject.FindGameObjectsWithTag ("Grave")); //find graves
		
		if (gravesList.Count > 0) {
			stoneList = epitaphs;
			foreach (GameObject grave in gravesList) {//write epitaphs
				int stoneSelect = Mathf.RoundToInt (Random.Range (0, stoneList.Count - 0.6f));
				string stone = stoneList [stoneSelect].Replace ('$', '\n');
				grave.GetComponentInChildren<TextMesh> ().text = (stone);
			}
		}
	}

	/// <summary>
	/// Win path: setting failure stops the server's wave logic and starts the failTime countdown in
	/// Update, which later opens the results.
	/// </summary>
	public void ApacheCrash () {
		failure = true;
		playerStats.Clear ();

		playerStats.Add (doots [0]);
		playerStats.Add (doots [1]);
		playerStats.Add (doots [2]);
		playerStats.Add (doots [3]);
		playerStats.Add (kills [0]);
		playerStats.Add (kills [1]);
		playerStats.Add (kills [2]);
		playerStats.Add (kills [3]);
		playerStats.Add (smacks [0]);
		playerStats.Add (smacks [1]);
		playerStats.Add (smacks [2]);
		playerStats.Add (smacks [3]);

		List<GameObject> enemyList = new List<GameObject>();
		enemyList.AddRange (GameObject.FindGameObjectsWithTag ("Enemy")); //find enemies
		// Enemies get gameWin here instead of the gameEnd sent on defeat.
		foreach (GameObject obj in enemyList) {//tell them the game is won
			obj.SendMessage ("gameWin");
		}
		
		// Only the HUD on the machine running this method gets the text.
		GameObject.Find ("HUDControl").GetComponent<HUDControl> ().respawnTimer.text = "THE GRAVEYARD IS SAVED!";

	}
}
