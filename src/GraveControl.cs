using UnityEngine;
using UnityEngine.Networking;

public class GraveControl : NetworkBehaviour {
	public int health = 5;

	// Each kick costs one health. A grave with none left is removed on every machine.
	public void getKicked () {
		health -= 1;
		if (health <= 0) {
			NetworkServer.Destroy (gameObject);
		}
	}

	public void repairGrave () {
		health = 5;
	}
}
