// Stand-in for the phone. It gives Xamarin.Forms its platform services with no renderer, registers
// the platform's IShare and IXCrossCropImage, starts the real App, reads taps from standard input and
// prints the visible screen after each tap, once the async work that the tap started has finished.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XCrossCropImage;
using XCrossCropImage.SourceCode;
using XCrossCropImage.SourceCode.DPServices;
using FormsImage = Xamarin.Forms.Image;

namespace PhoneHost
{
    public static class Program
    {
        static Loop loop;
        static bool closed;

        public static void Main()
        {
            loop = new Loop();
            closed = false;
            SynchronizationContext.SetSynchronizationContext(loop);
            var platform = new Platform();
            var phone = new Phone();
            Device.PlatformServices = platform;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
            DependencyService.RegisterSingleton<IShare>(phone);
            DependencyService.RegisterSingleton<IXCrossCropImage>(phone);
            App app = null;
            loop.Run(() => app = new App());
            Print(app);
            string tap;
            while (!closed && (tap = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + tap);
                bool taken = true;
                loop.Run(() => taken = Tap(app, tap.Trim()));
                if (!taken)
                {
                    Console.WriteLine("The app leaves the back button to the phone, which closes it.");
                    return;
                }
                if (!closed)
                    Print(app);
            }
        }

        static Page Visible(Page page) => page is NavigationPage n ? n.CurrentPage : page is CarouselPage c ? c.CurrentPage : page;

        /// <summary>The element and all it holds, less what is hidden.</summary>
        static IEnumerable<Element> Shown(Element e) => e is VisualElement v && !v.IsVisible
            ? Enumerable.Empty<Element>()
            : new[] { e }.Concat(e.LogicalChildren.SelectMany(Shown));

        static bool Tap(Application app, string tap)
        {
            if (tap == "back")
                return app.MainPage.SendBackButtonPressed();
            Page page = Visible(app.MainPage);
            List<Element> shown = Shown(page).ToList();
            if (tap == "swipe" && app.MainPage is CarouselPage carousel)
                carousel.CurrentPage = carousel.Children[Math.Min(carousel.Children.IndexOf(carousel.CurrentPage) + 1, carousel.Children.Count - 1)];
            else if (tap.StartsWith("type ") && shown.OfType<Editor>().FirstOrDefault() is Editor editor)
                editor.Text = tap.Substring(5);
            else if (shown.OfType<Button>().FirstOrDefault(b => b.Text == tap) is Button button)
                button.SendClicked();
            else if (page.ToolbarItems.FirstOrDefault(t => t.Text == tap) is ToolbarItem item)
                ((IMenuItemController)item).Activate();
            else if (shown.OfType<FormsImage>().FirstOrDefault(i => (i.Source as FileImageSource)?.File == tap && i.GestureRecognizers.Count > 0) is FormsImage image)
                foreach (TapGestureRecognizer g in image.GestureRecognizers.OfType<TapGestureRecognizer>())
                    g.Command?.Execute(g.CommandParameter);
            else
                Console.WriteLine("Nothing on this screen answers to: " + tap);
            return true;
        }

        static void Print(Application app)
        {
            Page page = Visible(app.MainPage);
            Console.WriteLine($"[{page.GetType().Name}] {page.Title}" + string.Concat(page.ToolbarItems.Select(t => $" [{t.Text}]")));
            foreach (Element e in Shown(page))
            {
                string line = e switch
                {
                    Label l => l.FormattedText?.ToString() ?? l.Text,
                    Button b => "button: " + b.Text,
                    Editor ed => "editor: " + ed.Text,
                    FormsImage i when i.Source is FileImageSource f => "image: " + f.File + (i.GestureRecognizers.Count > 0 ? " (tap)" : ""),
                    FormsImage i when i.Source is StreamImageSource s => $"image: preview of {s.Stream(CancellationToken.None).Result.Length} bytes",
                    ActivityIndicator a when a.IsRunning => "busy",
                    _ => null
                };
                if (line != null)
                    Console.WriteLine("  " + line.Replace("\n", "\n  "));
            }
        }

        /// <summary>
        /// The phone's main thread: runs what is posted to it and counts the async operations
        /// started on it, so that a tap's work is done when nothing is queued or pending.
        /// </summary>
        class Loop : SynchronizationContext
        {
            readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
            int pending;

            public override void Post(SendOrPostCallback d, object state) => work.Add(() => d(state));

            public override void OperationStarted() => Interlocked.Increment(ref pending);

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref pending);
                work.Add(() => { });
            }

            public void Run(Action action)
            {
                Post(_ => action(), null);
                while (work.TryTake(out Action next, Volatile.Read(ref pending) > 0 ? Timeout.Infinite : 0))
                    next();
            }
        }

        class Phone : IShare, IXCrossCropImage
        {
            public void Share(string sharedText) => Console.WriteLine("shared: " + sharedText);

            public void ShowToast(string message) => Console.WriteLine("toast: " + message);

            public void CloseApp()
            {
                Console.WriteLine("The app closes.");
                closed = true;
            }

            /// <summary>There is no crop screen here: the photo goes on whole.</summary>
            public Task<byte[]> CropImageFromOriginalToBytes(string filePath) => File.ReadAllBytesAsync(filePath);
        }

        class Platform : IPlatformServices, ISystemResourcesProvider
        {
            public bool IsInvokeRequired => SynchronizationContext.Current != loop;
            /// <summary>
            /// RuntimePlatform and RequestedTheme are fixed to Android and Light here, whereas a
            /// real platform reports the system it runs on and the theme the user chose.
            /// </summary>
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// Named colors all come back as Color.Default, and font sizes follow the enum's
            /// position instead of device values: Medium gives 14, Large 18, Small 10.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14 + 4 * ((int)size - (int)NamedSize.Medium);
            /// <summary>
            /// Every view measures as zero size here, where a real platform measures the native
            /// view that renders it.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            /// <summary>
            /// URL loads throw here, where a real platform downloads the URI.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            /// <summary>
            /// Animations and timers throw here, because there is no renderer or frame clock,
            /// whereas a real platform runs them on the main thread.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException("no animations without a renderer");
            public void OpenUriAction(Uri uri) => Console.WriteLine("open: " + uri);
            /// <summary>
            /// Quitting only sets the flag that ends Main's read loop once the current tap is done,
            /// instead of closing a real app process.
            /// </summary>
            public void QuitApplication() => closed = true;
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
