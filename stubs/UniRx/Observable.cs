// Stand-in for UniRx (neuecc): the Observable members the client calls; frame sources run on the engine's frame loop,
// operators hand on to System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public readonly struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    /// What the UniRx members return. Its instance Subscribe(Action<T>) binds ahead of System.Reactive's
    /// System.ObservableExtensions.Subscribe, which is also in scope in files that import System next to UniRx.
    public sealed class UniRxObservable<T> : IObservable<T>
    {
        readonly IObservable<T> source;

        internal UniRxObservable(IObservable<T> source) => this.source = source;

        public IDisposable Subscribe(IObserver<T> observer) => source.Subscribe(observer);

        public IDisposable Subscribe(Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
    }

    public static class Observable
    {
        internal static UniRxObservable<T> Wrap<T>(IObservable<T> source) => new UniRxObservable<T>(source);

        /// A source driven by a per-frame step (made per subscription) until the step returns false or the subscription ends.
        internal static UniRxObservable<T> EveryFrame<T>(Func<IObserver<T>, Func<bool>> makeStep, bool stepNow = false) => Wrap(Rx.Create<T>(observer =>
        {
            var step = makeStep(observer);
            if (stepNow && !step())
            {
                return Disposable.Empty;
            }
            bool alive = true;
            PlayerLoopHelper.AddAction(() => alive && step());
            return Disposable.Create(() => alive = false);
        }));

        public static UniRxObservable<long> EveryUpdate() => EveryFrame<long>(observer =>
        {
            long frame = 0;
            return () =>
            {
                observer.OnNext(frame++);
                return true;
            };
        });

        public static UniRxObservable<Unit> NextFrame() => TimerFrame(1).Select(_ => Unit.Default);

        public static UniRxObservable<long> TimerFrame(int dueTimeFrameCount) => EveryFrame<long>(observer =>
        {
            int frames = 0;
            return () =>
            {
                if (++frames < dueTimeFrameCount)
                {
                    return true;
                }
                observer.OnNext(0);
                observer.OnCompleted();
                return false;
            };
        });

        /// Publishes the current value at once, then each frame's value when it changed; completes when a Unity source is destroyed.
        public static UniRxObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            var unityObject = source as UnityEngine.Object;
            if (source == null || (unityObject is not null && !unityObject))
            {
                return Wrap(Rx.Empty<TProperty>());
            }
            return EveryFrame<TProperty>(observer =>
            {
                bool first = true;
                TProperty last = default;
                return () =>
                {
                    if (unityObject is not null && !unityObject)
                    {
                        observer.OnCompleted();
                        return false;
                    }
                    var value = propertySelector(source);
                    if (first || !EqualityComparer<TProperty>.Default.Equals(value, last))
                    {
                        first = false;
                        last = value;
                        observer.OnNext(value);
                    }
                    return true;
                };
            }, stepNow: true);
        }

        public static UniRxObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Wrap(Rx.Where(source, predicate));

        public static UniRxObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Wrap(Rx.Select(source, selector));

        public static UniRxObservable<T> Skip<T>(this IObservable<T> source, int count) => Wrap(Rx.Skip(source, count));

        public static UniRxObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Wrap(Rx.TakeUntil(source, other));

        public static AsyncSubject<T> GetAwaiter<T>(this IObservable<T> source)
        {
            var subject = new AsyncSubject<T>();
            source.Subscribe(subject);
            return subject;
        }
    }

    /// Keeps the last value; awaiting it resumes on the awaiting thread's SynchronizationContext once the source completes.
    public sealed class AsyncSubject<T> : IObserver<T>, INotifyCompletion
    {
        /// <summary>
        /// Unlike UniRx's AsyncSubject, which is also an observable that hands its last value to
        /// later subscribers, this one only collects a source's result for awaiting and cannot be
        /// subscribed to.
        /// </summary>
        readonly object gate = new object();
        T value;
        bool hasValue, done;
        Exception error;
        Action continuations;

        public bool IsCompleted
        {
            get
            {
                lock (gate)
                {
                    return done;
                }
            }
        }

        public AsyncSubject<T> GetAwaiter() => this;

        /// <summary>
        /// A value that arrives after completion still replaces the kept one here, whereas UniRx's
        /// AsyncSubject ignores OnNext once it has stopped.
        /// </summary>
        public void OnNext(T next)
        {
            lock (gate)
            {
                value = next;
                hasValue = true;
            }
        }

        public void OnError(Exception e) => Finish(e);

        public void OnCompleted() => Finish(null);

        void Finish(Exception e)
        {
            Action run;
            lock (gate)
            {
                if (done)
                {
                    return;
                }
                done = true;
                error = e;
                run = continuations;
                continuations = null;
            }
            run?.Invoke();
        }

        public void OnCompleted(Action continuation)
        {
            var context = SynchronizationContext.Current;
            Action run = context == null ? continuation : () =>
            {
                if (SynchronizationContext.Current == context)
                {
                    continuation();
                }
                else
                {
                    context.Post(_ => continuation(), null);
                }
            };
            lock (gate)
            {
                if (!done)
                {
                    continuations += run;
                    return;
                }
            }
            run();
        }

        public T GetResult()
        {
            lock (gate)
            {
                if (error != null)
                {
                    ExceptionDispatchInfo.Throw(error);
                }
                return hasValue ? value : throw new InvalidOperationException("AsyncSubject has no value");
            }
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static UniRxObservable<Unit> OnClickAsObservable(this Button button) => Observable.Wrap(Rx.Create<Unit>(observer =>
        {
            UnityEngine.Events.UnityAction call = () => observer.OnNext(Unit.Default);
            button.onClick.AddListener(call);
            return Disposable.Create(() => button.onClick.RemoveListener(call));
        }));

        /// Publishes isOn at once, then every change.
        public static UniRxObservable<bool> OnValueChangedAsObservable(this Toggle toggle) => Observable.Wrap(Rx.Create<bool>(observer =>
        {
            UnityEngine.Events.UnityAction<bool> call = observer.OnNext;
            observer.OnNext(toggle.isOn);
            toggle.onValueChanged.AddListener(call);
            return Disposable.Create(() => toggle.onValueChanged.RemoveListener(call));
        }));
    }

    public static class AsyncOperationExtensions
    {
        /// Publishes the operation and completes once it is done, checking at once and then each frame.
        public static UniRxObservable<T> AsObservable<T>(this T asyncOperation, IProgress<float> progress = null) where T : AsyncOperation =>
            Observable.EveryFrame<T>(observer => () =>
            {
                progress?.Report(asyncOperation.progress);
                if (!asyncOperation.isDone)
                {
                    return true;
                }
                observer.OnNext(asyncOperation);
                observer.OnCompleted();
                return false;
            }, stepNow: true);
    }
}
