// Stand-in for the Unity engine, not the engine: only the UnityEngine members this project calls,
// doing what Unity does where the game's scripts rely on it. EngineHost is the stand-in's own door
// for the host program (example/), which plays the engine's part: it runs the frames.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// Copies the object with its children and components at the scene's root and returns the
		/// copy's matching component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			GameObject copy = source.Copy();
			copy.name = source.name + "(Clone)";
			GameObject.roots.Add(copy);
			if (original is GameObject)
			{
				return (T)(Object)copy;
			}
			return (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
		}

		/// <summary>
		/// The object leaves the scene at the end of the frame, not at once.
		/// </summary>
		public static void Destroy(Object obj)
		{
			EngineHost.destroyed.Add((GameObject)obj);
		}

		/// <summary>
		/// The stand-in never loads another scene, so every object already outlives the one it is in.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return EngineHost.Active().SelectMany(go => go.components).OfType<T>().FirstOrDefault();
		}

	}

	public class GameObject : Object
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		private bool active = true;

		public Transform transform { get; private set; }

		/// <summary>
		/// A new object at the scene's root. A Transform type among the components, such as
		/// RectTransform, takes the place of the plain Transform.
		/// </summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			transform = (Transform)AddComponent(transformType);
			foreach (Type type in components.Where(t => t != transformType))
			{
				AddComponent(type);
			}
			roots.Add(this);
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Finds an active object of the scene by its name.
		/// </summary>
		public static GameObject Find(string name)
		{
			return EngineHost.Active().FirstOrDefault(go => go.name == name);
		}

		internal GameObject Copy()
		{
			GameObject copy = (GameObject)MemberwiseClone();
			copy.components = components.Select(c => c.Clone()).ToList();
			foreach (Component component in copy.components)
			{
				component.gameObject = copy;
			}
			copy.transform = (Transform)copy.components[components.IndexOf(transform)];
			copy.transform.parentTransform = null;
			copy.transform.children = new List<Transform>();
			foreach (Transform child in transform.children)
			{
				child.gameObject.Copy().transform.SetParent(copy.transform, false);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual Component Clone()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation;

		public Transform parent
		{
			get { return parentTransform; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// Finds a child by its name.
		/// </summary>
		public Transform Find(string name)
		{
			return children.FirstOrDefault(c => c.name == name);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			GameObject.roots.Remove(gameObject);
			parentTransform = parent;
			if (parent == null)
			{
				GameObject.roots.Add(gameObject);
			}
			else
			{
				parent.children.Add(this);
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		/// <summary>
		/// Calls the named method, private too, once that many seconds of game time have passed.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(Tuple.Create(this, methodName, EngineHost.time + time));
		}

		internal void Call(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
			{
				method.Invoke(this, null);
			}
		}

		internal override Component Clone()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Clone();
			copy.awoken = false;
			copy.started = false;
			return copy;
		}
	}

	/// <summary>
	/// The stand-in's door for the host program, which plays the engine's part.
	/// </summary>
	public static class EngineHost
	{
		internal static double time;
		internal static List<Tuple<MonoBehaviour, string, double>> invokes = new List<Tuple<MonoBehaviour, string, double>>();
		internal static List<GameObject> destroyed = new List<GameObject>();
		private static bool backPressed;

		/// <summary>
		/// Empties the scene for a new start: a new scene, and what PlayerPrefs' file holds.
		/// </summary>
		public static void Reset()
		{
			GameObject.roots.Clear();
			invokes.Clear();
			destroyed.Clear();
			time = 0;
			PlayerPrefs.values = null;
		}

		/// <summary>
		/// One frame: Awake once, Start once and Update on the active behaviours, then the Invoke
		/// calls that are due, then the objects destroyed during the frame leave the scene.
		/// </summary>
		public static void Frame(double deltaTime)
		{
			time += deltaTime;
			Input.escapeUp = backPressed;
			backPressed = false;
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.awoken))
			{
				behaviour.awoken = true;
				behaviour.Call("Awake");
			}
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.awoken && !b.started))
			{
				behaviour.started = true;
				behaviour.Call("Start");
			}
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
			{
				behaviour.Call("Update");
			}
			foreach (var invoke in invokes.Where(i => i.Item3 <= time).ToList())
			{
				invokes.Remove(invoke);
				invoke.Item1.Call(invoke.Item2);
			}
			foreach (GameObject go in destroyed)
			{
				go.transform.SetParent(null, false);
				GameObject.roots.Remove(go);
			}
			destroyed.Clear();
		}

		/// <summary>
		/// The phone's back key: Input.GetKeyUp(KeyCode.Escape) is true in the next frame.
		/// </summary>
		public static void PressBack()
		{
			backPressed = true;
		}

		internal static List<GameObject> Active()
		{
			var list = new List<GameObject>();
			foreach (GameObject root in GameObject.roots.ToList())
			{
				AddActive(root, list);
			}
			return list;
		}

		private static void AddActive(GameObject go, List<GameObject> list)
		{
			if (go.activeSelf)
			{
				list.Add(go);
				foreach (Transform child in go.transform.children)
				{
					AddActive(child.gameObject, list);
				}
			}
		}

		private static List<MonoBehaviour> Behaviours()
		{
			return Active().SelectMany(go => go.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
		}
	}

	public class Sprite : Object
	{
		internal int width;
		internal int height;

		public Sprite()
		{
		}

		internal Sprite(string file)
		{
			name = Path.GetFileNameWithoutExtension(file);
			byte[] header = new byte[24];
			using (FileStream stream = File.OpenRead(file))
			{
				stream.ReadExactly(header, 0, header.Length);
			}
			// A PNG file's IHDR chunk holds the width and height, big-endian, at bytes 16 and 20.
			width = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20));
		}
	}

	public static class Resources
	{
		/// <summary>
		/// One Sprite per PNG file of Resources/&lt;path&gt; beside the program, in name order.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			return Directory.GetFiles(folder, "*.png").OrderBy(f => f, StringComparer.Ordinal).Select(f => (T)(Object)new Sprite(f)).ToArray();
		}
	}

	/// <summary>
	/// Kept in a file beside the program, so a later start finds what an earlier one saved.
	/// </summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values;

		private static string FilePath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); }
		}

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] pair = line.Split('\t');
							values[pair[0]] = pair[1];
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return HasKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string GetString(string key, string defaultValue)
		{
			return HasKey(key) ? Values[key] : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			File.WriteAllLines(FilePath, values.Select(pair => pair.Key + "\t" + pair.Value));
		}

		public static void DeleteAll()
		{
			values = new Dictionary<string, string>();
			File.Delete(FilePath);
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		/// <summary>
		/// An int from min to max, max excluded.
		/// </summary>
		public static int Range(int minInclusive, int maxExclusive)
		{
			return random.Next(minInclusive, maxExclusive);
		}

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message ?? "Null");
		}
	}

	public enum RuntimePlatform
	{
		LinuxPlayer,
		Android
	}

	public enum SystemLanguage
	{
		English,
		Korean,
		Unknown
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; }

		public static event Action quitting;

		/// <summary>
		/// The language of the system's current culture.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				return Enum.TryParse(CultureInfo.CurrentCulture.EnglishName.Split(' ')[0], out language) ? language : SystemLanguage.Unknown;
			}
		}

		public static void Quit()
		{
			if (quitting != null)
			{
				quitting();
			}
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		internal static bool escapeUp;

		public static bool GetKeyUp(KeyCode key)
		{
			return key == KeyCode.Escape && escapeUp;
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
}
