/*
 * Swipeable carousel page that sets itself as binding context and exposes a command which swaps
 * the app's root page for a navigation stack starting at MainPage.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using XCrossCropImage;
using System.Windows.Input;

namespace XCrossCropImage.SourceCode
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class GettingStarted : CarouselPage
    {
        public GettingStarted()
        {
            InitializeComponent();
            // Assigned before BindingContext because the getter-only property raises no change
            // notification, so bindings would otherwise read null.
            GetStarted = new Command(GetStartdCommandAction);
            BindingContext = this;
        }

        public ICommand GetStarted { get; }

        private void GetStartdCommandAction()
        {
            // Replacing the root drops this carousel, so back navigation cannot return to it.
            Application.Current.MainPage = new NavigationPage(new MainPage());
        }
    }
}
