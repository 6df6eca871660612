// A stand-in for the Unity engine, written for this project; not Unity's code.
// The scene's objects, their components and transforms, with the members that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		// Takes effect at the end of the frame.
		public static void Destroy (Object obj) {
			// A destroyed component stays here, because Engine.Step removes only destroyed
			// GameObjects, while Unity's Destroy also removes a single component.
			Engine.doomed.Add (obj);
		}

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			return Instantiate (original, position, rotation, null);
		}

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			Dictionary<object, object> copies = new Dictionary<object, object> (ReferenceEqualityComparer.Instance);
			// Only a GameObject original works here; Unity can also clone from a component and
			// returns the clone's matching component.
			GameObject copy = Copy (original as GameObject, copies);
			copy.name += "(Clone)";
			foreach (KeyValuePair<object, object> pair in copies) {
				if (pair.Key is Transform) continue;
				// Only public fields are carried over here; Unity's clone also keeps private
				// fields marked SerializeField.
				foreach (FieldInfo field in pair.Key.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
					field.SetValue (pair.Value, Map (field.GetValue (pair.Key), copies));
				}
			}
			copy.transform.SetParent (parent);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy as T;
		}

		static GameObject Copy (GameObject original, Dictionary<object, object> copies) {
			GameObject copy = new GameObject (original.name);
			copy.SetActive (original.activeSelf);
			copies [original] = copy;
			copies [original.transform] = copy.transform;
			foreach (Component component in original.components.Where (c => !(c is Transform))) {
				copies [component] = copy.Add ((Component)Activator.CreateInstance (component.GetType ()));
			}
			foreach (Transform child in original.transform.children) {
				Transform childCopy = Copy (child.gameObject, copies).transform;
				childCopy.SetParent (copy.transform);
				childCopy.localPosition = child.localPosition;
				childCopy.localRotation = child.localRotation;
			}
			return copy;
		}

		// References into the original's hierarchy point at the copies; arrays and lists are copied.
		static object Map (object value, Dictionary<object, object> copies) {
			if (value is Object && copies.TryGetValue (value, out object copy)) return copy;
			if (value is Array array) {
				Array result = (Array)array.Clone ();
				for (int i = 0; i < array.Length; i++) result.SetValue (Map (array.GetValue (i), copies), i);
				return result;
			}
			if (value is IList list) {
				IList result = (IList)Activator.CreateInstance (value.GetType ());
				foreach (object item in list) result.Add (Map (item, copies));
				return result;
			}
			return value;
		}

		// A destroyed object compares equal to null.
		public static bool operator == (Object a, Object b) {
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals (object other) {
			return (other is null || other is Object) && this == (Object)other;
		}

		public override int GetHashCode () {
			return base.GetHashCode ();
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		internal readonly List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name) {
			this.name = name;
			transform = Add (new Transform ());
			Engine.scene.Add (this);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeSelf => active;
		internal bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
		/// behaviours.
		/// </summary>
		public void SetActive (bool value) {
			active = value;
		}

		internal T Add<T> (T component) where T : Component {
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		/// <summary>
		/// Awake and OnEnable wait for the next Engine.Step here, where Unity runs them inside
		/// AddComponent on an active object.
		/// </summary>
		public T AddComponent<T> () where T : Component, new () {
			return Add (new T ());
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}

		/// <summary>
		/// Inactive children are searched too here, which Unity's default skips.
		/// </summary>
		public T GetComponentInChildren<T> () {
			T found = GetComponent<T> ();
			foreach (Transform child in transform.children) {
				if (found != null) break;
				found = child.gameObject.GetComponentInChildren<T> ();
			}
			return found;
		}

		// Calls the method of that name, public or not, on every MonoBehaviour of the object.
		public void SendMessage (string methodName, object value = null) {
			bool received = false;
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour> ().ToList ()) {
				received |= behaviour.Call (methodName, value);
			}
			if (!received) Debug.Log ("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// Names must match whole here; Unity's Find also takes a slash-separated path.
		/// </summary>
		public static GameObject Find (string name) {
			return Engine.scene.FirstOrDefault (g => g.name == name && g.activeInHierarchy);
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return Engine.scene.Where (g => g.tag == tag && g.activeInHierarchy).ToArray ();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;

		public override string name {
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public static void print (object message) {
			Debug.Log (message);
		}

		internal bool Call (string method, object value = null) {
			for (Type type = GetType (); type != typeof (MonoBehaviour); type = type.BaseType) {
				MethodInfo info = type.GetMethod (method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (info != null) {
					info.Invoke (this, BindingFlags.DoNotWrapExceptions, null, info.GetParameters ().Length == 0 ? null : new[] { value }, null);
					return true;
				}
			}
			return false;
		}
	}

	// Keeps a local position and rotation under its parent; position and rotation are world values.
	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent => parentTransform;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 position {
			get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent is null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation {
			get => parent is null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent is null ? value : Quaternion.Inverse (parent.rotation) * value;
		}

		public void Rotate (float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) {
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler (xAngle, yAngle, zAngle);
			else rotation = Quaternion.Euler (xAngle, yAngle, zAngle) * rotation;
		}

		public void Rotate (Vector3 eulers) {
			Rotate (eulers.x, eulers.y, eulers.z);
		}

		// The world position and rotation stay, as Unity's default.
		public void SetParent (Transform newParent) {
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			parentTransform?.children.Remove (this);
			parentTransform = newParent;
			newParent?.children.Add (this);
			position = worldPosition;
			rotation = worldRotation;
		}
	}
}
