// A plain stand-in of the Unity engine, written from the calls that src/ and its host make; it is not
// Unity. It keeps a scene of GameObjects and runs frames for the host (Host). There is no physics
// (nothing moves by velocity; contacts come from the host) and no rendering; a sound played is the line
// `sound NAME` on standard output.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static System.MathF;

namespace UnityEngine {

	public class Object {
		public string name;

		public override string ToString() { return name; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be instantiated here: passing a component throws
			// InvalidCastException, whereas Unity clones the component's object.
			GameObject copy = ((GameObject)original).Copy(null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Host.Scene.AddRange(copy.Tree());
			return copy;
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			if( obj != null ) { Host.Destroys.Add((obj, Time.time + t)); }
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;
		public List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			this.transform = AddComponent<Transform>();
		}

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only the flag changes here, unlike Unity, which also calls OnEnable or OnDisable on the
		/// object's scripts.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		/// <summary>
		/// Inactive children are included here, unlike Unity, whose default leaves them out.
		/// </summary>
		public T[] GetComponentsInChildren<T>() { return Tree().SelectMany(g => g.components.OfType<T>()).ToArray(); }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		/// <summary>This object and everything below it, each parent before its children.</summary>
		public IEnumerable<GameObject> Tree() { return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree())); }

		/// <summary>Calls the method of that name, private ones too, on each MonoBehaviour of this object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			// A message that no method receives is silently dropped here, unlike Unity's default
			// SendMessage, which reports an error.
			foreach( MonoBehaviour b in components.OfType<MonoBehaviour>().ToList() ) { b.Call(methodName, value); }
		}

		public void BroadcastMessage(string methodName, object value = null)
		{
			foreach( GameObject g in Tree().ToList() ) { g.SendMessage(methodName, value); }
		}

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = (GameObject)MemberwiseClone();
			copy.components = components.Select(c => c.CopyTo(copy)).ToList();
			copy.transform = copy.GetComponent<Transform>();
			copy.transform.children = new List<Transform>();
			copy.transform._parent = parent;
			parent?.children.Add(copy.transform);
			foreach( Transform child in transform.children ) { child.gameObject.Copy(copy.transform); }
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public override string ToString() { return gameObject.name; }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentsInChildren<T>().FirstOrDefault(); }

		public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }

		internal Component CopyTo(GameObject go)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = go;
			return c;
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
			set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }

		public Transform parent {
			get { return _parent; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Transform root { get { return _parent == null ? this : _parent.root; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

		public void Translate(Vector3 translation) { position = position + rotation * translation; }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour {
		internal bool started;

		internal void Call(string methodName, object value)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
		}
	}

	public class Collider : Component { public bool enabled = true; }

	public class BoxCollider : Collider { }

	public class SphereCollider : Collider { }

	public class Renderer : Component { public bool enabled = true; }

	public class MeshRenderer : Renderer { public Material material; }

	public class LineRenderer : Renderer {
		public Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Material : Object { }

	public class TextMesh : Component { public string text; }

	public class ParticleSystem : Component {
		public float startSize;
		public bool enableEmission = true;
		public float gravityModifier;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1f;

		public void Play() { PlayOneShot(clip); }

		/// <summary>
		/// Nothing is played: the clip's name is printed instead, and a null clip throws here.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { System.Console.WriteLine("sound " + clip.name); }
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float drag;
		public bool useGravity = true;

		/// <summary>
		/// The velocity is changed directly, with no mass and no physics step. Unity applies this
		/// as a force.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = transform.position - explosionPosition;
			if( away.magnitude <= explosionRadius )
			{
				velocity = velocity + away.normalized * (explosionForce * (1f - away.magnitude / explosionRadius));
			}
		}
	}

	public class Collision {
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}

	/// <summary>A pinhole camera: 60 degrees of vertical view over an 800x600 screen.</summary>
	public class Camera : Behaviour {
		public Ray ScreenPointToRay(Vector3 pos)
		{
			// The 60-degree field of view and the 800x600 screen are fixed here, unlike Unity,
			// which uses the camera's fieldOfView and the real screen size.
			float t = Tan(PI / 6f);
			Vector3 local = new Vector3((pos.x / 400f - 1f) * t * 800f / 600f, (pos.y / 300f - 1f) * t, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit { public Vector3 point; }

	public static class Physics {
		// The nearest enabled BoxCollider: an axis-aligned box at its position, sized by its scale.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float nearest = float.PositiveInfinity;
			foreach( GameObject go in Host.Scene.Where(g => g.activeInHierarchy) )
			{
				BoxCollider box = go.GetComponent<BoxCollider>();
				if( box == null || !box.enabled ) { continue; }
				float near = 0f, far = maxDistance;
				for( int i = 0; i < 3; i++ )
				{
					float o = ray.origin[i] - go.transform.position[i], h = go.transform.localScale[i] / 2f;
					float t1 = (-h - o) / ray.direction[i], t2 = (h - o) / ray.direction[i];
					near = System.Math.Max(near, System.Math.Min(t1, t2));
					far = System.Math.Min(far, System.Math.Max(t1, t2));
				}
				if( near <= far && near < nearest ) { nearest = near; }
			}
			hitInfo = new RaycastHit { point = ray.origin + ray.direction * nearest };
			return nearest < float.PositiveInfinity;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		internal float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }

		public float magnitude { get { return Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { return magnitude > 0f ? this / magnitude : zero; } }

		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public override string ToString() { return System.FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})"); }
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Turns z degrees about z, then x about x, then y about y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return About(0f, 1f, 0f, y) * About(1f, 0f, 0f, x) * About(0f, 0f, 1f, z);
		}

		static Quaternion About(float ax, float ay, float az, float degrees)
		{
			float h = degrees * PI / 360f, s = Sin(h);
			return new Quaternion(ax * s, ay * s, az * s, Cos(h));
		}

		public Vector3 eulerAngles {
			get {
				float sx = System.Math.Clamp(2f * (w * x - y * z), -1f, 1f);
				return new Vector3(Degrees(Asin(sx)), Degrees(Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y))), Degrees(Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z))));
			}
		}

		static float Degrees(float radians) { return (radians * 180f / PI % 360f + 360f) % 360f; }

		public static Quaternion LookRotation(Vector3 forward)
		{
			if( forward.magnitude == 0f ) { return identity; }
			Vector3 f = forward.normalized;
			return Euler(-Asin(System.Math.Clamp(f.y, -1f, 1f)) * 180f / PI, Atan2(f.x, f.z) * 180f / PI, 0f);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x, a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v + 2w(u x v) + 2u x (u x v), with u the vector part.
			Vector3 t = new Vector3(2f * (q.y * v.z - q.z * v.y), 2f * (q.z * v.x - q.x * v.z), 2f * (q.x * v.y - q.y * v.x));
			return v + t * q.w + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
		}
	}

	public struct Color { }

	public static class Mathf {
		public static float Min(float a, float b) { return System.Math.Min(a, b); }
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static Vector3 mousePosition { get { return Host.MousePosition; } }

		public static bool GetMouseButton(int button) { return Host.Held.Contains("Mouse" + button); }

		public static bool GetKeyUp(KeyCode key) { return Host.WasHeld.Contains(key.ToString()) && !Host.Held.Contains(key.ToString()); }

		public static bool GetButton(string buttonName) { return Host.Held.Contains(buttonName); }

		public static bool GetButtonDown(string buttonName) { return Host.Held.Contains(buttonName) && !Host.WasHeld.Contains(buttonName); }

		public static float GetAxis(string axisName) { return Host.Axes.TryGetValue(axisName, out float v) ? v : 0f; }
	}

	/// <summary>Frames of a fixed 0.02 seconds.</summary>
	public static class Time {
		public static float time;
		/// <summary>
		/// deltaTime is fixed here, and FixedUpdate runs once per Update. In Unity, deltaTime
		/// varies and FixedUpdate keeps its own timestep.
		/// </summary>
		public static readonly float deltaTime = 0.02f;
	}

	public static class Random {
		static System.Random _random = new System.Random();

		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }

		public static int Range(int min, int max) { return _random.Next(min, max); }

		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}

	public static class Debug {
		public static void Log(object message) { System.Console.WriteLine(message); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public static class Application {
		public static int loadedLevel;

		public static void LoadLevel(int index)
		{
			// The new level is built at once within the call, unlike Unity's LoadLevel, which
			// completes in the next frame.
			Host.Scene.Clear();
			loadedLevel = index;
			Host.BuildLevel(index);
		}

		public static void Quit() { Host.Quitting = true; }
	}

	// What the host drives: the scene, the input held, the frames and the level builder.
	public static class Host {
		public static List<GameObject> Scene = new List<GameObject>();
		public static HashSet<string> Held = new HashSet<string>(), WasHeld = new HashSet<string>();
		public static Dictionary<string, float> Axes = new Dictionary<string, float>();
		public static Vector3 MousePosition;
		public static System.Action<int> BuildLevel;
		public static bool Quitting;
		internal static List<(Object obj, float due)> Destroys = new List<(Object obj, float due)>();

		// Time 0, nothing held, level 0.
		public static void Start(System.Action<int> buildLevel)
		{
			Time.time = 0f;
			Held.Clear();
			WasHeld.Clear();
			Axes.Clear();
			Quitting = false;
			BuildLevel = buildLevel;
			Application.LoadLevel(0);
		}

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			List<MonoBehaviour> live = Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach( string message in new[] { "Start", "FixedUpdate", "Update" } )
			{
				foreach( MonoBehaviour b in live.Where(b => b.enabled && (message != "Start" || !b.started)) )
				{
					b.started = true;
					b.Call(message, null);
				}
			}
			foreach( (Object obj, float due) d in Destroys.Where(d => d.due <= Time.time).ToList() )
			{
				Destroys.Remove(d);
				if( d.obj is Component c ) { c.gameObject.components.Remove(c); continue; }
				GameObject go = (GameObject)d.obj;
				go.transform._parent?.children.Remove(go.transform);
				foreach( GameObject g in go.Tree() ) { Scene.Remove(g); }
			}
			WasHeld = new HashSet<string>(Held);
		}
	}
}
