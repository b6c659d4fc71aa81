using UnityEngine;

// A row of a UIWrapContent list, initialised by the list it belongs to.
public class UIWrapContentEntry : MonoBehaviour {
	protected void Awake() {
		UIWrapContent wrapContent = transform.parent.GetComponent<UIWrapContent>();
		if (wrapContent != null) {
			wrapContent.onInitializeItem += OnInitializeItem;
		}
	}

	public virtual void OnInitializeItem(GameObject go, int wrapIndex, int realIndex) {
	}
}
