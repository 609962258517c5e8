/*
 * Holds an image's width and height, as carried by ResponseModel.
 */
namespace XCrossCropImage.SourceCode
{
    public class Image
    {
        public int height { get; set; }
        public int width { get; set; }
    }

}
