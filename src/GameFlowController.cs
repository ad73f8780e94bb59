/*
 * Runs app startup in two phases. preBoot, which comes first, turns on autosave, registers the
 * loot drop config methods and the narrativeSheet command, bootstraps the menus and turns off
 * multitouch. gameStartAfterLoad hands finalBootStep to AnimationHelper.playOnNextFrame.
 * finalBootStep first forces singleton creation by reflection, then queues a garbage collection,
 * preprocesses narrative events, tells the pause, segment, video, boot UI, test build and playtime
 * systems that booting is over, and closes the boot UI.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using UnityEngine;

public class GameFlowController : MonoBehaviour
{
	public bool limitFPSInEditor = true;
    public bool disableSound;

	public void preBoot() {
		MDebug.LogGreen("[GameFlowController] Pre boot");
		GameStateController.enableAutosave();

		LootDropTableController.instance.registerConfigsMethods();

        CommandDispatch.dispatcher.registerFunction("narrativeSheet", defineNarrativeSheet);

		MenuController.instance.bootstrap();

		Input.multiTouchEnabled = false;
	}

    private static void defineNarrativeSheet(Command theCommand)
    {
        // Argument 1 is the sheet file name and argument 2 the key, so "narrativeSheet intro K"
        // makes environment key K map to "narrativesheets_intro".
        string theFileName = theCommand[1];
        string theKey = theCommand[2];

        EnvironmentController.addEnvironmentValueForKey(theKey, "narrativesheets_" + theFileName);
        MDebug.LogPink("ADD " + theKey + " narrativesheets_" + theFileName);
    }

	public void gameStartAfterLoad() {
		MDebug.LogGreen("[GameFlowController] gameStartAfterLoad");
		AnimationHelper.playOnNextFrame(this, finalBootStep);
	}

	private void finalBootStep() {
		MDebug.LogGreen("[GameFlowController] finalBootStep");

		doPrecaching();

		// The collection is queued through playOnNextFrame rather than run here, after
		// doPrecaching has created the singletons.
		AnimationHelper.playOnNextFrame(this, ()=>
			{
				GC.Collect();
			});

		NarrativeEventManager.instance.preprocessEvents();

		ApplicationPauseController pauseController = UnityEngine.Object.FindObjectOfType<ApplicationPauseController>();
		pauseController.appDidCompleteBooting();

		SegmentController.appDidBoot();

		VideoOptionsPanel.BootApplyVideoPrefs();

		BootLoadingPanel.closeBootUI();

		TestBuildInfo.instance.init(EnvironmentController.boolForKey("autoTestingMode"));

		PlaytimeController.instance.playtimeShouldBegin();
	}

	void doPrecaching() {
		//Precache all of the singletons that haven't been instantiated yet
		IEnumerable<Type> singletons = Assembly.GetExecutingAssembly()
        .GetTypes()
        .Where((t) =>
        {
            // Only a type whose direct base is a SingletonMono<T> matches; a class deriving from
            // such a subclass is not included.
            return t.BaseType!=null && t.BaseType.IsGenericType
                && t.BaseType.GetGenericTypeDefinition() == typeof(SingletonMono<>);
        });
        foreach (Type tp in singletons) {
            // Only the side effect of reading the public static instance property matters; the
            // returned value is thrown away.
            tp.GetProperty (
                "instance",
                BindingFlags.Static | BindingFlags.Public |
                BindingFlags.FlattenHierarchy
                ).GetValue(null,null);
        }
	}

}
