using System;
using System.Collections.Concurrent;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Hands work from network threads to the main thread: queued actions run on the next frame or
/// the next fixed step, in the order they were queued.
/// </summary>
public static class RunOnUnity
{
    private static readonly ConcurrentQueue<Action> _frameActions = new ConcurrentQueue<Action>();
    private static readonly ConcurrentQueue<Action> _fixedActions = new ConcurrentQueue<Action>();
    private static readonly object _lock = new object();
    private static Runner _runner;

    public static void RunFrame(Action action)
    {
        _frameActions.Enqueue(action);
        EnsureRunner();
    }

    public static void RunFixed(Action action)
    {
        _fixedActions.Enqueue(action);
        EnsureRunner();
    }

    /// <summary>
    /// The hidden runner is made on first use and again if a teardown destroyed it.
    /// </summary>
    private static void EnsureRunner()
    {
        lock (_lock)
        {
            if (_runner == null)
            {
                var go = new GameObject("RunOnUnity");
                _runner = go.AddComponent<Runner>();
                Object.DontDestroyOnLoad(go);
            }
        }
    }

    /// <summary>
    /// Runs only the actions queued before this call, so an action that queues another does not
    /// keep the loop going; a throwing action is logged and the rest still run.
    /// </summary>
    private static void Run(ConcurrentQueue<Action> queue)
    {
        int count = queue.Count;
        Action action;
        while (count-- > 0 && queue.TryDequeue(out action))
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            Run(_frameActions);
        }

        private void FixedUpdate()
        {
            Run(_fixedActions);
        }
    }
}
