// Stand-in for Plugin.Media: the phone's camera and gallery; each gives the file the phone's user chose next, or nothing when the user cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static bool IsSupported => true;

        public static Media Current { get; } = new Media();
    }

    public class Media
    {
        /// <summary>The file the camera or gallery gives next; the phone sets it, a capture takes it.</summary>
        public string NextPhotoPath { get; set; }

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(TakeNext());

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(TakeNext());

        MediaFile TakeNext()
        {
            var path = NextPhotoPath;
            NextPhotoPath = null;
            return path == null ? null : new MediaFile(path);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public Stream GetStreamWithImageRotatedForExternalStorage() => GetStream();
    }

    public enum CameraDevice { Rear, Front }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; }
        public int MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool AllowCropping { get; set; }
        public bool SaveToAlbum { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaPermissionException : Exception
    {
    }
}
