/*
 * List entry for a label file. It holds the path, the type and the last open or print time, all
 * fixed at construction, plus a thumbnail that is loaded later. ApplyThumbnail sets the media
 * name, scale and image together, and ReleaseThumbnail drops the image; both raise
 * IsThumbnailLoaded by hand because it is computed from ThumbnailImage. The static
 * CreateThumbnailImage builds a frozen bitmap of the kind ApplyThumbnail takes, and RemoveCommand
 * hands the entry to the owner's delete callback.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using DryIoc;
using Prism.Commands;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using Rotation = System.Windows.Media.Imaging.Rotation;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class CreatedLbxFileDisplayModel : BindableBase
    {
        public Model.Enums.CreatedLbxType LbxType { get; }
        public string FilePath { get; }
        public string FileName { get; }
        public DateTime LastOpenOrPrintedDate { get; }
        public string LastOpenOrPrintedDateString { get; }
        public string CreatedLbxTypeName { get; }

        public DelegateCommand RemoveCommand { get; }

        private string _mediaName;

        public string MediaName
        {
            get => _mediaName;
            private set => SetProperty(ref _mediaName, value);
        }

        private BitmapImage _thumbnailImage = null;
        public BitmapImage ThumbnailImage
        {
            get => _thumbnailImage;
            private set => SetProperty(ref _thumbnailImage, value);
        }

        private double _thumbnailScale = 1.0;

        public double ThumbnailScale
        {
            get => _thumbnailScale;
            private set => SetProperty(ref _thumbnailScale, value);
        }

        public bool IsThumbnailLoaded => ThumbnailImage != null;

        public CreatedLbxFileDisplayModel(Model.Enums.CreatedLbxType lbxType, string path, DateTime lastOpenDate, Action<CreatedLbxFileDisplayModel> deleteAction)
        {
            LbxType = lbxType;
            FilePath = path;
            CreatedLbxTypeName = lbxType.ToUIString();
            // Only saved labels show a file name; other kinds leave it empty.
            FileName = lbxType == Enums.CreatedLbxType.Saved ? Path.GetFileName(FilePath) : "";
            LastOpenOrPrintedDate = lastOpenDate;
            // This is formatted once with the current culture, so the text does not follow a later
            // culture change.
            LastOpenOrPrintedDateString = lastOpenDate.ToString();

            // The callback may be null, in which case the command does nothing.
            RemoveCommand = new(() =>
            {
                deleteAction?.Invoke(this);
            });
        }

        public void ApplyThumbnail(string mediaName, BitmapImage image, double thumbnailScale)
        {
            MediaName = mediaName;
            ThumbnailScale = thumbnailScale;
            ThumbnailImage = image;
            // This is raised after the image is set, so listeners that read IsThumbnailLoaded see
            // true.
            RaisePropertyChanged(nameof(IsThumbnailLoaded));
        }

        public void ReleaseThumbnail()
        {
            // Skips the notifications when no thumbnail is loaded.
            if (_thumbnailImage == null) { return; }
            ThumbnailImage = null;
            RaisePropertyChanged(nameof(IsThumbnailLoaded));
        }

        /// <summary>
        /// Takes ownership of stream: it is disposed on every path, including when null is returned
        /// or an exception escapes. Returns null for a null stream or when the transparency step
        /// yields no stream.
        /// </summary>
        public static BitmapImage CreateThumbnailImage(
            Stream stream,
            Color backgroundColor,
            Func<Stream> renderProbe,
            Rotation rotation,
            int decodePixelWidth = 0)
        {
            if (stream == null) { return null; }
            try
            {
                using var transparentStream = SaveBitmapUtil.MakeUndrawnAreaTransparent(stream, backgroundColor, renderProbe);
                if (transparentStream == null) { return null; }
                var preview = SaveBitmapUtil.GenerateBitmapPreview(transparentStream, rotation, decodePixelWidth);
                // The bitmap is frozen so it can be used from threads other than the one that
                // created it.
                preview.Freeze();
                return preview;
            }
            finally
            {
                stream.Dispose();
            }
        }
    }
}
