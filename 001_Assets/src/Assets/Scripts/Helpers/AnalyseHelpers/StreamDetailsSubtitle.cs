/*
 * One subtitle stream, serialized as a language XML element.
 */
using System.Xml.Serialization;

namespace Assets.Scripts.Helpers.AnalyseHelpers
{
    public class StreamDetailsSubtitle
    {
        [XmlElement("language")] public string Language;
    }
}
