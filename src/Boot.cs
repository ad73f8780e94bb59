using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the game from the boot object: the pre-boot, bootstrap on every IBootable, the settings and the
/// data files, bootstrapDidComplete on those that ask for it, BootstrapDidCompleteNotification, and then
/// the game's start after loading.
/// </summary>
public class Boot : MonoBehaviour {

	public bool isComplete { get; private set; }

	void Start() {
		StartCoroutine(runBoot());
	}

	IEnumerator runBoot() {
		MDebug.LogGreen("[Boot] Booting");
		GameFlowController flow = GetComponent<GameFlowController>() ?? gameObject.AddComponent<GameFlowController>();
		// The scene's watcher of the application coming back from the background, which the flow expects.
		gameObject.AddComponent<ApplicationPauseController>();
		flow.preBoot();

		List<IBootable> bootables = findBootables();
		foreach (IBootable bootable in bootables) {
			bool done = false;
			MDebug.Log("[Boot] bootstrap " + bootable.GetType().Name);
			bootable.bootstrap(() => done = true);
			while (!done) {
				yield return null;
			}
		}

		EnvironmentController.load();
		CommandDispatch.dispatcher.dispatchDataFiles();

		foreach (IBootable bootable in bootables) {
			if (!bootable.shouldCallBootstrapDidComplete()) {
				continue;
			}
			bool done = false;
			MDebug.Log("[Boot] bootstrapDidComplete " + bootable.GetType().Name);
			bootable.bootstrapDidComplete(() => done = true);
			while (!done) {
				yield return null;
			}
		}

		NotificationServer.instance.postNotification("BootstrapDidCompleteNotification");
		flow.gameStartAfterLoad();
		isComplete = true;
		MDebug.LogGreen("[Boot] Boot complete");
	}

	/// <summary>
	/// One of each bootable MonoBehaviour type in the game (and in any assembly built on it), leaving out a
	/// type that a bootable subclass stands for: the one in the scene, or one made (from its view when there is one).
	/// </summary>
	static List<IBootable> findBootables() {
		Assembly game = typeof(IBootable).Assembly;
		List<Type> types = AppDomain.CurrentDomain.GetAssemblies()
			.Where(a => a == game || a.GetReferencedAssemblies().Any(r => r.Name == game.GetName().Name))
			.SelectMany(a => a.GetTypes())
			.Where(t => typeof(IBootable).IsAssignableFrom(t) && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
			.ToList();
		types.RemoveAll(t => types.Any(other => other != t && t.IsAssignableFrom(other)));
		types.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));

		List<IBootable> bootables = new List<IBootable>();
		foreach (Type type in types) {
			object found = UnityEngine.Object.FindObjectOfType(type);
			if (found == null) {
				GameObject view = Resources.Load<GameObject>("Views/" + type.Name);
				GameObject holder = view != null ? Instantiate(view) : new GameObject(type.Name);
				holder.name = type.Name;
				found = holder.GetComponent(type) ?? holder.AddComponent(type);
			}
			bootables.Add((IBootable)found);
		}
		return bootables;
	}
}
