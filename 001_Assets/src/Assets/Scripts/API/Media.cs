/*
 * Media details copied field by field from a Renvetec media by ApiHelper. PosterUrl and
 * BackgroundUrl hold CDN URLs built from picture hashes, not the hashes themselves, and are null
 * when the hash or the theme's synopsis settings are missing. Type and SeenState use this
 * namespace's enums.
 */
using System;

namespace Assets.Scripts.API
{
    public class Media
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public string PosterUrl { get; set; }
        public string BackgroundUrl { get; set; }

        public MediaType Type { get; set; }

        public SeenState SeenState { get; set; }

        public bool AllowedForChildren { get; set; }

        public int Episode { get; set; }

        public int Season { get; set; }

        public string TvShowName { get; set; }

        public string Synopsis { get; set; }

        public int Rating100 { get; set; }

        public long? Aired { get; set; }

        public string[] Actors { get; set; }

        public string[] Directors { get; set; }

        public TechnicalInfo TechnicalInfo { get; set; }
    }
}
