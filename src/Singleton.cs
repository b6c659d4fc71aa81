using UnityEngine;

// One instance kept across scenes; made on first use when no scene holds one.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T _instance;

	public static T Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<T>();
				if (_instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					_instance = go.AddComponent<T>();
					DontDestroyOnLoad(go);
				}
			}
			return _instance;
		}
	}
}
