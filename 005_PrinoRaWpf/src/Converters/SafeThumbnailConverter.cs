/*
 * Loads a thumbnail image from a file path for a multi-binding and applies the bound rotation
 * while decoding. As a markup extension, it can be written inline in XAML and returns itself as
 * the converter.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

namespace PrinoRa.Wpf.Converters;

/// <summary>
/// MultiBinding用コンバーター
/// values[0] = ThumbnailFilePath (文字列)
/// values[1] = LabelRotate (Rotation) ※未使用なら0でOK
///
/// ファイルが無い / 壊れてる場合は null を返す
/// </summary>
public class SafeThumbnailConverter : MarkupExtension, IMultiValueConverter
{
    public object? Convert(object[]? values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values == null || values.Length != 2)
        {
            return null;
        }

        string? path = values[0] as string;
        if (path == null || string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return null;
        }

        BitmapImage image;
        // A boxed Rotation is used as it is; any other value falls back to Rotation 0.
        Rotation rotate = values[1] is Rotation rotation ? rotation : 0;

        // Any exception raised while building the image, such as a path that Uri cannot parse,
        // makes the converter return null instead of failing the binding.
        try
        {
            image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(path);
            image.Rotation = rotate;
            image.EndInit();
        }
        catch (Exception)
        {
            return null;
        }

        return image;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
