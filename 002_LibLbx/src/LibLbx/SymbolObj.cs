/*
 * Wraps an engine symbol object, storing its settings in the "Symbol" bag and sizing it square;
 * DrawPart draws the box with a block placed by the index on a 4 by 4 grid.
 */
using System.Collections.Generic;
using System.Drawing;

namespace LibLbx
{
    /******** SymbolObj **********/
    internal sealed class SymbolObj : PtObj, ISymbolObj
    {
        internal lbxcore.ISymbolObj symbol;

        public SymbolObj(lbxcore.ISymbolObj symbolObj)
            : base(symbolObj)
        {
            symbol = symbolObj;
        }

        public SymbolProperty GetSymbolProperty() => symbol.Get<SymbolProperty>("Symbol");

        public void SetSymbolProperty(SymbolProperty properties)
        {
            symbol.Set("Symbol", properties);
            Modified();
        }

        /// <summary>
        /// A missing catalogue entry counts as 0 parts, giving -1.
        /// </summary>
        public int GetMaxIndex(string fontName) => printsdk.Catalogue.Parts.GetValueOrDefault("symbol:" + fontName) - 1;

        /// <summary>A symbol is drawn as its box with a mark for its index.</summary>
        public void DrawPart(IPtCanvas canvas, Rectangle rect, string fontName, int index)
        {
            var c = PtCanvas.Native(canvas);
            c.Frame(rect, symbol.PenColor);
            // Column is index mod 4 and row is index divided by 4, mod 4, so index 5 marks the
            // second cell of the second row and index 16 wraps back to the first.
            c.Fill(new Rectangle(rect.X + rect.Width * (index % 4) / 4, rect.Y + rect.Height * (index / 4 % 4) / 4, rect.Width / 4, rect.Height / 4), symbol.BrushColor);
        }

        /// <summary>Symbols start square, as high as they are.</summary>
        public void InitSize()
        {
            // Width is set to the current height, keeping the top-left corner; the move flags the
            // document through MoveTo.
            MoveTo(new Rectangle(Position.X, Position.Y, Position.Height, Position.Height));
        }
    }
}
