/*
 * Checks the rules behind the game jobs one branch at a time, using the same Scene helpers. The
 * rules covered are wave size and pacing by mode, which enemy prefabs a wave may draw, the cap on
 * live enemies, the speed and ground rules for stuns, the results wording, and a boss with nobody
 * to shoot at.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using static Scene;

/// <summary>
/// The rules and branches that the jobs rest on.
/// </summary>
public class RuleTests {
	[Fact]
	public void Waves_GrowInSizeAndBurstWithShorterRests_ModeOneGoesOn_ModeZeroEndsAtTheBoss () {
		GameController game = Host (1);
		NextWave (game);
		// enemyCount grows by five a wave: 15 at wave 1 and 15 + 24 × 5 = 135 at wave 25. Over the
		// same waves the delay between bursts falls from 770 to 60.
		Assert.Equal (new[] { 1, 15, 770 }, new[] { game.wave, game.enemyCount, game.hooliganDelay });
		Run (790);
		Assert.Equal (3, Tagged ("Enemy").Length);
		game.wave = 24;
		NextWave (game);
		Assert.Equal (new[] { 25, 135, 60 }, new[] { game.wave, game.enemyCount, game.hooliganDelay });
		Run (80);
		Assert.Equal (7, Tagged ("Enemy").Length);
		// Mode 1 runs past wave 7 with no helicopter.
		Assert.Null (GameObject.Find ("Apache_Parent(Clone)"));

		game = Host (0);
		game.wave = 6;
		NextWave (game);
		// In mode 0 the boss wave is the last: another NextWave leaves wave 7 and its 99 enemies
		// as they were.
		NextWave (game);
		Assert.Equal (new[] { 7, 99 }, new[] { game.wave, game.enemyCount });
	}

	/// <summary>
	/// Spawns 100 times at the given wave and collects the prefab names drawn. Each spawn is
	/// destroyed and a frame is run, so the tag search finds only the next spawn.
	/// </summary>
	static string[] Pool (GameController game, int wave) {
		game.wave = wave;
		HashSet<string> names = new HashSet<string> ();
		for (int i = 0; i < 100; i++) {
			game.spawnHooligan ();
			foreach (GameObject enemy in Tagged ("Enemy")) {
				names.Add (enemy.name.Replace ("(Clone)", ""));
				NetworkServer.Destroy (enemy);
			}
			Run (1);
		}
		return names.OrderBy (n => n).ToArray ();
	}

	[Fact]
	public void Spawns_DrawFromAPoolThatGrowsWithTheWave_AndWaitAtTheLiveCap () {
		GameController game = Host ();
		// Bare tagged markers stand in for the enemy prefabs, so the pool can be read from names
		// alone.
		foreach (string name in new[] { "Hooligan_Basic", "Hooligan_Hyper", "Hooligan_Chubby", "Enemy_Dad", "Cop", "Soldier" }) {
			GameObject marker = new GameObject (name);
			marker.tag = "Enemy";
			Engine.AddAsset ("Prefabs/" + name, marker);
		}
		Assert.Equal (new[] { "Hooligan_Basic" }, Pool (game, 1));
		// Wave 1 draws only the basic hooligan. Wave 2 adds Dad, Chubby and Hyper, wave 4 adds Cop
		// and wave 6 adds Soldier.
		Assert.Equal (new[] { "Enemy_Dad", "Hooligan_Basic", "Hooligan_Chubby", "Hooligan_Hyper" }, Pool (game, 2));
		Assert.Equal (new[] { "Cop", "Enemy_Dad", "Hooligan_Basic", "Hooligan_Chubby", "Hooligan_Hyper" }, Pool (game, 4));
		Assert.Equal (new[] { "Cop", "Enemy_Dad", "Hooligan_Basic", "Hooligan_Chubby", "Hooligan_Hyper", "Soldier" }, Pool (game, 6));

		// With 20 enemies alive, one more spawn adds nothing, leaves enemiesSpawned unchanged and
		// sets hooliganTimer to 30.
		for (int i = 0; i < 20; i++) game.spawnHooligan ();
		int spawned = game.enemiesSpawned;
		game.spawnHooligan ();
		Assert.Equal (20, Tagged ("Enemy").Length);
		Assert.Equal (spawned, game.enemiesSpawned);
		Assert.Equal (30, game.hooliganTimer);
	}

	[Fact]
	public void Stuns_NeedABodyFasterThanFour_AndCountDownOnlyOnTheGround () {
		Host ();
		Hooligan_HyperControl bumped = Hooligan (new Vector3 (-40, 0, 0));
		Hooligan_HyperControl body = Hooligan (new Vector3 (-40, 0, 5));
		// A body moving at exactly 4 does not stun, while JobTests shows that 5 does.
		body.GetComponent<Rigidbody> ().velocity = new Vector3 (4, 0, 0);
		bumped.gameObject.SendMessage ("OnCollisionEnter", new Collision { gameObject = body.gameObject, contacts = new[] { new ContactPoint () } });
		Assert.False (bumped.stunned);

		for (int i = 0; i < 3; i++) bumped.getSlapped (Vector3.up);
		// Stunned at y = 5, off the ground, the hooligan stays stunned through 700 frames. Back on
		// the ground, 600 frames end the stun.
		bumped.transform.position = new Vector3 (-40, 5, 0);
		Run (700);
		Assert.True (bumped.stunned);
		bumped.transform.position = new Vector3 (-40, 0, 0);
		Run (600);
		Assert.False (bumped.stunned);
	}

	[Fact]
	public void Results_NameTheWavesSurvived () {
		GameController game = Host ();
		Hud.startResults ();
		Assert.Equal ("YOU WERE STOMPED.", Hud.wavesSurvived.text);
		// Wave 0 and wave 1 each get their own wording instead of a number.
		game.wave = 1;
		Hud.startResults ();
		Assert.Equal ("YOU SURVIVED ONE WAVE!", Hud.wavesSurvived.text);
	}

	[Fact]
	public void Boss_WithNoPlayerToTarget_FiresNothing () {
		// With no players the helicopter still reaches its destination, yet no rocket appears in
		// the 200 frames after.
		Host (0, 0);
		GameObject heli = GameObject.Instantiate (Resources.Load ("Prefabs/Apache_Parent") as GameObject, new Vector3 (-10, 10, 0), Quaternion.identity);
		ApacheControl boss = heli.GetComponent<ApacheControl> ();
		for (int i = 0; i < 3000 && !boss.reachDest; i++) Run (1);
		Assert.True (boss.reachDest);
		Run (200);
		Assert.Empty (Tagged ("Rocket"));
	}
}
