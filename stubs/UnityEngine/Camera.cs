// Plain stand-in for the Unity engine's camera and screen: perspective screen-point rays, host-set screen size.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera of an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Screen pixels from the lower left; vertical field of view; the ray starts on the near plane.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float t = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((2f * pos.x / Screen.width - 1f) * t * aspect, (2f * pos.y / Screen.height - 1f) * t, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
