/*
 * One video stream's details, all kept as strings and serialized to lowercase XML elements except
 * colorDepth, which is camel case. The duration may carry an ms suffix.
 */
using System;
using System.Xml.Serialization;

namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    [Serializable]
    public class StreamDetailsVideo
    {
        [XmlElement("codec")] public string Codec;
        [XmlElement("duration")] public string Duration;
        [XmlElement("framerate")] public string FrameRate;
        [XmlElement("height")] public string Height;
        [XmlElement("scantype")] public string ScanType;
        [XmlElement("width")] public string Width;
        [XmlElement("colorDepth")] public string ColorDepth;
    }
}
