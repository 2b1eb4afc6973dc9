// Stand-in for the Unity engine: the frame loop, level loading, Instantiate and messages, plus the engine's
// static services (Application, Time, Input, Screen, Debug, Resources, PlayerPrefs). Host is the stand-in's
// own interface for the program that plays the engine's part (the player) and for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Object> s_toDestroy = new List<Object>();
		private static List<MonoBehaviour> s_pendingAwake = new List<MonoBehaviour>();
		private static List<KeyValuePair<string, bool>> s_levelQueue = new List<KeyValuePair<string, bool>>();
		private static Dictionary<string, Action> s_levels = new Dictionary<string, Action>();
		internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		private static Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static int s_building;
		private static bool s_inFrame;
		internal static int s_frame;

		public static string ResourcesFolder { get; set; }
		public static Action<string> Output { get; set; }
		public static int ErrorCount { get; internal set; }

		public static string PlayerPrefsFile
		{
			get { return PlayerPrefs.s_file; }
			set { PlayerPrefs.Load(value); }
		}

		static Host()
		{
			Reset();
		}

		public static void Reset()
		{
			// Old objects count as destroyed, so scripts' cached instances are looked up anew.
			foreach(GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach(Component c in go.m_components)
				{
					c.m_destroyed = true;
				}
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_toDestroy.Clear();
			s_pendingAwake.Clear();
			s_levelQueue.Clear();
			s_levels.Clear();
			s_resources.Clear();
			s_building = 0;
			s_inFrame = false;
			s_frame = 0;
			ErrorCount = 0;
			ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
			Output = Console.WriteLine;
			PlayerPrefs.Load(null);
			Time.s_time = Time.s_deltaTime = Time.s_levelLoadTime = 0;
			Input.s_hasTouch = false;
			Input.s_touch = new Touch();
			Screen.width = 960;
			Screen.height = 640;
			GUIText.s_defaultMaterial = null;
		}

		public static void RegisterLevel(string p_name, Action p_builder)
		{
			s_levels[p_name] = p_builder;
		}

		public static void RegisterResource(string p_path, Object p_asset)
		{
			s_resources[p_path] = p_asset;
		}

		public static GameObject CreatePrefab(string p_name)
		{
			GameObject go = new GameObject(p_name);
			go.m_isPrefabRoot = true;
			return go;
		}

		/// <summary>
		/// Awake waits until p_build returns, then runs for the new components that are in the scene.
		/// </summary>
		public static void Build(Action p_build)
		{
			s_building++;
			try
			{
				p_build();
			}
			finally
			{
				s_building--;
			}
			if(s_building == 0)
			{
				List<MonoBehaviour> pending = new List<MonoBehaviour>(s_pendingAwake);
				s_pendingAwake.Clear();
				foreach(MonoBehaviour mb in pending)
				{
					if(!mb.m_destroyed && mb.gameObject.InScene)
					{
						Awake(mb);
					}
				}
			}
		}

		public static void Touch(TouchPhase p_phase, Vector2 p_position)
		{
			Input.s_hasTouch = true;
			Input.s_touch = new Touch(p_position, p_phase);
		}

		public static void Release()
		{
			Input.s_hasTouch = false;
		}

		public static List<GameObject> SceneObjects
		{
			get { return s_objects.FindAll(delegate(GameObject p_go) { return p_go.InScene; }); }
		}

		/// <summary>
		/// Names of the clips an AudioSource is playing now (its clip and one-shots still sounding).
		/// </summary>
		public static List<string> Playing(AudioSource p_source)
		{
			return p_source.PlayingClips();
		}

		public static void Frame(float p_deltaTime)
		{
			s_inFrame = true;
			s_frame++;
			Time.s_deltaTime = p_deltaTime;
			Time.s_time += p_deltaTime;
			foreach(MonoBehaviour mb in s_behaviours.ToArray())
			{
				if(mb.m_awoken && !mb.m_started && IsRunning(mb))
				{
					mb.m_started = true;
					Call(mb, "Start", null);
				}
			}
			foreach(MonoBehaviour mb in s_behaviours.ToArray())
			{
				if(mb.m_started && IsRunning(mb))
				{
					Call(mb, "Update", null);
				}
			}
			foreach(Coroutine c in s_coroutines.ToArray())
			{
				if(!c.m_done && c.m_lastFrame < s_frame && IsReady(c))
				{
					Step(c);
				}
			}
			s_coroutines.RemoveAll(delegate(Coroutine p_c) { return p_c.m_done; });
			ProcessDestroys();
			s_inFrame = false;
			while(s_levelQueue.Count > 0)
			{
				KeyValuePair<string, bool> level = s_levelQueue[0];
				s_levelQueue.RemoveAt(0);
				LoadLevel(level.Key, level.Value);
			}
		}

		private static bool IsRunning(MonoBehaviour p_mb)
		{
			return !p_mb.m_destroyed && p_mb.enabled && p_mb.gameObject.m_active && p_mb.gameObject.InScene;
		}

		internal static void RequestLevel(string p_name, bool p_additive)
		{
			if(s_inFrame)
			{
				s_levelQueue.Add(new KeyValuePair<string, bool>(p_name, p_additive));
			}
			else
			{
				LoadLevel(p_name, p_additive);
			}
		}

		private static void LoadLevel(string p_name, bool p_additive)
		{
			Action builder;
			if(!s_levels.TryGetValue(p_name, out builder))
			{
				Debug.LogError("Level '" + p_name + "' couldn't be loaded");
				return;
			}
			if(!p_additive)
			{
				foreach(GameObject go in s_objects.ToArray())
				{
					if(go.InScene && go.transform.parent == null)
					{
						DestroyNow(go);
					}
				}
				Time.s_levelLoadTime = Time.s_time;
			}
			Build(builder);
		}

		internal static void ComponentAdded(MonoBehaviour p_mb)
		{
			if(s_building > 0)
			{
				s_pendingAwake.Add(p_mb);
			}
			else if(p_mb.gameObject.InScene)
			{
				Awake(p_mb);
			}
		}

		private static void Awake(MonoBehaviour p_mb)
		{
			p_mb.m_awoken = true;
			Call(p_mb, "Awake", null);
		}

		/// <summary>
		/// The method declared nearest to the most derived type, public or not, with p_params parameters (-1: any).
		/// </summary>
		internal static MethodInfo FindMethod(Type p_type, string p_name, int p_params)
		{
			(Type, string, int) key = (p_type, p_name, p_params);
			MethodInfo found;
			if(s_methods.TryGetValue(key, out found))
			{
				return found;
			}
			for(Type t = p_type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(m.Name == p_name && (p_params < 0 || m.GetParameters().Length == p_params))
					{
						found = m;
						break;
					}
				}
			}
			s_methods[key] = found;
			return found;
		}

		private static bool Call(MonoBehaviour p_mb, string p_name, object p_value)
		{
			MethodInfo m = null;
			if(p_value != null)
			{
				m = FindMethod(p_mb.GetType(), p_name, 1);
			}
			if(m == null)
			{
				m = FindMethod(p_mb.GetType(), p_name, -1);
			}
			if(m == null)
			{
				return false;
			}
			int count = m.GetParameters().Length;
			try
			{
				m.Invoke(p_mb, count == 0 ? null : new object[] { p_value });
			}
			catch(TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			return true;
		}

		internal static bool Send(GameObject p_target, string p_name, object p_value)
		{
			bool received = false;
			foreach(Component c in p_target.m_components.ToArray())
			{
				if(c is MonoBehaviour && !c.m_destroyed)
				{
					received |= Call((MonoBehaviour)c, p_name, p_value);
				}
			}
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour p_owner, IEnumerator p_routine)
		{
			Coroutine c = new Coroutine();
			c.m_owner = p_owner;
			c.m_routine = p_routine;
			s_coroutines.Add(c);
			Step(c);
			return c;
		}

		private static bool IsReady(Coroutine p_coroutine)
		{
			if(p_coroutine.m_owner.m_destroyed)
			{
				p_coroutine.m_done = true;
				return false;
			}
			if(p_coroutine.m_waitFor is WaitForSeconds)
			{
				return Time.s_time >= p_coroutine.m_resumeTime;
			}
			if(p_coroutine.m_waitFor is Coroutine)
			{
				return ((Coroutine)p_coroutine.m_waitFor).m_done;
			}
			return true;
		}

		private static void Step(Coroutine p_coroutine)
		{
			p_coroutine.m_lastFrame = s_frame;
			try
			{
				if(!p_coroutine.m_routine.MoveNext())
				{
					p_coroutine.m_done = true;
					return;
				}
			}
			catch(Exception e)
			{
				p_coroutine.m_done = true;
				Debug.LogError(e);
				return;
			}
			p_coroutine.m_waitFor = p_coroutine.m_routine.Current;
			if(p_coroutine.m_waitFor is WaitForSeconds)
			{
				p_coroutine.m_resumeTime = Time.s_time + ((WaitForSeconds)p_coroutine.m_waitFor).m_seconds;
			}
		}

		private static void ProcessDestroys()
		{
			while(s_toDestroy.Count > 0)
			{
				Object[] batch = s_toDestroy.ToArray();
				s_toDestroy.Clear();
				foreach(Object o in batch)
				{
					DestroyNow(o);
				}
			}
		}

		/// <summary>
		/// Destroys a game object with the children it has now, or a single component or asset.
		/// </summary>
		private static void DestroyNow(Object p_object)
		{
			if(p_object.m_destroyed)
			{
				return;
			}
			GameObject go = p_object as GameObject;
			if(go == null)
			{
				p_object.m_destroyed = true;
				Component c = p_object as Component;
				if(c != null)
				{
					c.m_gameObject.m_components.Remove(c);
					s_behaviours.Remove(c as MonoBehaviour);
				}
				return;
			}
			foreach(Transform child in go.transform.m_children.ToArray())
			{
				DestroyNow(child.gameObject);
			}
			if(go.transform.m_parent != null)
			{
				go.transform.m_parent.m_children.Remove(go.transform);
			}
			go.m_destroyed = true;
			foreach(Component c in go.m_components)
			{
				c.m_destroyed = true;
				if(c is MonoBehaviour)
				{
					s_behaviours.Remove((MonoBehaviour)c);
				}
			}
			s_objects.Remove(go);
		}

		/// <summary>
		/// Copies the whole tree of p_original; references into the tree point at the copies. Scripts keep
		/// their public fields, engine components all their state.
		/// </summary>
		internal static Object Instantiate(Object p_original, Vector3? p_position, Quaternion? p_rotation)
		{
			GameObject source = p_original is Component ? ((Component)p_original).gameObject : (GameObject)p_original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.m_localPosition = p_position ?? source.transform.position;
			copy.transform.m_localRotation = p_rotation ?? source.transform.rotation;
			foreach(KeyValuePair<Object, Object> pair in map)
			{
				if(pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			foreach(KeyValuePair<Object, Object> pair in map)
			{
				if(pair.Value is MonoBehaviour)
				{
					ComponentAdded((MonoBehaviour)pair.Value);
				}
			}
			return map[p_original];
		}

		private static GameObject CloneTree(GameObject p_source, Dictionary<Object, Object> p_map)
		{
			GameObject copy = new GameObject(p_source.name);
			copy.m_active = p_source.m_active;
			copy.tag = p_source.tag;
			Transform t = copy.transform;
			t.m_localPosition = p_source.transform.m_localPosition;
			t.m_localRotation = p_source.transform.m_localRotation;
			t.m_localScale = p_source.transform.m_localScale;
			p_map[p_source] = copy;
			p_map[p_source.transform] = t;
			foreach(Component c in p_source.m_components)
			{
				if(!(c is Transform) && !c.m_destroyed)
				{
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(cc);
					p_map[c] = cc;
				}
			}
			foreach(Transform child in p_source.transform.m_children)
			{
				Transform childCopy = CloneTree(child.gameObject, p_map).transform;
				childCopy.m_parent = t;
				t.m_children.Add(childCopy);
			}
			return copy;
		}

		private static void CopyFields(Component p_source, Component p_copy, Dictionary<Object, Object> p_map)
		{
			bool isEngine = p_source.GetType().Assembly == typeof(Object).Assembly;
			for(Type type = p_source.GetType(); type != typeof(Component); type = type.BaseType)
			{
				bool engineType = type.Assembly == typeof(Object).Assembly;
				foreach(FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Script fields are copied only when public and of a value type, string,
					// engine object or array; Unity also copies lists, Serializable classes and
					// private fields marked SerializeField, which here keep the values the new
					// instance was constructed with.
					bool copied = isEngine || (engineType ? type == typeof(Behaviour) : f.IsPublic && IsSerialized(f.FieldType));
					if(copied)
					{
						f.SetValue(p_copy, MapValue(f.GetValue(p_source), p_map));
					}
				}
			}
			p_copy.OnCloned();
		}

		private static bool IsSerialized(Type p_type)
		{
			if(typeof(Delegate).IsAssignableFrom(p_type))
			{
				return false;
			}
			return p_type.IsValueType || p_type == typeof(string) || typeof(Object).IsAssignableFrom(p_type) || p_type.IsArray;
		}

		private static object MapValue(object p_value, Dictionary<Object, Object> p_map)
		{
			Object mapped;
			if(p_value is Object && p_map.TryGetValue((Object)p_value, out mapped))
			{
				return mapped;
			}
			Array array = p_value as Array;
			if(array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				Array copy = (Array)array.Clone();
				for(int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(MapValue(copy.GetValue(i), p_map), i);
				}
				return copy;
			}
			// Arrays of other element types, such as int[], are passed on as the same array
			// object, so original and copy share it, whereas Unity gives the copy its own array.
			return p_value;
		}

		internal static void Print(string p_line)
		{
			Output(p_line);
		}
	}

	public static class Application
	{
		/// <summary>
		/// Destroys every scene object and builds the level (at the end of the frame).
		/// </summary>
		public static void LoadLevel(string p_name)
		{
			Host.RequestLevel(p_name, false);
		}

		public static void LoadLevelAdditive(string p_name)
		{
			Host.RequestLevel(p_name, true);
		}

		public static void OpenURL(string p_url)
		{
			// Only prints the address, where Unity has the system open it.
			Host.Print("open url: " + p_url);
		}
	}

	public static class Time
	{
		internal static float s_time;
		internal static float s_deltaTime;
		internal static float s_levelLoadTime;

		public static float time
		{
			get { return s_time; }
		}

		public static float deltaTime
		{
			get { return s_deltaTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return s_time - s_levelLoadTime; }
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		private Vector2 m_position;
		private TouchPhase m_phase;

		public Touch(Vector2 p_position, TouchPhase p_phase)
		{
			m_position = p_position;
			m_phase = p_phase;
		}

		public Vector2 position
		{
			get { return m_position; }
		}

		public TouchPhase phase
		{
			get { return m_phase; }
		}
	}

	/// <summary>
	/// One finger, fed by the host; the mouse view reports it as the engine does on a touch screen.
	/// </summary>
	public static class Input
	{
		internal static bool s_hasTouch;
		internal static Touch s_touch;

		public static int touchCount
		{
			get { return s_hasTouch ? 1 : 0; }
		}

		public static Touch GetTouch(int p_index)
		{
			if(p_index >= touchCount)
			{
				throw new ArgumentOutOfRangeException("p_index", "Index out of bounds.");
			}
			return s_touch;
		}

		public static Vector3 mousePosition
		{
			get { return s_touch.position; }
		}

		public static bool GetMouseButtonDown(int p_button)
		{
			return p_button == 0 && s_hasTouch && s_touch.phase == TouchPhase.Began;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Stays at the 960 by 640 that Host.Reset sets unless internal code changes it, where
		/// Unity reports the real screen size.
		/// </summary>
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object p_message)
		{
			Host.Print(p_message == null ? "Null" : p_message.ToString());
		}

		public static void LogWarning(object p_message)
		{
			Host.Print("Warning: " + p_message);
		}

		public static void LogError(object p_message)
		{
			Host.ErrorCount++;
			Host.Print("Error: " + p_message);
		}

		/// <summary>
		/// Draws nothing; in Unity the line shows in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 p_start, Vector3 p_end, Color p_color)
		{
		}
	}

	public static class Resources
	{
		/// <summary>
		/// A registered asset, else a file under the resources folder (.bytes becomes a TextAsset), else null.
		/// </summary>
		public static Object Load(string p_path)
		{
			Object asset;
			if(Host.s_resources.TryGetValue(p_path, out asset))
			{
				return asset;
			}
			// Only a .bytes file is looked for, so other asset kinds that Unity would load from a
			// Resources folder give null here unless registered.
			string file = Path.Combine(Host.ResourcesFolder, p_path + ".bytes");
			if(!File.Exists(file))
			{
				return null;
			}
			TextAsset text = new TextAsset(File.ReadAllBytes(file));
			text.name = Path.GetFileName(p_path);
			Host.s_resources[p_path] = text;
			return text;
		}
	}

	/// <summary>
	/// Kept in a plain text file of key=value lines when the host names one, else in memory.
	/// </summary>
	public static class PlayerPrefs
	{
		internal static string s_file;
		private static Dictionary<string, int> s_values = new Dictionary<string, int>();

		internal static void Load(string p_file)
		{
			s_file = p_file;
			s_values.Clear();
			if(p_file == null || !File.Exists(p_file))
			{
				return;
			}
			foreach(string line in File.ReadAllLines(p_file))
			{
				int split = line.LastIndexOf('=');
				int value;
				if(split > 0 && int.TryParse(line.Substring(split + 1), out value))
				{
					s_values[line.Substring(0, split)] = value;
				}
			}
		}

		public static int GetInt(string p_key)
		{
			return GetInt(p_key, 0);
		}

		public static int GetInt(string p_key, int p_default)
		{
			int value;
			return s_values.TryGetValue(p_key, out value) ? value : p_default;
		}

		public static void SetInt(string p_key, int p_value)
		{
			// Kept in memory until Save writes every pair to the file; Unity also writes
			// preferences to disk when the application quits.
			s_values[p_key] = p_value;
		}

		public static bool HasKey(string p_key)
		{
			return s_values.ContainsKey(p_key);
		}

		public static void DeleteKey(string p_key)
		{
			s_values.Remove(p_key);
		}

		public static void Save()
		{
			if(s_file == null)
			{
				return;
			}
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, int> pair in s_values)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(s_file, lines);
		}
	}
}
