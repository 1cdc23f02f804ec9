// A plain stand-in for the parts of the Unity engine that the game calls. Unity is the host and is
// not rebuilt: these classes only hold the state that the game sets and reads, and leave playing
// the scene (frames, clips, loading) to a host program such as example/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		protected bool _destroyed;

		protected static List<Object> _toDestroy = new List<Object>();

		// Destroy takes effect at the end of the frame, when the host calls EndFrame.
		public static void Destroy(Object obj) {
			_toDestroy.Add(obj);
		}

		public static void EndFrame() {
			foreach (Object o in _toDestroy) {
				o._destroyed = true;

				if (o is GameObject g)
					g.transform.parent = null;
			}

			_toDestroy.Clear();
		}

		public static implicit operator bool(Object obj) {
			return obj != null && !obj._destroyed;
		}
	}

	public class GameObject : Object {
		protected List<Component> _components = new List<Component>();

		public Transform transform;

		public bool activeSelf { get; protected set; } = true;

		public GameObject() {
			transform = AddComponent<Transform>();
		}

		public void SetActive(bool value) {
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);

			c.gameObject = this;

			_components.Add(c);

			return c;
		}

		public T GetComponent<T>() where T : Component {
			return (T)_components.Find(c => c is T);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get {
				return gameObject.transform;
			}
		}
	}

	public class Transform : Component {
		protected Transform _parent;

		protected List<Transform> _children = new List<Transform>();

		public Transform parent {
			get {
				return _parent;
			}
			set {
				_parent?._children.Remove(this);

				_parent = value;

				_parent?._children.Add(this);
			}
		}

		public int childCount {
			get {
				return _children.Count;
			}
		}

		public Transform GetChild(int index) {
			return _children[index];
		}
	}

	public class MonoBehaviour : Component {
		// The scene's behaviours, in the order they were added; the host clears it to load a scene.
		public static List<MonoBehaviour> Scene = new List<MonoBehaviour>();

		public MonoBehaviour() {
			Scene.Add(this);
		}

		// Calls the named message (Awake, Start, Update...) on every behaviour that has it, as Unity
		// does.
		public static void SendToAll(string message) {
			foreach (MonoBehaviour b in Scene.ToArray())
				b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
		}
	}

	public class ScriptableObject : Object {
	}

	public class TextAsset : Object {
		public string text;

		public TextAsset(string text) {
			this.text = text;
		}
	}

	public class Sprite : Object {
	}

	public class CanvasGroup : Component {
		public float alpha = 1;

		public bool blocksRaycasts = true;

		public bool interactable = true;
	}

	public class Animator : Component {
		public List<string> triggers = new List<string>();

		public void SetTrigger(string name) {
			triggers.Add(name);
		}
	}

	public struct Color {
		public float r, g, b;

		public Color(float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
		}
	}

	public static class Time {
		public static float deltaTime;
	}

	public static class Input {
		// The key that the host holds down this frame, or null.
		public static string heldKey;

		public static bool GetKey(string name) {
			return name == heldKey;
		}
	}

	public static class Random {
		static System.Random _random = new System.Random();

		public static int Range(int min, int max) {
			return _random.Next(min, max);
		}
	}

	// Keeps its values in memory, writes them to the file at path on Save and reads that file at
	// the first use.
	public static class PlayerPrefs {
		public static string path = "PlayerPrefs.txt";

		static Dictionary<string, string> _values;

		static Dictionary<string, string> Values {
			get {
				if (_values == null) {
					_values = new Dictionary<string, string>();

					if (File.Exists(path))
						foreach (string[] pair in File.ReadAllLines(path).Select(line => line.Split('=', 2)))
							_values[pair[0]] = pair[1];
				}

				return _values;
			}
		}

		public static void SetInt(string key, int value) {
			Values[key] = value.ToString();
		}

		public static int GetInt(string key) {
			return HasKey(key) ? int.Parse(Values[key]) : 0;
		}

		public static void SetString(string key, string value) {
			Values[key] = value;
		}

		public static string GetString(string key) {
			return HasKey(key) ? Values[key] : "";
		}

		public static bool HasKey(string key) {
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key) {
			Values.Remove(key);
		}

		public static void DeleteAll() {
			Values.Clear();
		}

		public static void Save() {
			List<string> lines = new List<string>();

			foreach (KeyValuePair<string, string> pair in Values)
				lines.Add(pair.Key + "=" + pair.Value);

			File.WriteAllLines(path, lines);
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// The host's loader, which loads the scene of that build index.
		public static Action<int> loader;

		public static void LoadScene(int sceneBuildIndex) {
			loader(sceneBuildIndex);
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}

	public class Image : Component {
		public Sprite sprite;
	}

	public class LayoutElement : Component {
		public float preferredWidth;

		public float preferredHeight;
	}
}
