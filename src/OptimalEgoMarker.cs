/*
 * Places a marker and a buffer bar along an ego bar: the marker sits at the given fraction of the
 * bar width, the buffer bar keeps its starting offset from the marker, and the buffer's width is
 * the configured egoBuffer taken as a percentage of the bar width.
 */
using UnityEngine;
using UnityEngine.UI;


public class OptimalEgoMarker : MonoBehaviour
{
	public RectTransform egoBarRect;
	public RectTransform egoBufferBar;
	public RectTransform marker;

	private Vector3 bufferInitialPos;
	private float egoBuffer;

	void Awake()
	{
		// Captured once so repeated calls offset from the starting position, not from the last
		// one.
		bufferInitialPos = egoBufferBar.transform.localPosition;
	}

	public void setOptimalEgo(float optEgoPerc, bool debugLogs = false)
	{
		if (debugLogs) MDebug.LogChatreuse("[Ego Bar] The starting local pos was " + bufferInitialPos);

		if (egoBarRect == null) return;

		float maxValue = egoBarRect.rect.size.x;
		if (debugLogs) MDebug.LogPurple("[Ego Bar] The max value for the ego bar is " + maxValue);

		if (debugLogs) MDebug.LogSeaFoam("[Ego Bar] The ego percentage is " + optEgoPerc);

		// A width of 400 and 0.25 put the marker at x 100 and the buffer bar at 100 plus its
		// initial x.
		float egoPos = maxValue * optEgoPerc;

		if (debugLogs) MDebug.LogLtBlue("[Ego Bar] The ego pos is " + egoPos);

		Vector3 newPos = marker.transform.localPosition;
		Vector3 bufferPos = egoBufferBar.transform.localPosition;

		if (debugLogs) MDebug.LogCarnation("[Ego Bar] The marker pos is " + newPos);
		newPos.x = egoPos;
		bufferPos.x = egoPos + bufferInitialPos.x;
		egoBufferBar.transform.localPosition = bufferPos;

		marker.transform.localPosition = newPos;
		
		if (debugLogs) MDebug.LogYellow("[Ego Bar] The poses are " + newPos + ", " + bufferPos);
		if (debugLogs) MDebug.LogOrange("[Ego Bar] The marker local pos is " + marker.transform.localPosition);
		if (debugLogs) MDebug.LogCornflowerBlue("[Ego Bar] The marker world pos is " + marker.transform.position);

		egoBuffer = EnvironmentController.floatForKey("egoBuffer");
		if (debugLogs) MDebug.LogBlue("[Ego Bar] The ego buffer value is " + egoBuffer);

		// An egoBuffer of 10 on a 400 wide bar gives a buffer 40 wide.
		float newWidth = (maxValue / 100) * egoBuffer;
		if (debugLogs) MDebug.LogSalmon("[Ego Bar] The width is " + egoBufferBar.rect.size.x + ", needs to be " + newWidth);
		egoBufferBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);

		if (debugLogs) MDebug.LogSalmon("[Ego Bar] The width is now " + egoBufferBar.rect.size.x + ", should be " + newWidth);
	}
}
