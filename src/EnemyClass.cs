using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Base of every enemy: the state that the players and the out-of-bounds check read.
/// </summary>
public class EnemyClass : NetworkBehaviour {
	public bool stunned;
	public Vector3 armaPos;
	// Index of the player who threw this enemy; -1 when nobody did.
	public int thrownBy = -1;
}
