// Stand-in for Plugin.Media, with only the members the app calls: the camera and the gallery ask on
// the console for the photo's file path, and an empty answer cancels. The camera keeps its copy of
// the photo under the options' Directory and Name in the user's Pictures folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice { Rear, Front }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static Media Current { get; } = new Media();
    }

    public class Media
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            string photo = Ask("camera");
            if (photo == null)
                return Task.FromResult<MediaFile>(null);
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create), options.Directory);
            Directory.CreateDirectory(folder);
            string copy = Path.Combine(folder, options.Name);
            File.Copy(photo, copy, true);
            return Task.FromResult(new MediaFile(copy));
        }

        public Task<MediaFile> PickPhotoAsync()
        {
            string photo = Ask("gallery");
            return Task.FromResult(photo == null ? null : new MediaFile(photo));
        }

        static string Ask(string source)
        {
            Console.WriteLine(source + ": the photo's file path (empty cancels)?");
            string answer = Console.ReadLine();
            return string.IsNullOrWhiteSpace(answer) ? null : answer.Trim();
        }
    }
}
