// Stand-in for the Unity engine, which is not on this machine: only the members the game's scripts
// call, plus EngineLoop, with which the example plays the part of Unity's player.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be cloned here, and the clone gets its tag, position,
			// rotation, scale and a shallow copy of each component; Unity's Instantiate takes any
			// Object and also clones children.
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
			copy.transform.position = position;
			copy.transform.localRotation = rotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				copy.Add(c.Copy());
			return copy;
		}

		public static void Destroy(Object obj)
		{
			// The object leaves the scene at once, and a component passed in is ignored; Unity's
			// Destroy waits until the end of the frame and removes a component from its object.
			EngineLoop.objects.Remove(obj as GameObject);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform = new Transform();
		public List<Component> components = new List<Component>();

		// A prefab stays out of the scene; any other object joins it at once.
		public GameObject(string name, bool prefab = false)
		{
			this.name = name;
			if (!prefab)
				EngineLoop.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Add(new T());
		}

		internal Component Add(Component c)
		{
			c.gameObject = this;
			// As Unity's serializer does, public List fields start as empty lists.
			foreach (FieldInfo f in c.GetType().GetFields())
				if (f.GetValue(c) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
			components.Add(c);
			if (EngineLoop.objects.Contains(this))
				EngineLoop.Call(c, "Awake");
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			// Only the flag changes here; Unity also calls OnDisable or OnEnable on the object's
			// scripts.
			activeSelf = value;
		}

		public static GameObject Find(string name)
		{
			return EngineLoop.Active().FirstOrDefault(o => o.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that was never defined gives an empty array here, while Unity throws.
			return EngineLoop.Active().Where(o => o.tag == tag).ToArray();
		}
	}

	public class Transform
	{
		public Vector3 position { get; set; }
		/// <summary>
		/// With no parents, local and world position are one value.
		/// </summary>
		public Vector3 localPosition { get { return position; } set { position = value; } }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Quaternion localRotation { get; set; }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		internal Component Copy()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			EngineLoop.Resume(new EngineLoop.Routine { owner = this, body = routine });
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	// A sprite counts as one unit square, so a renderer's size is its scale.
	public class Renderer : Component
	{
		public Bounds bounds { get { return new Bounds { size = transform.localScale }; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	public class BoxCollider2D : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public bool mute;

		/// <summary>
		/// Only logs the object's name, muted or not; nothing is heard.
		/// </summary>
		public void Play()
		{
			Debug.Log("AudioSource played: " + gameObject.name);
		}
	}

	public class Texture2D : Object
	{
		public int width;
		public int height;
	}

	public class Sprite : Object
	{
		public Texture2D texture;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The rect and pivot are ignored here; Unity cuts the sprite from the texture by the
			// rect and anchors it at the pivot.
			return new Sprite { name = texture.name, texture = texture };
		}
	}

	public static class Resources
	{
		// The art is missing: each path loads a blank placeholder named after it.
		public static T Load<T>(string path) where T : Object, new()
		{
			// Never null here, unlike Unity, which gives null for a path it has no asset for.
			return new T { name = path };
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x; this.y = y; this.width = width; this.height = height;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x; this.y = y;
		}

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}

		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z = 0)
		{
			this.x = x; this.y = y; this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(); } }

		public void Set(float x, float y, float z)
		{
			this.x = x; this.y = y; this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		/// <summary>
		/// Exact float comparison, unlike Unity's ==, which treats very close vectors as equal.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) { return a.Equals(b); }
		public static bool operator !=(Vector3 a, Vector3 b) { return !a.Equals(b); }
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion identity { get { return new Quaternion(); } }

		public static Quaternion Euler(float x, float y, float z)
		{
			return new Quaternion { eulerAngles = new Vector3(x, y, z) };
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public static Color red { get { return new Color { r = 1, a = 1 }; } }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Atan(float f)
		{
			return (float)Math.Atan(f);
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		// The upper bound is excluded, as in Unity.
		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		public static List<KeyCode> keysHeld = new List<KeyCode>();

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			// Printed like any log line; Unity marks it as an error.
			Console.WriteLine(message);
		}
	}

	public static class Application
	{
		public static void LoadLevel(string name)
		{
			EngineLoop.sceneToLoad = name;
		}

		// No browser here: the URL is printed.
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
		}
	}

	// Key=value lines in one text file, named by the environment variable PLAYERPREFS, read and
	// written on every call.
	public static class PlayerPrefs
	{
		static string FilePath()
		{
			return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs");
		}

		static Dictionary<string, string> Read()
		{
			Dictionary<string, string> prefs = new Dictionary<string, string>();
			string path = FilePath();
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					int equals = line.IndexOf('=');
					if (equals > 0)
						prefs[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
				}
			return prefs;
		}

		public static bool HasKey(string key)
		{
			return Read().ContainsKey(key);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Read().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString());
		}

		public static void SetString(string key, string value)
		{
			Dictionary<string, string> prefs = Read();
			prefs[key] = value;
			File.WriteAllLines(FilePath(), prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// A real HTTP GET (HttpClient honours http_proxy), made at once, so a coroutine that yields it
	// goes on in the next frame.
	public class WWW : IDisposable
	{
		public string text = "";
		/// <summary>
		/// Stays empty on success, where Unity's WWW gives null.
		/// </summary>
		public string error = "";
		public Texture2D texture;

		public WWW(string url)
		{
			try
			{
				using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
				{
					HttpResponseMessage response = client.GetAsync(url).Result;
					byte[] data = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					text = Encoding.UTF8.GetString(data);
					// A PNG holds its width and height, big-endian, at bytes 16 and 20.
					if (data.Length >= 24 && data[0] == 0x89)
						texture = new Texture2D { name = url, width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)) };
				}
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
		}

		public void Dispose()
		{
		}
	}

	// Unity's player loop for the example and the tests: each frame the time steps, Start runs
	// before a script's first Update, then come the input, Update, the coroutines and OnGUI; a
	// scene asked for by Application.LoadLevel is built afresh at the end of the frame.
	public static class EngineLoop
	{
		public const float Step = 0.02f;
		public static List<GameObject> objects = new List<GameObject>();
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string sceneToLoad;
		static List<Routine> routines = new List<Routine>();
		static int frameCount;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float until;
			public int frame;
		}

		public static IEnumerable<GameObject> Active()
		{
			return objects.Where(o => o.activeSelf);
		}

		public static void Load(string scene)
		{
			objects.Clear();
			routines.Clear();
			scenes[scene]();
		}

		// Only an active object whose collider is enabled takes a tap.
		public static void Tap(GameObject o)
		{
			BoxCollider2D collider = o.GetComponent<BoxCollider2D>();
			if (o.activeSelf && objects.Contains(o) && collider != null && collider.enabled)
				foreach (Component c in o.components.ToList())
					Call(c, "OnMouseDown");
		}

		public static void Frame(Action input = null)
		{
			frameCount++;
			Time.deltaTime = Step * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			if (input != null)
				input();
			foreach (MonoBehaviour b in Behaviours())
				Call(b, "Update");
			foreach (Routine r in routines.ToList())
			{
				if (!objects.Contains(r.owner.gameObject))
					routines.Remove(r);
				else if (r.frame < frameCount && Time.time >= r.until)
					Resume(r);
			}
			foreach (MonoBehaviour b in Behaviours())
				Call(b, "OnGUI");
			if (sceneToLoad != null)
			{
				string scene = sceneToLoad;
				sceneToLoad = null;
				Load(scene);
			}
		}

		// Runs the body up to its next yield: WaitForSeconds waits that much game time, anything
		// else a frame. As in Unity, an exception ends the coroutine and is logged, and play goes on.
		internal static void Resume(Routine r)
		{
			bool more;
			try
			{
				more = r.body.MoveNext();
			}
			catch (Exception e)
			{
				Debug.Log(e.GetType().Name + ": " + e.Message);
				more = false;
			}
			if (!more)
			{
				routines.Remove(r);
				return;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.until = Time.time + (wait == null ? 0 : wait.seconds);
			r.frame = frameCount;
			if (!routines.Contains(r))
				routines.Add(r);
		}

		static List<MonoBehaviour> Behaviours()
		{
			return Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
		}

		internal static void Call(Component c, string name)
		{
			(Type, string) key = (c.GetType(), name);
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
				methods[key] = method = c is MonoBehaviour ? c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			if (method != null)
				method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
