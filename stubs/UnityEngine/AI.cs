// A stand-in for the Unity engine, written for this project; not Unity's code.
// The nav mesh is the ground plane y = 0; an agent walks straight to its destination.
using System;

namespace UnityEngine.AI {
	public class NavMeshAgent : Behaviour {
		const float speed = 3.5f;
		Vector3 target;
		bool hasPath;
		public bool isStopped;

		public Vector3 destination {
			get => target;
			set {
				target = value;
				hasPath = true;
			}
		}

		// An agent that was never given a destination stays where it is.
		internal void Move (float deltaTime) {
			if (enabled && !isStopped && hasPath) {
				transform.position = Vector3.MoveTowards (transform.position, new Vector3 (destination.x, 0, destination.z), speed * deltaTime);
			}
		}
	}

	public struct NavMeshHit {
		public Vector3 position;
	}

	public static class NavMesh {
		public static bool SamplePosition (Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
			hit = new NavMeshHit { position = new Vector3 (sourcePosition.x, 0, sourcePosition.z) };
			return Math.Abs (sourcePosition.y) <= maxDistance;
		}
	}
}
