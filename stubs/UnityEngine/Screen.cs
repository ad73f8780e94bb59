// Plain stand-in for the Unity engine (Screen, Resolution, QualitySettings, SystemInfo), not the engine: the
// display and the quality settings as plain values that the game (or the host) sets and reads.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    /// <summary>A 1920x1080 display at 60 Hz and the resolutions it offers; the window starts full screen at the display's size.</summary>
    public static class Screen
    {
        static Resolution Res(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };
        static Resolution display = Res(1920, 1080);
        static Resolution[] modes = new[] { Res(800, 600), Res(1024, 768), Res(1280, 720), Res(1280, 1024), Res(1366, 768), Res(1600, 900), Res(1920, 1080) };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions => modes.ToArray();
        public static Resolution currentResolution => fullScreen ? Res(width, height) : display;

        public static void SetResolution(int w, int h, bool full)
        {
            width = w; height = h; fullScreen = full;
            Debug.Log("[Screen] SetResolution " + w + " x " + h + (full ? " full screen" : " windowed"));
        }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel => "PC";
    }
}
