// Stand-in for the Unity engine: the host side (object registry, component lifecycle, frame loop, messages, destroy).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Component> Components = new List<Component>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> _delayedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static float _fixedAccumulator;
		internal static bool InFixedUpdate;

		// Folders Resources.Load searches, in order (a host may put a data folder in front).
		public static readonly List<string> ResourceFolders = new List<string>();
		public static string PersistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");
		/// <summary>
		/// Application.platform returns this field, which is Android unless a host sets another;
		/// Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static Action<string> LogHandler = Console.WriteLine;
		public static bool QuitRequested { get; private set; }
		// The texts GUI.Label/Box drew in the last frame's OnGUI pass (immediate-mode GUI).
		public static readonly List<string> GuiTexts = new List<string>();

		public static void Reset()
		{
			foreach (GameObject go in Objects.ToArray())
				if (!go._engineDestroyed && go._transform._parent == null && !go._prefab) DestroyGameObject(go);
			Objects.Clear();
			Components.Clear();
			_destroyQueue.Clear();
			_delayedDestroys.Clear();
			_fixedAccumulator = 0f;
			Time.ResetClock();
			Random.InitState(12345);
			Input.ResetState();
			Screen.width = 1280;
			Screen.height = 720;
			Terrain.activeTerrain = null;
			Resources.ClearCache();
			ResourceFolders.Clear();
			ResourceFolders.Add(Path.Combine(AppContext.BaseDirectory, "Resources"));
			QuitRequested = false;
			GuiTexts.Clear();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds * 30f - 0.0001f);
			for (int i = 0; i < frames; i++) Step(1f / 30f);
		}

		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			Component[] all = Components.ToArray();
			foreach (Component c in all)
				if (c is MonoBehaviour && c._engineEnableSent && !c._engineStarted && !c._engineDestroyed)
				{
					c._engineStarted = true;
					Send(c, "Start", null, false);
				}
			all = Components.ToArray();
			_fixedAccumulator += Time.deltaTime;
			while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				_fixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				InFixedUpdate = true;
				try { Tick(all, "FixedUpdate"); }
				finally { InFixedUpdate = false; }
			}
			Tick(all, "Update");
			foreach (Component c in all)
				if (c._engineEnableSent && !c._engineDestroyed)
				{
					Animation a = c as Animation;
					if (a != null) a.Advance(Time.deltaTime);
					AudioSource s = c as AudioSource;
					if (s != null) s.Advance(Time.unscaledDeltaTime);
				}
			Tick(all, "LateUpdate");
			GuiTexts.Clear();
			// OnGUI goes out once per frame here; Unity calls it several times per frame, once per
			// GUI event such as layout and repaint.
			Tick(all, "OnGUI");
			EndOfFrame();
		}

		static void Tick(Component[] all, string message)
		{
			foreach (Component c in all)
				if (c._engineStarted && c._engineEnableSent && !c._engineDestroyed) Send(c, message, null, false);
		}

		static void EndOfFrame()
		{
			for (int i = _delayedDestroys.Count - 1; i >= 0; i--)
				if (_delayedDestroys[i].Value <= Time.time)
				{
					_destroyQueue.Add(_delayedDestroys[i].Key);
					_delayedDestroys.RemoveAt(i);
				}
			while (_destroyQueue.Count > 0)
			{
				Object o = _destroyQueue[0];
				_destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		public static void ApplicationPause(bool paused) { SendToAll("OnApplicationPause", paused, true); }
		public static void ApplicationQuit()
		{
			SendToAll("OnApplicationQuit", null, false);
			QuitRequested = true;
		}
		static void SendToAll(string message, object arg, bool hasArg)
		{
			foreach (Component c in Components.ToArray())
				if (c is MonoBehaviour && c._engineAwoken && !c._engineDestroyed && c.gameObject._live) Send(c, message, arg, hasArg);
		}

		// A prefab asset: no lifecycle messages, invisible to scene queries; children parented under it are assets too.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go._prefab = true;
			Refresh(go);
			return go;
		}

		public static Terrain CreateTerrain(float height)
		{
			GameObject go = new GameObject("Terrain");
			go.transform.position = new Vector3(-1000f, 0f, -1000f);
			Terrain t = go.AddComponent<Terrain>();
			t.height = height;
			t.terrainData = new TerrainData();
			t.terrainData.size = new Vector3(2000f, 1000f, 2000f);
			Terrain.activeTerrain = t;
			return t;
		}

		// Finger 0 for the next frame(s); see Input.
		public static void SetTouch(Vector2 screenPosition, TouchPhase phase) { Input.SetTouch(screenPosition, phase); }
		// The key is down during the next frame and released the frame after.
		public static void PressKey(KeyCode key) { Input.PressKey(key); }

		// ---- lifecycle ----

		// Brings the components of go and its subtree in line with their active state.
		internal static void Refresh(GameObject go)
		{
			if (go._engineDestroyed) return;
			bool live = !go._transform.root.gameObject._prefab && go.activeInHierarchy;
			if (live != go._live)
			{
				go._live = live;
				foreach (Component c in go._components.ToArray()) RefreshComponent(c);
			}
			foreach (Transform child in go._transform._children.ToArray()) Refresh(child.gameObject);
		}

		internal static void RefreshComponent(Component c)
		{
			if (c._engineDestroyed) return;
			if (c._engineGameObject._live && !c._engineAwoken && c is MonoBehaviour)
			{
				c._engineAwoken = true;
				Send(c, "Awake", null, false);
			}
			bool want = c._engineGameObject._live && c.IsEnabled && !c._engineDestroyed;
			if (want == c._engineEnableSent) return;
			c._engineEnableSent = want;
			if (c is MonoBehaviour) Send(c, want ? "OnEnable" : "OnDisable", null, false);
			else c.OnEngineEnable(want);
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!_methods.TryGetValue(type, out byName)) _methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (byName.TryGetValue(name, out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length == 0))
						found = m;
			byName[name] = found;
			return found;
		}

		// Calls the named method on the component, if it has one; an exception is logged, as Unity does.
		internal static bool Send(Component c, string name, object arg, bool hasArg)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new[] { hasArg && arg != null ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}

		internal static void Deliver(IEnumerable<GameObject> targets, string name, object arg, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (go._engineDestroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go._components.ToArray())
					if (c is MonoBehaviour && !c._engineDestroyed && Send(c, name, arg, true)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go._transform._children) CollectTree(c.gameObject, into);
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object o, float delay)
		{
			if (delay > 0f) _delayedDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
			else if (!_destroyQueue.Contains(o)) _destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o._engineDestroyed) return;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (go != null) DestroyGameObject(go);
			else if (c is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (c != null) DestroyComponent(c);
			else o._engineDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c._engineEnableSent)
			{
				c._engineEnableSent = false;
				if (c is MonoBehaviour) Send(c, "OnDisable", null, false);
				else c.OnEngineEnable(false);
			}
			if (c._engineAwoken) Send(c, "OnDestroy", null, false);
			c._engineDestroyed = true;
			c._engineGameObject._components.Remove(c);
			Components.Remove(c);
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go._engineDestroyed) return;
			go._live = false;
			foreach (Component c in go._components.ToArray())
				if (c._engineEnableSent)
				{
					c._engineEnableSent = false;
					if (c is MonoBehaviour) Send(c, "OnDisable", null, false);
					else c.OnEngineEnable(false);
				}
			foreach (Transform child in go._transform._children.ToArray()) DestroyGameObject(child.gameObject);
			foreach (Component c in go._components.ToArray())
				if (c._engineAwoken && !c._engineDestroyed) Send(c, "OnDestroy", null, false);
			foreach (Component c in go._components)
			{
				c._engineDestroyed = true;
				Components.Remove(c);
			}
			go._engineDestroyed = true;
			if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
			Objects.Remove(go);
		}

		// ---- instantiate ----

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : original as GameObject;
			if (source == null) return Serializer.CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					Serializer.CopyFields(pair.Key, pair.Value, map);
			if (parent != null) copy._transform.SetParent(parent, false);
			if (placed)
			{
				copy._transform.position = position;
				copy._transform.rotation = rotation;
			}
			Refresh(copy);
			return comp != null ? map[comp] : copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go._live = false;
			map[source] = go;
			go._activeSelf = source._activeSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			Transform st = source._transform, t = go._transform;
			map[st] = t;
			t._localPosition = st._localPosition;
			t._localRotation = st._localRotation;
			t._localScale = st._localScale;
			t._parent = parent;
			if (parent != null) parent._children.Add(t);
			foreach (Component c in source._components)
			{
				if (c is Transform) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in st._children) CopyTree(child.gameObject, t, map);
			return go;
		}
	}
}
