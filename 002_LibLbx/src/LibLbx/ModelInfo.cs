/*
 * Presents a model record from the engine catalogue through IModelInfo. A fresh value, such as a
 * paper array, a cut-option set or an image stream, is built on each read.
 */
using System;
using System.IO;
using System.Linq;

namespace LibLbx
{
    /// <summary>
    /// What a printer model offers: papers, cut options, copies, resolutions, as the engine's model
    /// catalogue gives them.
    /// </summary>
    internal sealed class ModelInfo : IModelInfo
    {
        internal printsdk.ModelData model;

        public ModelInfo(printsdk.ModelData modelData)
        {
            model = modelData;
        }

        public string Name => model.Name;
        public int AlvarixId => (int)model.Id;
        /// <summary>
        /// Enum.Parse throws ArgumentException when the series text names no ProductSeries member,
        /// and the match is case-sensitive.
        /// </summary>
        public ProductSeries Series => Enum.Parse<ProductSeries>(model.Series);
        public int ModelCode => model.ModelCode;
        /// <summary>
        /// Each read wraps every paper afresh, so two reads give different arrays.
        /// </summary>
        public Paper[] PaperList => model.Papers.Select(p => new Paper(p)).ToArray();

        /// <summary>
        /// A flag is true only when the model's cut options contain that exact name.
        /// </summary>
        public CutOption AvailableCutOption => new CutOption
        {
            CanAutoCut = model.CutOptions.Contains("AutoCut"),
            CanHalfCut = model.CutOptions.Contains("HalfCut"),
            CanChainPrint = model.CutOptions.Contains("ChainPrint"),
            CanCutAtEnd = model.CutOptions.Contains("CutAtEnd"),
            CanNotCutForSpecialTape = model.CutOptions.Contains("NotCutForSpecialTape"),
            CanPauseToCut = model.CutOptions.Contains("PauseToCut"),
            CanFlipHorizontal = model.CutOptions.Contains("FlipHorizontal"),
            CanPrintCutMark = model.CutOptions.Contains("PrintCutMark"),
        };

        public bool IsAvailablePrintQualityPriority => model.QualityPriority;

        /// <summary>A picture of the printer: a PNG with the model's outline.</summary>
        public MemoryStream PrinterImageStream
        {
            get
            {
                // The same fixed drawing is made for every model, and nothing in the model data is
                // read here.
                var raster = new lbxcore.Raster(64, 48, -1);
                raster.Frame(new System.Drawing.Rectangle(4, 8, 56, 36), unchecked((int)0xFF000000));
                raster.Fill(new System.Drawing.Rectangle(12, 4, 40, 6), unchecked((int)0xFF404040));
                return new MemoryStream(raster.ToPng());
            }
        }

        public int MaxCopies => model.MaxCopies;
        public bool IsMulticolorMediaSupported => model.Multicolor;
    }
}
