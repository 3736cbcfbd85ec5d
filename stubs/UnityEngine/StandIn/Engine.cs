// Stand-in for the Unity player itself (scene loading, player loop, message dispatch, object bookkeeping), written
// for this project. The public members are what the host and the tests call; the internal ones serve the other
// stand-in types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		internal static int creatingAssets;      // >0: new GameObjects are prefab assets
		internal static int suspended;           // >0: Awake/OnEnable deferred (scene build, cloning)
		internal static bool inFrame;
		internal static bool inFixedUpdate;

		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		static string pendingSceneLoad;
		static readonly List<Action> posted = new List<Action>();
		internal static string currentScene = "";

		static string persistentDataPath;

		// ---------------------------------------------------------------- public API (host and tests)

		public static string PersistentDataPath
		{
			get
			{
				// Defaults to a shared folder under the system temp path, unlike Unity, which uses
				// a per-application data folder.
				if (persistentDataPath == null)
					persistentDataPath = Path.Combine(Path.GetTempPath(), "standin-persistent");
				Directory.CreateDirectory(persistentDataPath);
				return persistentDataPath;
			}
			set { persistentDataPath = value; }
		}

		public static void Seed(int seed) => Random.Seed(seed);

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		public static void Reset()
		{
			// as on quitting: every object gets OnDisable/OnDestroy, then whatever those made goes too
			suspended = 0;
			foreach (var go in sceneObjects.ToArray())
				if (!go.isDestroyed && go.tr.parentTr == null) DestroyNow(go);
			foreach (var go in sceneObjects.ToArray()) MarkDestroyedSilently(go);
			sceneObjects.Clear();
			behaviours.Clear();
			startQueue.Clear();
			pendingDestroy.Clear();
			routines.Clear();
			invokes.Clear();
			asyncLoads.Clear();
			posted.Clear();
			pendingSceneLoad = null;
			currentScene = "";
			creatingAssets = 0;
			suspended = 0;
			inFrame = false;
			inFixedUpdate = false;
			bufferDepth = 0;
			Resources.ClearCache();
			PlayerPrefs.DeleteAll();
			InputDriver.Clear();
			AndroidPlugin.Clear();
			AppRecord.Clear();
			Time.ResetClock();
			AudioListener.volume = 1f;
		}

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build))
				throw new ArgumentException("Scene not registered: " + name);
			foreach (var go in sceneObjects.ToArray())
				if (!go.isDestroyed && go.tr.parentTr == null && !go.dontDestroyOnLoad) DestroyNow(go);
			currentScene = name;
			Time.LevelLoaded();
			suspended++;
			try { build(); }
			finally { suspended--; }
			RefreshAll();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static void RunSeconds(float unscaledSeconds) => RunFrames((int)Math.Round(unscaledSeconds * 60.0));

		public static void SendMessageTo(GameObject go, string method, object arg = null)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.isDestroyed) continue;
				var m = arg != null ? MessageTable.FindMethod(mb.GetType(), method, 1)
					: MessageTable.FindMethod(mb.GetType(), method, 0) ?? MessageTable.FindMethod(mb.GetType(), method, 1);
				if (m == null) continue;
				Call(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
		}

		public static void FillPlaceholders(GameObject root) => Placeholders.Fill(root);

		// Every live GameObject of the scene (inactive ones too; not prefab assets), in creation order.
		public static IEnumerable<GameObject> SceneObjects() => sceneObjects.FindAll(g => !g.isDestroyed);

		// ---------------------------------------------------------------- player loop

		// snapshot buffers, one per nesting level (a message may run another loop, e.g. by loading a scene)
		static readonly List<MonoBehaviour[]> buffers = new List<MonoBehaviour[]>();
		static int bufferDepth;

		static void Frame()
		{
			inFrame = true;
			try
			{
				Time.BeginFrame();
				InputDriver.BeginFrame();
				RunPosted();
				RunStarts();
				if (Time.timeScale > 0f)
				{
					Time.fixedAccumulator += Time.deltaTime;
					int guard = 0;
					while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6 && guard++ < 1000)
					{
						Time.fixedAccumulator -= Time.fixedDeltaTime;
						Time.fixedTime += Time.fixedDeltaTime;
						inFixedUpdate = true;
						try
						{
							CallAll(MessageKind.FixedUpdate);
							Physics.Simulate(Time.fixedDeltaTime);
						}
						finally { inFixedUpdate = false; }
					}
				}
				RunStarts();
				CallAll(MessageKind.Update);
				Animator.UpdateAll(Time.deltaTime);
				RunRoutines(false);
				RunInvokes();
				CallAll(MessageKind.LateUpdate);
				RunRoutines(true);
				ProcessDestroys();
				ProcessLoads();
			}
			finally { inFrame = false; }
		}

		// Work handed in from outside the loop (plugin answers), run at the start of the next frame.
		internal static void Post(Action a) => posted.Add(a);

		static void RunPosted()
		{
			if (posted.Count == 0) return;
			var list = posted.ToArray();
			posted.Clear();
			foreach (var a in list) a();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 100 && startQueue.Count > 0; pass++)
			{
				var list = startQueue.ToArray();
				startQueue.Clear();
				foreach (var mb in list)
				{
					if (mb.started || mb.isDestroyed || !mb.enabledState) continue;
					mb.started = true;
					if (mb.messages.Start != null) Call(mb, mb.messages.Start, null);
				}
			}
		}

		static void CallAll(MessageKind kind)
		{
			int n = behaviours.Count;
			if (bufferDepth == buffers.Count) buffers.Add(new MonoBehaviour[Math.Max(64, n * 2)]);
			var arr = buffers[bufferDepth];
			if (arr.Length < n) buffers[bufferDepth] = arr = new MonoBehaviour[n * 2];
			behaviours.CopyTo(arr);
			bufferDepth++;
			try
			{
				for (int i = 0; i < n; i++)
				{
					var mb = arr[i];
					if (mb.isDestroyed || !mb.started || !mb.enabledState) continue;
					var m = mb.messages.Get(kind);
					if (m != null) Call(mb, m, null);
				}
			}
			finally
			{
				bufferDepth--;
				Array.Clear(arr, 0, n);
			}
		}

		internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e, mb.GetType().Name + "." + m.Name);
			}
		}

		// ---------------------------------------------------------------- object bookkeeping

		internal static void RegisterGameObject(GameObject go) => sceneObjects.Add(go);

		internal static int RootIndex(Transform t)
		{
			int i = 0;
			foreach (var go in sceneObjects)
			{
				if (go.tr.parentTr != null || go.isDestroyed) continue;
				if (go.tr == t) return i;
				i++;
			}
			return 0;
		}

		static bool NeedsRectTransform(Type t) =>
			typeof(EventSystems.UIBehaviour).IsAssignableFrom(t) || t == typeof(Canvas) || t == typeof(CanvasGroup);

		// Replaces the plain Transform by a RectTransform (as Unity does when a UI component is added).
		internal static void EnsureRectTransform(GameObject go)
		{
			if (go.tr is RectTransform) return;
			var old = go.tr;
			var rt = new RectTransform { go = go };
			rt.localPos = old.localPos; rt.localRot = old.localRot; rt.localScl = old.localScl;
			rt.parentTr = old.parentTr;
			if (old.parentTr != null)
			{
				int idx = old.parentTr.children.IndexOf(old);
				old.parentTr.children[idx] = rt;
			}
			foreach (var c in old.children) { c.parentTr = rt; rt.children.Add(c); c.MarkDirty(); }
			old.children.Clear();
			old.isDestroyed = true;
			go.components[go.components.IndexOf(old)] = rt;
			go.tr = rt;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (Object.IsNull(go)) throw new NullReferenceException("AddComponent on a destroyed GameObject");
			if (type == typeof(Transform)) return go.tr;
			if (type == typeof(RectTransform)) { EnsureRectTransform(go); return go.tr; }
			if (NeedsRectTransform(type)) EnsureRectTransform(go);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			return c;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.go = go;
			go.components.Add(c);
			if (c is MonoBehaviour mb)
			{
				mb.messages = MessageTable.For(mb.GetType());
				if (!go.isAsset)
				{
					behaviours.Add(mb);
					Refresh(mb);
				}
			}
		}

		static void RefreshAll()
		{
			if (suspended > 0) return;
			foreach (var mb in behaviours.ToArray()) Refresh(mb);
		}

		internal static void Resume()
		{
			suspended--;
			RefreshAll();
		}

		internal static void Refresh(MonoBehaviour mb)
		{
			if (suspended > 0 || mb.isDestroyed || mb.go == null || mb.go.isAsset || mb.go.isDestroyed) return;
			bool active = mb.go.activeInHierarchy;
			if (!mb.awoken)
			{
				if (!active) return;
				mb.awoken = true;
				if (mb.messages.Awake != null) Call(mb, mb.messages.Awake, null);
				if (mb.isDestroyed) return;
				active = mb.go.activeInHierarchy;
			}
			bool want = active && mb.enabledFlag;
			if (want && !mb.enabledState)
			{
				mb.enabledState = true;
				if (!mb.started) startQueue.Add(mb);
				if (mb.messages.OnEnable != null) Call(mb, mb.messages.OnEnable, null);
			}
			else if (!want && mb.enabledState)
			{
				mb.enabledState = false;
				if (mb.messages.OnDisable != null) Call(mb, mb.messages.OnDisable, null);
			}
			if (!active && !mb.isDestroyed) StopCoroutines(mb);
		}

		internal static void RefreshHierarchy(GameObject go)
		{
			if (suspended > 0 || go.isAsset) return;
			var list = new List<MonoBehaviour>();
			CollectBehaviours(go.tr, list);
			foreach (var mb in list) Refresh(mb);
		}

		static void CollectBehaviours(Transform t, List<MonoBehaviour> list)
		{
			foreach (var c in t.go.components)
				if (c is MonoBehaviour mb) list.Add(mb);
			foreach (var ch in t.children) CollectBehaviours(ch, list);
		}

		internal static void MarkDontDestroy(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.go;
			if (Object.IsNull(go)) return;
			go.tr.root.go.dontDestroyOnLoad = true;
		}

		internal static void DestroyDeferred(Object obj, float delay)
		{
			if (Object.IsNull(obj)) return;
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			if (pendingDestroy.Count == 0) return;
			float now = Time.time;
			var due = new List<Object>();
			for (int i = pendingDestroy.Count - 1; i >= 0; i--)
			{
				var e = pendingDestroy[i];
				if (Object.IsNull(e.Key)) { pendingDestroy.RemoveAt(i); continue; }
				if (e.Value <= now) { due.Add(e.Key); pendingDestroy.RemoveAt(i); }
			}
			due.Reverse();
			foreach (var o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			switch (obj)
			{
				case GameObject go: DestroyGameObject(go); break;
				case Transform t: Debug.LogError("Destroying the transform component is not permitted: " + t.name); break;
				case Component c: DestroyComponent(c); break;
				default: obj.isDestroyed = true; break;
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			var mbs = new List<MonoBehaviour>();
			CollectBehaviours(go.tr, mbs);
			if (!go.isAsset)
			{
				foreach (var mb in mbs)
					if (mb.enabledState && !mb.isDestroyed)
					{
						mb.enabledState = false;
						if (mb.messages.OnDisable != null) Call(mb, mb.messages.OnDisable, null);
					}
				foreach (var mb in mbs)
					if (mb.awoken && !mb.isDestroyed && mb.messages.OnDestroy != null) Call(mb, mb.messages.OnDestroy, null);
			}
			if (go.isDestroyed) return;
			go.tr.parentTr?.children.Remove(go.tr);
			go.tr.parentTr = null;
			go.tr.MarkDirty();
			MarkDestroyedSilently(go);
		}

		static void MarkDestroyedSilently(GameObject go)
		{
			go.isDestroyed = true;
			if (!go.isAsset) sceneObjects.Remove(go);
			foreach (var c in go.components)
			{
				c.isDestroyed = true;
				if (c is MonoBehaviour mb) Forget(mb);
			}
			foreach (var ch in go.tr.children.ToArray()) MarkDestroyedSilently(ch.go);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb && !c.go.isAsset)
			{
				if (mb.enabledState)
				{
					mb.enabledState = false;
					if (mb.messages.OnDisable != null) Call(mb, mb.messages.OnDisable, null);
				}
				if (mb.awoken && mb.messages.OnDestroy != null) Call(mb, mb.messages.OnDestroy, null);
			}
			c.isDestroyed = true;
			c.go.components.Remove(c);
			if (c is MonoBehaviour m2) Forget(m2);
		}

		static void Forget(MonoBehaviour mb)
		{
			behaviours.Remove(mb);
			StopCoroutines(mb);
			invokes.RemoveAll(i => i.owner == mb);
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (var go in sceneObjects)
					if (!go.isDestroyed && go.objectName == name && go.activeInHierarchy) return go;
				return null;
			}
			bool rootOnly = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in sceneObjects)
			{
				if (go.isDestroyed || go.objectName != parts[0] || !go.activeInHierarchy) continue;
				if (rootOnly && go.tr.parentTr != null) continue;
				Transform cur = go.tr;
				for (int i = 1; i < parts.Length && cur != null; i++)
				{
					Transform next = null;
					foreach (var c in cur.children)
						if (!c.isDestroyed && c.go.objectName == parts[i] && c.go.activeInHierarchy) { next = c; break; }
					cur = next;
				}
				if (cur != null) return cur.go;
			}
			return null;
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (var go in sceneObjects)
			{
				if (go.isDestroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (var c in go.components)
					if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		// ---------------------------------------------------------------- scene loading from game code

		internal static void RequestLoad(string name)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded (not registered)"); return; }
			pendingSceneLoad = name;
		}

		internal static AsyncOperation RequestLoadAsync(string name)
		{
			var op = new AsyncOperation { sceneToLoad = name, createdFrame = Time.frameCount };
			if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded (not registered)"); op.done = true; return op; }
			asyncLoads.Add(op);
			return op;
		}

		static void ProcessLoads()
		{
			string load = pendingSceneLoad;
			pendingSceneLoad = null;
			foreach (var op in asyncLoads.ToArray())
			{
				// An async load always reaches 0.9 one frame after it is requested and can finish
				// at the next frame's processing, unlike Unity, where progress follows the real
				// loading time.
				if (op.progressValue < 0.9f) { op.progressValue = 0.9f; continue; }
				if (!op.allowSceneActivation) continue;
				asyncLoads.Remove(op);
				op.progressValue = 1f;
				op.done = true;
				load = op.sceneToLoad;
			}
			if (load != null) LoadScene(load);
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (Object.IsNull(owner) || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner };
			r.stack.Push(routine);
			var handle = new Coroutine(r);
			Step(r);
			if (!r.done) routines.Add(r);
			return handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			for (int i = routines.Count - 1; i >= 0; i--)
				if (routines[i].owner == owner) { routines[i].done = true; routines.RemoveAt(i); }
		}

		static void Step(Routine r)
		{
			while (true)
			{
				var top = r.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, "coroutine of " + r.owner.GetType().Name);
					r.done = true;
					return;
				}
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { r.done = true; return; }
					continue;
				}
				object y = top.Current;
				r.resumeFrame = Time.frameCount + 1;
				r.kind = WaitKind.NextFrame;
				switch (y)
				{
					case null: return;
					case WaitForSeconds w: r.kind = WaitKind.Seconds; r.until = Time.time + w.seconds; return;
					case WaitForEndOfFrame _: r.kind = WaitKind.EndOfFrame; r.resumeFrame = inFrame ? Time.frameCount : Time.frameCount + 1; return;
					case Coroutine c: r.kind = WaitKind.Routine; r.waitFor = c.routine; return;
					case AsyncOperation op: r.kind = WaitKind.Async; r.async = op; return;
					case IEnumerator nested: r.stack.Push(nested); continue;
					default: return;
				}
			}
		}

		static void RunRoutines(bool endOfFrame)
		{
			if (routines.Count == 0) return;
			int frame = Time.frameCount;
			foreach (var r in routines.ToArray())
			{
				if (r.done) continue;
				if (Object.IsNull(r.owner)) { r.done = true; continue; }
				bool ready;
				if (endOfFrame) ready = r.kind == WaitKind.EndOfFrame && frame >= r.resumeFrame;
				else switch (r.kind)
				{
					case WaitKind.NextFrame: ready = frame >= r.resumeFrame; break;
					case WaitKind.Seconds: ready = frame >= r.resumeFrame && Time.time >= r.until; break;
					case WaitKind.Routine: ready = r.waitFor.done; break;
					case WaitKind.Async: ready = r.async.isDone; break;
					default: ready = false; break;
				}
				if (ready) Step(r);
			}
			routines.RemoveAll(r => r.done);
		}

		// ---------------------------------------------------------------- Invoke

		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method) =>
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));

		internal static bool IsInvoking(MonoBehaviour owner, string method) =>
			invokes.Exists(i => i.owner == owner && (method == null || i.method == method));

		static void RunInvokes()
		{
			if (invokes.Count == 0) return;
			float now = Time.time;
			foreach (var inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || inv.time > now) continue;
				if (Object.IsNull(inv.owner)) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0f) inv.time += inv.repeat; else invokes.Remove(inv);
				var m = MessageTable.FindMethod(inv.owner.GetType(), inv.method, 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
				Call(inv.owner, m, null);
			}
		}
	}

	internal enum WaitKind { NextFrame, Seconds, EndOfFrame, Routine, Async }

	internal sealed class Routine
	{
		public MonoBehaviour owner;
		public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		public bool done;
		public WaitKind kind;
		public int resumeFrame;
		public float until;
		public Routine waitFor;
		public AsyncOperation async;
	}

	internal enum MessageKind { Update, FixedUpdate, LateUpdate }

	// The message methods of one MonoBehaviour type, found by name as Unity does (most-derived, any access).
	internal sealed class MessageTable
	{
		static readonly Dictionary<Type, MessageTable> tables = new Dictionary<Type, MessageTable>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;

		public MethodInfo Get(MessageKind k) => k == MessageKind.Update ? Update : k == MessageKind.FixedUpdate ? FixedUpdate : LateUpdate;

		public static MessageTable For(Type t)
		{
			if (tables.TryGetValue(t, out var table)) return table;
			table = new MessageTable
			{
				Awake = FindMethod(t, "Awake", 0),
				OnEnable = FindMethod(t, "OnEnable", 0),
				Start = FindMethod(t, "Start", 0),
				Update = FindMethod(t, "Update", 0),
				FixedUpdate = FindMethod(t, "FixedUpdate", 0),
				LateUpdate = FindMethod(t, "LateUpdate", 0),
				OnDisable = FindMethod(t, "OnDisable", 0),
				OnDestroy = FindMethod(t, "OnDestroy", 0),
			};
			tables[t] = table;
			return table;
		}

		// Most-derived instance method with this name; with argCount 1 a one-parameter method is preferred,
		// a parameterless one accepted (as Unity does for messages with an optional argument).
		public static MethodInfo FindMethod(Type t, string name, int argCount)
		{
			var key = (t, name, argCount);
			if (methods.TryGetValue(key, out var m)) return m;
			m = null;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = t; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo zero = null, one = null;
				foreach (var mi in type.GetMethods(flags))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					int n = mi.GetParameters().Length;
					if (n == 0) zero = mi; else if (n == 1) one = mi;
				}
				m = argCount == 1 ? (one ?? zero) : zero;
				if (m != null) break;
			}
			methods[key] = m;
			return m;
		}
	}
}
