using UnityEngine;
using UnityEngine.Networking;

public class PlayerControl : NetworkBehaviour {
	public GameObject thirdpersonModel;
	public string userName;
	public bool menu;
	public int playerNum;
	public bool gameOver;

	void Start () {
		// The server enters each player in the round. Its index is the count of players before it.
		if (isServer) {
			GameController GC = GameObject.Find ("GameControl").GetComponent<GameController> ();
			playerNum = GC.playerCount;
			GC.playerCount += 1;
			GC.playerNames.Add (userName);
		}
	}

	public void gameRestart (int playerNum) {
		this.playerNum = playerNum;
		transform.position = GameObject.Find ("GameControl").GetComponent<GameController> ().spawnPoints [playerNum].transform.position;
		gameOver = false;
	}

	public void endGame () {
		gameOver = true;
	}
}
