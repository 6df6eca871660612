using UnityEngine.Networking;

/// <summary>
/// The scene's NetworkManager. Game mode 0 ends at maxWaves with the boss; mode 1 runs waves without end.
/// </summary>
public class NetworkControl : NetworkManager {
	public int gamemode;
}
