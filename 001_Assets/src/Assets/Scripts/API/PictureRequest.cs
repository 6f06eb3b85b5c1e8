/*
 * Request for a picture by hash, with a PictureTypeEnum and the API key.
 */
using System;
using Assets.Scripts.Business.Pictures;

namespace Assets.Scripts.API
{
    public class PictureRequest
    {
        public Guid ApiKey { get; set; }
        public string Hash{ get; set; }
        public PictureTypeEnum Type { get; set; }
    }
}
