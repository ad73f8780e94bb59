using UnityEngine;

/// <summary>
/// A MonoBehaviour of which one lives. Reading instance finds the live one, or makes it on its own
/// GameObject (from its view under Resources/Views when one exists).
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour {

	static T sharedInstance;
	// A holder made here with no view stands in until a view brings the real one (a panel's component,
	// made when the panel first shows); that one then takes its place.
	static bool sharedInstanceIsStandIn;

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
				sharedInstanceIsStandIn = view == null;
			}
			return sharedInstance;
		}
	}

	protected virtual void Awake() {
		if (sharedInstance != null && sharedInstanceIsStandIn && sharedInstance != this) {
			Destroy(sharedInstance.gameObject);
			sharedInstance = null;
		}
		if (sharedInstance == null) {
			sharedInstance = this as T;
			sharedInstanceIsStandIn = false;
		}
	}

	protected virtual void OnDestroy() {
		if (sharedInstance == this) {
			sharedInstance = null;
			sharedInstanceIsStandIn = false;
		}
	}
}
