/*
 * Moves the room camera rig between a training pose and a tournament pose, blending position,
 * rotation and the orthographic size of every camera under the rig. Both switches go through
 * runCameraTransition, which snaps when the duration is zero or else animates with an eased ramp.
 * An animated blend posts notifications for the move sound, for the tournament lights and for
 * arrival at the tournament. On Awake and on every UnloadState notification the rig snaps to the
 * training pose.
 */
using UnityEngine;

public class RoomTransition : SingletonMono<RoomTransition> {

    public Transform trainingRoom;
    public Transform tournamentRoom;
    public Transform roomCamera;
    public Transform trainingCameraPos;
    public Transform tournamentCameraPos;
    public float trainingCameraSize;
    public float tournamentCameraSize;
    public float dropDuration = 2;
    public float raiseDuration = 2;

    public AnimationCurve trainingRoomDropCurve;
    public AnimationCurve trainingRoomRiseCurve;
    public AnimationCurve tournamentRoomDropCurve;
    public AnimationCurve tournamentRoomRiseCurve;
    /// <summary>
    /// Every camera under roomCamera, gathered once in Awake; all get the same size.
    /// </summary>
    Camera[] cameras;

    /// <summary>
    /// True from the start of an animated blend until its completion callback runs; the instant
    /// switch clears it.
    /// </summary>
    public bool isTransitioning;

    protected override void Awake()
    {
        base.Awake();
        cameras = roomCamera.GetComponentsInChildren<Camera>();
        SwitchToTrainingInstant();
    }

    void OnEnable()
    {
        NotificationServer.instance.addObserver(this.gameObject, "UnloadState", SwitchToTrainingInstant);
    }

    void OnDisable()
    {
        NotificationServer.instance.removeObserver(this.gameObject, "UnloadState");
    }

    public void SwitchToTournament()
    {
        // The tournament switch uses raiseDuration and the training switch uses dropDuration.
        runCameraTransition(raiseDuration, trainingCameraPos, tournamentCameraPos, trainingCameraSize, tournamentCameraSize);
    }

    public void SwitchToTraining()
    {
        runCameraTransition(dropDuration, tournamentCameraPos, trainingCameraPos, tournamentCameraSize, trainingCameraSize);
    }

    void SwitchToTrainingInstant()
    {
        // A blend still running would go on moving the camera from the snapped pose.
        StopAllCoroutines();
        isTransitioning = false;
        runCameraTransition(0.0f, trainingCameraPos, trainingCameraPos, trainingCameraSize, trainingCameraSize);
    }

    void runCameraTransition(float duration, Transform start, Transform end, float startSize, float endSize)
    {
        // If the camera already sits at the target position nothing happens, not even the size
        // change, so repeat calls do nothing.
        if (roomCamera.position == end.position) { return;}
        if(duration == 0)
        {
            roomCamera.position = end.position;
            roomCamera.rotation = end.rotation;
            for(int i = 0; i < cameras.Length; i++)
            {
                cameras[i].orthographicSize = endSize;
            }
            return;
        }
        isTransitioning = true;
        AnimationHelper.playAfterDelay(this, 0.1f, () => { NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_camera_move"); });
        AnimationHelper.lerpMe(this, duration, ((float t) => {
            // Each frame interpolates from the start transform, not the camera's current pose,
            // using the eased t.
            roomCamera.position = Vector3.Lerp(start.position, end.position, SeamlessRamp(t));
            roomCamera.rotation = Quaternion.Slerp(start.rotation, end.rotation, SeamlessRamp(t));
            for(int i = 0; i < cameras.Length; i++)
            {
                cameras[i].orthographicSize = Mathf.Lerp(startSize, endSize, SeamlessRamp(t));
            }
        }), () => { 
            isTransitioning = false;
            if (end == tournamentCameraPos) {

                NotificationServer.instance.postNotification("CameraAtTournament");
            }
        });
        if (end == tournamentCameraPos) {
            // Lights fire at 80% of the blend, for example 1.6 s into a 2 s move.
            AnimationHelper.playAfterDelay(this, duration*0.8f, () => {
                NotificationServer.instance.postNotification("TournamentLightsActivate");
            });
        }
    }

    void runLights() 
    {
        
    }

    float SeamlessRamp(float x)
    {
        // Eases t with a sine term: x = 0 gives 0, x = 0.25 gives about 0.091, x = 0.5 gives 0.5,
        // x = 0.75 about 0.909 and x = 1 gives 1, so motion starts and ends slowly and is fastest
        // mid-way.
        float r = x-0.15915494f*Mathf.Sin(x*2.0f*Mathf.PI);
        return r;
    }
}
