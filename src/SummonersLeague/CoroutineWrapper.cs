using System.Collections;
using UnityEngine;

namespace SummonersLeague
{
    /// <summary>
    /// One restartable coroutine slot on its owner: starting a routine stops the one running.
    /// onFinish runs when the routine reaches its end; onEnd runs when it ends or is stopped.
    /// </summary>
    public class CoroutineWrapper
    {
        private MonoBehaviour owner;
        private Coroutine coroutine;
        private System.Action onEnd;

        public bool Running { get; private set; }

        public CoroutineWrapper(MonoBehaviour owner)
        {
            this.owner = owner;
        }

        public void Start(IEnumerator routine, System.Action onFinish = null, System.Action onEnd = null)
        {
            Stop();
            this.onEnd = onEnd;
            Running = true;
            coroutine = owner.StartCoroutine(Run(routine, onFinish));
        }

        public void Stop()
        {
            if (!Running) return;
            if (coroutine != null) owner.StopCoroutine(coroutine);
            End();
        }

        private IEnumerator Run(IEnumerator routine, System.Action onFinish)
        {
            while (routine.MoveNext()) yield return routine.Current;
            if (onFinish != null) onFinish();
            End();
        }

        private void End()
        {
            Running = false;
            coroutine = null;
            System.Action callback = onEnd;
            onEnd = null;
            if (callback != null) callback();
        }
    }
}
