// Stand-in for UniTask (Cysharp): task-like UniTask / UniTask<T> on top of Task; waits are polled on the engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Only Update is declared here, unlike UniTask's PlayerLoopTiming, which also names the other
    /// player-loop phases.
    /// </summary>
    public enum PlayerLoopTiming
    {
        Update = 4,
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;

        public UniTask(Task task) => this.task = task;

        public Task AsTask() => task ?? Task.CompletedTask;

        public Awaiter GetAwaiter() => new Awaiter(AsTask());

        /// As UniTask does, a continuation runs at once in the frame that completes the task; one completed
        /// off the loop thread resumes in the next frame.
        internal static void Resume(Task task, Action continuation) => task.ContinueWith(_ =>
        {
            if (UnityEngine.StandIn.Engine.IsLoopThread) continuation(); else UnityEngine.StandIn.Engine.Post(continuation);
        }, TaskContinuationOptions.ExecuteSynchronously);

        /// Checks predicate once per frame from the next frame on, as UniTask's player-loop promise does.
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // The timing argument is ignored: the predicate is always polled on the early step
            // before the scripts' Update, whereas UniTask checks it in the phase it is given.
            return new UniTask(Poll(() => predicate() ? new bool?(true) : null, cancellationToken));
        }

        /// Runs action on the thread pool; awaiting it resumes on the awaiting thread's context (the loop thread).
        public static UniTask Run(Action action, bool configureAwait = true) => new UniTask(Task.Run(action));

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));

        /// A task completed by the first non-null result of step, called once per frame; step's exception faults it.
        internal static Task<T> Poll<T>(Func<T?> step, CancellationToken cancellationToken = default) where T : struct
        {
            var source = new TaskCompletionSource<T>();
            cancellationToken.Register(() => source.TrySetCanceled(cancellationToken));
            PlayerLoopHelper.AddAction(() =>
            {
                try
                {
                    if (!source.Task.IsCompleted && step() is T result)
                    {
                        source.TrySetResult(result);
                    }
                }
                catch (Exception e)
                {
                    source.TrySetException(e);
                }
                return !source.Task.IsCompleted;
            }, true);
            return source.Task;
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;

            public Awaiter(Task task) => this.task = task;

            public bool IsCompleted => task.IsCompleted;
            public void GetResult() => task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => Resume(task, continuation);
            public void UnsafeOnCompleted(Action continuation) => Resume(task, continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;

        public UniTask(Task<T> task) => this.task = task;

        public Task<T> AsTask() => task ?? Task.FromResult(default(T));

        public Awaiter GetAwaiter() => new Awaiter(AsTask());

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task<T> task;

            public Awaiter(Task<T> task) => this.task = task;

            public bool IsCompleted => task.IsCompleted;
            public T GetResult() => task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => UniTask.Resume(task, continuation);
            public void UnsafeOnCompleted(Action continuation) => UniTask.Resume(task, continuation);
        }
    }

    public static class EnumerableAsyncExtensions
    {
        public static IEnumerable<UniTask<TR>> Select<T, TR>(this IEnumerable<T> source, Func<T, UniTask<TR>> selector) => Enumerable.Select(source, selector);
    }

    public static class UnityAsyncExtensions
    {
        /// Completes when the request is done; a network or HTTP error throws, as UniTask 2 does.
        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) =>
            new UniTask<UnityWebRequest>(Wait(asyncOperation)).GetAwaiter();

        static async Task<UnityWebRequest> Wait(UnityWebRequestAsyncOperation asyncOperation)
        {
            if (!asyncOperation.isDone)
            {
                await UniTask.Poll<bool>(() => asyncOperation.isDone ? true : null).ConfigureAwait(false);
            }
            var request = asyncOperation.webRequest;
            // A failed request throws a plain Exception carrying request.error, where UniTask 2
            // throws its own UnityWebRequestException.
            return request.isNetworkError || request.isHttpError ? throw new Exception(request.error) : request;
        }
    }

    public static class EnumeratorAsyncExtensions
    {
        /// Steps the enumerator like a coroutine: first step at once, then one step per frame; a yielded IEnumerator
        /// runs nested, a yielded AsyncOperation is waited until isDone, anything else waits one frame.
        public static UniTask.Awaiter GetAwaiter<T>(this T enumerator) where T : IEnumerator
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(enumerator);
            AsyncOperation waiting = null;
            bool? Step()
            {
                while (stack.Count > 0)
                {
                    if (waiting != null && !waiting.isDone)
                    {
                        return null;
                    }
                    waiting = null;
                    var top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    switch (top.Current)
                    {
                        case IEnumerator inner:
                            stack.Push(inner);
                            break;
                        case AsyncOperation operation:
                            waiting = operation;
                            break;
                        // Any other yielded value waits exactly one frame here, including a
                        // WaitForSeconds, which UniTask waits out for its full duration.
                        default:
                            return null;
                    }
                }
                return true;
            }
            Task task;
            try
            {
                task = Step() == true ? Task.CompletedTask : UniTask.Poll(Step);
            }
            catch (Exception e)
            {
                task = Task.FromException(e);
            }
            return new UniTask(task).GetAwaiter();
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder builder;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };

        public UniTask Task => new UniTask(builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> builder;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { builder = AsyncTaskMethodBuilder<T>.Create() };

        public UniTask<T> Task => new UniTask<T>(builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => builder.SetResult(result);
        public void SetException(Exception exception) => builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
