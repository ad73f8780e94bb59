using UnityEngine;

/// <summary>
/// A MonoBehaviour of which one lives. Reading instance finds the live one, or makes it on its own
/// GameObject (from its view under Resources/Views when one exists).
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour {

	static T sharedInstance;

	public static T instance {
		get {
			if (sharedInstance == null) {
				sharedInstance = FindObjectOfType<T>();
			}
			if (sharedInstance == null) {
				GameObject view = Resources.Load<GameObject>("Views/" + typeof(T).Name);
				GameObject holder = view != null ? Instantiate(view) : new GameObject(typeof(T).Name);
				holder.name = typeof(T).Name;
				if (sharedInstance == null) {
					sharedInstance = holder.GetComponent<T>() ?? holder.AddComponent<T>();
				}
			}
			return sharedInstance;
		}
	}

	protected virtual void Awake() {
		if (sharedInstance == null) {
			sharedInstance = this as T;
		}
	}

	protected virtual void OnDestroy() {
		if (sharedInstance == this) {
			sharedInstance = null;
		}
	}
}
