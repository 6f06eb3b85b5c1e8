using System;
using System.Collections.Generic;
using Renvetec.Api.Common;

namespace Assets.Scripts.Business.Trinnov
{
    /// <summary>
    /// A folder or demo video of the remote Trinnov index.
    /// </summary>
    public class TrinnovVideoElement
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Icon { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Where the video file is downloaded from; null for a folder.
        /// </summary>
        public string DownloadUrl { get; set; }

        public ButtonType Type { get; set; }

        public TrinnovVideoList Children { get; set; }
    }

    public class TrinnovVideoList : List<TrinnovVideoElement>
    {
    }
}
