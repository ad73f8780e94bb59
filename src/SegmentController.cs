/// <summary>
/// Player segments for analytics. This build defines none, so the boot is only logged.
/// </summary>
public static class SegmentController {

	public static void appDidBoot() {
		MDebug.Log("[SegmentController] App did boot");
	}
}
