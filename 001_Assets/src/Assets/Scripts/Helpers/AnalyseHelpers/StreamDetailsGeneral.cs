/*
 * General tags of a media file, such as album, track, performer and cover data, mapped to XML
 * elements like trackname and coverData for XmlSerializer. Format is marked XmlIgnore, so it is
 * neither written to nor read from the XML.
 */
using System;
using System.Xml.Serialization;

namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    [Serializable]
    public class StreamDetailsGeneral
    {
        [XmlElement("album")] public string Album;
        [XmlElement("trackname")] public string TrackName;
        [XmlElement("tracknameposition")] public string TrackNamePosition;
        [XmlElement("duration")] public string Duration;
        [XmlElement("performer")] public string Performer;
        [XmlElement("genre")] public string Genre;
        [XmlElement("year")] public string Year;
        [XmlElement("comment")] public string Comment;
        [XmlElement("coverData")] public string CoverData;

        [XmlIgnore] public string Format;
    }
}
