/*
 * Every frame, turns the object to face the camera tagged "RoomCamera", or to face the same way as
 * that camera when lookAway is set.
 */
using UnityEngine;

public class Billboarder : MonoBehaviour
{
    private Vector3 lookAtPosition;

    private Camera theCamera;

    public bool lookAway = false;

    private void Update()
    {
        if(theCamera == null)
        {
            theCamera = GameObject.FindGameObjectWithTag("RoomCamera").GetComponent<Camera>();
        }

        if(lookAway)
        {
            transform.forward = theCamera.transform.forward;
        }
        else
        {
            transform.forward = -theCamera.transform.forward;
        }
    }
}
