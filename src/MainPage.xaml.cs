/*
 * Hosts the main page, keeping its view model as the binding context and sending hardware back
 * presses to the view model's page-switch command, except on the progress or crop page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XCrossCropImage.SourceCode;
using System.Runtime.CompilerServices;

namespace XCrossCropImage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            ViewModel = new MainPageViewModel();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the press to the platform's default handling; returning true
            // marks it consumed after the command runs.
            if (ViewModel.currentPage == MainPageViewModel.ActivePage.PROGRESS || ViewModel.currentPage == MainPageViewModel.ActivePage.CROP)
            {
                return false;
            }
            else
            {
                BackButtonClicked();
                return true;
            }
        }

        private void BackButtonClicked()
        {
            ViewModel.SetCurrentPageCommand.Execute(null);
        }

        #region Data model

        /// <summary>
        /// The getter yields null if the binding context holds anything other than a
        /// MainPageViewModel.
        /// </summary>
        public MainPageViewModel ViewModel
        {
            get { return BindingContext as MainPageViewModel; }
            set { BindingContext = value; }
        }

        #endregion
    }
}
