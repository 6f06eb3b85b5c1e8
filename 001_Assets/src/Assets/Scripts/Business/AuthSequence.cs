using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Business.Auth.Steps;
using UnityEngine;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// Runs the sign-in steps one after another on its own coroutines. Each step shows its message
    /// while it works; a step that ends with a connect error stops the sign-in with that error. The
    /// offline connection info step runs only in offline mode. The last step hands the end of the
    /// sequence to EndSequenceWhenReady.
    /// </summary>
    public class AuthSequence : MonoBehaviour
    {
        private static AuthSequence _instance;

        private bool _isRunning;
        private bool _isEnding;

        /// <summary>
        /// Created on first use, so popups of the licence check can run on it before sign-in.
        /// </summary>
        public static AuthSequence Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("AuthSequence").AddComponent<AuthSequence>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The loading text of the step being run.
        /// </summary>
        public string CurrentMessage { get; private set; }

        public bool IsRunning
        {
            get { return _isRunning || _isEnding; }
        }

        public AuthSequenceContext Context { get; private set; }

        /// <summary>
        /// Raised when the sign-in ends: None once every step succeeded, or the error that stopped it.
        /// </summary>
        public event Action<ConnectErrorEnum> OnSequenceEnded;

        public event Action<string> OnMessageChanged;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Starts a new sign-in run. A run already going on is left to finish.
        /// </summary>
        public Coroutine StartSequence()
        {
            if (IsRunning)
            {
                return null;
            }

            return StartCoroutine(RunSequence());
        }

        private List<IAuthStep> GetSteps(RenvetecConfiguration configuration)
        {
            var steps = new List<IAuthStep>();
            if (configuration.IsOffline)
            {
                steps.Add(new PrepareOfflineConnectionInfoAuthStep());
            }
            steps.Add(new SaveDatabaseInCloudAuthStep());
            steps.Add(new InitFirstMenuAuthStep());
            steps.Add(new InstantiateTopBarAuthStep());
            steps.Add(new PrepareSoundtracksAuthStep());
            steps.Add(new ShowFolderSettingsAuthStep());
            steps.Add(new PrepareAutoScanAuthStep());
            steps.Add(new LaunchApplicationStateWatcherAuthStep());
            steps.Add(new ShowTasksAuthStep());
            steps.Add(new MireVideoClearCacheAuthStep());
            steps.Add(new TrinnovClearCacheAuthStep());
            steps.Add(new NewMenuTipsAuthStep());
            steps.Add(new LoadingMainMenuAuthStep());
            return steps;
        }

        private IEnumerator RunSequence()
        {
            _isRunning = true;
            _isEnding = false;
            Context = new AuthSequenceContext(RenvetecBusiness.Instance.Configuration);

            foreach (var step in GetSteps(Context.Configuration))
            {
                SetMessage(step.GetMessage(Context));

                // A step that stops before reporting ends with Failed; one that finishes without
                // reporting keeps the outcome of the step before.
                var previous = Context.CurrentConnectError;
                Context.Preset(ConnectErrorEnum.Failed);

                yield return StartCoroutine(RunStep(step.DoWork(Context)));

                if (!Context.IsConnectErrorReported && !_stepFailed)
                {
                    Context.Preset(previous);
                }

                if (Context.CurrentConnectError != ConnectErrorEnum.None)
                {
                    Debug.LogError(string.Format("Sign-in stopped at {0}: {1}", step.GetType().Name, Context.CurrentConnectError));
                    _isRunning = false;
                    _isEnding = false;
                    EndSequence(Context.CurrentConnectError);
                    yield break;
                }
            }

            _isRunning = false;
        }

        private bool _stepFailed;

        /// <summary>
        /// Drives a step by hand so that an exception inside it ends the step instead of the run.
        /// </summary>
        private IEnumerator RunStep(IEnumerator work)
        {
            _stepFailed = false;
            while (true)
            {
                object current;
                try
                {
                    if (!work.MoveNext())
                    {
                        yield break;
                    }
                    current = work.Current;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    _stepFailed = true;
                    yield break;
                }

                var nested = current as IEnumerator;
                if (nested != null)
                {
                    yield return StartCoroutine(RunStep(nested));
                    if (_stepFailed)
                    {
                        yield break;
                    }
                }
                else
                {
                    yield return current;
                }
            }
        }

        /// <summary>
        /// Started by the last step: waits until every step has returned, then ends the sign-in.
        /// </summary>
        public IEnumerator EndSequenceWhenReady()
        {
            _isEnding = true;
            while (_isRunning)
            {
                yield return null;
            }

            _isEnding = false;
            var error = Context != null ? Context.CurrentConnectError : ConnectErrorEnum.None;
            EndSequence(error);
        }

        private void EndSequence(ConnectErrorEnum error)
        {
            SetMessage(string.Empty);
            if (OnSequenceEnded != null)
            {
                OnSequenceEnded(error);
            }
        }

        private void SetMessage(string message)
        {
            CurrentMessage = message ?? string.Empty;
            if (OnMessageChanged != null)
            {
                OnMessageChanged(CurrentMessage);
            }
        }
    }
}
