using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace XCrossCropImage.Tests
{
    /// <summary>
    /// Runs the real App in the stand-in phone, tap by tap; the photo jobs need the stand-in OCR
    /// server at OCR_SERVER. Screen i is what the phone prints after tap i (screen 0 at the start).
    /// </summary>
    public class PhoneTests
    {
        const string Welcome = "OCR App for Bangla & English";
        const string Import = "Take photo or import from Gallery";
        const string OcrButton = "image: ocr_line.png (tap)";
        static readonly string[] ToImport = { "swipe", "swipe", "Get Started", "New OCR" };
        /// <summary>
        /// Test images are looked up beside the test assembly, under data.
        /// </summary>
        static readonly string Words = Path.Combine(AppContext.BaseDirectory, "data", "words.png");
        static readonly string Blank = Path.Combine(AppContext.BaseDirectory, "data", "blank.png");

        static string[] Run(params string[] lines)
        {
            var output = new StringWriter();
            // All input is given up front, so when it runs out ReadLine returns null and Main
            // returns.
            Console.SetIn(new StringReader(string.Join("\n", ToImport) + "\n" + string.Join("\n", lines) + "\n"));
            Console.SetOut(output);
            PhoneHost.Program.Main();
            // Splitting on the echoed "> " gives one piece per tap, with the start screen before
            // them. Dropping the first four pieces makes index 0 the import screen. Lines read by
            // the photo picker are never echoed, so they add no piece: in the gallery test the
            // file path is taken by the picker, and screens[1] is the screen after the gallery
            // tap.
            return output.ToString().Split("> ")[ToImport.Length..];
        }

        static string[] RunApart(ProcessStartInfo start, params string[] lines)
        {
            start.RedirectStandardInput = start.RedirectStandardOutput = true;
            var phone = Process.Start(start);
            phone.StandardInput.Write(string.Join("\n", ToImport) + "\n" + string.Join("\n", lines) + "\n");
            // Closing standard input ends the host's read loop, so ReadToEnd returns.
            phone.StandardInput.Close();
            return phone.StandardOutput.ReadToEnd().Split("> ")[ToImport.Length..];
        }

        [Fact]
        public void StartNewOcrAboutAndBackToClose()
        {
            // The three backs lead from About to the import screen, then to the welcome screen,
            // and then to the closing line.
            string[] screens = Run("About", "back", "back", "back");
            Assert.Contains(Import, screens[0]);
            Assert.StartsWith("About\n[About] About", screens[1]);
            Assert.Contains(Import, screens[2]);
            Assert.Contains(Welcome, screens[3]);
            Assert.Contains("The app closes.", screens[4]);
        }

        [Fact]
        public void GalleryPhotoIsReadAndItsTextShared()
        {
            string[] screens = Run("gallery_line.png", Words, "ocr_line.png", "share_line.png");
            Assert.Contains(OcrButton, screens[1]);
            Assert.Contains("image: preview of " + new FileInfo(Words).Length + " bytes", screens[1]);
            Assert.Contains("editor: Hello printed page", screens[2]);
            Assert.Contains("shared: Hello printed page\n\nQuick brown fox", screens[3]);
        }

        [Fact]
        public void CameraPhotoIsKeptAndTheTypedTextShared()
        {
            string copy = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create), "Puthi", "image.jpg");
            // Deleting any old copy first means that the comparison below proves this run's camera
            // stub wrote the copy.
            if (File.Exists(copy))
                File.Delete(copy);
            string[] screens = Run("camera_line.png", Words, "ocr_line.png", "type My own words", "share_line.png");
            Assert.Contains(OcrButton, screens[1]);
            Assert.Equal(File.ReadAllBytes(Words), File.ReadAllBytes(copy));
            // The trailing newline shows that the shared text is only the typed words, so the OCR
            // text was replaced.
            Assert.Contains("shared: My own words\n", screens[4]);
        }

        [Fact]
        public void CancelledPicksGoBackToImport()
        {
            // An empty answer cancels each picker, so both picks leave the import screen in place.
            string[] screens = Run("gallery_line.png", "", "camera_line.png", "");
            Assert.Contains(Import, screens[1]);
            Assert.Contains(Import, screens[2]);
        }

        [Fact]
        public void PageWithoutWordsGivesNoOcrOutput()
        {
            string[] screens = Run("gallery_line.png", Blank, "ocr_line.png", "back", "back");
            Assert.Contains("editor: No OCR output", screens[2]);
            Assert.Contains(OcrButton, screens[3]);
            Assert.Contains(Import, screens[4]);
        }

        [Fact]
        public void FailedOcrShowsTheToastAndKeepsThePhoto()
        {
            // A fresh temporary file is empty and not an image, so the server's OCR step fails.
            string[] screens = Run("gallery_line.png", Path.GetTempFileName(), "ocr_line.png");
            Assert.Contains("toast: OCR failed, try again!", screens[2]);
            Assert.Contains(OcrButton, screens[2]);
        }

        [Fact]
        public void NewOcrOfflineShowsTheToastAndStaysOnWelcome()
        {
            string screen = RunApart(new ProcessStartInfo("unshare", new[] { "-rn", "dotnet", typeof(PhoneHost.Program).Assembly.Location }))[0];
            Assert.Contains("toast: Check your internet Connection!", screen);
            Assert.Contains(Welcome, screen);
        }

        [Fact]
        public void UploadToAnUnreachableServerShowsTheToastAndGoesBackToImport()
        {
            var start = new ProcessStartInfo("dotnet", new[] { typeof(PhoneHost.Program).Assembly.Location });
            // Port 1 on loopback has no OCR server, so the upload fails.
            start.Environment["OCR_SERVER"] = "http://127.0.0.1:1";
            // The file path is taken by the camera picker, so screen 1 is the one after the camera
            // tap.
            string screen = RunApart(start, "camera_line.png", Words)[1];
            Assert.Contains("toast: Upload failed, try again!", screen);
            Assert.Contains(Import, screen);
        }
    }
}
