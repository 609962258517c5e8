/*
 * Response shape holding an image's size and its list of text blocks.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace XCrossCropImage.SourceCode
{
    public class ResponseModel
    {
        public List<Block> Blocks { get; set; }
        public Image Image { get; set; }
    }
}
