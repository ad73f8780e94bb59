/*
 * Controls the highlight on a tournament athlete bar by setting its particle durations and
 * choosing which animator state to cross-fade to.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentAthleteBarHighlight : MonoBehaviour
{
    public Animator animator;
    public ParticleSystem[] particles;
    public Image arrowFillBar;

    public void updatedParticleDuration(float duration) {
        for(int i = 0; i < particles.Length; i++) {
            var main = particles[i].main;
            main.duration = duration;
        }
    }

    public void animateHighlight() {
        AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(0);
        if(clips == null || clips.Length <= 0) { return; }
        // While a fade-in or fade-out clip plays on layer 0 it blends into the cross-fade state,
        // otherwise it starts fading in; 0.05 is a normalized transition length.
        if(clips[0].clip.name == "TournamentAthleteBarFadeIn" ||
           clips[0].clip.name == "TournamentAthleteBarFadeOut") {
            animator.CrossFade("TournamentAthleteBarCrossFade", 0.05f);
        } else {
            animator.CrossFade("TournamentAthleteBarFadeIn", 0.05f);
        }
    }
}
