// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: the host's taps (a touch that
// begins on one frame and ends on the next) and key presses (down for one frame) from EngineLoop.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        M = 109,
        N = 110
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        private struct TouchEvent
        {
            public GameObject target;
            public TouchPhase phase;
        }

        private static readonly Queue<TouchEvent> s_touchQueue = new Queue<TouchEvent>();
        private static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        private static bool s_touching;
        private static Touch s_touch;

        // The object the current touch is on; Physics2D's hit test answers with it.
        internal static GameObject TouchTarget { get; private set; }

        public static int touchCount
        {
            get { return s_touching ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            // The index is ignored and the one current touch is returned; Unity throws an
            // ArgumentException for an index outside touchCount.
            return s_touch;
        }

        public static Vector3 mousePosition
        {
            // This stub always returns zero; Unity reports the pointer's screen position.
            get { return Vector3.zero; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        internal static void QueueTap(GameObject target)
        {
            s_touchQueue.Enqueue(new TouchEvent { target = target, phase = TouchPhase.Began });
            s_touchQueue.Enqueue(new TouchEvent { target = target, phase = TouchPhase.Ended });
        }

        internal static void QueueKey(KeyCode key)
        {
            s_pendingKeys.Add(key);
        }

        internal static void BeginFrame()
        {
            s_touching = s_touchQueue.Count > 0;
            if (s_touching)
            {
                TouchEvent touchEvent = s_touchQueue.Dequeue();
                TouchTarget = touchEvent.target;
                s_touch = new Touch { phase = touchEvent.phase };
            }
            else
            {
                TouchTarget = null;
                s_touch = new Touch();
            }
            s_keysDown.UnionWith(s_pendingKeys);
            s_pendingKeys.Clear();
        }

        internal static void EndFrame()
        {
            s_keysDown.Clear();
        }
    }
}
