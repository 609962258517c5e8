/*
 * Declares page navigation and alert operations: pushing normal or modal pages, popping the top
 * page, and showing alerts with one or two buttons.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XCrossCropImage
{
    public interface IPageService
    {
        Task PushAsync(Page page);
        Task PushModalAsync(Page page);
        Task<Page> PopAsync();
        Task<bool> DisplayAlert(string title, string message, string ok, string cancel) ;
        Task DisplayAlert(string title, string message, string ok) ;
    }
}
