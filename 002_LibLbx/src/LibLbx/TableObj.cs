/*
 * Wraps an engine table: a grid of cells kept as a list, each cell with a 1-based address, a span,
 * and optionally one object, plus per-column widths and per-row heights. Cell wrappers are cached
 * per engine cell so each gets one TableCell. Grid edits rewrite cell addresses and spans, update
 * the width or height lists and the row or column count, then call UpdateSize, which lays the
 * table out and moves each cell's object onto its cell box. HitTest and MoveHandleTo extend
 * PtObj's handle numbers with border handles from FirstHandleOfTable and cell handles from
 * FirstHandleOfTableCell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace LibLbx
{
    /******** TableObj **********/
    internal class TableObj : PtObj, ITableObj
    {
        /// <summary>
        /// The same engine object as the base's ptobj, kept under its table type.
        /// </summary>
        internal lbxcore.ITableObj table;
        /// <summary>
        /// Cache so that repeated lookups of an engine cell return the same TableCell.
        /// </summary>
        readonly Dictionary<lbxcore.ITableCell, TableCell> cells = new Dictionary<lbxcore.ITableCell, TableCell>();

        public TableObj(lbxcore.ITableObj tableObj)
            : base(tableObj)
        {
            table = tableObj;
        }

        internal TableCell Wrap(lbxcore.ITableCell cell)
        {
            if (cell == null) return null;
            // A wrapper is built only the first time a cell is seen.
            if (!cells.TryGetValue(cell, out var wrapper)) cells[cell] = wrapper = new TableCell(cell, this);
            return wrapper;
        }

        static lbxcore.ITableCell Native(ITableCell cell) => ((TableCell)cell).cell;

        /// <summary>Columns by rows.</summary>
        public Size Size => new Size(table.Columns, table.Rows);
        public ITableCell GetCell(Point adr) => Wrap(table.CellAt(adr));
        public ITableCell GetCellAt(Point point) => Wrap(table.CellAtPoint(point));
        /// <summary>
        /// side is ignored; the lookup is by point alone.
        /// </summary>
        public ITableCell GetCellAt(Point point, CellSide side) => GetCellAt(point);

        /// <summary>
        /// A cell's handle is its number counted row by row from 1, 0 being no cell (as 004's
        /// EmptyTableCellCaret reads it); addresses count from 1.
        /// </summary>
        public Rectangle GetCellRect(int handle) => table.CellRect(table.CellAt(new Point((handle - 1) % table.Columns + 1, (handle - 1) / table.Columns + 1)));
        /// <summary>
        /// side is ignored, as in GetCellAt.
        /// </summary>
        public Rectangle GetCellRect(int handle, CellSide side) => GetCellRect(handle);
        public Size GetCellSize(ITableCell cell) => table.CellRect(Native(cell)).Size;
        /// <summary>
        /// Inverse of the handle numbering: 4 columns, address (3,2) gives (2 - 1) * 4 + 3 = 7.
        /// </summary>
        public int AdrToHandle(Point adr) => (adr.Y - 1) * table.Columns + adr.X;

        public int GetCellHandleHasObj(IPtObj obj)
        {
            // Engine objects are compared by reference; the first cell holding it wins, and 0
            // means no cell holds it.
            var cell = table.Cells.FirstOrDefault(c => c.Object != null && c.Object == PtObj.Native(obj));
            return cell == null ? 0 : AdrToHandle(cell.Address);
        }

        public TableProperty GetTableProperty()
        {
            var properties = table.Get<TableProperty>("Table");
            // Size is taken from the live grid, not from the stored bag, so it always matches
            // Columns and Rows.
            properties.Size = Size;
            return properties;
        }

        /// <summary>A new grid size keeps the column widths and row heights; with CanKeepSize it is spread over the box.</summary>
        public void SetTableProperty(TableProperty properties)
        {
            table.Set("Table", properties);
            // The grid changes only for a positive size that differs from the current one; other
            // values are just stored in the bag.
            if (properties.Size.Width > 0 && properties.Size.Height > 0 && properties.Size != Size)
            {
                table.Columns = properties.Size.Width;
                table.Rows = properties.Size.Height;
                if (properties.CanKeepSize) { table.Widths.Clear(); table.Heights.Clear(); }
                table.Layout();
            }
            Modified();
        }

        public void UpdateSize()
        {
            table.Layout();
            // Runs after Layout so objects are placed on the new cell boxes.
            foreach (var c in table.Cells.Where(c => c.Object != null)) c.Object.MoveTo(table.CellRect(c));
        }

        public void RemoveCellObj(IPtObj obj)
        {
            // Clears every cell holding the object; the object itself is not deleted here.
            foreach (var c in table.Cells.Where(c => c.Object == PtObj.Native(obj))) c.Object = null;
            Modified();
        }

        /// <summary>
        /// Inside the box: a border handle from FirstHandleOfTable on (the Columns + 1 vertical
        /// borders first, then the Rows + 1 horizontal ones), else the cell's handle counted from
        /// FirstHandleOfTableCell.
        /// </summary>
        public override int HitTest(Point point, IPtCanvas canvas, Size handleSize)
        {
            // Handles and the outside are answered as in PtObj; only a point inside the box is
            // looked at further.
            int hit = base.HitTest(point, canvas, handleSize);
            if (hit != (int)HandleNumber.Center) return hit;
            // Borders are tested at the left edge, then after each column width, so i runs to
            // Columns inclusive and reaches the right edge; the first border in range wins.
            for (int i = 0, x = Position.Left; i <= table.Columns; x += i < table.Columns ? table.Widths[i] : 0, i++)
                if (Math.Abs(point.X - x) <= handleSize.Width / 2) return (int)HandleNumber.FirstHandleOfTable + i;
            // Horizontal borders are numbered after the Columns + 1 vertical ones.
            for (int j = 0, y = Position.Top; j <= table.Rows; y += j < table.Rows ? table.Heights[j] : 0, j++)
                if (Math.Abs(point.Y - y) <= handleSize.Height / 2) return (int)HandleNumber.FirstHandleOfTable + table.Columns + 1 + j;
            // A point inside the box but on no cell falls back to Center.
            var cell = table.CellAtPoint(point);
            return cell == null ? hit : (int)HandleNumber.FirstHandleOfTableCell + AdrToHandle(cell.Address);
        }

        /// <summary>
        /// A border handle moves that border: the column or row before it takes the new size; the
        /// left and top edges move the table's edge, the first column or row taking the new size.
        /// </summary>
        public override void MoveHandleTo(IPtCanvas canvas, HandleNumber handle, Point point, SelectMode mode, bool isCtrlDown)
        {
            // Values from 0 to Columns are vertical borders; from Columns + 1 on they are
            // horizontal ones.
            int border = handle - HandleNumber.FirstHandleOfTable;
            if (handle >= HandleNumber.FirstHandleOfTableCell || border < 0)
            {
                base.MoveHandleTo(canvas, handle, point, mode, isCtrlDown);
                return;
            }
            if (border > table.Columns)
            {
                // The top edge gives -1; the border below row r (1-based) gives r - 1, the index
                // of the height it sets.
                int row = border - table.Columns - 2;
                if (row < 0)
                {
                    // The bottom of the first row stays put: with Top 100 and Heights[0] 10,
                    // dragging to 95 gives height 15 and moves the top up by 5 to 95.
                    int height = Math.Max(1, Position.Top + table.Heights[0] - point.Y);
                    table.Position.Y += table.Heights[0] - height;
                    SetCellHeight(Rectangle.FromLTRB(1, 1, table.Columns + 1, 2), height);
                    return;
                }
                // Top of the row whose bottom is dragged: heights [10,20], dragging the border
                // below row 2 to Top + 40 gives that row 40 - 10 = 30.
                int top = Position.Top + table.Heights.Take(row).Sum();
                SetCellHeight(Rectangle.FromLTRB(1, row + 1, table.Columns + 1, row + 2), Math.Max(1, point.Y - top));
            }
            else if (border > 0)
            {
                // border is the 1-based column whose right edge is dragged; its left edge is the
                // sum of the widths before it, and Max keeps the width at least 1.
                int left = Position.Left + table.Widths.Take(border - 1).Sum();
                SetCellWidth(Rectangle.FromLTRB(border, 1, border + 1, table.Rows + 1), Math.Max(1, point.X - left));
            }
            else
            {
                // Mirror of the top edge: the right edge of the first column stays and the table's
                // left edge moves.
                int width = Math.Max(1, Position.Left + table.Widths[0] - point.X);
                table.Position.X += table.Widths[0] - width;
                SetCellWidth(Rectangle.FromLTRB(1, 1, 2, table.Rows + 1), width);
            }
        }

        public void SetCellWidth(Rectangle range, int width)
        {
            // Widths is 0-based, addresses are 1-based, and range.Right is exclusive.
            for (int x = range.Left; x < range.Right; x++) table.Widths[x - 1] = width;
            // Relayout also moves each cell's object onto its resized cell.
            UpdateSize();
            Modified();
        }

        public void SetCellHeight(Rectangle range, int height)
        {
            for (int y = range.Top; y < range.Bottom; y++) table.Heights[y - 1] = height;
            UpdateSize();
            Modified();
        }

        /// <summary>Inserts the range's rows before its top row, inside the merged cells that cross it; index is the caller's cell handle.</summary>
        public void InsertRow(int index, Rectangle range)
        {
            // Merged cells that start above the insertion row and reach past it grow by the
            // inserted count: a cell at row 1 spanning 3, with 1 row inserted at row 2, spans 4.
            foreach (var c in table.Cells.Where(c => c.Address.Y < range.Top && c.Address.Y + c.Span.Height > range.Top)) c.Span.Height += range.Height;
            // Cells at or below the insertion row shift down; the new rows get no cells here.
            foreach (var c in table.Cells.Where(c => c.Address.Y >= range.Top)) c.Address.Y += range.Height;
            // The height is read before InsertRange runs, so new rows copy the height of the row
            // they are inserted before.
            table.Heights.InsertRange(range.Top - 1, Enumerable.Repeat(table.Heights[range.Top - 1], range.Height));
            table.Rows += range.Height;
            UpdateSize();
            Modified();
        }

        public void InsertClm(int index, Rectangle range)
        {
            foreach (var c in table.Cells.Where(c => c.Address.X < range.Left && c.Address.X + c.Span.Width > range.Left)) c.Span.Width += range.Width;
            foreach (var c in table.Cells.Where(c => c.Address.X >= range.Left)) c.Address.X += range.Width;
            table.Widths.InsertRange(range.Left - 1, Enumerable.Repeat(table.Widths[range.Left - 1], range.Width));
            table.Columns += range.Width;
            UpdateSize();
            Modified();
        }

        /// <summary>Deletes the range's rows; a merged cell that reaches past them loses only those rows.</summary>
        public void DeleteRow(Rectangle range)
        {
            // A range covering every row leaves the table unchanged, so at least one row always
            // remains.
            if (range.Height >= table.Rows) return;
            // Cells wholly inside the range go first, so the loop below only trims cells that
            // cross its edges.
            table.Cells.RemoveAll(c => c.Address.Y >= range.Top && c.Address.Y + c.Span.Height <= range.Bottom);
            foreach (var c in table.Cells.Where(c => c.Address.Y < range.Bottom && c.Address.Y + c.Span.Height > range.Top))
            {
                // Span shrinks by the overlap: a cell at row 4 spanning 3, with rows 3 and 4
                // deleted, loses 1 and moves to row 3, ending at new rows 3 to 4.
                c.Span.Height -= Math.Min(range.Bottom, c.Address.Y + c.Span.Height) - Math.Max(range.Top, c.Address.Y);
                c.Address.Y = Math.Min(c.Address.Y, range.Top);
            }
            // Clipped cells now start at or above range.Top, so only cells wholly below are
            // shifted here.
            foreach (var c in table.Cells.Where(c => c.Address.Y >= range.Bottom)) c.Address.Y -= range.Height;
            table.Heights.RemoveRange(range.Top - 1, range.Height);
            table.Rows -= range.Height;
            UpdateSize();
            Modified();
        }

        public void DeleteClm(Rectangle range)
        {
            if (range.Width >= table.Columns) return;
            table.Cells.RemoveAll(c => c.Address.X >= range.Left && c.Address.X + c.Span.Width <= range.Right);
            foreach (var c in table.Cells.Where(c => c.Address.X < range.Right && c.Address.X + c.Span.Width > range.Left))
            {
                c.Span.Width -= Math.Min(range.Right, c.Address.X + c.Span.Width) - Math.Max(range.Left, c.Address.X);
                c.Address.X = Math.Min(c.Address.X, range.Left);
            }
            foreach (var c in table.Cells.Where(c => c.Address.X >= range.Right)) c.Address.X -= range.Width;
            table.Widths.RemoveRange(range.Left - 1, range.Width);
            table.Columns -= range.Width;
            UpdateSize();
            Modified();
        }

        /// <summary>Gives the rows of the range the same height, their average.</summary>
        public void EquRow(Rectangle range)
        {
            // The average is truncated: heights 10 and 15 give 12.
            int h = (int)table.Heights.Skip(range.Top - 1).Take(range.Height).Average();
            SetCellHeight(range, h);
        }

        public void EquClm(Rectangle range)
        {
            int w = (int)table.Widths.Skip(range.Left - 1).Take(range.Width).Average();
            SetCellWidth(range, w);
        }

        /// <summary>Joins the cells of the range into its top-left cell.</summary>
        public void CmbOn(Rectangle range)
        {
            // Cells covered by the range other than its top-left are dropped from the cell list,
            // with the objects they held.
            table.Cells.RemoveAll(c => range.Contains(c.Address) && c.Address != range.Location);
            // First throws if no cell starts at range.Location, so the range must start on a
            // cell's own address.
            var first = table.Cells.First(c => c.Address == range.Location);
            first.Span = range.Size;
            UpdateSize();
            Modified();
        }

        public void CmbOff(Rectangle range)
        {
            // Resets to 1 by 1 each cell whose address lies in the range; no cells are added.
            foreach (var c in table.Cells.Where(c => range.Contains(c.Address))) c.Span = new Size(1, 1);
            UpdateSize();
            Modified();
        }

        public IPtObj[] GetRangeObjects(Rectangle range)
        {
            // Objects are wrapped with this table's document.
            return Wrap(table.Cells.Where(c => range.Contains(c.Address) && c.Object != null).Select(c => c.Object), lbx);
        }
    }

    /******** TableCell **********/
    internal sealed class TableCell : ITableCell
    {
        /// <summary>
        /// The engine cell this wraps; TableObj reads it back through Native.
        /// </summary>
        internal lbxcore.ITableCell cell;
        /// <summary>
        /// Gives access to the table's layout and document for cell boxes and new ids.
        /// </summary>
        readonly TableObj owner;

        public TableCell(lbxcore.ITableCell tableCell, TableObj tableObj)
        {
            cell = tableCell;
            owner = tableObj;
        }

        public Point Address => cell.Address;
        public Size Span => cell.Span;
        /// <summary>
        /// Wrapped with the table's document, so Modified on it flags that document.
        /// </summary>
        public IPtObj GetObject() => PtObj.Wrap(cell.Object, owner.lbx);

        /// <summary>The cell's text object; one filling the cell is made if asked and there is none.</summary>
        public ITextObj GetTextObject(bool createIfNotExist)
        {
            if (cell.Object == null && createIfNotExist)
            {
                // The new text object takes an id from the document, or 0 without one, and fills
                // the cell's box; it is held only by the cell.
                cell.Object = lbxcore.IPtObj.New("Text");
                cell.Object.Id = owner.lbx?.NewId() ?? 0;
                cell.Object.Position = owner.table.CellRect(cell);
            }
            return GetObject() as ITextObj;
        }

        public void AssignObj(IPtObj obj)
        {
            var native = PtObj.Native(obj);
            // The object leaves whichever document list holds it before the cell takes it; any
            // object already in the cell is replaced.
            owner.lbx?.ListOf(native)?.Remove(native);
            native.MoveTo(owner.table.CellRect(cell));
            cell.Object = native;
        }

        public void RemoveObj()
        {
            cell.Object = null;
        }

        /// <summary>
        /// Cell colours are packed ARGB ints, as on PtObj.
        /// </summary>
        public ColorProperty GetColorProperty() => new ColorProperty { Brush = Color.FromArgb(cell.Brush), Back = Color.FromArgb(cell.Back) };

        public void SetColorProperty(ColorProperty properties)
        {
            cell.Brush = properties.Brush.ToArgb();
            cell.Back = properties.Back.ToArgb();
        }

        /// <summary>
        /// Draw settings are kept as JSON text; an empty string gives a default DrawProperty.
        /// </summary>
        public DrawProperty GetDrawProperty() => cell.Draw == "" ? new DrawProperty() : System.Text.Json.JsonSerializer.Deserialize<DrawProperty>(cell.Draw, lbxcore.Json.Options);

        public void SetDrawProperty(DrawProperty properties)
        {
            cell.Draw = System.Text.Json.JsonSerializer.Serialize(properties, lbxcore.Json.Options);
        }
    }
}
