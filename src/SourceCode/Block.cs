/*
 * Holds one text block's id, type, text, width and height as settable properties; ResponseModel
 * keeps a list of these.
 */
namespace XCrossCropImage.SourceCode
{
    public class Block
    {
        public int height { get; set; }
        public int id { get; set; }
        public string Text { get; set; }
        public int type { get; set; }
        public int width { get; set; }
    }

}
