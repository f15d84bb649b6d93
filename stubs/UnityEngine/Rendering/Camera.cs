// Stand-in for UnityEngine.Camera and Light: their settings kept, nothing rendered or lit.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int cullingMask = -1;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in EngineLoop.ActiveComponents<Camera>()) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }
}
