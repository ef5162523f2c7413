/*
 * Wraps the engine's cable object, which is also a table. Cable settings live under "Cable" and
 * text settings go through ChangeText. Cell lookups, size and resizing are handed to a TableObj
 * that is made on first use over the same engine object.
 */
using System.Drawing;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /******** CableObj **********/
  internal sealed class CableObj : PtObj, ICableObj
  {
    internal lbxcore.ICableObj cable;
    private lbxcore.ITableObj table;
    /// <summary>
    /// AsTableObj makes this lazily and keeps it, so every table call goes through one wrapper.
    /// </summary>
    TableObj tableView;

    public CableObj(lbxcore.ICableObj cableObj)
      : base(cableObj)
    {
      cable = cableObj;
      table = cableObj;
    }

    public void SetProperties(CableProperty properties)
    {
      cable.Set("Cable", properties);
      Modified();
    }

    public CableProperty GetProperties() => cable.Get<CableProperty>("Cable");
    public void SetTextControl(TextControl control) => ChangeText(t => t.Control = control);
    public void SetTextVertical(bool bVertical) => ChangeText(t => t.IsVertical = bVertical);
    public void SetTextHAlign(TextHAlign HAlign) => ChangeText(t => t.HAlign = HAlign);
    public void SetTextVAlign(TextVAlign VAlign) => ChangeText(t => t.VAlign = VAlign);
    public void SetTextCharSpace(int nCharSpace) => ChangeText(t => t.CharSpaceInt = nCharSpace);
    public void SetTextLineSpace(int nLineSpace) => ChangeText(t => t.LineSpaceInt = nLineSpace);
    public ITableCell GetCableCellAt(Point point, CellSide side) => AsTableObj().GetCellAt(point, side);
    public ITableCell GetCell(Point adr) => AsTableObj().GetCell(adr);
    /// <summary>
    /// With bSpan false, the cell is found by an exact address match in the engine's cell list
    /// rather than through the table view.
    /// </summary>
    public ITableCell GetCell(Point adr, bool bSpan) => bSpan ? GetCell(adr) : ((TableObj)AsTableObj()).Wrap(table.Cells.FirstOrDefault(c => c.Address == adr));
    /// <summary>
    /// Handles count cells row by row from zero: with 3 columns, handle 4 gives column 2, row 2 (4
    /// % 3 + 1, 4 / 3 + 1).
    /// </summary>
    public ITableCell GetCell(int Handle) => GetCell(new Point(Handle % table.Columns + 1, Handle / table.Columns + 1));
    public Size Size => AsTableObj().Size;
    public void UpdateSize() => AsTableObj().UpdateSize();

    public void UpdateSize(int nForceFixMode) => UpdateSize();

    /// <summary>The same engine object seen as a table; this wrapper stays the object's own.</summary>
    public ITableObj AsTableObj()
    {
      if (tableView == null)
      {
        tableView = new TableObj(table) { lbx = lbx };
        cable.Tag = this;
      }
      return tableView;
    }
  }
}
