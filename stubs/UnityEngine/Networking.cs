// A stand-in for the Unity engine, written for this project; not Unity's code.
// No network: isServer is true while a host runs, spawning leaves an object where it is, and a
// [ClientRpc] method is called directly, as the host's own client runs it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking {
	public class SyncVarAttribute : Attribute {}

	public class ClientRpcAttribute : Attribute {}

	public class CommandAttribute : Attribute {}

	public class SyncListInt : List<int> {}

	public class NetworkBehaviour : MonoBehaviour {
		public bool isServer => NetworkServer.active;
	}

	public static class NetworkServer {
		public static bool active { get; internal set; }

		public static void Spawn (GameObject obj) {}

		public static void Destroy (GameObject obj) {
			Object.Destroy (obj);
		}
	}

	public class NetworkManager : MonoBehaviour {
		public static NetworkManager singleton;
		public bool isNetworkActive;

		void Awake () {
			singleton = this;
		}

		public void StartHost () {
			NetworkServer.active = isNetworkActive = true;
		}

		public void StartClient () {
			NetworkServer.active = false;
			isNetworkActive = true;
		}

		public void StopHost () {
			NetworkServer.active = isNetworkActive = false;
		}

		public void StopClient () {
			isNetworkActive = false;
		}
	}
}
