// Plain stand-in for the Unity engine's input: mouse and touches fed by the host frame by frame.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Host-set mouse and touch state turns into per-frame values, press and release edges
    /// included, at each frame start.
    /// </summary>
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool held, frameHeld, wasHeld, down, up, touchesSet;
        static Touch[] current = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;

        /// <summary>
        /// This stub tracks only button 0; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && frameHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        // Host setters: the state holds until changed; edges are seen by the next frame.
        public static void SetMouse(bool held, Vector3 position)
        {
            Input.held = held;
            mousePosition = position;
        }

        public static void SetTouches(Touch[] touches)
        {
            current = touches == null ? new Touch[0] : (Touch[])touches.Clone();
            touchesSet = true;
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            Host.FrameStarted += Step;
            Host.Resetting += () =>
            {
                held = frameHeld = wasHeld = down = up = touchesSet = false;
                current = new Touch[0];
                mousePosition = Vector3.zero;
            };
        }

        static void Step()
        {
            frameHeld = held;
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
            if (!touchesSet)
            {
                // Touches not renewed by the host: ended ones go, the rest stand still.
                current = Array.FindAll(current, t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
                for (int i = 0; i < current.Length; i++)
                {
                    current[i].phase = TouchPhase.Stationary;
                }
            }
            touchesSet = false;
        }
    }
}
