/*
 * Describes a print resolution and classifies it by its width-to-height ratio.
 */
using PrinoRa.Wpf.Utils;
using System;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class PrintResolution
    {
        public int Width { get; }
        public int Height { get; }
        public ResolutionType Type { get; }
        public string Name { get; }

        public PrintResolution(int width, int height)
        {
            Width = width;
            Height = height;
            Type = GetResolutionType();
            Name = GetResolutionName();
        }

        private ResolutionType GetResolutionType()
        {
            // Uses integer division: 300×150 and 301×150 are HighSpeed, 300×600 is HighResolution,
            // and 300×300 or any other pair is Standard.
            if (Height == Width / 2)
            {
                return ResolutionType.HighSpeed;
            }
            else if (Height == Width * 2)
            {
                return ResolutionType.HighResolution;
            }
            return ResolutionType.Standard;
        }

        /// <summary>
        /// 300×150 gives the HighSpeed UI text followed by "300 × 150 dpi".
        /// </summary>
        private string GetResolutionName() => $"{Type.ToUIString()} {Width} × {Height} dpi";

        public override string ToString() => Name;
    }
}
