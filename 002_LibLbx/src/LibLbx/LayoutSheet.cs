/*
 * Wraps an engine layout sheet and its document, passing sheet size, margins, colours and
 * orientation through to the engine object. Each setter writes the engine value and then sets the
 * document's Modified flag, except SetInitialMonoColor. Margin writes are bounded by the same Min
 * and Max helpers that the Min… and Max… properties report, and CopyFrom takes over another
 * sheet's geometry while keeping this sheet's name and objects.
 */
using System;
using System.Drawing;

namespace LibLbx
{
    /// <summary>
    /// A layout sheet of a document. Margins are in LBX units; along the feed they keep the paper's
    /// minimum, across it its side margin, and none may take more than half the sheet.
    /// </summary>
    internal sealed class LayoutSheet : ILayoutSheet
    {
        /// <summary>
        /// Internal so that CopyFrom can read the engine sheet of another LayoutSheet.
        /// </summary>
        internal lbxcore.ILayoutSheet sheet;
        readonly lbxcore.ILbx lbx;

        public LayoutSheet(lbxcore.ILayoutSheet layoutSheet, lbxcore.ILbx document)
        {
            sheet = layoutSheet;
            lbx = document;
        }

        public Rectangle SheetRect => sheet.SheetRect;
        /// <summary>
        /// Portrait puts the paper width across and the length down, and landscape swaps them:
        /// paper width 620 and minimum length 1000 give 620×1000 or 1000×620.
        /// </summary>
        public Rectangle MinSheetRect => sheet.IsPortrait ? new Rectangle(0, 0, sheet.PaperWidth, sheet.MinLength) : new Rectangle(0, 0, sheet.MinLength, sheet.PaperWidth);
        public Rectangle MaxSheetRect => sheet.IsPortrait ? new Rectangle(0, 0, sheet.PaperWidth, sheet.MaxLength) : new Rectangle(0, 0, sheet.MaxLength, sheet.PaperWidth);
        public Rectangle PrintableRect => sheet.PrintableRect;

        public Size PrinterResolution
        {
            get => sheet.Resolution;
            set => sheet.Resolution = value;
        }

        public bool IsAuto => sheet.IsAuto;
        public bool IsPortrait => sheet.IsPortrait;
        /// <summary>
        /// Margin holds the four sides in the order left, top, right, bottom, so indices 0 to 3 are
        /// used throughout.
        /// </summary>
        public int LeftMargin { get => sheet.Margin[0]; set => SetMargin(0, value); }
        public int TopMargin { get => sheet.Margin[1]; set => SetMargin(1, value); }
        public int RightMargin { get => sheet.Margin[2]; set => SetMargin(2, value); }
        public int BottomMargin { get => sheet.Margin[3]; set => SetMargin(3, value); }

        // Sides 0 and 2 run across X: in portrait they are the paper's sides, in landscape its ends.
        int Min(int side) => (side % 2 == 0) == sheet.IsPortrait ? sheet.MinSideMargin : sheet.MinMargin;
        /// <summary>
        /// Half the current sheet width for sides 0 and 2, and half its height for 1 and 3, using
        /// integer division: a width of 1001 gives 500.
        /// </summary>
        int Max(int side) => (side % 2 == 0 ? SheetRect.Width : SheetRect.Height) / 2;

        void SetMargin(int side, int value)
        {
            // Math.Clamp throws when its lower bound exceeds the upper one, so the upper bound is
            // raised to the minimum. With a minimum of 100 and a sheet 150 high, Max is 75 and
            // every value becomes 100.
            sheet.Margin[side] = Math.Clamp(value, Min(side), Math.Max(Min(side), Max(side)));
            lbx.Modified = true;
        }

        public int MinLeftMargin => Min(0);
        public int MinTopMargin => Min(1);
        public int MinRightMargin => Min(2);
        public int MinBottomMargin => Min(3);
        public int MaxLeftMargin => Max(0);
        public int MaxTopMargin => Max(1);
        public int MaxRightMargin => Max(2);
        public int MaxBottomMargin => Max(3);

        public Color MonoInkColor
        {
            get => Color.FromArgb(sheet.InkColor);
            set { sheet.InkColor = value.ToArgb(); lbx.Modified = true; }
        }

        public Color MonoPaperColor
        {
            get => Color.FromArgb(sheet.PaperColor);
            set { sheet.PaperColor = value.ToArgb(); lbx.Modified = true; }
        }

        public bool IsBottomToTop
        {
            get => sheet.IsBottomToTop;
            set { sheet.IsBottomToTop = value; lbx.Modified = true; }
        }

        public int MediaId => sheet.MediaId;

        /// <summary>
        /// Sets both colours without marking the document modified, unlike the MonoPaperColor and
        /// MonoInkColor setters.
        /// </summary>
        public void SetInitialMonoColor(Color paperColor, Color inkColor)
        {
            sheet.PaperColor = paperColor.ToArgb();
            sheet.InkColor = inkColor.ToArgb();
        }

        /// <summary>Takes over the other sheet's media, size, margins, colours and orientation; the objects stay.</summary>
        public void CopyFrom(ILayoutSheet src)
        {
            // The cast throws InvalidCastException if src is some other ILayoutSheet
            // implementation.
            var other = ((LayoutSheet)src).sheet;
            var copy = other.CopyGeometry();
            copy.Name = sheet.Name;
            copy.Objects = sheet.Objects;
            // Only public fields are copied, by reflection, so the name and objects placed on the
            // copy overwrite nothing of this sheet's own.
            foreach (var field in typeof(lbxcore.ILayoutSheet).GetFields()) field.SetValue(sheet, field.GetValue(copy));
            lbx.Modified = true;
        }
    }
}
