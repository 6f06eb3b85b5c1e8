/*
 * Reply whose only field is the picture's raw byte array.
 */
namespace Assets.Scripts.API
{
    public class PictureResult
    {
        public byte[] Data { get; set; }
    }
}
