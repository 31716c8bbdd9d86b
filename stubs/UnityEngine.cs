// Plain stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), which can't be had
// here: objects, components, the frame loop, coroutines, 2D circle physics, scenes, input and sound
// as far as the game's scripts and the host use them. Nothing is drawn; 2D only (rotation about z).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class SerializeField : Attribute { }

	/// <summary>
	/// Only five keys exist in this stub; Unity's KeyCode has many more, so any other key name is
	/// undefined here.
	/// </summary>
	public enum KeyCode { Space, W, A, S, D }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.x * f, a.y * f);
		public static Vector2 operator /(Vector2 a, float f) => new Vector2(a.x / f, a.y / f);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
	}

	public struct Vector2Int
	{
		public int x, y;
		public Vector2Int(int x, int y) { this.x = x; this.y = y; }
		public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
	}

	/// <summary>A rotation about z only, in degrees.</summary>
	public struct Quaternion
	{
		public float z;
		public static Quaternion identity => new Quaternion();
		public static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion { z = angle * axis.z };
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			float delta = ((b.z - a.z) % 360 + 540) % 360 - 180;
			return new Quaternion { z = a.z + delta * Math.Clamp(t, 0f, 1f) };
		}
	}

	public static class Mathf
	{
		public const float Rad2Deg = 57.29578f;
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	}

	// Seeded, so that the same commands play the same session again.
	public static class Random
	{
		/// <summary>
		/// Unity picks a new seed each run unless Random.InitState is called. Unity's float Range
		/// also includes max, which NextDouble never reaches.
		/// </summary>
		static readonly System.Random random = new System.Random(1);
		public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 0.02 s every frame; Unity's deltaTime is the measured length of the last frame.
		/// </summary>
		public const float deltaTime = 0.02f;
		public static float time => Engine.frame * deltaTime;
	}

	/// <summary>Keys held this frame and keys pressed this frame; the host sets them.</summary>
	public static class Input
	{
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine("log: " + message);
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Prefabs by name, as Unity's Resources folder holds them; the host fills it.</summary>
	public static class Resources
	{
		public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		/// <summary>
		/// A name with no prefab throws KeyNotFoundException in this stub; Unity's Resources.Load
		/// returns null.
		/// </summary>
		public static GameObject Load(string name) => prefabs[name];
	}

	public class Object
	{
		public string name;
		internal int id = ++count;
		static int count;
		internal virtual bool dead => false;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) => a is null || a.dead ? b is null || b.dead : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();

		/// <summary>
		/// With no delay, the object is marked destroyed at once and compares equal to null right
		/// away, where Unity waits for the end of the frame. Destroying a component here destroys
		/// its whole GameObject, where Unity removes only that component.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (t > 0f) { Engine.Run(null, DestroyLater(obj, t)); }
			else { Engine.Kill(obj as GameObject ?? ((Component)obj).gameObject); }
		}

		static IEnumerator DestroyLater(Object obj, float t)
		{
			yield return new WaitForSeconds(t);
			Destroy(obj);
		}

		/// <summary>Clones the object with its components and children; references inside it point at the clone.</summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = Copy(original, null, map);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component c in map.Values.OfType<Component>())
				for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object clone)) { f.SetValue(c, clone); }
			Engine.Live(copy);
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(original.name, false) { tag = original.tag, active = original.active };
			Transform from = original.transform, to = g.transform;
			map[original] = g;
			map[from] = to;
			to.SetParent(parent);
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (Component c in original.comps.Where(c => c != from))
			{
				var k = (Component)c.MemberwiseClone();
				k.id = ++count;
				k.gameObject = g;
				g.comps.Add(k);
				map[c] = k;
			}
			foreach (Transform child in from.children) { Copy(child.gameObject, to, map); }
			return g;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool active = true, destroyed, live;
		internal readonly List<Component> comps = new List<Component>();
		public readonly Transform transform;

		public GameObject(string name) : this(name, true) { }

		/// <summary>An object outside the scene (a prefab) when inScene is false.</summary>
		public GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			if (inScene) { Engine.Live(this); }
		}

		internal override bool dead => destroyed;
		public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only flips the flag: there is no OnEnable or OnDisable, and scripts added while inactive
		/// never get Awake, which Unity runs on first activation. Their Start still comes once they
		/// are active.
		/// </summary>
		public void SetActive(bool value) => active = value;
		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			comps.Add(c);
			if (live) { Engine.Wake(c); }
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal override bool dead => gameObject.destroyed;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale = Vector3.one;
		public Transform parent { get; private set; }
		internal readonly List<Transform> children = new List<Transform>();

		public void SetParent(Transform p)
		{
			parent?.children.Remove(this);
			parent = p;
			p?.children.Add(this);
		}

		float angle => rotation.z * (float)Math.PI / 180f;
		public Quaternion rotation
		{
			get => new Quaternion { z = localRotation.z + (parent is null ? 0 : parent.rotation.z) };
			set => localRotation = new Quaternion { z = value.z - (parent is null ? 0 : parent.rotation.z) };
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = parent is null ? Vector3.one : parent.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}

		public Vector3 position
		{
			get
			{
				if (parent is null) { return localPosition; }
				Vector3 s = parent.lossyScale;
				return parent.position + Turn(new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z), parent.angle);
			}
			set
			{
				if (parent is null) { localPosition = value; return; }
				Vector3 s = parent.lossyScale, v = Turn(value - parent.position, -parent.angle);
				localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}

		/// <summary>The object's own up axis, which sprites face along.</summary>
		public Vector3 up => Turn(new Vector3(0, 1, 0), angle);

		/// <summary>
		/// Only z turns; x and y are ignored, unlike Unity's Rotate.
		/// </summary>
		public void Rotate(float x, float y, float z) => localRotation.z += z;

		static Vector3 Turn(Vector3 v, float a) =>
			new Vector3(v.x * (float)Math.Cos(a) - v.y * (float)Math.Sin(a), v.x * (float)Math.Sin(a) + v.y * (float)Math.Cos(a), v.z);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>Runs the method at once up to its first yield, then on from frame to frame.</summary>
		public void StartCoroutine(string methodName) => Engine.Call(this, methodName);
		public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(Repeat(methodName, time, repeatRate));

		IEnumerator Repeat(string methodName, float time, float repeatRate)
		{
			yield return new WaitForSeconds(time);
			while (true)
			{
				Engine.Call(this, methodName);
				yield return new WaitForSeconds(repeatRate);
			}
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1f;
		public float drag;
		public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
		// Unity's default force mode: the force acts for one physics step.
		public void AddForce(Vector2 force) => velocity += force * (Time.deltaTime / mass);
		public void Sleep() => velocity = Vector2.zero;
		/// <summary>
		/// Does nothing, since bodies never sleep in this stub; Unity's wakes a sleeping body.
		/// </summary>
		public void WakeUp() { }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float worldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
	}

	public class Collision2D
	{
		public Collider2D collider;
		public GameObject gameObject => collider.gameObject;
	}

	public class Material
	{
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Behaviour
	{
		Material own;
		public Material material => own ??= new Material();
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
	}

	public class Canvas : Behaviour { }

	public class AnimationClip : Object
	{
		public float length;
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	/// <summary>The speaker's stand-in: prints each clip as it starts.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		bool playing;
		float startTime;
		public bool isPlaying => playing && (loop || Time.time < startTime + clip.length);

		public void Play()
		{
			playing = true;
			startTime = Time.time;
			Console.WriteLine("sound: " + clip.name);
		}

		public void PlayOneShot(AudioClip shot) => Console.WriteLine("sound: " + shot.name);
		public void Stop() => playing = false;
	}

	/// <summary>
	/// The player loop that Unity runs: Start, physics, Update, coroutines, then a pending scene load,
	/// with Time.deltaTime a fixed step. Not a Unity type; the host drives it.
	/// </summary>
	public static class Engine
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public float at;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static int frame;
		internal static string scene, nextScene;
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		public static void Frame()
		{
			StartAll();
			Physics();
			foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>())
				if (!m.dead && m.enabled && m.started && m.gameObject.activeInHierarchy) { Call(m, "Update"); }
			foreach (Routine r in routines.Where(r => r.at <= Time.time + 1e-4f).ToList())
			{
				routines.Remove(r);
				// A routine keeps running while its object is inactive; Unity stops a coroutine
				// when its GameObject is deactivated.
				if (r.owner is null || !r.owner.dead) { Step(r); }
			}
			frame++;
			if (nextScene != null) { Load(); }
		}

		static void Load()
		{
			foreach (GameObject g in objects.ToList()) { Kill(g); }
			pending.Clear();
			routines.Clear();
			contacts.Clear();
			scene = nextScene;
			nextScene = null;
			scenes[scene]();
			StartAll();
		}

		// Start runs once, before the script's first Update.
		static void StartAll()
		{
			List<MonoBehaviour> ready;
			while ((ready = pending.Where(m => !m.dead && m.enabled && m.gameObject.activeInHierarchy).ToList()).Count > 0)
				foreach (MonoBehaviour m in ready)
				{
					pending.Remove(m);
					m.started = true;
					Call(m, "Start");
				}
		}

		internal static void Live(GameObject g)
		{
			var all = new List<GameObject>();
			void Add(GameObject o) { o.live = true; all.Add(o); o.transform.children.ForEach(c => Add(c.gameObject)); }
			Add(g);
			objects.AddRange(all);
			foreach (Component c in all.SelectMany(o => o.comps).ToList()) { Wake(c); }
		}

		internal static void Wake(Component c)
		{
			if (c is MonoBehaviour m)
			{
				pending.Add(m);
				if (c.gameObject.activeInHierarchy) { Call(m, "Awake"); }
			}
		}

		internal static void Kill(GameObject g)
		{
			foreach (Transform child in g.transform.children.ToList()) { Kill(child.gameObject); }
			g.destroyed = true;
			objects.Remove(g);
		}

		internal static void Run(MonoBehaviour owner, IEnumerator steps) => Step(new Routine { owner = owner, steps = steps });

		static void Step(Routine r)
		{
			try
			{
				if (!r.steps.MoveNext()) { return; }
			}
			catch (Exception e) { Error(e, r.owner, "coroutine"); return; }
			r.at = Time.time + (r.steps.Current is WaitForSeconds w ? w.seconds : Time.deltaTime);
			routines.Add(r);
		}

		/// <summary>Calls a script's method by name, as Unity sends its messages; an IEnumerator result runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour m, string name, params object[] args)
		{
			MethodInfo method = Method(m, name);
			if (method is null) { return; }
			try
			{
				if (method.Invoke(m, method.GetParameters().Length == 0 ? null : args) is IEnumerator steps) { Run(m, steps); }
			}
			catch (Exception e) { Error(e, m, name); }
		}

		/// <summary>The script's own method of that name, public or not; null where it has none.</summary>
		internal static MethodInfo Method(MonoBehaviour m, string name)
		{
			if (!methods.TryGetValue((m.GetType(), name), out MethodInfo method))
				methods[(m.GetType(), name)] = method = m.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method;
		}

		// As Unity's console: the error is printed and the game goes on.
		static void Error(Exception e, MonoBehaviour m, string where)
		{
			while (e is TargetInvocationException && e.InnerException != null) { e = e.InnerException; }
			Console.WriteLine($"error: {e.GetType().Name} in {m?.GetType().Name}.{where}: {e.Message}");
		}

		static void Send(Collider2D to, string message, object arg)
		{
			foreach (MonoBehaviour m in to.GetComponents<MonoBehaviour>()) { Call(m, message, arg); }
		}

		/// <summary>One physics step: bodies move, then each touching pair of circles is resolved and told.</summary>
		static void Physics()
		{
			const float dt = Time.deltaTime;
			foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
			{
				body.velocity *= 1f / (1f + dt * body.drag);
				body.position += body.velocity * dt;
			}
			CircleCollider2D[] colliders = Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.enabled).ToArray();
			var touching = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					CircleCollider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (a.dead || b.dead || a.gameObject == b.gameObject || (ra is null && rb is null)) { continue; }
					Vector2 d = (Vector2)b.transform.position - (Vector2)a.transform.position;
					float distance = d.magnitude, reach = a.worldRadius + b.worldRadius;
					// A small margin keeps bodies that rest against each other touching.
					if (distance >= reach + 0.05f) { continue; }
					touching.Add((a, b));
					bool enter = !contacts.Contains((a, b));
					if (a.isTrigger || b.isTrigger)
					{
						Send(a, enter ? "OnTriggerEnter2D" : "OnTriggerStay2D", b);
						Send(b, enter ? "OnTriggerEnter2D" : "OnTriggerStay2D", a);
						continue;
					}
					float ia = ra is null ? 0f : 1f / ra.mass, ib = rb is null ? 0f : 1f / rb.mass;
					Vector2 n = distance > 1e-5f ? d / distance : new Vector2(0, 1);
					Vector2 push = n * (Math.Max(0f, reach - distance) / (ia + ib));
					float closing = Vector2.Dot((rb?.velocity ?? Vector2.zero) - (ra?.velocity ?? Vector2.zero), n);
					Vector2 impulse = n * (Math.Min(0f, closing) / (ia + ib));
					if (ra != null) { ra.position -= push * ia; ra.velocity += impulse * ia; }
					if (rb != null) { rb.position += push * ib; rb.velocity -= impulse * ib; }
					Send(a, enter ? "OnCollisionEnter2D" : "OnCollisionStay2D", new Collision2D { collider = b });
					Send(b, enter ? "OnCollisionEnter2D" : "OnCollisionStay2D", new Collision2D { collider = a });
				}
			// Pairs that stop touching simply drop out; no OnCollisionExit2D or OnTriggerExit2D is
			// sent, unlike Unity.
			contacts = touching;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	/// <summary>Scenes load at the end of the frame, each built by the builder that the host registered under its name.</summary>
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
		public static Scene GetActiveScene() => new Scene { name = Engine.scene };
	}
}
