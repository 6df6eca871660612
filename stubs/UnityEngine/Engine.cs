// A stand-in for the Unity engine, written for this project; not Unity's code.
// The frame, assets, input, settings and log. Engine is what the host needs beyond Unity's own members.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> scene = new List<GameObject> ();
		internal static readonly List<Object> doomed = new List<Object> ();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object> ();
		internal static readonly HashSet<string> pressed = new HashSet<string> ();

		// One frame: Awake and OnEnable for new behaviours, Start once each, Update, the agents,
		// then what was destroyed goes and pressed buttons are forgotten.
		public static void Step (float deltaTime) {
			Time.deltaTime = deltaTime;
			foreach (MonoBehaviour behaviour in Live<MonoBehaviour> ().Where (b => !b.awoken)) {
				behaviour.awoken = true;
				behaviour.Call ("Awake");
				if (behaviour.enabled) behaviour.Call ("OnEnable");
			}
			foreach (MonoBehaviour behaviour in Live<MonoBehaviour> ().Where (b => b.awoken && b.enabled && !b.started)) {
				behaviour.started = true;
				behaviour.Call ("Start");
			}
			foreach (MonoBehaviour behaviour in Live<MonoBehaviour> ().Where (b => b.started && b.enabled)) {
				behaviour.Call ("Update");
			}
			foreach (NavMeshAgent agent in Live<NavMeshAgent> ()) {
				agent.Move (deltaTime);
			}
			foreach (GameObject gameObject in doomed.OfType<GameObject> ()) {
				gameObject.transform.SetParent (null);
				Unlist (gameObject, true);
			}
			doomed.Clear ();
			pressed.Clear ();
		}

		// The components of type T on the scene's active objects.
		internal static List<T> Live<T> () {
			return scene.Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<T> ()).ToList ();
		}

		// A GameObject asset is a prefab and leaves the scene.
		public static void AddAsset (string path, Object asset) {
			assets [path] = asset;
			if (asset is GameObject prefab) Unlist (prefab, false);
		}

		public static void Press (string button) {
			pressed.Add (button);
		}

		internal static void Clear () {
			foreach (GameObject gameObject in scene.ToList ()) Unlist (gameObject, true);
		}

		static void Unlist (GameObject gameObject, bool destroy) {
			scene.Remove (gameObject);
			foreach (Transform child in gameObject.transform.children) Unlist (child.gameObject, destroy);
			if (!destroy) return;
			gameObject.destroyed = true;
			foreach (Component component in gameObject.components) component.destroyed = true;
		}
	}

	public static class Resources {
		public static Object Load (string path) {
			return Engine.assets.TryGetValue (path, out Object asset) ? asset : null;
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
	}

	public static class Input {
		public static bool GetButtonDown (string buttonName) {
			return Engine.pressed.Contains (buttonName);
		}
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor {
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class PlayerPrefs {
		static readonly Dictionary<string, float> floats = new Dictionary<string, float> ();

		public static float GetFloat (string key) {
			return floats.TryGetValue (key, out float value) ? value : 0;
		}

		public static void SetFloat (string key, float value) {
			floats [key] = value;
		}
	}

	// The log goes to standard error.
	public static class Debug {
		public static void Log (object message) {
			Console.Error.WriteLine (message);
		}
	}
}
