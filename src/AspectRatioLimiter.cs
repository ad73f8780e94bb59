/*
 * Letterboxes or pillarboxes every camera found at start to a fixed 16:9 view whenever the screen
 * size changes. A black background camera fills the bars, and the menu CanvasScaler's reference
 * height is stretched to match.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioLimiter : MonoBehaviour {
    private Camera[] cameras;
    private Vector2Int lastScreenSize;
    private Vector2 baseReferenceRes;
    private CanvasScaler scaler;

    void Start() {
        cameras = FindObjectsOfType<Camera>();
        scaler = MenuController.instance.GetComponent<CanvasScaler>();
        baseReferenceRes = scaler.referenceResolution;
        // This camera is created after the FindObjectsOfType call, so it is never resized. Its
        // lowest depth makes it render first, and its empty culling mask means it only clears to
        // black.
        var letterboxCam = new GameObject("Letterbox Cam").AddComponent<Camera>();
        letterboxCam.depth = Int32.MinValue;
        letterboxCam.clearFlags = CameraClearFlags.SolidColor;
        letterboxCam.backgroundColor = Color.black;
        letterboxCam.cullingMask = 0;
    }

    void Update() {
        var portrait = false;
        var forcedAspect = portrait ? 9f/16 : 16f/9;
        if (Screen.width != lastScreenSize.x || Screen.height != lastScreenSize.y) {
            lastScreenSize = new Vector2Int(Screen.width, Screen.height);
            float leftRightPad = 0;
            float topBottomPad = 0;
            float screenAspect = (float) Screen.width / Screen.height;
            // At 2400x1080 the screen aspect is 2.22, so leftRightPad = 1 - 1.78/2.22 = 0.2 and
            // the cameras get x 0.1 and width 0.8. The 0.005 margin skips near-matches.
            if (forcedAspect < screenAspect - .005f)
                leftRightPad = 1f - (forcedAspect / screenAspect);
            if (forcedAspect > screenAspect + .005f)
                topBottomPad = 1f - (screenAspect / forcedAspect);
            foreach (var c in cameras)
                c.rect = new Rect(leftRightPad/2f, topBottomPad/2f, 1f - leftRightPad, 1f - topBottomPad);
            // Only top and bottom bars change the scale: at 1024x768 the pad is 0.25, so the
            // reference height grows by 1/0.75.
            float scaleFactor = 1/(leftRightPad>0?1:1 - topBottomPad);
            scaler.referenceResolution = new Vector2(baseReferenceRes.x, baseReferenceRes.y * scaleFactor);
        }
    }
}
