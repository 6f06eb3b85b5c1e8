/*
 * Button data kept by the client as a mutable record of public properties. FillFrom overwrites
 * them from another instance, so the existing object, and every reference to it, shows the new
 * values.
 */
using System;

namespace Renvetec.Api.Common
{
    public class Button
    {
        public Guid Id { get; set; }

        public ButtonType Type { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Picture hash.
        /// </summary>
        public string Icon { get; set; }

        public string Episode { get; set; }

        public SeenState SeenState { get; set; }

        public int Rating100 { get; set; }

        /// <summary>
        /// Nullable, unlike Rating100, so an absent duration is kept apart from zero.
        /// </summary>
        public int? Duration { get; set; }

        public AdditionalItemType AdditionalItem { get; set; }

        public string Container { get; set; }

        public string VideoDefinition { get; set; }

        public string PersonalSoundtrackId { get; set; }

        public bool IsAnimatedBackgroundEnabled { get; set; }

        public string AnimatedBackgroundId { get; set; }

        public long? LastTimeAnimatedBackgroundChecked { get; set; }

        /// <summary>
        /// Takes every value of another button (e.g. the same button read again from the server).
        /// </summary>
        public void FillFrom(Button source)
        {
            // A null source is ignored and leaves every value as it was.
            if (source == null)
                return;

            // Id is copied too, so after the call this object carries the source's identity even
            // if the two differed.
            Id = source.Id;
            Type = source.Type;
            Text = source.Text;
            Icon = source.Icon;
            Episode = source.Episode;
            SeenState = source.SeenState;
            Rating100 = source.Rating100;
            Duration = source.Duration;
            AdditionalItem = source.AdditionalItem;
            Container = source.Container;
            VideoDefinition = source.VideoDefinition;
            PersonalSoundtrackId = source.PersonalSoundtrackId;
            IsAnimatedBackgroundEnabled = source.IsAnimatedBackgroundEnabled;
            AnimatedBackgroundId = source.AnimatedBackgroundId;
            LastTimeAnimatedBackgroundChecked = source.LastTimeAnimatedBackgroundChecked;
        }
    }
}
