// A stand-in for the Unity engine, written for this project; not Unity's code.
// The built-in components that the scripts use. Audio and animation are recorded, not played; there is no
// physics simulation, only raycasts against box colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class ExecuteInEditMode : Attribute {}

	public class RequireComponent : Attribute {
		public RequireComponent (Type requiredComponent) {}
	}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = true;
		}

		public void Stop () {
			isPlaying = false;
		}

		/// <summary>
		/// PlayOneShot does nothing in this stub and leaves isPlaying as it was, whereas Unity
		/// plays the clip once, mixed over whatever the source is already playing.
		/// </summary>
		public void PlayOneShot (AudioClip clip, float volumeScale = 1) {}

		/// <summary>
		/// Unity creates a temporary object at the position that plays the clip and then removes
		/// itself; this stub creates nothing and plays nothing.
		/// </summary>
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position, float volume = 1) {}
	}

	public class TextMesh : Component {
		public string text;
	}

	public class Animator : Behaviour {
		string state;
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool> ();

		public void Play (string stateName, int layer = -1, float normalizedTime = 0) {
			state = stateName;
		}

		public void SetBool (string name, bool value) {
			bools [name] = value;
		}

		public bool GetBool (string name) {
			return bools.TryGetValue (name, out bool value) && value;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) {
			return new AnimatorStateInfo (state);
		}
	}

	public struct AnimatorStateInfo {
		readonly string state;

		internal AnimatorStateInfo (string state) {
			this.state = state;
		}

		public bool IsName (string name) => name == state;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1;
		public bool freezeRotation;
		public bool detectCollisions = true;

		// No simulation: the force only changes the velocity, as over one 0.02 s physics step.
		public void AddForce (Vector3 force) {
			velocity = velocity + force / mass * 0.02f;
		}
	}

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	// A pinhole camera of 60 degrees vertical field of view on a 1920 by 1080 screen.
	public class Camera : Behaviour {
		const float fieldOfView = 60, width = 1920, height = 1080;
		public DepthTextureMode depthTextureMode;

		public static Camera main => Engine.scene.Where (g => g.tag == "MainCamera" && g.activeInHierarchy)
			.Select (g => g.GetComponent<Camera> ()).FirstOrDefault (c => c != null && c.enabled);

		public Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 local = Quaternion.Inverse (transform.rotation) * (position - transform.position);
			float focal = height / 2 / (float)Math.Tan (fieldOfView * Math.PI / 360);
			return new Vector3 (width / 2 + local.x * focal / local.z, height / 2 + local.y * focal / local.z, local.z);
		}

		internal bool Sees (Vector3 position) {
			Vector3 point = WorldToScreenPoint (position);
			return enabled && point.z > 0 && point.x >= 0 && point.x <= width && point.y >= 0 && point.y <= height;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;

		/// <summary>
		/// Here visibility tests only whether the object's position falls in an enabled camera's
		/// view, while Unity tests the renderer's bounds, so an object whose position is off screen
		/// but partly in view counts as unseen here.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy && Engine.Live<Camera> ().Any (c => c.Sees (transform.position));
	}

	public class Collider : Component {}

	// Axis-aligned: the centre is an offset from the object's position.
	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = new Vector3 (1, 1, 1);
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public static class Physics {
		// The nearest box collider on an active object of a layer in the mask; a box that holds the origin is passed over.
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = ~(1 << 2)) {
			hitInfo = default;
			direction = direction.normalized;
			float nearest = maxDistance;
			bool found = false;
			foreach (GameObject gameObject in Engine.scene.Where (g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)) {
				foreach (BoxCollider box in gameObject.components.OfType<BoxCollider> ()) {
					Vector3 min = box.transform.position + box.center - box.size / 2, max = min + box.size;
					float enter = 0, exit = nearest;
					bool inside = origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y && origin.z >= min.z && origin.z <= max.z;
					if (!inside && Slab (origin.x, direction.x, min.x, max.x, ref enter, ref exit)
						&& Slab (origin.y, direction.y, min.y, max.y, ref enter, ref exit)
						&& Slab (origin.z, direction.z, min.z, max.z, ref enter, ref exit)) {
						nearest = enter;
						found = true;
						hitInfo.transform = box.transform;
					}
				}
			}
			return found;
		}

		static bool Slab (float origin, float direction, float min, float max, ref float enter, ref float exit) {
			if (Math.Abs (direction) < 1e-9f) return origin >= min && origin <= max;
			float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
			enter = Math.Max (enter, Math.Min (t1, t2));
			exit = Math.Min (exit, Math.Max (t1, t2));
			return enter <= exit;
		}
	}
}
