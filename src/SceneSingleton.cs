using UnityEngine;

// One instance per scene, found in the loaded scene when first asked for.
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}
}
