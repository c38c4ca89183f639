// Stand-in for Unity's engine: the control surface the host and the tests drive (reset, scenes, frame loop, clicks, drags),
// and the engine's own bookkeeping (objects, lifecycle messages, coroutines, Invoke, delayed Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

namespace UnityEngine
{
	public static class Engine
	{
		class Scene { public int Index; public string Name; public Action Builder; }
		class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Time; }
		class BehaviourState { public bool Awoken, OnEnabled, Started; }

		static readonly List<GameObject> _Objects = new List<GameObject>();
		internal static readonly List<ScriptableObject> _ScriptableObjects = new List<ScriptableObject>();
		static readonly List<Behaviour> _Behaviours = new List<Behaviour>();
		static readonly Dictionary<Behaviour, BehaviourState> _States = new Dictionary<Behaviour, BehaviourState>(ReferenceEqualityComparer.Instance);
		static readonly List<Coroutine> _Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> _Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> _ToDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Scene> _Scenes = new List<Scene>();
		static readonly List<AsyncOperation> _Operations = new List<AsyncOperation>();
		static readonly Dictionary<string, MethodInfo> _Methods = new Dictionary<string, MethodInfo>();
		internal static bool _CreatingAsset, _Loading;
		internal static string _PersistentDataPath, _ResourcesPath;
		internal static string _ActiveSceneName = "";

		#region control surface
		public static void Reset(string persistentDataPath = null, string resourcesPath = null)
		{
			foreach (GameObject go in _Objects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			foreach (ScriptableObject so in _ScriptableObjects.ToArray()) so.DestroyNow();
			_Objects.Clear(); _ScriptableObjects.Clear(); _Behaviours.Clear(); _States.Clear(); _Coroutines.Clear(); _Invokes.Clear();
			_ToDestroy.Clear(); _Scenes.Clear(); _Operations.Clear();
			_ActiveSceneName = ""; _Loading = false;
			Application.IsQuitting = false;
			Debug.isDebugBuild = false;
			GUI.BeginPass(); GUI.EndPass();
			Time.Reset();
			Resources.ClearCache();
			_PersistentDataPath = persistentDataPath ?? Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_PersistentDataPath);
			_ResourcesPath = resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			PlayerPrefs.ReadFile();
		}

		public static void RegisterScene(int buildIndex, string name, Action builder)
		{
			_Scenes.RemoveAll(s => s.Index == buildIndex);
			_Scenes.Add(new Scene { Index = buildIndex, Name = name, Builder = builder });
		}

		/// <summary>
		/// Each step makes one frame with no FixedUpdate call, and each started, active behaviour
		/// gets OnGUI once in it; Unity also runs FixedUpdate on its fixed timestep and calls OnGUI
		/// at least twice a frame, for the layout and the repaint events.
		/// </summary>
		public static void Step(float deltaTime = 1f / 30f)
		{
			if (_PersistentDataPath == null) Reset();
			Time.Advance(deltaTime);
			foreach (AsyncOperation op in _Operations.ToArray()) op.Tick();
			foreach (Behaviour b in LiveBehaviours())
			{
				BehaviourState s = _States[b];
				if (s.Started || !b.isActiveAndEnabled) continue;
				s.Started = true;
				if (CallMessage(b, "Start") is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			CallOnActive("Update");
			RunInvokes();
			RunCoroutines(false);
			CallOnActive("LateUpdate");
			GUI.BeginPass();
			foreach (Behaviour b in LiveBehaviours())
				if (_States[b].Started && b.isActiveAndEnabled) { GUI._Owner = b.name; CallMessage(b, "OnGUI"); }
			GUI.EndPass();
			RunCoroutines(true);
			foreach (var d in _ToDestroy.ToArray())
				if (d.Value <= Time.time) { _ToDestroy.Remove(d); Object.DestroyImmediate(d.Key); }
		}

		public static void Run(float seconds, float deltaTime = 1f / 30f)
		{
			for (float t = 0f; t < seconds - deltaTime * 0.5f; t += deltaTime) Step(deltaTime);
		}

		public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float deltaTime = 1f / 30f)
		{
			for (float t = 0f; !condition(); t += deltaTime)
			{
				if (t >= maxSeconds) return false;
				Step(deltaTime);
			}
			return true;
		}

		public static void Click(GameObject target)
		{
			if (target == null || !target.activeInHierarchy) { Debug.LogWarning("Click: " + (target == null ? "no object" : target.name + " is not active")); return; }
			var data = new PointerEventData(EventSystem.current);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
		}

		//! A drag of the pointer from where the target is on the screen to the point, in steps of a frame each, released
		//! there after a frame (the pointer events to the target and its parents, as Click).
		public static void Drag(GameObject target, Vector2 to, int steps = 4)
		{
			Vector2 from = ScreenPoint(target);
			var data = new PointerEventData(EventSystem.current) { position = from };
			Input.mousePosition = Input._PressPosition = from;
			Input._PressFrame = Time.frameCount + 1;
			Input._Pressed = target;
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.beginDragHandler);
			for (int i = 1; i <= steps; i++)
			{
				Step();
				Input.mousePosition = data.position = from + (to - from) * ((float)i / steps);
				ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dragHandler);
			}
			Step();
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.endDragHandler);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
			Input._Pressed = null;
		}

		//! Where the object is on the screen: the middle of a UI object's rect (or of the rect it lies in), the topmost
		//! one (the canvas) spanning the screen; another object where the main camera sees it.
		static Vector2 ScreenPoint(GameObject target)
		{
			RectTransform ui = target.GetComponentInParent<RectTransform>();
			if (ui == null) return Camera.main.WorldToScreenPoint(target.transform.position);
			RectTransform canvas = ui;
			while (canvas.parent is RectTransform parent) canvas = parent;
			Vector3 middle = canvas.InverseTransformPoint(ui.TransformPoint(ui.rect.center));
			return new Vector2((middle.x - canvas.rect.x) / canvas.rect.width * Screen.width, (middle.y - canvas.rect.y) / canvas.rect.height * Screen.height);
		}

		//! What the last OnGUI pass drew: a line for each drawing object, its name and its items.
		public static IEnumerable<string> GuiDrawn()
		{
			return GUI._Drawn.GroupBy(d => d.Owner).Select(g => g.Key + ": " + string.Join(" | ", g.Select(d => d.Kind + "\"" + d.Text.Replace("\n", "\\n") + "\"")));
		}

		//! Presses the button or toggle of the text on the next OnGUI pass; false if the last pass drew none.
		public static bool ClickGui(string text)
		{
			if (!GUI._Drawn.Any(d => d.Text == text && (d.Kind.StartsWith("[button") || d.Kind.StartsWith("[toggle")))) return false;
			GUI._Press = text;
			return true;
		}

		// The app left (false) or resumed (true): Unity's OnApplicationFocus/OnApplicationPause to every active behaviour.
		public static void SetApplicationFocus(bool focus)
		{
			if (!focus) SendToAll("OnApplicationFocus", false);
			SendToAll("OnApplicationPause", !focus);
			if (focus) SendToAll("OnApplicationFocus", true);
		}
		#endregion

		#region objects
		internal static void Register(GameObject go) { _Objects.Add(go); }
		internal static void Unregister(GameObject go) { _Objects.RemoveAll(x => ReferenceEquals(x, go)); }
		internal static IEnumerable<GameObject> SceneObjects() { return _Objects.Where(g => !g._IsAsset && !g._Destroyed).ToArray(); }
		internal static IList<Transform> Roots() { return SceneObjects().Where(g => g.transform.parent == null).Select(g => g.transform).ToList(); }
		internal static void ScheduleDestroy(Object obj, float time) { _ToDestroy.Add(new KeyValuePair<Object, float>(obj, time)); }

		internal static GameObject Find(string path)
		{
			string[] parts = path.TrimStart('/').Split('/');
			IEnumerable<GameObject> starts = path.StartsWith("/") ? Roots().Select(t => t.gameObject) : SceneObjects();
			foreach (GameObject go in starts)
			{
				if (!go.activeInHierarchy || go.name != parts[0]) continue;
				// An active object only: an inactive one of the same name (a template) is passed over.
				Transform t = go.transform;
				foreach (string part in parts.Skip(1)) if ((t = t._Children.FirstOrDefault(c => c.name == part && c.gameObject.activeInHierarchy)) == null) break;
				if (t != null) return t.gameObject;
			}
			return null;
		}

		internal static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
				?? AllTypes().FirstOrDefault(t => t.Name == name);
		}

		internal static IEnumerable<Type> AllTypes()
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
			{
				try { return a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
			});
		}

		internal static void InitScriptableObject(ScriptableObject so)
		{
			_ScriptableObjects.Add(so);
			CallMessage(so, "Awake");
			CallMessage(so, "OnEnable");
		}
		#endregion

		#region lifecycle
		static IEnumerable<Behaviour> LiveBehaviours() { return _Behaviours.ToArray().Where(b => !b._Destroyed && _States.ContainsKey(b)); }

		static void CallOnActive(string message)
		{
			foreach (Behaviour b in LiveBehaviours())
				if (_States[b].Started && b.isActiveAndEnabled) CallMessage(b, message);
		}

		internal static void Activate(Component c)
		{
			if (_Loading || !(c is Behaviour b) || b._Destroyed) return;
			if (!_States.TryGetValue(b, out BehaviourState s))
			{
				_States[b] = s = new BehaviourState();
				_Behaviours.Add(b);
			}
			if (!s.Awoken)
			{
				s.Awoken = true;
				CallMessage(b, "Awake");
			}
			if (b._Enabled && !s.OnEnabled && !b._Destroyed && b.gameObject.activeInHierarchy)
			{
				s.OnEnabled = true;
				CallMessage(b, "OnEnable");
			}
		}

		static void Disable(Behaviour b)
		{
			if (!_States.TryGetValue(b, out BehaviourState s) || !s.OnEnabled) return;
			s.OnEnabled = false;
			CallMessage(b, "OnDisable");
		}

		internal static void RefreshActive(GameObject go)
		{
			if (_Loading) return;
			if (go.activeInHierarchy)
			{
				foreach (Component c in go._Components.ToArray()) if (go.activeInHierarchy) Activate(c);
				foreach (Transform child in go.transform._Children.ToArray()) RefreshActive(child.gameObject);
			}
			else Deactivate(go, false);
		}

		internal static void Deactivate(GameObject go, bool destroying)
		{
			foreach (Component c in go._Components.ToArray())
				if (c is Behaviour b)
				{
					Disable(b);
					if (b is MonoBehaviour mb) StopCoroutines(mb);
				}
			foreach (Transform child in go.transform._Children.ToArray()) Deactivate(child.gameObject, destroying);
		}

		internal static void RefreshEnabled(Behaviour b)
		{
			if (_Loading || b._Destroyed || b.gameObject == null) return;
			if (b._Enabled && b.gameObject.activeInHierarchy) Activate(b);
			else if (!b._Enabled) Disable(b);
		}

		internal static void DestroyComponent(Component c)
		{
			if (!(c is Behaviour b)) return;
			Disable(b);
			if (_States.TryGetValue(b, out BehaviourState s) && s.Awoken) CallMessage(b, "OnDestroy");
			if (b is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb); }
			_States.Remove(b);
			_Behaviours.RemoveAll(x => ReferenceEquals(x, b));
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters = 0)
		{
			string key = type.FullName + ":" + name + ":" + parameters;
			if (_Methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
			return _Methods[key] = m;
		}

		internal static object CallMessage(Object target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void CallMessageOnObject(GameObject go, string name, params object[] args)
		{
			if (_Loading || !go.activeInHierarchy) return;
			foreach (Component c in go._Components.ToArray()) if (c is MonoBehaviour) CallMessage(c, name, args);
		}

		internal static void SendToAll(string name, params object[] args)
		{
			foreach (Behaviour b in LiveBehaviours()) if (b.isActiveAndEnabled) CallMessage(b, name, args);
		}
		#endregion

		#region coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { _Owner = owner };
			c._Stack.Push(routine);
			_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			c._Wait = null;
			while (!c._Done)
			{
				IEnumerator top = c._Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (!moved)
				{
					c._Stack.Pop();
					if (c._Stack.Count == 0) Finish(c);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c._Stack.Push(nested); continue; }
				if (y is WaitForSeconds w) c._ResumeTime = Time.time + w.m_Seconds;
				c._Wait = y ?? c;
				c._WaitFrame = Time.frameCount;
				return;
			}
		}

		static void Finish(Coroutine c) { c._Done = true; _Coroutines.Remove(c); }

		static bool Ready(Coroutine c)
		{
			object w = c._Wait;
			if (w is WaitForSeconds) return Time.time >= c._ResumeTime;
			if (w is Coroutine other && other != c) return other._Done;
			if (w is AsyncOperation op) return op.isDone;
			return Time.frameCount > c._WaitFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in _Coroutines.ToArray())
				if (!c._Done && !c._Owner._Destroyed && (c._Wait is WaitForEndOfFrame) == endOfFrame && (endOfFrame || Ready(c))) Advance(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in _Coroutines.ToArray()) if (c._Owner == (object)owner) Finish(c);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour owner) { _Invokes.RemoveAll(i => i.Owner == (object)owner); }

		static void RunInvokes()
		{
			foreach (InvokeEntry i in _Invokes.ToArray())
			{
				if (i.Time > Time.time || !_Invokes.Contains(i)) continue;
				if (i.Owner._Destroyed) { _Invokes.Remove(i); continue; }
				_Invokes.Remove(i);
				if (FindMethod(i.Owner.GetType(), i.Method) == null) Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
				else CallMessage(i.Owner, i.Method);
			}
		}
		#endregion

		#region scenes
		internal static AsyncOperation StartSceneLoad(int index, string name, bool async)
		{
			Scene scene = _Scenes.FirstOrDefault(s => name == null ? s.Index == index : s.Name == name || s.Name.EndsWith("/" + name));
			if (scene == null)
			{
				Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			return new AsyncOperation(() => LoadSceneNow(scene), async ? 3 : 0);
		}

		internal static void AddOperation(AsyncOperation op) { _Operations.Add(op); }
		internal static void OperationDone(AsyncOperation op) { _Operations.Remove(op); }

		static void LoadSceneNow(Scene scene)
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go._DontDestroy) go.DestroyNow();
			_ActiveSceneName = scene.Name;
			Time.SceneLoaded();
			//! As in Unity, the scene's objects and their serialized fields are all there before the first Awake.
			_Loading = true;
			try { scene.Builder?.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { _Loading = false; }
			foreach (Transform root in Roots()) RefreshActive(root.gameObject);
			SendToAll("OnLevelWasLoaded", scene.Index);
		}
		#endregion
	}
}
