/*
 * Hands a hash request from a worker thread to Unity's main thread and blocks that worker until
 * the answer arrives. ComputeHash stores the path and raises a flag. The next Update starts
 * ComputeCall, which waits on RenvetecBusiness's GetHash coroutine, stores its string in Result
 * and signals the event.
 */
using System.Collections;
using System.Threading;
using Assets.Scripts.Business;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class GetHashComponent : MonoBehaviour
    {
        private string _pathToCompute;

        public AutoResetEvent AutoResetEvent
        {
            get
            {
                return _autoResetEvent ?? (_autoResetEvent = new AutoResetEvent(false));
            }
        }

        private AutoResetEvent _autoResetEvent;
        public string Result;
        private bool _hasToCompute;

        private void Start()
        {
            Result = null;
            _pathToCompute = null;
        }

        private void Update()
        {
            if (_hasToCompute)
            {
                StartCoroutine(ComputeCall());
                _hasToCompute = false;
            }
        }

        public void ComputeHash(string path)
        {
            _pathToCompute = path;
            _hasToCompute = true;
            // Blocks until ComputeCall signals, so calling this from the thread that runs Update
            // would never return.
            AutoResetEvent.WaitOne();
        }

        private IEnumerator ComputeCall()
        {
            yield return StartCoroutine(RenvetecBusiness.Instance.GetHash(_pathToCompute, s=> Result = s));
            _pathToCompute = null;
            AutoResetEvent.Set();
        }
    }
}
