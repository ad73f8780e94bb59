using System;

/// <summary>
/// A part of the game that the boot starts: bootstrap on every bootable first, then, once the settings and
/// data are read, bootstrapDidComplete on those that ask for it. Each completion is called once.
/// </summary>
public interface IBootable {
	void bootstrap(Action completion);
	bool shouldCallBootstrapDidComplete();
	void bootstrapDidComplete(Action completion);
}
