using System;
using System.Collections;
using System.Threading;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Runs blocking work on a background thread, started at construction; a coroutine waits for
    /// it with WaitThreadOver, one frame at a time.
    /// </summary>
    public class ThreadedMethod
    {
        private readonly TimeSpan? _timeout;
        private volatile bool _isOver;
        private DateTime _startedAt;

        /// <summary>
        /// Called when the wait gives up on a timeout, so the work can be cut short.
        /// </summary>
        public Action OnAbort;

        public bool HasTimedOut { get; private set; }

        public ThreadedMethod(Action work, TimeSpan? timeout = null)
        {
            _timeout = timeout;
            _startedAt = DateTime.UtcNow;
            var thread = new Thread(() =>
            {
                try
                {
                    if (work != null)
                    {
                        work();
                    }
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogException(ex);
                }
                finally
                {
                    _isOver = true;
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public IEnumerator WaitThreadOver()
        {
            while (!_isOver)
            {
                if (_timeout.HasValue && DateTime.UtcNow - _startedAt > _timeout.Value)
                {
                    HasTimedOut = true;
                    if (OnAbort != null)
                    {
                        OnAbort();
                    }
                    yield break;
                }
                yield return null;
            }
        }
    }
}
