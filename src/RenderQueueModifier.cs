using UnityEngine;

// Draws this object's renderers just above a widget.
public class RenderQueueModifier : MonoBehaviour {
	public void Apply(UIWidget widget) {
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) {
			r.material.renderQueue = 3000 + widget.depth + 1;
		}
	}
}
