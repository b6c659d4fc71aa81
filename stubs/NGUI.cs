// Stand-in for NGUI: widgets that keep their state, buttons, inputs, grids and lists.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100, height = 100, depth;

	public float alpha { get { return color.a; } set { color.a = value; } }
	public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
	public string spriteName;

	// No atlas here to size it by: snaps it to whole pixels.
	public void MakePixelPerfect() {
		var p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}
}

public class UITexture : UIWidget {
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour {
	public float alpha = 1;
	public int depth;
}

public class UIProgressBar : MonoBehaviour {
	public float alpha = 1;
	float _value = 1;
	UIWidget _foreground;

	public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
	// The bar's fill; a child sprite made on first use when the scene gave none.
	public UIWidget foregroundWidget {
		get {
			if (_foreground == null) {
				_foreground = new GameObject("Foreground").AddComponent<UISprite>();
				_foreground.transform.SetParent(transform, false);
			}
			return _foreground;
		}
		set { _foreground = value; }
	}
}

public class UIButton : MonoBehaviour {
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string pressedSprite, hoverSprite;
	public bool isEnabled = true;
	string _normalSprite;

	// Also shown at once on the button's own sprite, as the button is in its normal state here.
	public string normalSprite {
		get { return _normalSprite; }
		set {
			_normalSprite = value;
			var sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	// The host's click: a disabled button takes none.
	void OnClick() {
		if (isEnabled && isActiveAndEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIInput : MonoBehaviour {
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string _value = "";

	// Setting it shows it on the label (this object's or a child's when none is set) and runs onChange when it changed.
	public string value {
		get { return _value; }
		set {
			value = value ?? "";
			if (label == null) label = GetComponentInChildren<UILabel>(true);
			if (label != null) label.text = value;
			if (value == _value) return;
			_value = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIGrid : MonoBehaviour {
	const float cell = 200;
	public int maxPerLine;

	// Lays the active children out in rows of maxPerLine (one row when 0), one cell apart.
	public void Reposition() {
		int i = 0;
		foreach (Transform child in transform) {
			if (!child.gameObject.activeSelf) continue;
			int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(x * cell, -y * cell, child.localPosition.z);
			i++;
		}
	}
}

public class UIScrollView : MonoBehaviour {
	public Vector3 currentMomentum;

	// Back to the start of the list: nothing scrolls here, so it only stops the motion.
	public void ResetPosition() { currentMomentum = Vector3.zero; }
}

public class UIWrapContent : MonoBehaviour {
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);
	public OnInitializeItem onInitializeItem;
	public int minIndex, maxIndex;

	// Each child row i shows item -i, as the list stands at its start.
	public void UpdateAllItems() {
		int i = 0;
		foreach (Transform child in transform) {
			if (onInitializeItem != null) onInitializeItem(child.gameObject, i, -i);
			i++;
		}
	}
}

public class EventDelegate {
	public delegate void Callback();
	Callback callback;

	public EventDelegate(Callback callback) { this.callback = callback; }

	public void Execute() { if (callback != null) callback(); }

	public static void Set(List<EventDelegate> list, Callback callback) {
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static void Execute(List<EventDelegate> list) {
		foreach (var d in list.ToArray()) d.Execute();
	}
}

// NGUI lets a list of delegates be set in place: onClick.Set(Close).
public static class EventDelegateList {
	public static void Set(this List<EventDelegate> list, EventDelegate.Callback callback) { EventDelegate.Set(list, callback); }
}

public static class NGUITools {
	// The prefab's copy, put under parent with its local position, rotation and scale kept.
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		var go = (GameObject) Object.Instantiate(prefab);
		if (parent != null) {
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		return go;
	}
}
