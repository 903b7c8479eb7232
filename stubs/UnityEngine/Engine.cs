// Stand-in for the Unity player loop (no Unity type of this name): the scene registry, object
// lifecycle (Awake, OnEnable, Start, Update, FixedUpdate and the physics step, coroutines,
// LateUpdate, OnDisable, OnDestroy), messages, Instantiate and Destroy. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		static string pendingScene;
		static float fixedAccumulator;
		internal static bool building;

		public static bool quitRequested;
		public static string loadedLevelName = "";

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>The live scene objects (not prefabs), in creation order.</summary>
		public static IEnumerable<GameObject> SceneObjects
		{
			get { foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go; }
		}

		/// <summary>Marks a tree as an asset (a prefab): never awake or updated, not found by Find.</summary>
		public static void MakePrefab(GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.isAsset = true;
				objects.Remove(t.gameObject);
			}
		}

		public static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go._transform._parent == null && !go.keepOnLoad) DestroyNow(go);
			pendingDestroy.RemoveAll(p => p.Key.destroyed);
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			loadedLevelName = name;
			AwakePending();
		}

		internal static void RequestLoad(string name) { pendingScene = name; }

		/// <summary>Everything destroyed, time and input reset: a fresh player (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed) DestroyNow(go);
			objects.Clear(); pendingAwake.Clear(); coroutines.Clear(); pendingDestroy.Clear();
			pendingScene = null; quitRequested = false; loadedLevelName = ""; fixedAccumulator = 0f;
			Time.ResetClock();
			Input.ResetKeys();
			Physics.Reset();
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
			for (int i = 0; i < frames && !quitRequested; i++) Step();
		}

		/// <summary>One frame of the player loop.</summary>
		public static void Step()
		{
			// Each frame is exactly FrameTime long, whatever real time it took, unlike Unity,
			// which measures each frame's real duration.
			Time.BeginFrame(FrameTime);
			if (Time.timeScale > 0f)
			{
				fixedAccumulator += Time.deltaTime;
				float frameDelta = Time.deltaTime;
				while (Time.fixedDeltaTime > 0f && Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
				{
					float fdt = Time.fixedDeltaTime;
					fixedAccumulator -= fdt;
					Time.deltaTime = fdt;
					// Called on scripts whose Start has not run yet, so a script's first
					// FixedUpdate can come before its Start; Unity always calls Start first.
					ForEachBehaviour(b => Call(b, "FixedUpdate"));
					Physics.Simulate(fdt);
				}
				Time.deltaTime = frameDelta;
			}
			ForEachBehaviour(b => { if (!b.started) { b.started = true; Call(b, "Start"); } });
			ForEachBehaviour(b => { if (b.started) Call(b, "Update"); });
			RunCoroutines();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (!c.destroyed) Guard(c, c.EngineUpdate);
			ForEachBehaviour(b => { if (b.started) Call(b, "LateUpdate"); });
			Input.EndFrame();
			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				if (pendingDestroy[i].Value <= Time.time)
				{
					Object o = pendingDestroy[i].Key;
					pendingDestroy.RemoveAt(i--);
					if (!o.destroyed) DestroyNow(o);
				}
			}
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadScene(s);
			}
		}

		public static void SetFocus(bool hasFocus)
		{
			ForEachBehaviour(b => Call(b, "OnApplicationFocus", hasFocus, true), true);
		}

		static void ForEachBehaviour(Action<MonoBehaviour> action, bool evenIfDisabled = false)
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || !b.awoken || !go.activeInHierarchy) continue;
					if (!b.enabledFlag && !evenIfDisabled) continue;
					action(b);
				}
			}
		}

		// --- objects -------------------------------------------------------------------------

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<Component> ActiveComponents(Type type)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
		}

		internal static void Added(Component c)
		{
			if (building || c.go.isAsset || !c.go.activeInHierarchy) pendingAwake.Add(c);
			else Wake(c);
		}

		static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Guard(c, c.EngineAwake);
			if (c is MonoBehaviour)
			{
				Call(c, "Awake");
				if (!c.destroyed && ((Behaviour)c).enabledFlag && c.go.activeInHierarchy) Call(c, "OnEnable");
			}
		}

		static void AwakePending()
		{
			for (int i = 0; i < pendingAwake.Count; i++)
			{
				Component c = pendingAwake[i];
				if (c.destroyed || c.awoken) { pendingAwake.RemoveAt(i--); continue; }
				if (building || c.go.isAsset || !c.go.activeInHierarchy) continue;
				pendingAwake.RemoveAt(i--);
				Wake(c);
			}
		}

		/// <summary>Runs a change (SetActive, re-parenting) and the messages of what it activates or deactivates.</summary>
		internal static void ChangeActivation(GameObject go, Action change)
		{
			List<GameObject> tree = new List<GameObject>();
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) tree.Add(t.gameObject);
			bool[] before = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
			change();
			if (building || go.isAsset) return;
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject g = tree[i];
				bool now = g.activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (now && !c.awoken) { pendingAwake.Remove(c); Wake(c); }
					else if (c is MonoBehaviour && c.awoken && ((Behaviour)c).enabledFlag)
					{
						if (!now) StopCoroutines((MonoBehaviour)c, null);
						Call(c, now ? "OnEnable" : "OnDisable");
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go._transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, true);
				go.destroyed = true;
				Transform p = go._transform._parent;
				if (p != null) p.children.Remove(go._transform);
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'"); return; }
			if (comp != null) { DestroyComponent(comp, false); return; }
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool withObject)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, null);
				if (mb.awoken && mb.enabledFlag && c.go.activeInHierarchy) Call(mb, "OnDisable");
				if (mb.awoken) Call(mb, "OnDestroy");
			}
			c.destroyed = true;
			if (!withObject) c.go.components.Remove(c);
		}

		// --- Instantiate -----------------------------------------------------------------------

		internal static Object Clone(Object original)
		{
			GameObject srcRoot = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcRoot == null) return (Object)CopyPlain(original, new Dictionary<object, object>(), true);
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CloneTree(srcRoot, null, map);
			copy.name = srcRoot.name + "(Clone)";
			copy._transform.lp = srcRoot._transform.position;
			copy._transform.lr = srcRoot._transform.rotation;
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component src = pair.Key as Component;
				if (src != null && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
			}
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Value is Component) Added((Component)pair.Value);
			if (!building) AwakePending();
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeFlag = src.activeFlag;
			map[src] = go;
			map[src._transform] = go._transform;
			Transform t = go._transform;
			t.lp = src._transform.lp; t.lr = src._transform.lr; t.ls = src._transform.ls;
			if (parent != null) { t._parent = parent; parent.children.Add(t); }
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src._transform.children) CloneTree(child.gameObject, t, map);
			return go;
		}

		static readonly Assembly stubAssembly = typeof(Engine).Assembly;

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			if (src is Behaviour) ((Behaviour)dst).enabledFlag = ((Behaviour)src).enabledFlag;
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool script = t.Assembly != stubAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (script && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			Type type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) list.Add(CopyValue(e, map));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false)) return CopyPlain(v, map, false);
			// Any other reference, such as a Dictionary or a class without [Serializable], is
			// shared between the original and the clone here; Unity does not serialize such
			// fields, so its clone keeps the value from its own field initializer.
			return v;
		}

		static object CopyPlain(object v, Dictionary<object, object> map, bool all)
		{
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, all ? f.GetValue(v) : CopyValue(f.GetValue(v), map));
			return copy;
		}

		// --- messages --------------------------------------------------------------------------

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo[] found;
			if (methodCache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod) list.Add(m);
			found = list.ToArray();
			methodCache[key] = found;
			return found;
		}

		/// <summary>Calls a message on one script, as Unity does; false when it has no such method.</summary>
		internal static bool Call(Component target, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo[] ms = Methods(target.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo pick = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
				if (ps.Length == 0 && pick == null) pick = m;
			}
			if (pick == null)
			{
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": wrong parameters");
				return true;
			}
			object[] args = pick.GetParameters().Length == 1 ? new object[] { arg } : null;
			Guard(target, () => pick.Invoke(target, args));
			return true;
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool received = false;
			if (go.activeInHierarchy)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed && Call(c, name, arg, hasArg)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		/// <summary>Runs engine-called code as Unity does: an exception is logged and the loop goes on.</summary>
		internal static void Guard(Component where, Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Debug.LogException(e);
			}
		}

		// --- coroutines ------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, object arg, bool hasArg)
		{
			foreach (MethodInfo m in Methods(owner.GetType(), methodName))
			{
				if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
				int n = m.GetParameters().Length;
				if (n == (hasArg ? 1 : 0))
					return StartCoroutine(owner, (IEnumerator)m.Invoke(owner, hasArg ? new object[] { arg } : null), methodName);
			}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no method of that name takes " + (hasArg ? "one argument" : "no arguments"));
			return null;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && (methodName == null || co.methodName == methodName)) co.done = true;
		}

		internal static IEnumerator Delayed(MonoBehaviour owner, string methodName, float delay)
		{
			yield return new WaitForSeconds(delay);
			if (!Call(owner, methodName)) Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
		}

		static void Advance(Coroutine co)
		{
			bool more = false;
			try { more = co.routine.MoveNext(); }
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Debug.LogException(e);
			}
			if (!more || co.done) { co.done = true; return; }
			object y = co.routine.Current;
			co.waitingOn = null;
			co.resumeFrame = Time.frameCount + 1;
			co.resumeTime = 0f;
			// Any other yielded value, null included, resumes the routine after Update on the next
			// frame; Unity resumes an end-of-frame wait later in the same frame and a fixed-update
			// wait after the next physics step.
			if (y is WaitForSeconds) co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator) co.waitingOn = StartCoroutine(co.owner, (IEnumerator)y, null);
			else if (y is Coroutine || y is WWW) co.waitingOn = y;
		}

		static void RunCoroutines()
		{
			// While a web request is in flight, frames run at the player's real speed.
			if (coroutines.Exists(c => !c.done && c.waitingOn is WWW && !((WWW)c.waitingOn).isDone))
				System.Threading.Thread.Sleep((int)(FrameTime * 1000f));
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (Time.frameCount < co.resumeFrame || Time.time < co.resumeTime) continue;
				if (co.waitingOn is Coroutine && !((Coroutine)co.waitingOn).done) continue;
				if (co.waitingOn is WWW && !((WWW)co.waitingOn).isDone) continue;
				Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}
	}
}
