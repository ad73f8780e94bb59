/*
 * Pairs a target effect with its end time; when none is given, it builds one from the effect's own
 * end time.
 */
using System;

[Serializable]
public class AppliedEffect {
    public TargetEffect effect;
    public ActualEndTime endTime;

    public AppliedEffect(TargetEffect effect, ActualEndTime? endTime = null) {
        this.effect = effect;
        this.endTime = endTime.HasValue ? endTime.Value : new ActualEndTime(effect.endTime, 3);
    }
}
