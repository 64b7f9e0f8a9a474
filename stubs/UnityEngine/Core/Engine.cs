// Stand-in for the Unity engine's runtime (Unity engine): the player loop that the host drives one frame at a
// time, the lifecycle messages delivered by reflection (Awake, OnEnable, Start, FixedUpdate, Update,
// LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded), coroutines, Invoke, Destroy at the end of the frame,
// scenes built by the builders the host registers, and prefabs built on their first Resources.Load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	internal sealed class SceneData
	{
		public readonly List<GameObject> m_roots = new List<GameObject>();
	}

	public static class Engine
	{
		private sealed class SceneEntry
		{
			public string m_name;

			public int m_buildIndex;

			public Action m_build;
		}

		private sealed class PendingLoad
		{
			public SceneEntry m_entry;

			public LoadSceneMode m_mode;

			public AsyncOperation m_operation;

			public float m_readyAt;
		}

		private sealed class InvokeEntry
		{
			public MonoBehaviour m_owner;

			public string m_method;

			public float m_due;

			public float m_repeat;
		}

		private sealed class DestroyEntry
		{
			public Object m_target;

			public float m_due;
		}

		private sealed class PrefabScopeToken : IDisposable
		{
			public void Dispose()
			{
				s_prefabDepth--;
			}
		}

		private const BindingFlags c_instanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Real seconds one host frame lasts.</summary>
		private const float c_frameDuration = 1f / 30f;

		/// <summary>Real seconds an asynchronous scene load takes (a plain LoadScene happens on the next frame).</summary>
		private const float c_asyncLoadDuration = 0.2f;

		private static readonly object s_noArg = new object();

		private static readonly List<GameObject> s_gameObjects = new List<GameObject>();

		private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();

		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();

		private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();

		private static readonly List<DestroyEntry> s_destroys = new List<DestroyEntry>();

		private static readonly List<Component> s_deferred = new List<Component>();

		private static readonly List<PendingLoad> s_pendingLoads = new List<PendingLoad>();

		private static readonly List<SceneEntry> s_sceneEntries = new List<SceneEntry>();

		private static readonly Dictionary<string, Action<GameObject>> s_prefabBuilders = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);

		private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

		private static readonly Dictionary<(Type, string), MethodInfo[]> s_methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static readonly List<SceneData> s_scenes = new List<SceneData>();

		private static SceneData s_activeScene;

		internal static SceneData s_ddolScene;

		private static SceneData s_buildingScene;

		private static int s_deferDepth;

		private static int s_prefabDepth;

		private static float s_fixedAccumulator;

		private static bool s_inFrame;

		/// <summary>Where the engine's log goes (the host echoes it); null writes to the console.</summary>
		public static Action<LogType, string> LogSink;

		/// <summary>Set by Application.Quit; the host ends.</summary>
		public static bool QuitRequested;

		/// <summary>Folder Resources.Load reads from (src/Resources copied beside the program).</summary>
		internal static readonly string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static bool InFixedStep;

		// ---- scenes and prefabs the host registers -------------------------------------------------------

		/// <summary>Registers a scene: its build index is the order of registration; its builder creates the objects it holds.</summary>
		public static void RegisterScene(string name, Action build)
		{
			s_sceneEntries.Add(new SceneEntry { m_name = name, m_buildIndex = s_sceneEntries.Count, m_build = build });
		}

		/// <summary>Registers the builder of the prefab that Resources.Load(path) returns; it is built once, outside the world.</summary>
		public static void RegisterPrefab(string path, Action<GameObject> build)
		{
			s_prefabBuilders[path] = build;
			s_prefabs.Remove(path);
		}

		/// <summary>Objects created inside this scope are prefabs: outside every scene, they get no messages.</summary>
		public static IDisposable PrefabScope()
		{
			s_prefabDepth++;
			return new PrefabScopeToken();
		}

		internal static GameObject LoadPrefab(string path)
		{
			if (s_prefabs.TryGetValue(path, out GameObject prefab) && prefab != null)
			{
				return prefab;
			}
			if (!s_prefabBuilders.TryGetValue(path, out Action<GameObject> build))
			{
				return null;
			}
			using (PrefabScope())
			{
				int slash = path.LastIndexOf('/');
				prefab = new GameObject(slash < 0 ? path : path.Substring(slash + 1));
				build(prefab);
			}
			s_prefabs[path] = prefab;
			return prefab;
		}

		internal static IEnumerable<string> PrefabPaths()
		{
			return s_prefabBuilders.Keys;
		}

		internal static AsyncOperation QueueLoad(string name, int buildIndex, LoadSceneMode mode, bool async = false)
		{
			SceneEntry entry = name != null
				? s_sceneEntries.Find(e => e.m_name == name || e.m_name.EndsWith("/" + name))
				: (buildIndex >= 0 && buildIndex < s_sceneEntries.Count ? s_sceneEntries[buildIndex] : null);
			if (entry == null)
			{
				Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			s_pendingLoads.Add(new PendingLoad { m_entry = entry, m_mode = mode, m_operation = op, m_readyAt = async ? Time.realtimeSinceStartup + c_asyncLoadDuration : 0f });
			return op;
		}

		private static void ProcessLoads()
		{
			while (s_pendingLoads.Count > 0)
			{
				PendingLoad load = s_pendingLoads[0];
				if (!load.m_operation.allowSceneActivation || Time.realtimeSinceStartup < load.m_readyAt)
				{
					return;
				}
				s_pendingLoads.RemoveAt(0);
				LoadNow(load);
			}
		}

		private static void LoadNow(PendingLoad load)
		{
			if (load.m_mode == LoadSceneMode.Single)
			{
				List<SceneData> unloading = s_scenes.FindAll(scene => scene != s_ddolScene);
				List<GameObject> roots = new List<GameObject>();
				foreach (SceneData scene in unloading)
				{
					roots.AddRange(scene.m_roots);
				}
				DestroyGameObjects(roots);
				foreach (SceneData scene in unloading)
				{
					s_scenes.Remove(scene);
				}
			}
			SceneData data = new SceneData();
			s_scenes.Add(data);
			if (load.m_mode == LoadSceneMode.Single || s_activeScene == null)
			{
				s_activeScene = data;
			}
			SceneData previous = s_buildingScene;
			s_buildingScene = data;
			BeginDeferredAwake();
			try
			{
				load.m_entry.m_build?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_buildingScene = previous;
				EndDeferredAwake();
			}
			if (load.m_mode == LoadSceneMode.Single)
			{
				foreach (Behaviour b in new List<Behaviour>(s_behaviours))
				{
					if (!b.m_destroyed && b.gameObject.activeInHierarchy)
					{
						Call(b, "OnLevelWasLoaded", load.m_entry.m_buildIndex);
					}
				}
			}
			load.m_operation.Complete();
		}

		// ---- game objects and components --------------------------------------------------------------------

		internal static void RegisterGameObject(GameObject go)
		{
			if (s_prefabDepth > 0)
			{
				go.m_isPrefab = true;
				return;
			}
			SceneData scene = s_buildingScene ?? s_activeScene;
			if (scene == null)
			{
				scene = new SceneData();
				s_scenes.Add(scene);
				s_activeScene = scene;
			}
			go.m_scene = scene;
			scene.m_roots.Add(go);
			s_gameObjects.Add(go);
		}

		internal static void RegisterClone(GameObject go, bool isRoot)
		{
			if (s_prefabDepth > 0)
			{
				go.m_isPrefab = true;
				return;
			}
			SceneData scene = s_buildingScene ?? s_activeScene;
			if (scene == null)
			{
				RegisterGameObject(go);
				return;
			}
			go.m_scene = scene;
			s_gameObjects.Add(go);
			if (isRoot)
			{
				scene.m_roots.Add(go);
			}
		}

		internal static void QueueAwake(Component c)
		{
			if (!c.gameObject.m_isPrefab)
			{
				s_deferred.Add(c);
			}
		}

		internal static void AttachComponent(GameObject go, Component c)
		{
			c.m_gameObject = go;
			go.m_components.Add(c);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a component type");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return go.transform;
			}
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (require.m_Type0 != null && go.GetComponent(require.m_Type0) == null)
				{
					AddComponent(go, require.m_Type0);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			AttachComponent(go, c);
			Serializer.ApplyDefaults(c);
			if (go.m_isPrefab)
			{
				return c;
			}
			if (s_deferDepth > 0)
			{
				s_deferred.Add(c);
			}
			else if (go.activeInHierarchy)
			{
				Awaken(c);
			}
			return c;
		}

		internal static void BeginDeferredAwake()
		{
			s_deferDepth++;
		}

		internal static void EndDeferredAwake()
		{
			if (--s_deferDepth > 0)
			{
				return;
			}
			while (s_deferred.Count > 0)
			{
				List<Component> batch = new List<Component>(s_deferred);
				s_deferred.Clear();
				foreach (Component c in batch)
				{
					if (!c.m_destroyed && !c.m_awoken && c.gameObject.activeInHierarchy)
					{
						Awaken(c);
					}
				}
			}
		}

		private static void Awaken(Component c)
		{
			c.m_awoken = true;
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				s_behaviours.Add(b);
			}
			Call(c, "Awake");
			if (b != null && b.enabled && !b.m_destroyed && b.gameObject.activeInHierarchy)
			{
				Call(b, "OnEnable");
			}
		}

		internal static void OnActiveChanged(GameObject go, bool wasActive)
		{
			if (go.m_isPrefab || go.m_destroyed)
			{
				return;
			}
			bool nowActive = go.activeInHierarchy;
			if (nowActive == wasActive)
			{
				return;
			}
			foreach (Transform t in ActiveSubtree(go.transform))
			{
				foreach (Component c in new List<Component>(t.m_gameObject.m_components))
				{
					if (c.m_destroyed)
					{
						continue;
					}
					if (nowActive)
					{
						if (!c.m_awoken)
						{
							if (s_deferDepth > 0)
							{
								s_deferred.Add(c);
							}
							else
							{
								Awaken(c);
							}
						}
						else if (c is Behaviour b && b.enabled)
						{
							Call(b, "OnEnable");
						}
					}
					else if (c.m_awoken)
					{
						if (c is Behaviour b && b.enabled)
						{
							Call(b, "OnDisable");
						}
						if (c is MonoBehaviour mb)
						{
							StopAllCoroutines(mb);
						}
					}
				}
			}
		}

		internal static void OnBehaviourEnabledChanged(Behaviour b)
		{
			if (!b.m_awoken || b.m_destroyed || b.gameObject == null || !b.gameObject.activeInHierarchy)
			{
				return;
			}
			Call(b, b.enabled ? "OnEnable" : "OnDisable");
		}

		internal static void Reparent(Transform t, Transform newParent)
		{
			GameObject go = t.m_gameObject;
			bool wasActive = go.activeInHierarchy;
			if (t.m_parent != null)
			{
				t.m_parent.m_children.Remove(t);
			}
			else if (go.m_scene != null)
			{
				go.m_scene.m_roots.Remove(go);
			}
			t.m_parent = newParent;
			if (newParent != null)
			{
				newParent.m_children.Add(t);
				SceneData scene = newParent.m_gameObject.m_scene;
				if (scene != null && !go.m_isPrefab)
				{
					foreach (Transform child in Subtree(t))
					{
						child.m_gameObject.m_scene = scene;
					}
				}
			}
			else if (go.m_scene != null && !go.m_isPrefab)
			{
				go.m_scene.m_roots.Add(go);
			}
			OnActiveChanged(go, wasActive);
		}

		internal static int RootIndex(Transform t)
		{
			SceneData scene = t.m_gameObject.m_scene;
			return scene == null ? 0 : scene.m_roots.IndexOf(t.m_gameObject);
		}

		internal static void MarkDontDestroyOnLoad(GameObject root)
		{
			if (root.m_isPrefab || root.transform.parent != null)
			{
				return;
			}
			if (s_ddolScene == null)
			{
				s_ddolScene = new SceneData();
				s_scenes.Add(s_ddolScene);
			}
			if (root.m_scene == s_ddolScene)
			{
				return;
			}
			root.m_scene?.m_roots.Remove(root);
			s_ddolScene.m_roots.Add(root);
			foreach (Transform t in Subtree(root.transform))
			{
				t.m_gameObject.m_scene = s_ddolScene;
			}
		}

		internal static IEnumerable<Transform> Subtree(Transform t)
		{
			yield return t;
			foreach (Transform child in new List<Transform>(t.m_children))
			{
				foreach (Transform d in Subtree(child))
				{
					yield return d;
				}
			}
		}

		private static IEnumerable<Transform> ActiveSubtree(Transform t)
		{
			yield return t;
			foreach (Transform child in new List<Transform>(t.m_children))
			{
				if (child.m_gameObject.m_activeSelf)
				{
					foreach (Transform d in ActiveSubtree(child))
					{
						yield return d;
					}
				}
			}
		}

		/// <summary>Active objects of all loaded scenes, scene by scene, in hierarchy order.</summary>
		public static IEnumerable<GameObject> ActiveGameObjects()
		{
			foreach (SceneData scene in new List<SceneData>(s_scenes))
			{
				foreach (GameObject root in new List<GameObject>(scene.m_roots))
				{
					if (!root.m_activeSelf || root.m_destroyed)
					{
						continue;
					}
					foreach (Transform t in ActiveSubtree(root.transform))
					{
						if (!t.m_gameObject.m_destroyed)
						{
							yield return t.m_gameObject;
						}
					}
				}
			}
		}

		/// <summary>The root objects of every loaded scene, the DontDestroyOnLoad scene last.</summary>
		public static IEnumerable<GameObject> RootGameObjects()
		{
			foreach (SceneData scene in new List<SceneData>(s_scenes))
			{
				if (scene == s_ddolScene)
				{
					continue;
				}
				foreach (GameObject root in new List<GameObject>(scene.m_roots))
				{
					yield return root;
				}
			}
			if (s_ddolScene != null)
			{
				foreach (GameObject root in new List<GameObject>(s_ddolScene.m_roots))
				{
					yield return root;
				}
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type))
			{
				foreach (GameObject go in ActiveGameObjects())
				{
					yield return go;
				}
				yield break;
			}
			foreach (GameObject go in ActiveGameObjects())
			{
				foreach (Component c in go.m_components.ToArray())
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						yield return c;
					}
				}
			}
		}

		/// <summary>Every live object of the type in the loaded scenes, active or not.</summary>
		internal static IEnumerable<Object> AllObjects(Type type)
		{
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (go.m_destroyed)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						yield return c;
					}
				}
			}
		}

		internal static GameObject FindGameObject(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in ActiveGameObjects())
				{
					if (go.transform.parent == null && go.name == rootName)
					{
						Transform found = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
						if (found != null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			foreach (GameObject go in ActiveGameObjects())
			{
				if (go.name == name)
				{
					return go;
				}
			}
			return null;
		}

		// ---- destroying -----------------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_destroys.Add(new DestroyEntry { m_target = obj, m_due = Time.time + Math.Max(0f, delay) });
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				DestroyGameObject(go);
			}
			else if (obj is Transform t)
			{
				DestroyGameObject(t.gameObject);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c, true);
				c.gameObject?.m_components.RemoveAll(x => ReferenceEquals(x, c));
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		private static void DestroyGameObject(GameObject go)
		{
			DestroyGameObjects(new List<GameObject> { go });
		}

		// Destroys the objects together: OnDisable, then OnDestroy on every component, and only then are they
		// marked destroyed, so that OnDestroy still sees the objects going with it (a scene unloading).
		private static void DestroyGameObjects(List<GameObject> roots)
		{
			roots = roots.FindAll(go => !go.m_destroyed);
			foreach (GameObject go in roots)
			{
				if (go.activeInHierarchy && !go.m_isPrefab)
				{
					foreach (Transform t in ActiveSubtree(go.transform))
					{
						foreach (Component c in t.m_gameObject.m_components.ToArray())
						{
							if (c.m_awoken && !c.m_destroyed && c is Behaviour b && b.enabled)
							{
								Call(b, "OnDisable");
							}
						}
					}
				}
			}
			List<Transform> all = new List<Transform>();
			foreach (GameObject go in roots)
			{
				all.AddRange(Subtree(go.transform));
			}
			foreach (Transform t in all)
			{
				foreach (Component c in t.m_gameObject.m_components.ToArray())
				{
					if (c.m_awoken && !c.m_destroyed)
					{
						EndComponent(c);
					}
				}
			}
			foreach (GameObject go in roots)
			{
				if (go.transform.m_parent != null)
				{
					go.transform.m_parent.m_children.Remove(go.transform);
				}
				else
				{
					go.m_scene?.m_roots.Remove(go);
				}
			}
			foreach (Transform t in all)
			{
				foreach (Component c in t.m_gameObject.m_components)
				{
					MarkDestroyed(c);
				}
				s_gameObjects.Remove(t.m_gameObject);
				t.m_gameObject.m_destroyed = true;
			}
		}

		private static void EndComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				StopAllCoroutines(mb);
				CancelInvoke(mb, null);
			}
			Call(c, "OnDestroy");
		}

		private static void MarkDestroyed(Component c)
		{
			if (c is Behaviour behaviour)
			{
				s_behaviours.Remove(behaviour);
			}
			c.m_destroyed = true;
		}

		private static void DestroyComponent(Component c, bool sendDisable)
		{
			if (c.m_destroyed)
			{
				return;
			}
			if (c.m_awoken)
			{
				if (sendDisable && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
				{
					Call(b, "OnDisable");
				}
				EndComponent(c);
			}
			MarkDestroyed(c);
		}

		// ---- messages -------------------------------------------------------------------------------------

		private static MethodInfo[] Methods(Type type, string name)
		{
			if (s_methodCache.TryGetValue((type, name), out MethodInfo[] found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(c_instanceAll))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
					{
						list.Add(m);
					}
				}
				if (list.Count > 0)
				{
					break;
				}
			}
			found = list.ToArray();
			s_methodCache[(type, name)] = found;
			return found;
		}

		internal static bool HasMethod(Type type, string name)
		{
			return Methods(type, name).Length > 0;
		}

		/// <summary>Calls the message on the component if it declares it; exceptions are logged as Unity does.</summary>
		internal static bool Call(Object target, string name, object arg = null)
		{
			return CallWith(target, name, arg ?? s_noArg, out object _);
		}

		private static bool CallWith(Object target, string name, object arg, out object result)
		{
			result = null;
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in Methods(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && arg != s_noArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
				{
					chosen = m;
					args = new[] { arg };
					break;
				}
				if (ps.Length == 0)
				{
					chosen = m;
					args = Array.Empty<object>();
				}
			}
			if (chosen == null)
			{
				return false;
			}
			try
			{
				result = chosen.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			if (name == "Start" && result is IEnumerator routine && target is MonoBehaviour mb)
			{
				StartCoroutine(mb, routine, null);
			}
			return true;
		}

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			if (go == null || go.m_isPrefab || !go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!c.m_destroyed && c is not Transform)
				{
					received |= CallWith(c, methodName, value ?? s_noArg, out object _);
				}
			}
			return received;
		}

		/// <summary>Calls a method by name with an optional argument (Invoke, StartCoroutine(string), the host's `call`).</summary>
		public static object InvokeMethod(Object target, string methodName, object value)
		{
			CallWith(target, methodName, value ?? s_noArg, out object result);
			return result;
		}

		/// <summary>Sends a message to every live behaviour on an active object (e.g. OnApplicationPause).</summary>
		public static void Broadcast(string message, object arg = null)
		{
			foreach (Behaviour b in new List<Behaviour>(s_behaviours))
			{
				if (!b.m_destroyed && b.gameObject.activeInHierarchy)
				{
					Call(b, message, arg);
				}
			}
		}

		// ---- coroutines and invokes ---------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		private static void Step(Coroutine co)
		{
			co.m_wait = null;
			while (co.m_stack.Count > 0 && !co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_done)
				{
					return;
				}
				if (!moved)
				{
					co.m_stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction))
				{
					co.m_stack.Push(nested);
					continue;
				}
				co.m_wait = current;
				co.m_yieldFrame = Time.frameCount;
				if (current is WaitForSeconds w)
				{
					co.m_resumeAt = Time.time + w.m_seconds;
				}
				return;
			}
			Finish(co);
		}

		private static void Finish(Coroutine co)
		{
			co.m_done = true;
			co.m_stack.Clear();
			s_coroutines.Remove(co);
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object wait = co.m_wait;
			if (wait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (wait is Coroutine other)
			{
				return other.m_done;
			}
			if (wait is AsyncOperation op)
			{
				return op.isDone;
			}
			if (wait is CustomYieldInstruction custom)
			{
				return !custom.keepWaiting;
			}
			if (Time.frameCount <= co.m_yieldFrame)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.time >= co.m_resumeAt;
			}
			return true;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (!co.m_done && Ready(co, endOfFrame))
				{
					Step(co);
				}
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, object key)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_owner == owner && (co == key || co.m_routine == key || (key is string s && co.m_methodName == s)))
				{
					Finish(co);
				}
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (ReferenceEquals(co.m_owner, owner))
				{
					Finish(co);
				}
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_invokes.Add(new InvokeEntry { m_owner = owner, m_method = method, m_due = Time.time + time, m_repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(e => ReferenceEquals(e.m_owner, owner) && (method == null || e.m_method == method));
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.m_owner.m_destroyed)
				{
					s_invokes.Remove(e);
					continue;
				}
				if (Time.time < e.m_due || !s_invokes.Contains(e))
				{
					continue;
				}
				if (e.m_repeat > 0f)
				{
					e.m_due += e.m_repeat;
				}
				else
				{
					s_invokes.Remove(e);
				}
				if (e.m_owner.gameObject.activeInHierarchy)
				{
					Call(e.m_owner, e.m_method);
				}
			}
		}

		// ---- the player loop ------------------------------------------------------------------------------

		/// <summary>Runs one frame of c_frameDuration real seconds: scene loads, Start, FixedUpdate and physics, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy.</summary>
		public static void Frame()
		{
			if (s_inFrame)
			{
				return;
			}
			s_inFrame = true;
			try
			{
				ProcessLoads();
				Time.Advance(c_frameDuration);
				RunStarts();
				s_fixedAccumulator += Time.deltaTime;
				int steps = 0;
				while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && steps < 50)
				{
					s_fixedAccumulator -= Time.fixedDeltaTime;
					steps++;
					InFixedStep = true;
					Time.s_fixedTime += Time.fixedDeltaTime;
					try
					{
						Tick("FixedUpdate");
						Physics.Simulate(Time.fixedDeltaTime);
					}
					finally
					{
						InFixedStep = false;
					}
				}
				Tick("Update");
				RunInvokes();
				RunCoroutines(false);
				Tick("LateUpdate");
				RunCoroutines(true);
				RunDestroys();
			}
			finally
			{
				s_inFrame = false;
			}
		}

		/// <summary>Runs frames until the given real seconds have passed.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / c_frameDuration - 1e-4);
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				Frame();
			}
		}

		private static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (Behaviour b in s_behaviours.ToArray())
				{
					if (!b.m_started && !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy)
					{
						b.m_started = true;
						any = true;
						Call(b, "Start");
					}
				}
			}
		}

		private static void Tick(string message)
		{
			foreach (Behaviour b in s_behaviours.ToArray())
			{
				if (b.m_started && !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy && HasMethod(b.GetType(), message))
				{
					Call(b, message);
				}
			}
		}

		private static void RunDestroys()
		{
			foreach (DestroyEntry e in s_destroys.ToArray())
			{
				if (Time.time >= e.m_due)
				{
					s_destroys.Remove(e);
					DestroyNow(e.m_target);
				}
			}
		}

		// ---- logging --------------------------------------------------------------------------------------

		internal static void Log(LogType type, string message)
		{
			Application.RaiseLog(message, type);
			if (LogSink != null)
			{
				LogSink(type, message);
			}
			else
			{
				Console.WriteLine("[" + type + "] " + message);
			}
		}

		/// <summary>Destroys every object and forgets scenes, prefabs, time and input (between in-process tests).</summary>
		public static void Reset()
		{
			foreach (SceneData scene in new List<SceneData>(s_scenes))
			{
				foreach (GameObject root in new List<GameObject>(scene.m_roots))
				{
					DestroyNow(root);
				}
			}
			s_scenes.Clear();
			s_gameObjects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_deferred.Clear();
			s_pendingLoads.Clear();
			s_sceneEntries.Clear();
			s_prefabBuilders.Clear();
			s_prefabs.Clear();
			Resources.ClearCache();
			s_activeScene = null;
			s_ddolScene = null;
			s_buildingScene = null;
			s_deferDepth = 0;
			s_prefabDepth = 0;
			s_fixedAccumulator = 0f;
			QuitRequested = false;
			Time.ResetClock();
			Input.ResetState();
		}
	}
}
