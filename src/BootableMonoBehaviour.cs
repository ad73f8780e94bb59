using System;
using UnityEngine;

/// <summary>
/// A MonoBehaviour that takes part in the boot; by default each phase only completes.
/// </summary>
public abstract class BootableMonoBehaviour : MonoBehaviour, IBootable {

	public virtual void bootstrap(Action completion) {
		completion();
	}

	public virtual bool shouldCallBootstrapDidComplete() {
		return false;
	}

	public virtual void bootstrapDidComplete(Action completion) {
		completion();
	}
}
