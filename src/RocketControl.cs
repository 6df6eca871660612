/*
 * A network behaviour that holds a speed value and nothing else.
 */
using UnityEngine.Networking;

public class RocketControl : NetworkBehaviour {
	public float speed;
}
