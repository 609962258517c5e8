/*
 * Platform contract for sharing text, showing a short message and closing the app.
 */
namespace XCrossCropImage.SourceCode
{
    public interface IShare
    {
        void Share(string sharedText);
        void ShowToast(string message);
        void CloseApp();
    }
}
