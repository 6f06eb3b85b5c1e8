/*
 * Holds file-operation state for an explorer component, reachable through a static Instance. The
 * state is a paste buffer with a cut flag, the set of selected files, and callbacks for alerts,
 * errors, selection and cut.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Business;
using Assets.Scripts.Components.ZappitiExplorer;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.PathHelpers;
using UnityEngine;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Helpers.FileProcessHelpers
{
    public class FileProcessHelper : MonoBehaviour
    {
        private static FileProcessHelper _instance;
        public string[] FilesPasteBuffer;
        public bool IsCutFiles = false;
        public const string PrefabName = "FileProcessHelper";

        public static FileProcessHelper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The callbacks start as no-op lambdas, so they can be invoked without a null check.
        /// </summary>
        public System.Action<string> OnAlert = (a) => { };
        public System.Action<string> OnError = (a) => { };
        public System.Action onSelectedAction = () => { };

        public System.Action onCutAction = () => { };

        public ZappitiExplorerComponent Parent { get; set; }

        /// <summary>
        /// A HashSet, so selecting the same path twice keeps one entry.
        /// </summary>
        private HashSet<string> _filesSelected = new HashSet<string>();

    }
}
