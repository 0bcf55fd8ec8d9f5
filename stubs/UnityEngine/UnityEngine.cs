// Stand-in for the Unity engine, not the engine: only the members that the game's scripts call, and a
// small host that runs the player loop. Physics, rendering and audio are not simulated; a message
// with no receiver is logged. Log output goes to standard error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Only a GameObject can be copied, because the cast throws for anything else, whereas
		/// Unity also accepts a component; the rotation is ignored, unlike Unity, which gives the
		/// copy that rotation.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject (source.name + "(Clone)");
			copy.tag = source.tag;
			copy.components.Clear ();
			foreach (Component part in source.components) {
				Component part_copy = (Component)part.MemberwiseClone ();
				part_copy.gameObject = copy;
				copy.components.Add (part_copy);
			}
			copy.transform = copy.GetComponent <Transform> ();
			copy.transform.position = position;
			foreach (Component part in copy.components) {
				part.Wake ();
			}
			return copy;
		}

		/// <summary>
		/// The object leaves the scene and each component's OnDestroy runs at once, whereas Unity
		/// waits until the end of the frame; anything but a GameObject is ignored, while Unity
		/// would remove that component.
		/// </summary>
		public static void Destroy (Object obj)
		{
			GameObject target = obj as GameObject;
			if (target != null && GameObject.scene.Remove (target)) {
				foreach (Component part in target.components) {
					part.Call ("OnDestroy", null);
				}
			}
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject> ();
		internal List<Component> components = new List<Component> ();
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent <Transform> ();
			scene.Add (this);
		}

		public Animation animation { get { return GetComponent <Animation> (); } }

		/// <summary>
		/// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
		/// behaviours.
		/// </summary>
		public void SetActive (bool value)
		{
			activeSelf = value;
		}

		public T GetComponent <T> () where T : Component
		{
			foreach (Component part in components) {
				if (part is T) {
					return (T)part;
				}
			}
			return null;
		}

		/// <summary>
		/// Awake waits for the next Host.Frame or an Instantiate, unlike Unity, which calls it at
		/// once on an active object.
		/// </summary>
		public T AddComponent <T> () where T : Component, new ()
		{
			T part = new T ();
			part.gameObject = this;
			components.Add (part);
			return part;
		}

		// Calls the method of that name, public or not, on each component; logs when none has it.
		public void SendMessage (string method_name, object value = null)
		{
			bool received = false;
			foreach (Component part in components.ToArray ()) {
				received |= part.Call (method_name, value);
			}
			if (!received) {
				Debug.LogError ("SendMessage " + method_name + " has no receiver!");
			}
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag)
		{
			foreach (GameObject found in scene) {
				if (found.activeSelf && found.tag == tag) {
					return found;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awake, started;

		public Transform transform { get { return gameObject.transform; } }

		public bool CompareTag (string tag)
		{
			return gameObject.tag == tag;
		}

		public void SendMessage (string method_name)
		{
			gameObject.SendMessage (method_name);
		}

		internal void Wake ()
		{
			awake = true;
			Call ("Awake", null);
		}

		internal bool Call (string method_name, object value)
		{
			foreach (MethodInfo method in GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				int count = method.GetParameters ().Length;
				if (method.Name == method_name && count <= 1 && (count == 1) == (value != null)) {
					object result = method.Invoke (this, count == 1 ? new object[] { value } : null);
					if (result is IEnumerator) {
						Host.Run ((IEnumerator)result);
					}
					return true;
				}
			}
			return false;
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine (string method_name)
		{
			Call (method_name, null);
		}

		public static void print (object message)
		{
			Debug.Log (message);
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		Vector3 euler;

		// Angles are kept within 0 to 360, as the engine reports them. No rotation is applied.
		public Vector3 eulerAngles {
			get { return euler; }
			set { euler = new Vector3 (Mathf.Repeat (value.x), Mathf.Repeat (value.y), Mathf.Repeat (value.z)); }
		}

		/// <summary>
		/// The offset is added along world axes, while Unity's Translate moves along the object's
		/// own axes by default.
		/// </summary>
		public void Translate (float x, float y, float z)
		{
			position = new Vector3 (position.x + x, position.y + y, position.z + z);
		}
	}

	public class MeshRenderer : Component { }
	public class GUIText : Component { }
	public class Collider : Component { }

	public class Camera : Component
	{
		public static Camera main {
			get {
				GameObject found = GameObject.FindGameObjectWithTag ("MainCamera");
				return found == null ? null : found.GetComponent <Camera> ();
			}
		}
	}

	public class Collision
	{
		public Collider collider;
	}

	// An on-screen button: a rectangle in screen pixels.
	public class GUITexture : Component
	{
		public Vector2 min, max;

		public bool HitTest (Vector2 point)
		{
			return point.x >= min.x && point.x < max.x && point.y >= min.y && point.y < max.y;
		}
	}

	public class AnimationState
	{
		public float speed = 1;
	}

	// A clip's state is made when it is first asked for; no art is played.
	public class Animation : Component
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState> ();
		string playing;

		public AnimationState this [string clip] {
			get {
				if (!states.ContainsKey (clip)) {
					states [clip] = new AnimationState ();
				}
				return states [clip];
			}
		}

		public void Play (string clip)
		{
			playing = clip;
		}

		/// <summary>
		/// The fade length is ignored and the clip switches at once, whereas Unity blends over that
		/// time.
		/// </summary>
		public void CrossFade (string clip, float fade_length)
		{
			playing = clip;
		}

		public bool IsPlaying (string clip)
		{
			return playing == clip;
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public static Vector3 zero = new Vector3 (0, 0, 0);

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity = new Quaternion ();
	}

	public enum KeyCode { None, Space, UpArrow, DownArrow, RightArrow, LeftArrow }
	public enum TouchPhase { Began, Stationary }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 acceleration;
		public static Touch[] touches = new Touch[0];
		internal static List<KeyCode> held = new List<KeyCode> (), held_before = new List<KeyCode> ();

		public static int touchCount { get { return touches.Length; } }

		public static bool GetKey (KeyCode key)
		{
			return held.Contains (key);
		}

		// Up on the frame a key held the frame before is let go.
		public static bool GetKeyUp (KeyCode key)
		{
			return held_before.Contains (key) && !held.Contains (key);
		}

		public static bool GetKeyUp (string key_name)
		{
			return GetKeyUp ((KeyCode)Enum.Parse (typeof (KeyCode), key_name, true));
		}
	}

	public static class Time
	{
		public const float frame_length = 1f / 60;
		public static float timeScale = 1, time;

		public static float deltaTime { get { return frame_length * timeScale; } }
	}

	public static class Mathf
	{
		public static float Lerp (float a, float b, float t)
		{
			return a + (b - a) * Math.Clamp (t, 0, 1);
		}

		public static float LerpAngle (float a, float b, float t)
		{
			float delta = Repeat (b - a);
			return Lerp (a, a + (delta > 180 ? delta - 360 : delta), t);
		}

		internal static float Repeat (float angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.Error.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.Error.WriteLine ("Error: " + message);
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class HideInInspector : Attribute { }

	// Saved settings, kept in memory.
	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int> ();

		public static int GetInt (string key, int default_value = 0)
		{
			return ints.ContainsKey (key) ? ints [key] : default_value;
		}

		public static void SetInt (string key, int value)
		{
			ints [key] = value;
		}
	}

	// The player loop, in place of the engine's: frames at a fixed 1/60 s, and a clear scene for a new run.
	public static class Host
	{
		static List<KeyValuePair<IEnumerator, float>> coroutines = new List<KeyValuePair<IEnumerator, float>> ();
		static List<Vector2> touched = new List<Vector2> ();

		// Runs a coroutine up to its next yield; WaitForSeconds counts game time.
		internal static void Run (IEnumerator routine)
		{
			if (routine.MoveNext ()) {
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				coroutines.Add (new KeyValuePair<IEnumerator, float> (routine, Time.time + (wait == null ? 0 : wait.seconds)));
			}
		}

		// One frame: the input held, then Awake and Start once and Update for each active behaviour, then coroutines.
		public static void Frame (List<KeyCode> keys, Vector3 acceleration, List<Vector2> touch_positions)
		{
			Input.held_before = Input.held;
			Input.held = keys;
			Input.acceleration = acceleration;
			Input.touches = new Touch[touch_positions.Count];
			for (int i = 0; i < touch_positions.Count; i++) {
				Input.touches [i].position = touch_positions [i];
				Input.touches [i].phase = touched.Contains (touch_positions [i]) ? TouchPhase.Stationary : TouchPhase.Began;
			}
			touched = touch_positions;
			Time.time += Time.deltaTime;
			List<Component> active = new List<Component> ();
			foreach (GameObject found in GameObject.scene) {
				if (found.activeSelf) {
					active.AddRange (found.components);
				}
			}
			foreach (Component part in active) {
				if (!part.awake) {
					part.Wake ();
				}
			}
			foreach (Component part in active) {
				if (!part.started) {
					part.started = true;
					part.Call ("Start", null);
				}
			}
			foreach (Component part in active) {
				if (GameObject.scene.Contains (part.gameObject)) {
					part.Call ("Update", null);
				}
			}
			List<KeyValuePair<IEnumerator, float>> waiting = coroutines;
			coroutines = new List<KeyValuePair<IEnumerator, float>> ();
			foreach (KeyValuePair<IEnumerator, float> routine in waiting) {
				if (Time.time >= routine.Value) {
					Run (routine.Key);
				} else {
					coroutines.Add (routine);
				}
			}
		}

		// Hands a collision with the other object's collider to the object's behaviours.
		public static void Collide (GameObject target, GameObject other)
		{
			target.SendMessage ("OnCollisionEnter", new Collision { collider = other.GetComponent <Collider> () });
		}

		public static void Clear ()
		{
			GameObject.scene.Clear ();
			coroutines.Clear ();
			touched.Clear ();
			Input.held = new List<KeyCode> ();
			Time.time = 0;
			Time.timeScale = 1;
		}
	}
}
