/*
 * Holds an external screen-saver lock through AndroidBridge for as long as any registered
 * condition is true. Callers register conditions by key in IsLocked and remove them by key.
 * Whenever no condition holds, the component simulates user activity and tries to release the
 * lock. Start must run before any other method, because it creates androidBridge.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Components.ScreenSaver
{
    public class ExternalScreenSaverManagerComponent : MonoBehaviour
    {
        AndroidBridge androidBridge;

        private void Start()
        {
            androidBridge = new AndroidBridge();
        }

        void Update()
        {
        }

        public int GetScreenSaverTimer()
        {
            var timer = androidBridge.GetTimerScreenSaver();
            if (!string.IsNullOrEmpty(timer))
            {
                // The bridge value is in minutes, and 30 seconds are added: "5" gives 5 * 60 + 30
                // = 330. An empty or null value gives -1.
                return (int.Parse(timer) * 60) + 30;
            }

            return -1;
        }

        private void OnApplicationPause(bool pause)
        {
            if (androidBridge != null)
            {
                // Nothing happens on pause. On resume, a true condition re-acquires the lock and
                // ends the method early.
                if (!pause)
                {
                    if (IsLocked.Any(k => k.Value()))
                    {
                        androidBridge.GetLockFile();
                        return;
                    }
                }

                if (!pause)
                {
                    StartCoroutine(RootController.Instance.SimulateUserActivityOnPlayer());
                    androidBridge.TryReleaseLockFile();
                }
            }
        }

        public void GetLockFile()
        {
            androidBridge.GetLockFile();
        }

        public void TryReleaseLockFile()
        {
            if (IsLocked.Any(k => k.Value()))
                return;

            androidBridge.TryReleaseLockFile();
        }

        public void RemoveCondtionAndTryReleaseLockFile(string key)
        {
            // Removing a key that is absent is harmless. The release still happens only when no
            // remaining condition is true.
            IsLocked.Remove(key);
            if (IsLocked.Any(k => k.Value()))
                return;

            StartCoroutine(RootController.Instance.SimulateUserActivityOnPlayer());
            androidBridge.TryReleaseLockFile();

        }

        public void AddConditionForReleaseLockFile(string key, Func<bool> functionToAdd)
        {
            // The indexer replaces any condition already stored under the same key.
            IsLocked[key] = functionToAdd;
        }

        public Dictionary<string, Func<bool>> IsLocked = new Dictionary<string, Func<bool>>();
    }
}
