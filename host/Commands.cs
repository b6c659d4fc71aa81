// The typed commands: each line does what a player's touch, a scene's wired button or a look at the screen would.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using HedgehogTeam.EasyTouch;
using UnityEngine;

/// <summary>
/// Turns one typed line into a game action and a one-line answer. Resolve walks a dotted path to an
/// object, Call and Touch act on it, and Describe prints values. Call, Touch and type run one
/// engine frame afterwards so their effects show in the answer; a failure inside any command
/// becomes an "error:" line instead of ending the loop.
/// </summary>
public static class Commands {
	/// <summary>
	/// Lookups reach private and static members too, and FlattenHierarchy lets static members
	/// declared on a base class be found through a subclass.
	/// </summary>
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

	public static string Run(string line) {
		// At most three words: the command, its first argument, and the remainder kept whole, e.g.
		// "call ShopPanel.Buy normal1 2" gives "call", "ShopPanel.Buy", "normal1 2".
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		string arg = words.Length > 1 ? words[1] : null;
		string rest = words.Length > 2 ? words[2] : "";
		string path = words.Length > 2 ? arg + " " + rest : arg;	// a child's name may hold a space ("slots 0")
		try {
			switch (words[0]) {
			case "wait":
				float seconds = float.Parse(arg, CultureInfo.InvariantCulture);
				// The frame count rounds up, e.g. 0.5 s with a step of 0.02 runs 25 frames and
				// 0.01 s still runs one; zero or negative seconds run none.
				int frames = Mathf.CeilToInt(seconds / Time.step);
				for (int i = 0; i < frames; i++) Engine.Frame();
				return "waited " + seconds + " s";
			case "call":
				// Answer adds " -> value" only for a non-null result, so a void method answers
				// just "called ...".
				return "called " + arg + Answer(Call(arg, rest));
			case "click":
				return Touch(path, "clicked ", go => go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver));
			case "press":
				// A press is sent as a down then an up, both before the single frame Touch runs.
				return Touch(path, "pressed ", go => { go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver); go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver); });
			case "swipe":
				string[] s = rest.Split(' ');
				// Any direction word other than "left" swipes right, and the length defaults to
				// 200. The target is arg alone because rest holds the direction.
				var gesture = new Gesture { swipe = s[0] == "left" ? EasyTouch.SwipeDirection.Left : EasyTouch.SwipeDirection.Right, touchCount = 1,
					swipeLength = s.Length > 1 ? float.Parse(s[1], CultureInfo.InvariantCulture) : 200 };
				return Touch(arg, "swiped ", go => go.SendMessage("OnSwipe", gesture, SendMessageOptions.DontRequireReceiver));
			case "drag":
				string[] d = rest.Split(' ');
				// Both offsets are required; a missing one throws and is answered as an error.
				var delta = new Vector2(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture));
				return Touch(arg, "dragged ", go => go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver));
			case "type":
				object field = Resolve(arg);
				(field as UIInput ?? (field is GameObject ? (GameObject) field : ((Component) field).gameObject).GetComponent<UIInput>()).value = rest;
				Engine.Frame();
				return "typed \"" + rest + "\" into " + arg;
			case "key":
				// The key name is parsed against KeyCode's member names and passed into one frame.
				Engine.Frame((KeyCode) Enum.Parse(typeof(KeyCode), arg));
				return "pressed key " + arg;
			case "show":
				return Show(Resolve(path));
			case "get":
				return arg + " = " + Describe(Resolve(arg));
			case "scene":
				// Only root transforms are listed, inactive ones included and marked.
				return "scene " + Application.loadedLevel + ": " + string.Join(", ", UnityEngine.Object.FindObjectsOfType(typeof(Transform), true)
					.Cast<Transform>().Where(t => t.parent == null).Select(t => t.name + (t.gameObject.activeSelf ? "" : " (inactive)")));
			default:
				return "unknown command: " + words[0];
			}
		}
		catch (Exception e) {
			// Reflection wraps a called method's exception; unwrapping reports the game's own
			// message.
			if (e is TargetInvocationException) e = e.InnerException;
			return "error: " + e.Message;
		}
	}

	static string Answer(object result) {
		return result == null ? "" : " -> " + Describe(result);
	}

	// The object a path names: <Type>[.field|.property|.index|.#child...]; a Type alone names its live object, or the static class (or a component's class, for its static members).
	public static object Resolve(string path) {
		// e.g. "ShopPanel.crateButtons.0.#Label" finds the live ShopPanel, reads its field, takes
		// element 0 of the list, then the child named Label.
		string[] parts = path.Split('.');
		Type type = FindType(parts[0]);
		object current = type;
		if (typeof(UnityEngine.Object).IsAssignableFrom(type)) {
			// When several exist, an object active in the hierarchy is preferred over inactive
			// ones.
			current = UnityEngine.Object.FindObjectsOfType(type, true).OrderBy(o => ((Component) o).gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
			// With none in the scene, the class itself still names its static members.
			if (current == null && (parts.Length < 2 || type.GetMember(parts[1], All & ~BindingFlags.Instance).Length == 0))
				throw new Exception("no " + parts[0] + " in the scene");
			// With no instance found, the Type itself stays current, and Step then reads static
			// members with a null target.
			current = current ?? type;
		}
		foreach (string part in parts.Skip(1)) current = Step(current, part);
		return current;
	}

	static object Step(object current, string part) {
		int index;
		if (part.StartsWith("#")) {
			Transform t = current is GameObject ? ((GameObject) current).transform : ((Component) current).transform;
			string name = part.Substring(1);
			// A numeric name picks the child by index; any other name is looked up with
			// Transform.Find.
			return int.TryParse(name, out index) ? t.GetChild(index).gameObject : t.Find(name).gameObject;
		}
		// A number indexes a list; on any other object it is looked up as a member name.
		if (current is IList && int.TryParse(part, out index)) return ((IList) current)[index];
		Type type = current as Type ?? current.GetType();
		object target = current is Type ? null : current;
		// Fields are tried before properties, so a field hides a property of the same name.
		FieldInfo field = type.GetField(part, All);
		if (field != null) return field.GetValue(target);
		PropertyInfo prop = type.GetProperty(part, All);
		if (prop != null) return prop.GetValue(target);
		throw new Exception(type.Name + " has no " + part);
	}

	static Type FindType(string name) {
		// The full name is tried in UserData's assembly first, then the first type in Engine's
		// assembly with that short name.
		Type type = typeof(UserData).Assembly.GetType(name) ?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
		if (type == null) throw new Exception("no type " + name);
		return type;
	}

	static object Call(string path, string args) {
		// The last dot splits the target from the method, e.g. "ShopPanel.Buy" gives target
		// "ShopPanel" and method "Buy".
		int dot = path.LastIndexOf('.');
		object target = Resolve(path.Substring(0, dot));
		string name = path.Substring(dot + 1);
		string[] words = args.Length == 0 ? new string[0] : args.Split(' ');
		Type type = target as Type ?? target.GetType();
		// The first method with that name that can take the given words, with defaults covering
		// any parameters left over, is chosen.
		MethodInfo method = type.GetMethods(All).FirstOrDefault(m => m.Name == name && words.Length <= m.GetParameters().Length
			&& m.GetParameters().Skip(words.Length).All(p => p.HasDefaultValue));
		if (method == null) throw new Exception(type.Name + " has no " + name + " taking " + words.Length + " arguments");
		ParameterInfo[] ps = method.GetParameters();
		// e.g. Buy(string id, int count = 1) called with "normal1" gets the values "normal1" and
		// 1.
		object[] values = ps.Select((p, i) => i < words.Length ? Convert(words[i], p.ParameterType) : p.DefaultValue).ToArray();
		object result = method.Invoke(target is Type ? null : target, values);
		Engine.Frame();
		return result;
	}

	static object Convert(string word, Type type) {
		// Enums parse by member name and strings pass unchanged; other types use the invariant
		// culture, so "0.5" always reads with a dot.
		if (type.IsEnum) return Enum.Parse(type, word);
		if (type == typeof(string)) return word;
		return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
	}

	static string Touch(string path, string verb, Action<GameObject> touch) {
		object target = Resolve(path);
		GameObject go = target is GameObject ? (GameObject) target : ((Component) target).gameObject;
		// A hidden object or disabled button gets no message and no frame, as a real touch would
		// not reach it.
		if (!go.activeInHierarchy) return path + " is not shown";
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return path + " is disabled";
		touch(go);
		Engine.Frame();
		return verb + path;
	}

	// An object's fields one level deep.
	static string Show(object obj) {
		var sb = new StringBuilder(Describe(obj));
		Type type = obj.GetType();
		// Public instance fields are always listed, skipping obsolete ones; properties only for
		// types from Engine's assembly, declared on the type itself, readable and without
		// indexers.
		var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsDefined(typeof(ObsoleteAttribute)));
		foreach (FieldInfo f in fields) sb.Append("\n  " + f.Name + ": " + Describe(f.GetValue(obj)));
		if (type.Assembly == typeof(Engine).Assembly)
			foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
				sb.Append("\n  " + p.Name + ": " + Describe(p.GetValue(obj)));
		Transform t = obj is GameObject ? ((GameObject) obj).transform : obj is Component ? ((Component) obj).transform : null;
		if (t != null && t.childCount > 0)
			sb.Append("\n  children: " + string.Join(", ", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name + (t.GetChild(i).gameObject.activeSelf ? "" : " (inactive)"))));
		return sb.ToString();
	}

	// One line for a value: widgets by what they show, objects by their active flag, lists by their elements.
	public static string Describe(object v) {
		// A destroyed Unity object compares equal to null through its overloaded ==, so it is
		// caught here before the type tests.
		if (v is UnityEngine.Object && (UnityEngine.Object) v == null) return "null";
		if (v == null) return "null";
		if (v is string) return "\"" + v + "\"";
		if (v is GameObject) return ((GameObject) v).name + (((GameObject) v).activeInHierarchy ? " (shown)" : " (hidden)");
		if (v is Component) {
			var c = (Component) v;
			string state = c.gameObject.activeInHierarchy ? " (shown)" : " (hidden)";
			if (v is UILabel) return "label \"" + ((UILabel) v).text + "\"" + state;
			if (v is UIButton) return "button " + (((UIButton) v).isEnabled ? "enabled" : "disabled") + state;
			if (v is UISprite) return "sprite \"" + ((UISprite) v).spriteName + "\"" + state;
			if (v is UIInput) return "input \"" + ((UIInput) v).value + "\"" + state;
			if (v is UIProgressBar) return "bar " + ((UIProgressBar) v).value.ToString("0.00", CultureInfo.InvariantCulture) + state;
			return c.GetType().Name + " " + c.name + state;
		}
		// Dictionaries and lists are described element by element with this same method.
		if (v is IDictionary) return "{" + string.Join(", ", ((IDictionary) v).Keys.Cast<object>().Select(k => k + ": " + Describe(((IDictionary) v)[k]))) + "}";
		if (v is IList) return "[" + string.Join(", ", ((IList) v).Cast<object>().Select(Describe)) + "]";
		if (v is IFormattable) return ((IFormattable) v).ToString(null, CultureInfo.InvariantCulture);
		// Game data types (not enums) show their public fields, each nested value through Short.
		if (v.GetType().Assembly == typeof(UserData).Assembly && !v.GetType().IsEnum)
			return "{" + string.Join(", ", v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + ": " + Short(f.GetValue(v)))) + "}";
		return v.ToString();
	}

	static string Short(object v) {
		// Nested lists, dictionaries and game data objects print only their type name, keeping the
		// output to one level.
		return v is IList || v is IDictionary || v != null && v.GetType().Assembly == typeof(UserData).Assembly && !v.GetType().IsEnum ? v.GetType().Name : Describe(v);
	}
}
