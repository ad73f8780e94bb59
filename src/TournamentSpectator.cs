using UnityEngine;

public class TournamentSpectator : MonoBehaviour
{
    private float baseYPosition;
    private float currentYTarget;
    private bool bootStrapped = false;

    void Awake()
    {
        // The rest height is taken once, when the spectator wakes (it may start disabled while
        // idle), so a spectator disabled mid-hop keeps its true base and its first hop is kept.
        if (!bootStrapped) {
            this.baseYPosition = this.transform.localPosition.y;
            this.currentYTarget = this.baseYPosition;
            bootStrapped = true;
        }
    }

    public void updatePosition(float offset = 0) {
        this.currentYTarget = this.baseYPosition + offset;
        if (this.currentYTarget != this.transform.localPosition.y) {
            // Spectators stay disabled while idle and only run Update while moving.
            this.enabled = true;
        }
    }

    void Update()
    {
        if (this.transform.localPosition.y != this.currentYTarget) {
            var finalPos = this.transform.localPosition;
            finalPos.y = this.currentYTarget; 
            // Rising to a cheer is four times faster than settling back down.
            var speed = this.currentYTarget != this.baseYPosition ? 1f : 0.25f;
            this.transform.localPosition = Vector3.MoveTowards(this.transform.localPosition, finalPos, speed * Time.deltaTime);
        } else {
            this.enabled = false;
        }
    }

}
