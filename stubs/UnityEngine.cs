// Stand-in for the Unity engine, which can't run here: the members that the scripts call, and a frame loop that
// plays the engine's part. There is no renderer, sound or input device, and no headset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector3 (float x, float y, float z) {
		public float x = x, y = y, z = z;

		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public float magnitude => (float) Math.Sqrt (Dot (this, this));
		public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);

		internal static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;

		public static float Angle (Vector3 a, Vector3 b) {
			var cos = Mathf.Clamp (Dot (a.normalized, b.normalized), -1, 1);
			return (float) (Math.Acos (cos) * 180 / Math.PI);
		}

		public override string ToString () => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Quaternion (float x, float y, float z, float w) {
		public float x = x, y = y, z = z, w = w;

		public static Quaternion identity => new Quaternion (0, 0, 0, 1);
		internal Quaternion inverse => new Quaternion (-x, -y, -z, w);

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var u = new Vector3 (q.x, q.y, q.z);
			var t = Vector3.Cross (u, v) * 2;
			return v + t * q.w + Vector3.Cross (u, t);
		}

		internal static Quaternion Turn (Vector3 axis, float radians) {
			var n = axis.normalized * (float) Math.Sin (radians / 2);
			return new Quaternion (n.x, n.y, n.z, (float) Math.Cos (radians / 2));
		}

		// Faces the direction with no roll: a turn about up, then one about the right axis.
		internal static Quaternion LookRotation (Vector3 forward) {
			var f = forward.normalized;
			return Turn (Vector3.up, (float) Math.Atan2 (f.x, f.z)) * Turn (new Vector3 (1, 0, 0), (float) -Math.Asin (f.y));
		}
	}

	public struct Color {
		public float r, g, b, a;
		public static Color cyan => new Color { g = 1, b = 1, a = 1 };
	}

	public static class Mathf {
		public static float Abs (float f) => Math.Abs (f);
		public static float Clamp (float value, float min, float max) => Math.Max (min, Math.Min (max, value));
		public static float Min (float a, float b) => Math.Min (a, b);
	}

	public static class Random {
		static System.Random generator = new System.Random ();
		public static int Range (int min, int max) => generator.Next (min, max);
	}

	public class AnimationCurve {
		float startTime, startValue, endTime, endValue;

		public static AnimationCurve EaseInOut (float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve { startTime = timeStart, startValue = valueStart, endTime = timeEnd, endValue = valueEnd };

		public float Evaluate (float time) {
			var s = Mathf.Clamp ((time - startTime) / (endTime - startTime), 0, 1);
			return startValue + (endValue - startValue) * s * s * (3 - 2 * s);
		}
	}
#pragma warning disable 660, 661
	public class Object {
		public string name;
		internal bool destroyed;

		// A destroyed object compares equal to null.
		public static bool operator == (Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);

		/// <summary>
		/// Destruction takes effect at once here, children included; Unity defers Destroy to the
		/// end of the current frame.
		/// </summary>
		public static void Destroy (GameObject obj) {
			obj.destroyed = true;
			GameObject.all.Remove (obj);
			obj.components.ForEach (c => c.destroyed = true);
			obj.transform.children.ForEach (child => Destroy (child.gameObject));
		}

		public static void DestroyObject (GameObject obj) => Destroy (obj);

		/// <summary>
		/// Unlike Unity, the copy is active even when the original isn't. Fields that point at the
		/// original's own components aren't redirected to the copy's. Its scripts get Awake and
		/// Start only on the next Engine.Step, not during the call.
		/// </summary>
		public static Object Instantiate (GameObject original, Vector3 position, Quaternion rotation) => Copy (original, null, position, rotation);

		// The copy is active and has the public and [SerializeField] fields of the original's components.
		static GameObject Copy (GameObject original, Transform parent, Vector3 localPosition, Quaternion localRotation) {
			var copy = new GameObject (original.name) { tag = original.tag };
			copy.transform.parent = parent;
			copy.transform.localPosition = localPosition;
			copy.transform.localRotation = localRotation;
			foreach (var component in original.components.Where (c => !(c is Transform))) {
				var clone = (Component) Activator.CreateInstance (component.GetType ());
				foreach (var f in component.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where (f => f.IsPublic || f.IsDefined (typeof (SerializeField)))) {
					f.SetValue (clone, f.GetValue (component));
				}
				clone.gameObject = copy;
				copy.components.Add (clone);
			}
			original.transform.children.ForEach (c => Copy (c.gameObject, copy.transform, c.localPosition, c.localRotation));
			return copy;
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new ();
		internal List<Component> components = new ();
		public string tag = "Untagged";
		public Transform transform { get; }
		internal bool active = true;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			all.Add (this);
		}

		/// <summary>
		/// Only this object's flag changes; unlike Unity, its children stay active in the frame
		/// loop.
		/// </summary>
		public void SetActive (bool value) => active = value;

		/// <summary>
		/// Unity calls Awake inside AddComponent; here a new script waits for the next Engine.Step.
		/// </summary>
		public T AddComponent<T> () where T : Component, new () {
			var component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () where T : Component => components.OfType<T> ().FirstOrDefault ();
		public static GameObject[] FindGameObjectsWithTag (string tag) => all.Where (o => o.active && o.tag == tag).ToArray ();
		public static GameObject FindGameObjectWithTag (string tag) => FindGameObjectsWithTag (tag).FirstOrDefault ();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
		public bool CompareTag (string tag) => gameObject.tag == tag;
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new ();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		// A new parent keeps the world position and rotation.
		public Transform parent {
			get => parentTransform;
			set {
				var p = position;
				var r = rotation;
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : parent.rotation.inverse * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 TransformDirection (Vector3 direction) => rotation * direction;
		public Vector3 InverseTransformDirection (Vector3 direction) => rotation.inverse * direction;
		public Vector3 InverseTransformPoint (Vector3 point) => rotation.inverse * (point - position);
		public void LookAt (Vector3 worldPosition) => rotation = Quaternion.LookRotation (worldPosition - position);
		public void DetachChildren () => children.ToList ().ForEach (child => child.parent = null);
	}

	public class Behaviour : Component {
		/// <summary>
		/// The frame loop never reads this flag, so a disabled script still gets its messages,
		/// unlike in Unity.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void Invoke (string methodName, float time) => Engine.Wait (this, methodName, time, () => Send (methodName));
		public void CancelInvoke (string methodName) => Engine.timers.RemoveAll (t => t.owner == this && t.method == methodName);
		public void StartCoroutine (IEnumerator routine) => Engine.Resume (this, routine);

		internal void Send (string message, params object[] args) =>
			GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, args);
	}

	public class WaitForSeconds (float seconds) {
		internal float seconds = seconds;
	}

	/// <summary>
	/// Unlike Unity's Rigidbody, this one applies no gravity and divides torque by mass rather than
	/// by an inertia tensor.
	/// </summary>
	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1, drag = 0, angularDrag = 0.05f;
		Vector3 angularVelocity, force, torque;

		public void AddRelativeForce (Vector3 force) => this.force += force;
		public void AddRelativeTorque (float x, float y, float z) => torque += new Vector3 (x, y, z);

		// Force, torque and angular velocity are in the body's own axes.
		internal void Step (float dt) {
			velocity += transform.rotation * force * (dt / mass);
			angularVelocity += torque * (dt / mass);
			velocity *= Mathf.Clamp (1 - drag * dt, 0, 1);
			angularVelocity *= Mathf.Clamp (1 - angularDrag * dt, 0, 1);
			transform.position += velocity * dt;
			transform.rotation *= Quaternion.Turn (angularVelocity, angularVelocity.magnitude * dt);
			force = torque = Vector3.zero;
		}
	}

	public class Collider : Component {
		public bool isTrigger;
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
	}

	public class Light : Behaviour { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public float pitch = 1;
		public static void PlayClipAtPoint (AudioClip clip, Vector3 position) => Console.WriteLine ("Sound " + clip.name + " at " + position);
	}

	public class ParticleSystemRenderer : Component {
		public float lengthScale = 2;
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public RequireComponent (Type type) { }
	}

	public class SerializeField : Attribute { }

	public class HideInInspector : Attribute { }

	public static class Time {
		/// <summary>
		/// This is a fixed 0.02 for every call, and realtimeSinceStartup counts steps rather than
		/// wall time, unlike Unity.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static float realtimeSinceStartup => Engine.frame * deltaTime;
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine (message);
		public static void LogWarning (object message) => Console.WriteLine ("Warning: " + message);
		public static void DrawLine (Vector3 start, Vector3 end, Color color) { }
	}

	// The host sets axes and buttons; a button is held while its value isn't 0.
	public static class Input {
		internal static Dictionary<string, float> values = new ();
		internal static HashSet<string> heldBefore = new ();

		public static void Set (string name, float value) => values[name] = value;
		/// <summary>
		/// An axis that was never set reads 0 here, where Unity throws for an axis that isn't set
		/// up.
		/// </summary>
		public static float GetAxis (string axisName) => values.GetValueOrDefault (axisName);
		public static bool GetButton (string buttonName) => GetAxis (buttonName) != 0;
		public static bool GetButtonDown (string buttonName) => GetButton (buttonName) && !heldBefore.Contains (buttonName);
	}

	// The host's frame loop, one fixed step a frame.
	public static class Engine {
		internal record Timer (MonoBehaviour owner, string method, float due, Action run);
		internal static int frame;
		internal static List<Timer> timers = new ();
		static HashSet<(SphereCollider, SphereCollider)> touching = new ();

		public static void Reset () {
			frame = 0;
			GameObject.all.Clear ();
			timers.Clear ();
			touching.Clear ();
			Input.values.Clear ();
			Input.heldBefore.Clear ();
			VR.VRDevice.space = VR.TrackingSpaceType.RoomScale;
		}

		public static void Run (float seconds) {
			for (var i = Math.Round (seconds / Time.deltaTime); i > 0; i--) {
				Step ();
			}
		}

		/// <summary>
		/// Each step runs exactly one FixedUpdate before Update; Unity may run none or several per
		/// frame.
		/// </summary>
		public static void Step () {
			var fresh = Live<MonoBehaviour> ().Where (s => !s.started).ToList ();
			fresh.ForEach (s => s.started = true);
			Broadcast (fresh, "Awake");
			Broadcast (fresh, "Start");
			Broadcast (Live<MonoBehaviour> (), "FixedUpdate");
			Live<Rigidbody> ().ForEach (body => body.Step (Time.deltaTime));
			Triggers ();
			Broadcast (Live<MonoBehaviour> (), "Update");
			foreach (var timer in timers.Where (t => t.due <= Time.realtimeSinceStartup).ToList ()) {
				timers.Remove (timer);
				if (timer.owner != null) {
					timer.run ();
				}
			}
			Input.heldBefore = Input.values.Keys.Where (Input.GetButton).ToHashSet ();
			frame++;
		}

		internal static void Wait (MonoBehaviour owner, string method, float delay, Action run) =>
			timers.Add (new Timer (owner, method, Time.realtimeSinceStartup + delay, run));

		// A coroutine runs to its next yield; a WaitForSeconds delays it, anything else waits a frame.
		internal static void Resume (MonoBehaviour owner, IEnumerator routine) {
			if (routine.MoveNext ()) {
				Wait (owner, null, (routine.Current as WaitForSeconds)?.seconds ?? Time.deltaTime, () => Resume (owner, routine));
			}
		}

		static List<T> Live<T> () => GameObject.all.Where (o => o.active).SelectMany (o => o.components.OfType<T> ()).ToList ();

		static void Broadcast (IEnumerable<MonoBehaviour> scripts, string message, params object[] args) {
			foreach (var script in scripts.ToList ()) {
				if (script != null) {
					script.Send (message, args);
				}
			}
		}

		// Enter on the first step that a trigger overlaps a collider of another object, Stay on every step.
		static void Triggers () {
			// Unlike Unity, overlaps need no Rigidbody, no OnTriggerExit is ever sent, and
			// colliders that aren't triggers never collide.
			var colliders = Live<SphereCollider> ();
			var now = colliders.SelectMany (a => colliders.Where (b => a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger)
				&& Vector3.Distance (a.transform.position, b.transform.position) <= a.radius + b.radius).Select (b => (a, b))).ToHashSet ();
			foreach (var (a, b) in now) {
				foreach (var message in touching.Contains ((a, b)) ? new[] { "OnTriggerStay" } : new[] { "OnTriggerEnter", "OnTriggerStay" }) {
					if (a != null && b != null) {
						Broadcast (a.gameObject.components.OfType<MonoBehaviour> (), message, b);
					}
				}
			}
			touching = now;
		}
	}
}

// Stand-in for Unity's VR module: with no headset, the device only keeps its tracking space.
namespace UnityEngine.VR {
	public enum TrackingSpaceType { Stationary, RoomScale }

	public static class VRDevice {
		internal static TrackingSpaceType space = TrackingSpaceType.RoomScale;

		public static TrackingSpaceType GetTrackingSpaceType () => space;

		public static bool SetTrackingSpaceType (TrackingSpaceType type) {
			space = type;
			return true;
		}
	}

	public static class InputTracking {
		/// <summary>
		/// This only logs a line where Unity would recentre the headset.
		/// </summary>
		public static void Recenter () => Debug.Log ("Recentred the " + VRDevice.GetTrackingSpaceType () + " tracking space");
	}
}
