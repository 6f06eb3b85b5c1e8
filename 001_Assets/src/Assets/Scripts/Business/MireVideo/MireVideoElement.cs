using System;
using System.Collections.Generic;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business.MireVideo
{
    /// <summary>
    /// A folder or test-pattern video of the remote test-pattern store.
    /// </summary>
    public class MireVideoElement
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// Path relative to the store root; a folder's path ends with "/".
        /// </summary>
        public string Path { get; set; }

        public ButtonType Type { get; set; }

        public MireVideoList Children { get; set; }
    }

    public class MireVideoList : List<MireVideoElement>
    {
    }
}
