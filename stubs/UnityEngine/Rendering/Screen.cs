// Stand-in for UnityEngine.Screen, Resolution, QualitySettings, Cursor, RenderSettings and Gizmos: display state kept, nothing shown.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;

        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        /// <summary>
        /// Five fixed modes stand for the display's modes, where Unity lists the modes the monitor
        /// supports.
        /// </summary>
        static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 },
        };

        static Screen() { EngineLoop.OnReset += Reset; }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions => (Resolution[])modes.Clone();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Width and height change at once here, while Unity switches resolution only after the
            // current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        static void Reset() => SetResolution(1920, 1080, true);
    }

    public static class QualitySettings
    {
        static QualitySettings() { EngineLoop.OnReset += () => vSyncCount = 1; }

        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        static Cursor() { EngineLoop.OnReset += () => { lockState = CursorLockMode.None; visible = true; }; }

        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class RenderSettings
    {
        static RenderSettings() { EngineLoop.OnReset += Reset; }

        public static bool fog { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color fogColor { get; set; } = Color.gray;
        public static Color ambientLight { get; set; } = Color.gray;
        public static Material skybox { get; set; }

        static void Reset()
        {
            fog = false;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            fogColor = ambientLight = Color.gray;
            skybox = null;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
