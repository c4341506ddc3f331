// Stand-in for UniRx's UnityEvent and uGUI bridges: UnityEvent(.AsObservable), Button.OnClickAsObservable,
// ScrollRect.OnValueChangedAsObservable. Each subscription adds a listener and removes it on Dispose.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Observable.Create<Unit>(o =>
            {
                UnityAction listener = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(listener);
                return Disposable.Create(() => unityEvent.RemoveListener(listener));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return Observable.Create<T>(o =>
            {
                UnityAction<T> listener = x => o.OnNext(x);
                unityEvent.AddListener(listener);
                return Disposable.Create(() => unityEvent.RemoveListener(listener));
            });
        }
    }

    public static class UnityUIComponentExtensions
    {
        /// <summary>Each click of the button.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return button.onClick.AsObservable();
        }

        /// <summary>The current normalized position on subscribe, then each change.</summary>
        public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect)
        {
            return Observable.Create<Vector2>(o =>
            {
                o.OnNext(scrollRect.normalizedPosition);
                return scrollRect.onValueChanged.AsObservable().Subscribe(o);
            });
        }
    }
}
