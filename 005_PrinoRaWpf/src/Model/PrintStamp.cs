/*
 * Value-type record holding an image with X, Y, width and height in millimetres and an angle,
 * compared member by member.
 */
using System.Windows.Media;

namespace PrinoRa.Wpf.Model;

public record struct PrintStamp(ImageSource ImageSourceData, double X, double Y, double WidthMm, double HeightMm, double Angle);
