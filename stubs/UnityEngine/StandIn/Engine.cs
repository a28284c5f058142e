// Host API of the engine stand-in (not part of Unity): the frame-loop thread, its SynchronizationContext and the console device.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public static string DataRoot = AppContext.BaseDirectory;

        // Raised once per frame on the loop thread, after Update and coroutines, before LateUpdate.
        public static event Action Frame;

        // Raised once per frame before Update: UniTask's player loop runs ahead of the scripts.
        internal static event Action EarlyFrame;

        static readonly ConcurrentQueue<string> commands = new();
        static LoopContext context = new();
        static Thread thread;
        static volatile bool stopping;

        public static bool IsLoopThread => Thread.CurrentThread == thread;
        static bool Running => thread != null && thread.IsAlive && !stopping;

        public static void Start(string firstScene)
        {
            Stop();
            stopping = false;
            context = new LoopContext();
            using var ready = new ManualResetEventSlim();
            thread = new Thread(() => Run(firstScene, ready)) { IsBackground = true, Name = "Engine loop" };
            thread.Start();
            ready.Wait();
        }

        public static void Stop()
        {
            stopping = true;
            if (thread != null && !IsLoopThread)
            {
                thread.Join();
                thread = null;
            }
        }

        public static void Command(string line) => commands.Enqueue(line);

        public static void RunConsole(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Command(line);
            }
        }

        public static void Invoke(Action action)
        {
            if (!Running || IsLoopThread)
            {
                action();
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            context.Post(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            }, null);
            while (!done.Wait(100))
            {
                if (!Running)
                {
                    throw new InvalidOperationException("The engine loop stopped.");
                }
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static T Invoke<T>(Func<T> func)
        {
            T result = default;
            Invoke(() => { result = func(); });
            return result;
        }

        // Runs action during the next frame on the loop thread (at once when no loop runs).
        internal static void Post(Action action)
        {
            if (Running)
            {
                context.Post(_ => action(), null);
            }
            else
            {
                action();
            }
        }

        static void Run(string firstScene, ManualResetEventSlim ready)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Loop.Reset();
            Time.time = Time.deltaTime = 0f;
            Time.frameCount = 0;
            try
            {
                Loop.Protect(() => SceneManager.LoadNow(firstScene, LoadSceneMode.Single), null, "loading " + firstScene);
            }
            finally
            {
                ready.Set();
            }
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!stopping)
            {
                double start = clock.Elapsed.TotalSeconds;
                Time.deltaTime = (float)Math.Min(start - last, 1.0 / 3);
                Time.time += Time.deltaTime;
                Time.frameCount++;
                last = start;
                RunFrame();
                // Frames are paced to at most 60 per second here by sleeping out the remainder; on
                // desktop, Unity's default target frame rate of -1 leaves frames unthrottled
                // unless vSync limits them.
                double rest = 1.0 / 60 - (clock.Elapsed.TotalSeconds - start);
                if (rest > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(rest));
                }
            }
            Loop.Quit();
        }

        static void RunFrame()
        {
            // Work posted before this frame runs first, so what a command posts (a click's press) waits for the next one.
            context.RunPending();
            while (commands.TryDequeue(out var line))
            {
                try
                {
                    ConsoleDevice.Run(line);
                }
                catch (Exception e)
                {
                    Debug.Log(line + ": " + e.Message);
                }
            }
            foreach (var handler in EarlyFrame?.GetInvocationList() ?? new Delegate[0])
            {
                Loop.Protect((Action)handler, null, "Engine.EarlyFrame");
            }
            Loop.StartAndUpdate();
            Loop.Coroutines();
            foreach (var handler in Frame?.GetInvocationList() ?? new Delegate[0])
            {
                Loop.Protect((Action)handler, null, "Engine.Frame");
            }
            Loop.LateUpdate();
            Loop.EndOfFrame();
            Input.EndFrame();
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            // Runs the work posted before this frame; work posted meanwhile waits for the next one.
            internal void RunPending()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--)
                {
                    Loop.Protect(() => work.Item1(work.Item2), null, "posted work");
                }
            }
        }
    }
}
