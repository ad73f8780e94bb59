/*
 * Makes a stand of spectators cheer. A tower destruction triggers a big cheer and a small event
 * triggers a small one. Every 0.02 s a cheer lifts a random half of the spectators by one of 20
 * precomputed offsets, then settles them all. A running big cheer cannot be replaced by a small
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TournamentStand: MonoBehaviour
{
    TournamentSpectator[] children;
    List<float> offsets = new List<float>();
    bool isRunningBig = false;

    void OnEnable()
    { 
        NotificationServer.instance.addObserver(gameObject, "TowerDestroyed", runBigCheeer);
        NotificationServer.instance.addObserver(gameObject, "TournamentSmallEvent", runSmallCheer);

        // Spectators and offsets are gathered only on the first enable, so later enables reuse
        // them.
        if (children == null || children.Length == 0) {
            children = GetComponentsInChildren<TournamentSpectator> (true);
            for (int i = 0; i < 20; i++) {
                offsets.Add (UnityEngine.Random.Range(0f, 0.4f));
            }
        }
    }

    void OnDisable() 
    {
        NotificationServer.instance.removeObserver(gameObject, "TowerDestroyed");
        NotificationServer.instance.removeObserver(gameObject, "TournamentSmallEvent");
        // A cheer stopped with the stand ends here: later cheers run and the spectators settle.
        isRunningBig = false;
        for (int i = 0; i < children.Length; i++) children[i].updatePosition(0);
    }

    void runBigCheeer() {
        runAnimations(1.0f, 2.0f, true);
    }

    void runSmallCheer() {
        runAnimations(0.3f, 1.25f, false);
    }

    /// <summary>
    /// Small cheers are dropped while a big one runs; any other request restarts the cheer.
    /// </summary>
    void runAnimations(float multipler, float duration, bool isBig) {
        if (!isRunningBig || isBig) {
            StopAllCoroutines();
            StartCoroutine(runAnimation(multipler, duration, isBig));
        }
    }

    IEnumerator runAnimation(float multiplier, float duration, bool isBig) {
        isRunningBig = isBig;
        float endTime = Time.time + duration;
        int index = UnityEngine.Random.Range(0, 20);
        var wait = new WaitForSeconds(0.02f);
        while (Time.time < endTime) {
            for (int i = 0 ; i < children.Length; i++) {
                if (UnityEngine.Random.value > 0.5f) {
                    // Offsets cycle from a random start; the small cheer's 0.3 multiplier caps
                    // hops at 0.12.
                    children[i].updatePosition(multiplier * offsets[(index++) % offsets.Count]);
                }
            }
            yield return wait;
        }
        for (int i = 0; i < children.Length; i++) {
            children[i].updatePosition(0);
        }
        isRunningBig = false;
    }

}
