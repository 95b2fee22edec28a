// Stand-in for the UnityMainThreadDispatcher script: other threads enqueue actions, which run on the
// main thread in this component's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Actions queued from any thread run in Update; Instance() returns null before Awake, where the
/// published script throws.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher s_instance;
    private static readonly Queue<Action> s_queue = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance()
    {
        return s_instance;
    }

    public void Enqueue(Action action)
    {
        lock (s_queue)
        {
            s_queue.Enqueue(action);
        }
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    private void Update()
    {
        while (true)
        {
            Action action;
            lock (s_queue)
            {
                if (s_queue.Count == 0)
                {
                    return;
                }
                action = s_queue.Dequeue();
            }
            action();
        }
    }
}
