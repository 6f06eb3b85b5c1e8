/*
 * The kinds of picture the server can send. The menu bar asks for Poster when it builds the image
 * picker thumbnails.
 */
namespace Assets.Scripts.Business.Pictures
{
    public enum PictureTypeEnum
    {
        Poster,
        Background
    }
}
