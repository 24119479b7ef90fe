// Stand-in for the BGC library's component utilities (BGC.MonoUtility.Interaction,
// BGC.MonoUtility.Interpolation): a click channel and a per-frame interpolation channel.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BGC.MonoUtility.Interaction
{
    /// <summary>
    /// Receives pointer clicks on its object and hands them to one callback with the T beside it.
    /// </summary>
    public class ClickComponentChannel<T> : MonoBehaviour, IPointerClickHandler where T : Component
    {
        private Action<T> callback;

        public T Target => GetComponent<T>();

        public void Activate(Action<T> callback)
        {
            this.callback = callback;
        }

        public void StripCallback()
        {
            callback = null;
        }

        protected virtual void OnClickPreCallback(PointerEventData eventData) { }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClickPreCallback(eventData);
            callback?.Invoke(Target);
        }
    }
}

namespace BGC.MonoUtility.Interpolation
{
    /// <summary>
    /// Sets a property of the target from t = 0 at the start to t = 1 at the end.
    /// </summary>
    public interface ILerpAction<in T>
    {
        void Initialize(T target);

        void CallAction(float t);
    }

    /// <summary>
    /// Runs every frame of an interpolation with the seconds elapsed.
    /// </summary>
    public interface IContinuousAction<in T>
    {
        void Initialize(T target);

        void CallAction(float elapsed);
    }

    /// <summary>
    /// Runs one interpolation at a time on the T beside it, advancing every frame. A new Activate
    /// interrupts the running one; HardKill stops it without callbacks.
    /// </summary>
    public class LerpChannel<T> : MonoBehaviour where T : Component
    {
        private float duration;
        private float elapsed;
        private bool running;
        private ILerpAction<T> lerpAction;
        private IContinuousAction<T> continuousAction;
        private Action<T> finishedCallback;
        private Action<T> interruptedCallback;

        public T Target => GetComponent<T>();

        public void Activate(float duration, ILerpAction<T> lerpAction = null, IContinuousAction<T> continuousAction = null,
            Action<T> finishedCallback = null, Action<T> interruptedCallback = null)
        {
            if (running)
            {
                running = false;
                this.interruptedCallback?.Invoke(Target);
            }

            this.duration = duration;
            this.lerpAction = lerpAction;
            this.continuousAction = continuousAction;
            this.finishedCallback = finishedCallback;
            this.interruptedCallback = interruptedCallback;
            elapsed = 0f;
            running = true;
            lerpAction?.Initialize(Target);
            continuousAction?.Initialize(Target);
        }

        public void HardKill()
        {
            running = false;
            finishedCallback = null;
            interruptedCallback = null;
        }

        private void Update()
        {
            if (!running)
                return;

            elapsed += Time.deltaTime;
            float t = duration > 0f ? Math.Min(1f, elapsed / duration) : 1f;
            lerpAction?.CallAction(t);
            continuousAction?.CallAction(elapsed);

            if (t >= 1f)
            {
                running = false;
                finishedCallback?.Invoke(Target);
            }
        }
    }
}
