// Stand-in for the Unity engine: objects, components, the lifecycle, frames, coroutines, scenes and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum Space { World, Self }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { LinuxPlayer, OSXEditor, IPhonePlayer, Android }
	/// <summary>
	/// Members are numbered in declaration order, not with the key codes Unity assigns, so casting
	/// a KeyCode to int gives other numbers than in Unity.
	/// </summary>
	public enum KeyCode { None, Escape, Space, Return, Backspace, Tab, LeftArrow, RightArrow, UpArrow, DownArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	// The host's side of the engine: the scenes and prefabs it registers, and the frames it runs.
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		// The libraries' per-frame work (tweens, delayed messages, answers), after Update; and their reset with a new world.
		internal static event Action Tick;
		internal static event Action WorldReset;
		static Func<int, Type[]> scenes;
		static Func<string, Type[]> prefabs;
		static Action<Component> table;
		static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static List<Component> loading;
		static List<Component> roots;
		static int levelToLoad = -1;

		// Registers the scene builders (root components of scene i), the prefabs (components of a prefab's
		// root, null for none) and the table of what the scene and prefab files also say; starts a new world.
		public static void Register(Func<int, Type[]> sceneBuilder, Func<string, Type[]> prefabBuilder, Action<Component> serializedValues) {
			foreach (var go in objects.ToArray()) {
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			objects.Clear();
			resources.Clear();
			levelToLoad = Application.loadedLevel = -1;
			scenes = sceneBuilder; prefabs = prefabBuilder; table = serializedValues;
			Time.Reset();
			if (WorldReset != null) WorldReset();
		}

		// Runs one frame of engine time; the keys given are down during it.
		public static void Frame(params KeyCode[] keysDown) {
			Time.Advance();
			Input.down = keysDown;
			foreach (var b in Live().ToList())
				if (!b.started && b.IsRunning) { b.started = true; Call(b, "Start"); }
			// FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
			// times per frame on its own fixed timestep.
			foreach (var b in Live().ToList()) if (b.IsRunning) Call(b, "FixedUpdate");
			foreach (var b in Live().ToList()) if (b.IsRunning) Call(b, "Update");
			foreach (var m in Live().OfType<MonoBehaviour>().ToList()) m.Tick();
			if (Tick != null) Tick();
			foreach (var b in Live().ToList()) if (b.IsRunning) Call(b, "LateUpdate");
			foreach (var go in objects.Where(o => o.pendingDestroy >= 0 && o.pendingDestroy <= Time.time).ToList()) DestroyNow(go);
			Input.down = new KeyCode[0];
			if (levelToLoad >= 0) {
				int level = levelToLoad;
				levelToLoad = -1;
				foreach (var go in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) DestroyNow(go);
				Application.loadedLevel = level;
				Build(scenes(level), false);
			}
		}

		internal static void LoadLevel(int level) { levelToLoad = level; }

		static IEnumerable<Behaviour> Live() {
			return objects.Where(o => !o.destroyed && o.live && o.activeInHierarchy).SelectMany(o => o.components).OfType<Behaviour>();
		}

		internal static bool Loading { get { return loading != null; } }

		internal static void Enqueue(Component c) { loading.Add(c); }

		// Stands in for the loading of a scene or prefab file: the roots, the table's values, and the serialized
		// fields that the file would fill. Returns a prefab's root (null for a scene).
		static GameObject Build(Type[] types, bool template, string name = null) {
			loading = new List<Component>();
			int firstObject = objects.Count;
			var prefab = template ? new GameObject(name) : null;
			foreach (var t in types) (prefab ?? new GameObject(t.Name)).AddComponent(t);
			roots = loading.ToList();
			for (int i = 0; i < loading.Count; i++) Fill(loading[i]);
			loading = null;
			var made = objects.Skip(firstObject).ToList();
			if (template) {
				objects.RemoveRange(firstObject, objects.Count - firstObject);
				foreach (var go in made) go.template = true;
				return prefab;
			}
			foreach (var go in made) go.live = true;
			var tree = made.Where(o => o.transform.parent == null).SelectMany(o => o.GetComponentsInChildren<Component>(true)).ToList();
			foreach (var c in tree) c.Awaken();
			foreach (var c in tree) c.Refresh();
			return null;
		}

		static void Fill(Component c) {
			if (table != null) table(c);
			if (c.destroyed) return;
			foreach (var f in SerializedFields(c.GetType())) {
				var type = f.FieldType;
				var value = f.GetValue(c);
				if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
					var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					if (value == null) f.SetValue(c, value = type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type));
					var list = (IList) value;
					for (int i = 0; i < list.Count; i++)
						if (list[i] == null) list[i] = Make(element, f.Name + " " + i, c, false);
				}
				else if (value == null && (value = Make(type, f.Name, c, true)) != null) f.SetValue(c, value);
			}
		}

		static object Make(Type type, string name, Component owner, bool share) {
			if (type == typeof(GameObject)) return Child(name, owner);
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			if (type == typeof(Transform)) return Child(name, owner).transform;
			if (share) {
				var root = roots.FirstOrDefault(r => type.IsInstanceOfType(r) && r != owner);
				if (root != null) return root;
			}
			for (var t = owner.transform; t != null; t = t.parent) {
				var ancestor = t.gameObject.GetComponent(type);
				if (ancestor != null && ancestor != owner) return ancestor;
			}
			return Child(name, owner).AddComponent(type);
		}

		static GameObject Child(string name, Component owner) {
			var go = new GameObject(name);
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		// The fields a scene file holds: public or [SerializeField], of the game's own classes.
		internal static IEnumerable<FieldInfo> SerializedFields(Type t) {
			for (; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
						yield return f;
		}

		internal static Object Load(string path) {
			Object res;
			if (resources.TryGetValue(path, out res)) return res;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			Type[] prefab;
			if (File.Exists(file)) res = new TextAsset(File.ReadAllText(file)) { name = path };
			else if (prefabs != null && (prefab = prefabs(path)) != null) {
				res = Build(prefab, true, path.Substring(path.LastIndexOf('/') + 1));
			}
			return resources[path] = res;
		}

		// Calls a message by name on a component, private ones too; true when it has one.
		internal static bool Call(Component c, string method, params object[] args) {
			var m = Find(c.GetType(), method, args.Length);
			if (m == null) return false;
			var ps = m.GetParameters();
			object[] a = ps.Length == 0 ? null : args.Length == 0 ? new object[] { Type.Missing } : args;
			if (ps.Length > 0 && args.Length == 0 && !ps[0].HasDefaultValue) a = new object[] { null };
			try {
				var r = m.Invoke(c, a);
				if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour) c).StartCoroutine((IEnumerator) r);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		static Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();

		static MethodInfo Find(Type type, string name, int argc) {
			var key = Tuple.Create(type, name, argc);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethod && (x.GetParameters().Length == argc || argc == 0 && x.GetParameters().Length == 1))
					.OrderBy(x => Math.Abs(x.GetParameters().Length - argc)).FirstOrDefault();
			return methods[key] = m;
		}

		internal static void DestroyNow(GameObject go) {
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			foreach (var c in go.components.ToList()) DestroyComponent(c);
			go.destroyed = true;
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			objects.Remove(go);
		}

		internal static void DestroyComponent(Component c) {
			if (c.destroyed) return;
			if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
			if (c.awoken) Call(c, "OnDestroy");
			if (c is MonoBehaviour) ((MonoBehaviour) c).StopAll();
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		// Unity's Instantiate: a deep copy of the object's tree, its references inside the tree pointing at the copies.
		internal static GameObject Clone(GameObject src, Transform parent) {
			var map = new Dictionary<object, object>();
			var pairs = new List<Component[]>();
			var copy = CloneTree(src, map, pairs);
			// A copy of a registered prefab keeps the prefab's name, whereas Unity appends
			// "(Clone)" to prefab instances as well.
			copy.name = src.template ? src.name : src.name + "(Clone)";
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (var p in pairs) CopyFields(p[0], p[1], map);
			copy.live = true;
			foreach (var t in copy.GetComponentsInChildren<Transform>(true)) t.gameObject.live = true;
			copy.Refresh();
			return copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component[]> pairs) {
			var go = new GameObject(src.name);
			go.activeSelf_ = src.activeSelf;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components.Where(x => !(x is Transform))) {
				var nc = (Component) Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
				pairs.Add(new[] { c, nc });
			}
			foreach (Transform child in src.transform.children.ToList())
				CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map) {
			var stub = src.GetType().Assembly == typeof(Engine).Assembly;
			for (var t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (stub && f.IsPublic && !f.IsInitOnly || SerializedFields(t).Contains(f)) f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<object, object> map) {
			object m;
			if (v != null && map.TryGetValue(v, out m)) return m;
			var arr = v as Array;
			if (arr != null) {
				var copy = (Array) arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList && v.GetType().IsGenericType) {
				var list = (IList) Activator.CreateInstance(v.GetType());
				foreach (var x in (IList) v) list.Add(Remap(x, map));
				return list;
			}
			return v;
		}
	}

	public class Object {
		string _name;
		internal bool destroyed;
		internal float pendingDestroy = -1;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b) {
			bool an = (object) a == null || a.destroyed, bn = (object) b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) {
			var c = original as Component;
			var go = Engine.Clone(c != null ? c.gameObject : (GameObject) original, null);
			return c != null ? (Object) go.GetComponent(c.GetType()) : go;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var o = Instantiate(original);
			var t = o is Component ? ((Component) o).transform : ((GameObject) o).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T) Instantiate((Object) original); }

		/// <summary>
		/// A component is destroyed at once and the delay t is ignored for it, whereas Unity
		/// destroys a component, like a GameObject, only after t and the current frame's update
		/// loop.
		/// </summary>
		public static void Destroy(Object obj, float t = 0) {
			if (obj == null) return;
			var go = obj as GameObject;
			if (go != null) go.pendingDestroy = Time.time + t;
			else if (obj is Component) Engine.DestroyComponent((Component) obj);
		}
		public static void DestroyImmediate(Object obj) {
			if (obj is GameObject) Engine.DestroyNow((GameObject) obj);
			else if (obj is Component) Engine.DestroyComponent((Component) obj);
		}
		public static void DontDestroyOnLoad(Object target) {
			var go = target is Component ? ((Component) target).gameObject : (GameObject) target;
			// The root of the target's hierarchy is kept, so passing a child keeps its whole tree;
			// Unity honours only root objects and logs a warning for a child.
			go.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T) FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type, bool includeInactive = false) {
			return Engine.objects.Where(o => o.live && !o.destroyed && (includeInactive || o.activeInHierarchy))
				.SelectMany(o => new Object[] { o }.Concat(o.components)).Where(type.IsInstanceOfType).ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool activeSelf_ = true, live, template, keep;
		Transform _transform;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			live = !Engine.Loading;
			Engine.objects.Add(this);
			_transform = new Transform();
			Attach(_transform);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy {
			get { return activeSelf_ && !template && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (value == activeSelf_) return;
			activeSelf_ = value;
			Refresh();
		}

		// Brings Awake, OnEnable and OnDisable up to date with the tree's active flags.
		// Awake comes first for the whole tree, then OnEnable, so that an OnEnable finds its children awake.
		internal void Refresh() {
			if (destroyed) return;
			var tree = GetComponentsInChildren<Component>(true);
			foreach (var c in tree) c.Awaken();
			foreach (var c in tree) c.Refresh();
		}

		internal void Attach(Component c) {
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			var c = (Component) Activator.CreateInstance(type, true);
			Attach(c);
			if (Engine.Loading && !live) Engine.Enqueue(c);
			else c.Refresh();
			return c;
		}

		public T GetComponent<T>() { return (T) (object) GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive) {
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.transform.children) Collect(child.gameObject, list, includeInactive);
		}
		public T GetComponentInParent<T>() {
			for (var t = transform; t != null; t = t.parent) {
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool received = false;
			foreach (var c in components.ToList())
				received |= value == null ? Engine.Call(c, methodName) : Engine.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver) {
			if (!activeInHierarchy) return;
			SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.children.ToList()) child.gameObject.BroadcastMessage(methodName, value, options);
		}

		/// <summary>
		/// Compares the whole name only, so a "parent/child" path finds nothing, unlike Unity's
		/// GameObject.Find, which accepts paths.
		/// </summary>
		public static GameObject Find(string name) {
			return Engine.objects.FirstOrDefault(o => o.live && o.activeInHierarchy && o.name == name);
		}
	}

	public class Component : Object {
		internal GameObject go;
		internal bool awoken, enabledCalled;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		internal virtual bool IsEnabled { get { return true; } }

		internal void Awaken() {
			if (!destroyed && go.live && !awoken && go.activeInHierarchy) { awoken = true; Engine.Call(this, "Awake"); }
		}

		internal void Refresh() {
			if (destroyed || !go.live) return;
			Awaken();
			bool act = go.activeInHierarchy;
			bool on = act && IsEnabled && !destroyed;
			if (on && !enabledCalled) { enabledCalled = true; Engine.Call(this, "OnEnable"); }
			else if (!on && enabledCalled) {
				enabledCalled = false;
				Engine.Call(this, "OnDisable");
				if (!act && this is MonoBehaviour) ((MonoBehaviour) this).StopAllCoroutines();
			}
		}

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			go.SendMessage(methodName, value, options);
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver) {
			go.BroadcastMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component {
		bool _enabled = true;
		internal bool started;
		public bool enabled {
			get { return _enabled; }
			set { if (_enabled != value) { _enabled = value; Refresh(); } }
		}
		internal override bool IsEnabled { get { return _enabled; } }
		public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
		internal bool IsRunning { get { return !destroyed && _enabled && awoken && go.activeInHierarchy; } }
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float resumeAt;
		internal Coroutine waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		List<Coroutine> coroutines = new List<Coroutine>();
		class Invocation { public string method; public float at, repeat; }
		List<Invocation> invokes = new List<Invocation>();

		public Coroutine StartCoroutine(IEnumerator routine) {
			var co = new Coroutine();
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName) {
			var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return StartCoroutine((IEnumerator) m.Invoke(this, null));
		}
		public void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
		public void StopCoroutine(IEnumerator routine) { StopCoroutine(coroutines.FirstOrDefault(c => c.stack.Contains(routine))); }
		public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }

		public void Invoke(string methodName, float time) { invokes.Add(new Invocation { method = methodName, at = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invokes.Add(new Invocation { method = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
		public bool IsInvoking(string methodName) { return invokes.Any(i => i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }

		internal void StopAll() { StopAllCoroutines(); invokes.Clear(); }

		// Runs the due invokes and resumes the coroutines, once a frame after Update.
		internal void Tick() {
			foreach (var inv in invokes.ToList()) {
				if (inv.at > Time.time || !invokes.Contains(inv)) continue;
				if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
				Engine.Call(this, inv.method);
			}
			foreach (var co in coroutines.ToList())
				if (!co.done && co.resumeAt <= Time.time && (co.waitFor == null || co.waitFor.done)) Step(co);
		}

		void Step(Coroutine co) {
			co.waitFor = null;
			while (co.stack.Count > 0 && !co.done) {
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.stack.Clear(); continue; }
				if (!more) { co.stack.Pop(); continue; }
				var cur = top.Current;
				if (cur is IEnumerator) { co.stack.Push((IEnumerator) cur); continue; }
				if (cur is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds) cur).seconds;
				else if (cur is Coroutine) co.waitFor = (Coroutine) cur;
				else co.resumeAt = Time.time + Time.deltaTime * 0.5f;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}
	}

	public class Transform : Component, IEnumerable {
		internal List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p, bool worldPositionStays = true) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) { position = pos; rotation = rot; }
			gameObject.Refresh();
		}

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition); }
			set {
				if (_parent == null) { localPosition = value; return; }
				var s = _parent.lossyScale;
				var v = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
				localPosition = new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
			}
		}
		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Transform Find(string name) {
			Transform t = this;
			foreach (var part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) {
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(x, y, z);
			else rotation = Quaternion.Euler(x, y, z) * rotation;
		}
		public void SetAsLastSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Add(this); } }
	}

	public static class Application {
		public static int targetFrameRate;
		public static bool runInBackground;
		public static int loadedLevel;
		/// <summary>
		/// Fixed value: the platform is always reported as the Linux player, whatever the host runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// Comes from the GAME_SAVE_DIR environment variable or, without it, the working directory,
		/// not from the application data folder Unity picks per platform.
		/// </summary>
		public static string persistentDataPath {
			get { return Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? "."); }
		}
		public static void LoadLevel(int index) { Engine.LoadLevel(index); }
		/// <summary>
		/// Only writes a log line; unlike Unity's Quit, the process keeps running and frames go on.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public static class Time {
		/// <summary>
		/// Every frame advances game time by exactly this step, whatever the wall clock does,
		/// whereas Unity measures each frame's real duration.
		/// </summary>
		public const float step = 1f / 30;
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Simulated like the rest: it is frames times step and never reads a real clock, unlike
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		internal static void Reset() { timeScale = 1; time = unscaledTime = 0; frameCount = 0; }
		internal static void Advance() {
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			unscaledTime += step;
		}
	}

	public static class Debug {
		/// <summary>
		/// All levels go to standard error as one line, with warnings, errors and exceptions marked
		/// only by a prefix; the context object of the overload below is ignored.
		/// </summary>
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogException(Exception e) { Log("Exception: " + e); }
	}

	public static class Input {
		internal static KeyCode[] down = new KeyCode[0];
		/// <summary>
		/// Reads only the keys the host passed to Engine.Frame for this frame, never a keyboard.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
	}

	public static class SystemInfo {
		// One device per save folder, so that two copies of the game on one machine are two devices.
		public static string deviceUniqueIdentifier {
			get { return Environment.MachineName + "-" + (Application.persistentDataPath.GetHashCode() & 0x7fffffff).ToString("x"); }
		}
	}

	public static class RenderSettings {
		public static bool fog;
		public static float fogStartDistance, fogEndDistance, ambientIntensity;
		public static Color fogColor, ambientLight;
	}

	public static class Resources {
		// A text file gives a TextAsset, a prefab the host declared its template; other art is missing and gives a
		// blank placeholder of the type the caller casts it to.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Object Load(string path) {
			// Unlike Unity, which gives null for a path with no asset, this never returns null: a
			// missing path always becomes some blank object.
			var res = Engine.Load(path);
			if (res != null) return res;
			var type = CallerCast(new System.Diagnostics.StackFrame(1));
			Object blank = type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(2, 2)
				: type == typeof(Material) ? new Material() : (Object) Engine.Clone(new GameObject(), null);
			blank.name = path;
			return blank;
		}

		// The type named by the first castclass or isinst after the call to Load in the caller's code.
		static Type CallerCast(System.Diagnostics.StackFrame frame) {
			var m = frame.GetMethod();
			var il = m == null ? null : m.GetMethodBody().GetILAsByteArray();
			int at = frame.GetILOffset();
			if (il == null || at < 0) return null;
			for (int i = at; i < Math.Min(il.Length - 4, at + 24); i++) {
				if (il[i] != 0x74 && il[i] != 0x75) continue;
				try { return m.Module.ResolveType(BitConverter.ToInt32(il, i + 1)); }
				catch (ArgumentException) { }
			}
			return null;
		}
	}

	public class TextAsset : Object {
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}
	public class Texture : Object {
		public int width, height;
	}
	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Nothing here decodes images: the texture stays blank.
		public bool LoadImage(byte[] bytes) { return bytes != null && bytes.Length > 0; }
	}
	public class Shader : Object { }
	public class Material : Object {
		public Texture mainTexture;
		public Color color = Color.white;
		public int renderQueue = 3000;
		public Shader shader;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
		/// <summary>
		/// Both properties share one Material object, whereas in Unity reading material gives the
		/// renderer its own copy of the shared one.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		/// <summary>
		/// Only one material is held: the getter wraps it in a one-item array and the setter keeps
		/// the first, whereas Unity keeps one per submesh.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { material = value.FirstOrDefault(); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class Camera : Behaviour {
		public float fieldOfView = 60, orthographicSize = 1;
		public bool orthographic;
		public RenderTexture targetTexture;
	}
	public class RenderTexture : Texture { }
	public class Light : Behaviour {
		public float intensity = 1;
		public Color color = Color.white;
	}
	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public bool enableEmission = true;
		public float duration = 1;
		/// <summary>
		/// Play and Stop only flip isPlaying and Clear does nothing; no particles are simulated.
		/// </summary>
		public void Play(bool withChildren = true) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}
	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	/// <summary>
	/// The type argument is ignored, so AddComponent adds no required component here, whereas Unity
	/// adds it along with the component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
}

namespace UnityEngine.UI { class Namespace { } }
namespace UnityEngine.Networking { class Namespace { } }
namespace UnityEditor { class Namespace { } }
