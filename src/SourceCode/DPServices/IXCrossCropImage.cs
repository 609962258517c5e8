/*
 * Platform contract: crop the image at a file path and return the cropped bytes.
 */
using System.Threading.Tasks;

namespace XCrossCropImage.SourceCode.DPServices
{
    public interface IXCrossCropImage
    {
        Task<byte[]> CropImageFromOriginalToBytes(string filePath);
    }
}
