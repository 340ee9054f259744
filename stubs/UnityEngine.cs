// Stand-in for the Unity engine, not the engine itself: only the members that the game's scripts
// call, with just enough behaviour (frames, transforms, the orthographic camera, simple physics,
// stored prefs) that the scripts' own code computes every result. Nothing is rendered: device and
// renderer outputs print one line of what they do. Engine is the host's side: scene, frames, input.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> destroyed = new List<GameObject>();
		public static List<string> lines = new List<string>();
		internal static List<IEnumerator> routines = new List<IEnumerator>();
		internal static bool drawn;

		public static void NewScene()
		{
			objects.Clear();
			destroyed.Clear();
			lines.Clear();
			routines.Clear();
		}

		/// <summary>
		/// Takes an object and its children out of the running scene, as a prefab asset is.
		/// </summary>
		public static void Prefab(GameObject prefab)
		{
			foreach (var t in prefab.transform.Tree())
				objects.Remove(t.gameObject);
		}

		public static IEnumerable<T> Live<T>() where T : Component
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>();
		}

		public static void Print(string line)
		{
			lines.Add(line);
			System.Console.WriteLine(line);
		}

		/// <summary>
		/// Awake of every active script not yet woken (also those that Awake creates), then their Start,
		/// then FixedUpdate, the physics step and Update. The frame is then drawn, and each coroutine
		/// goes on to its next yield. Destroy takes effect at the frame's end.
		/// </summary>
		public static void Frame()
		{
			List<MonoBehaviour> waking;
			while ((waking = Live<MonoBehaviour>().Where(b => !b.awake).ToList()).Count > 0)
			{
				foreach (var b in waking)
				{
					b.awake = true;
					b.Send("Awake");
				}
			}
			foreach (var b in Live<MonoBehaviour>().Where(b => !b.started).ToList())
			{
				b.started = true;
				b.Send("Start");
			}
			var running = Live<MonoBehaviour>().ToList();
			Send(running, "FixedUpdate");
			Physics.Step();
			Send(running, "Update");
			drawn = true;
			foreach (var routine in routines.ToList())
			{
				if (!routine.MoveNext())
					routines.Remove(routine);
			}
			drawn = false;
			Input.mouseButton = false;
			Input.key = null;
			foreach (var go in destroyed)
				Prefab(go);
			destroyed.Clear();
		}

		private static void Send(List<MonoBehaviour> scripts, string message)
		{
			foreach (var b in scripts)
			{
				if (b.enabled && b.gameObject.activeInHierarchy)
					b.Send(message);
			}
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < (int)(seconds / Time.deltaTime + 0.5f); i++)
				Frame();
		}

		public static void Tap()
		{
			Input.mouseButton = true;
			Frame();
		}

		public static void Key(KeyCode key)
		{
			Input.key = key;
			Frame();
		}
	}

	public class Object
	{
		public static implicit operator bool(Object o) => o != null && Engine.objects.Contains(o as GameObject ?? ((Component)o).gameObject);

		public static Object Instantiate(Object original)
		{
			return Copy((GameObject)original, null);
		}

		private static GameObject Copy(GameObject source, Transform parent)
		{
			var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
			copy.components = source.components.Select(c => c.CopyTo(copy)).ToList();
			copy.transform = copy.GetComponent<Transform>();
			copy.transform.parentTransform = parent;
			parent?.children.Add(copy.transform);
			foreach (var child in source.transform.children)
				Copy(child.gameObject, copy.transform);
			return copy;
		}

		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
				Engine.destroyed.Add(go);
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			return Engine.Live<T>().FirstOrDefault();
		}
	}

	public enum PrimitiveType { Cube }

	public class GameObject : Object
	{
		public string name;
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		/// <summary>
		/// A unit cube with its own renderer, material and box collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var primitive = new GameObject(type.ToString());
			primitive.AddComponent<Renderer>();
			primitive.AddComponent<Collider>();
			return primitive;
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Renderer renderer => GetComponent<Renderer>();

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Adding a RectTransform replaces the plain Transform, as UI objects have.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			if (component is Transform t)
			{
				components.Remove(transform);
				transform = t;
			}
			components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return transform.Tree().Select(t => t.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		public T GetComponentInParent<T>() where T : Component
		{
			return GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
		}

		internal virtual Component CopyTo(GameObject owner)
		{
			var copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awake, started;

		/// <summary>
		/// Calls the script's own method of that name, private or public, if it has one.
		/// </summary>
		internal void Send(string message, params object[] args)
		{
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
		}

		/// <summary>
		/// Runs the routine to its first yield; each yield waits for the end of a frame.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				Engine.routines.Add(routine);
		}
	}

	/// <summary>
	/// Children follow their parent's position and rotation; a parent's scale counts in lossyScale only.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		/// <summary>
		/// Setting the parent keeps the world position and rotation.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				var worldPosition = position;
				var worldRotation = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Transform FindChild(string name)
		{
			return children.FirstOrDefault(c => c.gameObject.name == name);
		}

		internal IEnumerable<Transform> Tree()
		{
			return new[] { this }.Concat(children.SelectMany(c => c.Tree()));
		}

		internal override Component CopyTo(GameObject owner)
		{
			var copy = (Transform)base.CopyTo(owner);
			copy.children = new List<Transform>();
			return copy;
		}
	}

	public class RectTransform : Transform
	{
		public Vector3 sizeDelta;

		public Vector3 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = value; }
		}
	}

	public class Material
	{
		public Color color = Color.white;
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 min => center - size / 2;
		public Vector3 max => center + size / 2;

		internal bool Contains(Vector3 point)
		{
			var b = this;
			return Enumerable.Range(0, 3).All(i => point[i] >= b.min[i] && point[i] <= b.max[i]);
		}

		internal bool Intersects(Bounds other)
		{
			var b = this;
			return Enumerable.Range(0, 3).All(i => b.min[i] <= other.max[i] && other.min[i] <= b.max[i]);
		}

		internal bool IntersectsRay(Vector3 origin, Vector3 direction, float distance)
		{
			float near = 0, far = distance;
			for (int i = 0; i < 3; i++)
			{
				if (direction[i] == 0)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
						return false;
					continue;
				}
				float a = (min[i] - origin[i]) / direction[i], b = (max[i] - origin[i]) / direction[i];
				near = System.Math.Max(near, System.Math.Min(a, b));
				far = System.Math.Min(far, System.Math.Max(a, b));
			}
			return near <= far;
		}
	}

	/// <summary>
	/// Bounds are centred on the object with its world scale as size: primitives are unit-sized.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			velocity += force * Time.deltaTime;
		}
	}

	public struct RaycastHit
	{
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		private static HashSet<(Rigidbody, Collider)> touching = new HashSet<(Rigidbody, Collider)>();

		/// <summary>
		/// Moves each body by its velocity and sends OnTriggerEnter when its collider starts to
		/// overlap an active trigger.
		/// </summary>
		internal static void Step()
		{
			foreach (var body in Engine.Live<Rigidbody>().ToList())
			{
				if (body.useGravity)
					body.velocity += gravity * Time.deltaTime;
				body.transform.position += body.velocity * Time.deltaTime;
				var own = body.GetComponent<Collider>();
				foreach (var trigger in Engine.Live<Collider>().Where(c => c.isTrigger).ToList())
				{
					if (!own.bounds.Intersects(trigger.bounds))
						touching.Remove((body, trigger));
					else if (touching.Add((body, trigger)))
					{
						foreach (var script in body.gameObject.components.OfType<MonoBehaviour>().ToList())
							script.Send("OnTriggerEnter", trigger);
					}
				}
			}
		}

		/// <summary>
		/// True when an active non-trigger collider lies along the ray within the distance, not
		/// counting one that the ray starts inside.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return Engine.Live<Collider>().Any(c => !c.isTrigger && !c.bounds.Contains(origin)
				&& c.bounds.IntersectsRay(origin, direction.normalized, maxDistance));
		}
	}

	/// <summary>
	/// Orthographic: viewport (0,0) is bottom left, (1,1) top right, z the depth along its forward axis.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
		public float aspect => (float)Screen.width / Screen.height;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + local.x / (2 * orthographicSize * aspect), 0.5f + local.y / (2 * orthographicSize), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var local = new Vector3((position.x - 0.5f) * 2 * orthographicSize * aspect, (position.y - 0.5f) * 2 * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class AudioSource : Behaviour
	{
		public void Play()
		{
			Engine.Print("sound: " + gameObject.name);
		}
	}

	public class ParticleSystem : Component
	{
		public void Play()
		{
			Engine.Print("particles: " + gameObject.name);
		}
	}

	public class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}

	public static class Time
	{
		public static float deltaTime => 1f / 60;
	}

	public struct Touch
	{
		public int fingerId;
	}

	public enum KeyCode { S }

	/// <summary>
	/// Taps are mouse clicks, so there are no touches. The host presses a button or key for one frame.
	/// </summary>
	public static class Input
	{
		internal static bool mouseButton;
		internal static KeyCode? key;

		public static Touch[] touches => new Touch[0];

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseButton;
		}

		public static bool GetKeyDown(KeyCode code)
		{
			return key == code;
		}
	}

	/// <summary>
	/// Kept in a plain file of key=value lines, read on every call; its path comes from the
	/// PLAYERPREFS environment variable, else playerprefs.txt in the working folder.
	/// </summary>
	public static class PlayerPrefs
	{
		public static string path = System.Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt";

		private static Dictionary<string, int> Load()
		{
			var values = new Dictionary<string, int>();
			if (File.Exists(path))
			{
				foreach (var line in File.ReadAllLines(path).Where(l => l.Contains('=')))
					values[line.Split('=')[0]] = int.Parse(line.Split('=')[1]);
			}
			return values;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Load().TryGetValue(key, out var value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			var values = Load();
			values[key] = value;
			File.WriteAllLines(path, values.Select(v => v.Key + "=" + v.Value));
		}
	}

	public static class Screen
	{
		public static int width = 1280, height = 800;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Print("log: " + message);
		}

		public static void LogError(object message)
		{
			Engine.Print("error: " + message);
		}
	}

	public static class Application
	{
		public static void OpenURL(string url)
		{
			Engine.Print("open: " + url);
		}

		public static void CaptureScreenshot(string filename, int superSize)
		{
			Engine.Print("screenshot: " + filename + " at " + superSize + "x size");
		}
	}

	public enum TextureFormat { RGB24 }

	public enum TextAnchor { LowerCenter }

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	/// <summary>
	/// There is no renderer, so no pixels are read: the texture keeps its size only. As in the
	/// engine, the screen can be read only once the frame is drawn.
	/// </summary>
	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			if (!Engine.drawn)
				Engine.Print("error: ReadPixels was called before the frame was drawn");
		}

		public void Apply()
		{
		}
	}
}
