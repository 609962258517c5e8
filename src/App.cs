using Xamarin.Forms;
using XCrossCropImage.SourceCode;

namespace XCrossCropImage
{
    /// <summary>
    /// The application: it opens on the tutorial carousel, whose Get Started button replaces it
    /// with MainPage.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            MainPage = new GettingStarted();
        }
    }
}
