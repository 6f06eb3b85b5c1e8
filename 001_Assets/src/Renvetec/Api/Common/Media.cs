using System;

namespace Renvetec.Api.Common
{
    public class Media
    {
        public Guid Id { get; set; }

        public MediaType Type { get; set; }

        public string Title { get; set; }

        public string TvShowName { get; set; }

        public int Season { get; set; }

        public int Episode { get; set; }

        public string Synopsis { get; set; }

        public string[] Actors { get; set; }

        public string[] Directors { get; set; }

        /// <summary>
        /// Air date in ticks.
        /// </summary>
        public long? Aired { get; set; }

        public int Rating100 { get; set; }

        public SeenState SeenState { get; set; }

        public bool AllowedForChildren { get; set; }

        /// <summary>
        /// Picture hashes.
        /// </summary>
        public string Poster { get; set; }

        public string Background { get; set; }

        public string Path { get; set; }

        public TechnicalInfo TechnicalInfo { get; set; }

        /// <summary>
        /// The technical information read from the file itself, as opposed to the one shown.
        /// </summary>
        public TechnicalInfo TrueTechnicalInfo { get; set; }
    }
}
