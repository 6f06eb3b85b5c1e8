/*
 * Maps Renvetec.Api.Common data onto this namespace's API types, and maps API menu types back the
 * other way. Objects are copied field by field, and a null input object gives null. Enums are
 * switched member by member, and an unmatched value throws ArgumentOutOfRangeException, which
 * aborts the whole enclosing conversion. Poster and background hashes become CDN URLs sized by the
 * theme settings on RenvetecBusiness.Instance, so media converted while those settings are null
 * carry null URLs.
 */
using System;
using System.Linq;
using Renvetec.Api.Common;
using Button = Assets.Scripts.API.Button;
using ButtonType = Assets.Scripts.API.ButtonType;
using Media = Assets.Scripts.API.Media;
using MediaType = Assets.Scripts.API.MediaType;
using Menu = Assets.Scripts.API.Menu;
using MenuType = Assets.Scripts.API.MenuType;
using TechnicalInfo = Assets.Scripts.API.TechnicalInfo;

namespace Assets.Scripts.API
{
    internal static class ApiHelper
    {
        /// <summary>
        /// Builds an API media from a Renvetec one. Both picture URLs depend on the media type, and
        /// the Type mapping throws for any type other than Movie, Custom or TVShowEpisode, so such
        /// media cannot be converted.
        /// </summary>
        public static Media Convert(Renvetec.Api.Common.Media from)
        {
            if (from == null)
            {
                return null;
            }

            // Initializer assignments run in textual order, so both picture URLs are built before
            // Type is converted, and a throw there discards them.
            return new Media()
            {
                BackgroundUrl = GetPictureUrl(from.Background, PictureType.Background, from.Type),
                Actors = from.Actors,
                Aired = from.Aired,
                AllowedForChildren = from.AllowedForChildren,
                Directors = from.Directors,
                Episode = from.Episode,
                Id = from.Id,
                PosterUrl = GetPictureUrl(from.Poster, PictureType.Poster, from.Type),
                Rating100 = from.Rating100,
                Season = from.Season,
                SeenState = Convert(from.SeenState),
                Synopsis = from.Synopsis,
                TechnicalInfo = Convert(from.TechnicalInfo),
                Title = from.Title,
                TvShowName = from.TvShowName,
                Type = Convert(from.Type)
            };
        }

        /// <summary>
        /// Builds a CDN URL sized from the theme's synopsis settings. It returns null when there
        /// is no picture hash, no theme or synopsis settings, or when the media or picture type is
        /// unsupported.
        /// </summary>
        private static string GetPictureUrl(string hash, PictureType pictureType, Renvetec.Api.Common.MediaType mediaType)
        {
            if (string.IsNullOrEmpty(hash) || Business.RenvetecBusiness.Instance.ThemeSettings == null)
            {
                return null;
            }

            Models.SynopsisSettings synopsisSettings;
            switch (mediaType)
            {
                // Custom media share the movie synopsis sizes; only TV episodes use their own
                // settings.
                case Renvetec.Api.Common.MediaType.Custom:
                case Renvetec.Api.Common.MediaType.Movie:
                    synopsisSettings = Business.RenvetecBusiness.Instance.ThemeSettings.MovieSynopsisSettings;
                    break;
                case Renvetec.Api.Common.MediaType.TVShowEpisode:
                    synopsisSettings = Business.RenvetecBusiness.Instance.ThemeSettings.TVEpisodeSynopsisSettings;
                    break;
                default:
                    return null;
            }

            if (synopsisSettings == null)
            {
                return null;
            }

            var width = 0;
            var height = 0;
            switch (pictureType)
            {
                case PictureType.Poster:
                    width = synopsisSettings.PosterWidth;
                    height = synopsisSettings.PosterHeight;
                    break;
                case PictureType.Background:
                    width = synopsisSettings.BackgroundWidth;
                    height = synopsisSettings.BackgroundHeight;
                    break;
                default:
                    return null;
            }

            const int quality = 100;
            // Width and height come from the chosen settings, so a PosterWidth of 300 and a
            // PosterHeight of 450 give "pictures/300x450_100". The hash is then appended as the
            // last path segment.
            string arguments = $"pictures/{width}x{height}_{quality}";

            return $"http://cdn.media.example/{arguments}/{hash}";
        }

        /// <summary>
        /// Switches by member name instead of casting, so neither enum's numbering matters; the
        /// other enum mappers below work the same way.
        /// </summary>
        private static MediaType Convert(Renvetec.Api.Common.MediaType from)
        {
            switch (from)
            {
                case Renvetec.Api.Common.MediaType.Movie:
                    return MediaType.Movie;

                case Renvetec.Api.Common.MediaType.Custom:
                    return MediaType.Custom;

                case Renvetec.Api.Common.MediaType.TVShowEpisode:
                    return MediaType.TVShowEpisode;

                default:
                    throw new ArgumentOutOfRangeException(nameof(from), from, null);
            }
        }

        /// <summary>
        /// Fills all eleven fields of the API TechnicalInfo by straight copy; a null input gives a
        /// null output.
        /// </summary>
        private static TechnicalInfo Convert(Renvetec.Api.Common.TechnicalInfo from)
        {
            if (from == null)
            {
                return null;
            }

            return new TechnicalInfo()
            {
                AudioChannels = from.AudioChannels,
                AudioCodec = from.AudioCodec,
                AudioFormatProfile =  from.AudioFormatProfile,
                AudioLanguages =  from.AudioLanguages,
                Container  = from.Container,
                Runtime = from.Runtime,
                Subtitles = from.Subtitles,
                VideoAspectRatio = from.VideoAspectRatio,
                VideoCodec = from.VideoCodec,
                VideoDefinition = from.VideoDefinition,
                VideoFramerate = from.VideoFramerate
            };
        }

        /// <summary>
        /// This mapping is lossy: Regular and Unseen both become Unseen, so the original state
        /// cannot be recovered from the result.
        /// </summary>
        private static SeenState Convert(Renvetec.Api.Common.SeenState fromSeenState)
        {
            switch (fromSeenState)
            {
                case Renvetec.Api.Common.SeenState.Seen:
                    return SeenState.Seen;

                case Renvetec.Api.Common.SeenState.Ongoing:
                    return SeenState.Ongoing;

                case Renvetec.Api.Common.SeenState.Regular:
                case Renvetec.Api.Common.SeenState.Unseen:
                    return SeenState.Unseen;

                default:
                    throw new ArgumentOutOfRangeException(nameof(fromSeenState), fromSeenState, null);
            }
        }

        /// <summary>
        /// The one mapping that goes from API types to Renvetec types, and the only public enum
        /// mapper in this class.
        /// </summary>
        public static Renvetec.Api.Common.MenuType Convert(MenuType requestType)
        {
            switch (requestType)
            {
                case MenuType.Menu:
                    return Renvetec.Api.Common.MenuType.Menu;
                case MenuType.Category:
                    return Renvetec.Api.Common.MenuType.Category;
                case MenuType.Item:
                    return Renvetec.Api.Common.MenuType.Item;
                default:
                    throw new ArgumentOutOfRangeException(nameof(requestType), requestType, null);
            }
        }

        /// <summary>
        /// Copies the menu id and converts its buttons array; a null array stays null rather than
        /// becoming empty.
        /// </summary>
        public static Menu Convert(Renvetec.Api.Common.Menu from)
        {
            if (from == null)
            {
                return null;
            }

            return new Menu()
            {
                Id = from.Id,
                Buttons = Convert(from.Buttons)
            };
        }

        private static Button[] Convert(Renvetec.Api.Common.Button[] buttons)
        {
            if (buttons == null)
            {
                return null;
            }

            // Select keeps the array's length and order, and each null entry stays a null element
            // in the result.
            return buttons.Select(k => Convert(k)).ToArray();
        }

        private static Button Convert(Renvetec.Api.Common.Button button)
        {
            if (button == null)
            {
                return null;
            }

            // The Renvetec Icon field becomes Image here; Type goes through the ButtonType switch,
            // which throws on unmatched values.
            return new Button()
            {
                Type = Convert(button.Type),
                Id = button.Id,
                Text = button.Text,
                Image = button.Icon,
            };
        }

        /// <summary>
        /// There is one case for each of the nine API ButtonType members. A Renvetec value without
        /// a case throws, and the error propagates out of the Select above and fails the whole menu
        /// conversion.
        /// </summary>
        private static ButtonType Convert(Renvetec.Api.Common.ButtonType from)
        {
            switch (from)
            {
                case Renvetec.Api.Common.ButtonType.Menu:
                    return API.ButtonType.Menu;

                case Renvetec.Api.Common.ButtonType.Custom:
                    return API.ButtonType.Custom;

                case Renvetec.Api.Common.ButtonType.Movie:
                    return API.ButtonType.Movie;

                case Renvetec.Api.Common.ButtonType.TVShow:
                    return API.ButtonType.TVShow;

                case Renvetec.Api.Common.ButtonType.TVShowSeason:
                    return API.ButtonType.TVShowSeason;

                case Renvetec.Api.Common.ButtonType.TVShowEpisode:
                    return API.ButtonType.TVShowEpisode;

                case Renvetec.Api.Common.ButtonType.CustomGroup:
                    return API.ButtonType.CustomGroup;

                case Renvetec.Api.Common.ButtonType.Category:
                    return API.ButtonType.Category;

                case Renvetec.Api.Common.ButtonType.FirstLetterMenu:
                    return API.ButtonType.FirstLetterMenu;

                default:
                    throw new ArgumentOutOfRangeException(nameof(from), from, null);
            }
        }
    }
}
