using System;
using System.IO;
using System.Xml.Serialization;

namespace Assets.Scripts.Business
{
    /// <summary>
    /// The licence the licence server issued to this device, as stored in deviceLicence.xml.
    /// </summary>
    [XmlRoot("DeviceLicence")]
    public class DeviceLicenceFile
    {
        public Guid UserId { get; set; }

        public string Email { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// The device the server issued the licence for.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// End of the licence; none for a licence without end.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Reads a licence document; null when the text is not one.
        /// </summary>
        public static DeviceLicenceFile Parse(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;

            try
            {
                var serializer = new XmlSerializer(typeof(DeviceLicenceFile));
                using (var reader = new StringReader(xml))
                {
                    return serializer.Deserialize(reader) as DeviceLicenceFile;
                }
            }
            catch (InvalidOperationException ex)
            {
                Debug.LogException(ex);
                return null;
            }
        }
    }
}
