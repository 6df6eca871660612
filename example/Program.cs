using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// The host: builds the graveyard in the game mode given (0, or 1 for endless), saves the lobby's music volume,
// starts hosting and runs frames of 1/60 s. Once a second it sends the kick clip's castKick event to each
// hooligan that is kicking, and ends the drink clip of each one drinking: its playSlurp and endDrink events,
// then back to idle. It prints what the HUD shows whenever that changes, and stops once restartGame
// has run, or after ten minutes of game time.
int mode = args.Length > 0 ? int.Parse (args [0]) : 0;
Graveyard.Build (mode);
PlayerPrefs.SetFloat ("MusicVolume", 0.7f);
GameObject.Find ("Network_Manager").GetComponent<NetworkManager> ().StartHost ();
HUDControl hud = GameObject.Find ("HUDControl").GetComponent<HUDControl> ();
Dictionary<string, string> shown = new Dictionary<string, string> ();
Console.WriteLine ("Game mode " + mode + ": one round on the graveyard.");

int frame = 0;
bool restarted = false;
while (frame < 60 * 600 && !restarted) {
	bool inResults = hud.results;
	Engine.Step (1 / 60f);
	frame++;
	GameObject[] hooligans = GameObject.FindGameObjectsWithTag ("Enemy");
	if (frame % 60 == 0) {
		foreach (GameObject hooligan in hooligans) {
			Animator anim = hooligan.GetComponent<Animator> ();
			if (anim.GetBool ("Kicking")) hooligan.SendMessage ("castKick");
			if (anim.GetCurrentAnimatorStateInfo (0).IsName ("Hooligan_Drink")) {
				hooligan.SendMessage ("playSlurp");
				hooligan.SendMessage ("endDrink");
				anim.Play ("Hooligan_Idle");
			}
		}
	}
	Show ("wave", hud.waveCount.text);
	Show ("enemies left", hud.enemyCount.text);
	Show ("hooligans on the field", hooligans.Length.ToString ());
	Show ("graves left", GameObject.FindGameObjectsWithTag ("Grave").Length.ToString ());
	Show ("message", hud.respawnTimer.text);
	if (hud.results) {
		Show ("results", hud.wavesSurvived.text);
		for (int i = 0; i < GameObject.Find ("GameControl").GetComponent<GameController> ().playerCount; i++) {
			Show ("player " + (i + 1), hud.playerNames [i].text + ": doots " + hud.dootCounts [i].text + ", kills " + hud.killCounts [i].text + ", slaps " + hud.slapCounts [i].text);
		}
		if (hud.restartText.text.EndsWith (".0")) Show ("countdown", hud.restartText.text);
	}
	restarted = inResults && !hud.results;
}
Console.WriteLine (restarted ? "restartGame ran: the next round begins." : "Stopped after ten minutes of game time.");

void Show (string what, string value) {
	if (value == null || (shown.TryGetValue (what, out string last) && last == value)) return;
	shown [what] = value;
	Console.WriteLine ($"{frame / 60f,6:F1} s  {what}: {value}");
}
