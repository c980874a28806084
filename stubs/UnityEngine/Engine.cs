// Stand-in for Unity's player loop, driven by the host frame by frame: scenes built in code,
// Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate, coroutines, Invoke, SendMessage,
// Instantiate and Destroy, and the Time, Input, Screen and Application members the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		// The host's builder for each scene name; Application.LoadLevel goes through them.
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string sceneName = "";
		public static float frameTime = 1f / 60;
		public static string lastException;
		// Set by Application.Quit: the app ends with that frame, and no frame runs after it.
		public static bool quitting;
		internal static double time;
		internal static string pendingScene;
		static double fixedTime;

		class Routine { public MonoBehaviour owner; public IEnumerator it; public double until; public int frame; }
		class Delayed { public MonoBehaviour owner; public string method; public double due; }
		class Doom { public Object obj; public double due; }
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Delayed> invokes = new List<Delayed>();
		static readonly List<Doom> dooms = new List<Doom>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// A new object kept out of the scene, to be copied by Instantiate.
		public static GameObject Prefab(string name, params Type[] components)
		{
			GameObject go = new GameObject(name, Array.FindAll(components, t => typeof(Transform).IsAssignableFrom(t)));
			go.prefab = true;
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) go.AddComponent(t);
			return go;
		}

		public static void Reset(int seed)
		{
			Clear();
			time = fixedTime = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Time.deltaTime = 0;
			Random.InitState(seed);
			Input.touches = new Touch[0];
			Input.Clear();
			pendingScene = null;
			lastException = null;
			quitting = false;
		}

		static void Clear()
		{
			foreach (GameObject go in objects.ToArray()) Kill(go);
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			dooms.Clear();
		}

		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Console.WriteLine("[Scene] '" + name + "' couldn't be loaded: not in the build");
				return;
			}
			Clear();
			sceneName = name;
			Console.WriteLine("[Scene] loaded " + name);
			build();
		}

		public static void Frame()
		{
			if (quitting) return;
			Time.frameCount++;
			float dt = frameTime * Time.timeScale;
			Time.deltaTime = dt;
			time += dt;
			RunStarts();
			while (fixedTime + Time.fixedDeltaTime <= time + 1e-6)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				ForEach("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.deltaTime = dt;
			}
			RunStarts();
			ForEach("Update");
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (AI.NavMeshAgent a in go.GetComponents<AI.NavMeshAgent>()) a.Move(dt);
			RunRoutines();
			foreach (Delayed c in invokes.ToArray())
				if (c.due <= time + 1e-6)
				{
					invokes.Remove(c);
					if (c.owner) Call(c.owner, c.method);
				}
			ForEach("LateUpdate");
			foreach (Doom d in dooms.ToArray())
				if (d.due <= time + 1e-6) { dooms.Remove(d); Kill(d.obj); }
			Input.EndFrame();
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadScene(s);
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.enabled && go.activeInHierarchy) yield return mb;
				}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Live())
				if (!mb.started) { mb.started = true; Call(mb, "Start"); }
		}

		static void ForEach(string message)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.started) Call(mb, message);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name) { found = m; break; }
			methods[(type, name)] = found;
			return found;
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			lastException = e.GetType().Name + ": " + e.Message;
			Console.WriteLine("[Exception] " + lastException);
		}

		// Calls a Unity message with no argument, logging what it throws as Unity's console does.
		internal static void Call(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null || m.GetParameters().Length != 0) return;
			try
			{
				m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (Exception e) { Report(e); }
		}

		internal static bool Send(GameObject go, string message, object value, bool hasValue, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				MethodInfo m = mb == null || mb.destroyed ? null : FindMethod(mb.GetType(), message);
				if (m == null) continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					args = new object[] { value };
				else if (ps.Length != 0)
					throw new ArgumentException("Failed to call function " + message + " of class " + mb.GetType().Name
						+ ": it can't take " + (hasValue && value != null ? value.GetType().Name : "no value"));
				found = true;
				m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				throw new MissingMethodException("SendMessage " + message + " has no receiver!");
			return found;
		}

		// Awake the first time, then OnEnable when enabled.
		internal static void Awaken(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			Gather(go, list);
			foreach (MonoBehaviour mb in list)
			{
				if (nowActive) Awaken(mb);
				else
				{
					if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
					routines.RemoveAll(r => r.owner == (object)mb);
				}
			}
		}

		static void Gather(GameObject go, List<MonoBehaviour> list)
		{
			if (!go.active) return;
			foreach (Component c in go.components)
				if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			foreach (Transform t in go.transform.children) Gather(t.gameObject, list);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator it)
		{
			Routine r = new Routine { owner = owner, it = it };
			if (Step(r)) routines.Add(r);
			// The returned Coroutine is a new empty object with no link to the routine, unlike
			// Unity's handle, which can be passed to StopCoroutine.
			return new Coroutine();
		}

		// Runs the coroutine to its next yield; false once it has ended.
		static bool Step(Routine r)
		{
			try
			{
				if (!r.it.MoveNext()) return false;
			}
			catch (Exception e) { Report(e); return false; }
			WaitForSeconds w = r.it.Current as WaitForSeconds;
			r.frame = Time.frameCount;
			r.until = time + (w != null ? w.seconds : 0);
			return true;
		}

		static void RunRoutines()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!routines.Contains(r)) continue;
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
				if (Time.frameCount > r.frame && r.until <= time + 1e-6 && !Step(r)) routines.Remove(r);
			}
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new Delayed { owner = owner, method = method, due = time + delay });
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj) dooms.Add(new Doom { obj = obj, due = time + delay });
		}

		static void Kill(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				routines.RemoveAll(r => r.owner == (object)c);
				return;
			}
			if (go.activeInHierarchy) ActiveChanged(go, false);
			if (!(go.transform.parent is null)) go.transform.parent.children.Remove(go.transform);
			MarkDestroyed(go);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform t in go.transform.children) MarkDestroyed(t.gameObject);
		}

		// Instantiate: a deep copy of the hierarchy, references into it pointed at the copies.
		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Value is Component && !(pair.Value is Transform)) Remap(pair.Value, map);
			if (!(parent is null)) copy.transform.SetParent(parent, false);
			else if (placed) { copy.transform.localPosition = position; copy.transform.localRotation = rotation; }
			copy.prefab = false;
			if (copy.activeInHierarchy) ActiveChanged(copy, true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			if (parent is null) g.prefab = true;
			else g.transform.SetParent(parent, false);
			g.tag = src.tag;
			g.layer = src.layer;
			g.active = src.active;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component k = c.ShallowCopy();
				k.gameObject = g;
				k.ResetCopy();
				g.components.Add(k);
				map[c] = k;
			}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, g.transform, map);
			return g;
		}

		static void Remap(object copy, Dictionary<object, object> map)
		{
			for (Type t = copy.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					object v = f.GetValue(copy);
					object n;
					// Only fields holding a single Object or an Object[] array are pointed at the
					// copies. Unity's Instantiate also remaps references held in serialized lists.
					if (v is Object && map.TryGetValue(v, out n)) f.SetValue(copy, n);
					else if (v is Object[])
					{
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++)
							if (a.GetValue(i) != null && map.TryGetValue(a.GetValue(i), out n)) a.SetValue(n, i);
						f.SetValue(copy, a);
					}
				}
		}
	}

	public class Coroutine { }
	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// The type argument is discarded, so no required component is ever added. Unity adds it when
	/// the component is added.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	public static class Time
	{
		public static float deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
		public static int frameCount;
		public static float time { get { return (float)Engine.time; } }
	}

	public enum KeyCode { None, Escape }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
	}

	// The host sets the touches and keys held for each frame.
	public static class Input
	{
		/// <summary>
		/// Unity's Input.touches is a read-only property. Here it is a field the host fills for
		/// each frame.
		/// </summary>
		public static Touch[] touches = new Touch[0];
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && before.Contains(key); }
		internal static void EndFrame() { before = new HashSet<KeyCode>(held); }
		internal static void Clear() { held.Clear(); before.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed values of 1280×720, whereas Unity reports the actual window size.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Application
	{
		// Settings the host sets.
		public static string identifier = "";
		public static string companyName = "";
		// Takes effect at the end of the frame: the scene's objects go and the host's builder runs.
		public static void LoadLevel(string name) { Engine.pendingScene = name; }
		public static void Quit() { Console.WriteLine("[Application] Quit"); Engine.quitting = true; }
		/// <summary>
		/// The URL is only printed and nothing is opened, whereas Unity passes it to the system's
		/// browser or handling app.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }
	}
}
