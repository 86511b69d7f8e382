// Stand-in for the Unity engine's player loop. Not part of the engine's scripting API: the host
// program uses Engine to build scenes and prefabs, register them, and advance frames; the rest of
// the stand-in uses it for lifecycle, coroutines, Invoke and deferred destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static bool buildingAsset;
		internal static int buildDepth;
		static string pendingLevel;
		static bool pendingAdditive;

		/// <summary>Frames run by Run and the host's waits last this long, in unscaled seconds.</summary>
		public static float FrameTime = 1f / 30f;
		public static string LoadedLevelName { get; private set; }
		public static bool QuitRequested { get; internal set; }

		class InvokeEntry { public MonoBehaviour target; public string method; public float due; }

		internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToArray(); }

		/// <summary>Clears every object, coroutine and timer: a fresh engine, as at program start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			Collider.all.Clear();
			objects.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
			pendingLevel = null; LoadedLevelName = null; QuitRequested = false;
			buildDepth = 0; buildingAsset = false;
			Time.Reset();
			Input.Reset();
		}

		/// <summary>Objects made inside build get their Awake and OnEnable only after build returns,
		/// as a scene's objects do once all their serialized fields are set.</summary>
		public static T Build<T>(Func<T> build)
		{
			buildDepth++;
			T result;
			try { result = build(); }
			finally { buildDepth--; }
			if (buildDepth == 0)
			{
				HashSet<GameObject> built = new HashSet<GameObject>(objects.Where(o => o.deferred));
				foreach (GameObject go in built) go.deferred = false;
				foreach (GameObject go in built.ToArray())
					if (go.transform.parent == null || !built.Contains(go.transform.parent.gameObject)) RefreshTree(go);
			}
			return result;
		}
		public static void Build(Action build) { Build<object>(() => { build(); return null; }); }

		/// <summary>Builds a prefab: its objects are assets, outside any scene, until instantiated.</summary>
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			bool was = buildingAsset;
			buildingAsset = true;
			try { return build(); }
			finally { buildingAsset = was; }
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		internal static void RequestLoad(string name, bool additive)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			pendingLevel = name;
			pendingAdditive = additive;
		}

		/// <summary>Loads a registered scene now: the old scene's objects go, DontDestroyOnLoad ones stay.</summary>
		public static void LoadScene(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in SceneObjects().ToArray())
					if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				LoadedLevelName = name;
			}
			Build(scenes[name]);
		}

		#region Lifecycle

		static void CallLifecycle(Behaviour b, string method)
		{
			MethodInfo m = Messages.Find(b.GetType(), method, 0);
			if (m == null) return;
			try
			{
				object r = m.Invoke(b, null);
				// Any lifecycle method that returns an IEnumerator is run as a coroutine here,
				// Awake included, while the engine allows this for Start and does not let Awake be
				// a coroutine.
				if (r is IEnumerator && b is MonoBehaviour) StartCoroutine((MonoBehaviour)b, (IEnumerator)r, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void Refresh(Behaviour b)
		{
			GameObject go = b.owner;
			if (b.destroyed || go.isAsset || go.deferred) return;
			bool active = go.activeInHierarchy;
			if (active && !b.awoken) { b.awoken = true; CallLifecycle(b, "Awake"); }
			if (b.destroyed) return;
			bool shouldLive = go.activeInHierarchy && b.enabled;
			if (shouldLive && !b.live) { b.live = true; CallLifecycle(b, "OnEnable"); }
			else if (!shouldLive && b.live) { b.live = false; CallLifecycle(b, "OnDisable"); }
			if (!go.activeInHierarchy && b is MonoBehaviour) StopCoroutines((MonoBehaviour)b, c => true);
		}

		internal static void RefreshTree(GameObject go)
		{
			if (go.isAsset || go.deferred || go.destroyed) return;
			foreach (Component c in go.components.ToArray())
				if (c is Behaviour) Refresh((Behaviour)c);
			foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
		}

		internal static void QueueDestroy(Object obj, float t) { pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c == null) { obj.destroyed = true; return; }
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				DestroyComponent(c);
				return;
			}
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
			go.transform.destroyed = true;
			go.destroyed = true;
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null)
			{
				if (b.live) { b.live = false; CallLifecycle(b, "OnDisable"); }
				if (b.awoken) CallLifecycle(b, "OnDestroy");
				if (b is MonoBehaviour) { StopCoroutines((MonoBehaviour)b, x => true); CancelInvokes((MonoBehaviour)b, null); }
			}
			c.destroyed = true;
			c.owner.components.Remove(c);
		}
		#endregion

		#region Frame loop
		/// <summary>Runs one frame of the given unscaled length.</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			Physics.Step();
			Behaviour[] all = LiveBehaviours();
			foreach (Behaviour b in all) if (b.live && !b.started) { b.started = true; CallLifecycle(b, "Start"); }
			foreach (Behaviour b in LiveBehaviours())
			{
				if (!b.live) continue;
				if (!b.started) { b.started = true; CallLifecycle(b, "Start"); }
				if (b.live) CallLifecycle(b, "Update");
			}
			RunInvokes();
			ResumeCoroutines(false);
			foreach (Behaviour b in LiveBehaviours()) if (b.live && b.started) CallLifecycle(b, "LateUpdate");
			Animator.StepAll();
			ResumeCoroutines(true);
			foreach (KeyValuePair<Object, float> d in pendingDestroy.ToArray())
				if (d.Value <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.Key); }
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level, pendingAdditive);
			}
		}

		/// <summary>Runs frames for the given unscaled seconds.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f && !QuitRequested; t += FrameTime) Step(FrameTime);
		}

		/// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause to the live scripts that have it.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (Behaviour b in LiveBehaviours())
				if (b.live && Messages.Find(b.GetType(), "OnApplicationPause", 1) != null) Messages.Call(b, "OnApplicationPause", paused);
		}

		static Behaviour[] LiveBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour && ((Behaviour)c).live) list.Add((Behaviour)c);
			return list.ToArray();
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && match(c)) { c.done = true; coroutines.Remove(c); }
		}

		// Runs the coroutine until its next yield, and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); }
				if (co.done) return;
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitFor = y;
				co.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || Object.IsNull(co.owner)) continue;
				object w = co.waitFor;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= co.resumeAt;
				else if (w is WWW) ready = ((WWW)w).isDone;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else ready = Time.frameCount > co.yieldFrame;
				if (ready) Advance(co);
			}
		}
		#endregion

		#region Invoke
		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, due = Time.time + time });
		}
		internal static void CancelInvokes(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Any(i => i.target == (object)target && i.method == method);
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.OrderBy(x => x.due).ToArray())
			{
				if (!invokes.Contains(i) || i.due > Time.time) continue;
				invokes.Remove(i);
				if (Object.IsNull(i.target)) continue;
				Messages.Call(i.target, i.method, null);
			}
		}
		#endregion
	}

	/// <summary>Finds and calls script methods by name, as the engine's messages do.</summary>
	internal static class Messages
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// A method with the given number of parameters (or -1: one parameter if there is one, else none).
		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			string key = type.FullName + ":" + name + ":" + parameters;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
				if (parameters >= 0) found = ms.FirstOrDefault(m => m.GetParameters().Length == parameters);
				else found = ms.FirstOrDefault(m => m.GetParameters().Length == 1) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			}
			cache[key] = found;
			return found;
		}

		internal static object Call(Component target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name, -1);
			if (m == null) { Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " which does not exist"); return null; }
			return Invoke(target, m, value);
		}

		static object Invoke(Component target, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (value != null && !pt.IsInstanceOfType(value))
				{
					Debug.LogError("Failed to call function " + m.Name + " of class " + target.GetType().Name + ": wrong argument type " + value.GetType().Name);
					return null;
				}
				args = new object[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		// Delivers to every script of an active object, enabled or not; true when one had the method.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Find(c.GetType(), name, -1);
				if (m == null) continue;
				received = true;
				Invoke(c, m, value);
			}
			return received;
		}
	}
}
