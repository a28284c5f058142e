// Stand-in for Unity's UnityEngine.MonoBehaviour, coroutines and AsyncOperation (engine stand-in, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Loop.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal object wait;
        internal int since;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly TaskCompletionSource<bool> done = new(TaskCreationOptions.RunContinuationsAsynchronously);
        Action<AsyncOperation> onCompleted;

        public bool isDone => done.Task.IsCompleted;
        public float progress { get; internal set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    onCompleted += value;
                }
            }
            remove => onCompleted -= value;
        }

        // Marks the operation done (from any thread); completed handlers run on the loop thread.
        internal void Complete()
        {
            progress = 1f;
            if (done.TrySetResult(true) && onCompleted != null)
            {
                StandIn.Engine.Post(() => onCompleted?.Invoke(this));
            }
        }
    }

    public static class AsyncOperationAwaitableExtensions
    {
        public static TaskAwaiter GetAwaiter(this AsyncOperation op) => ((Task)op.done.Task).GetAwaiter();
    }
}
