// Stand-in for UniRx.Triggers (neuecc): UpdateAsObservable through a trigger component the engine calls each frame.
using System;
using System.Reactive.Subjects;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    /// Emits in its Update (only while its GameObject is active) and completes when it is destroyed, as UniRx's trigger does.
    public class ObservableUpdateTrigger : MonoBehaviour
    {
        Subject<Unit> update;

        void Update() => update?.OnNext(Unit.Default);

        void OnDestroy() => update?.OnCompleted();

        public UniRxObservable<Unit> UpdateAsObservable() => Observable.Wrap(update ??= new Subject<Unit>());
    }

    public static class ObservableTriggerExtensions
    {
        public static UniRxObservable<Unit> UpdateAsObservable(this Component component) =>
            component == null ? Observable.Wrap(Rx.Empty<Unit>()) : component.gameObject.UpdateAsObservable();

        public static UniRxObservable<Unit> UpdateAsObservable(this GameObject gameObject)
        {
            if (gameObject == null)
            {
                return Observable.Wrap(Rx.Empty<Unit>());
            }
            var trigger = gameObject.GetComponent<ObservableUpdateTrigger>() ?? gameObject.AddComponent<ObservableUpdateTrigger>();
            return trigger.UpdateAsObservable();
        }
    }
}
