/*
 * Passes each navigation and alert call to Application.Current.MainPage, which is read anew on
 * every call, so calls reach whichever page is main at that moment. PushAsync and PopAsync need
 * that page to carry a navigation stack, as a NavigationPage does.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XCrossCropImage
{
    /// <summary>
    /// Navigates and shows alerts through the application's current main page.
    /// </summary>
    public class PageService : IPageService
    {
        private static Page MainPage => Application.Current.MainPage;

        public Task PushAsync(Page page) => MainPage.Navigation.PushAsync(page);

        public Task PushModalAsync(Page page) => MainPage.Navigation.PushModalAsync(page);

        public Task<Page> PopAsync() => MainPage.Navigation.PopAsync();

        public Task<bool> DisplayAlert(string title, string message, string ok, string cancel) => MainPage.DisplayAlert(title, message, ok, cancel);

        public Task DisplayAlert(string title, string message, string ok) => MainPage.DisplayAlert(title, message, ok);
    }
}
