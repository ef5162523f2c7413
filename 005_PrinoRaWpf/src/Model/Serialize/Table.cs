/*
 * Lookup and index upkeep for a table's TableCell children, which are placed by RowIndex and
 * ColumnIndex. The indexer and FindCell read cells. InsertParentThan and RemoveParentThan shift
 * the indices of cells at or past a position without adding or removing any. IsRectOutside asks
 * CheckSpace, once with a column range and once with a row range, and reports true if either call
 * finds space. CheckSpace writes trace logs whenever a CustomPrintLogger resolves from the
 * container.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Prism.DryIoc;

namespace PrinoRa.Wpf.Model.Serialize
{
    public partial class Table
    {
        /// <summary>
        /// 指定したテーブルセルを取得します。
        /// </summary>
        public TableCell this[int rowIndex, int columnIndex]
        {
            get
            {
                // Exact match on both indices; First throws InvalidOperationException when no cell
                // has this row and column, unlike FindCell, which returns an empty sequence.
                return Children.OfType<TableCell>().First(x => x.RowIndex == rowIndex && x.ColumnIndex == columnIndex);
            }
        }

        /// <summary>
        /// セルの挿入をします。
        /// </summary>
        /// <param name="columnIndex">挿入する列の番号</param>
        /// <param name="rowIndex">挿入する行の番号</param>
        public void InsertParentThan(int rowIndex, int columnIndex)
        {
            // ToList takes a snapshot of the cells, then each index is changed in place on the
            // cell objects.
            var tmpChildren = Children.OfType<TableCell>().ToList();
            tmpChildren.ForEach(x =>
            {
                // Row and column shift independently: inserting at (2, 3) moves a cell at (2, 1)
                // to (3, 1), one at (0, 5) to (0, 6), and one at (4, 4) to (5, 5).
                if (x.RowIndex >= rowIndex)
                {
                    x.RowIndex++;
                }
                if (x.ColumnIndex >= columnIndex)
                {
                    x.ColumnIndex++;
                }
            });
        }

        /// <summary>
        /// セルの削除をします。
        /// </summary>
        /// <param name="rowIndex">削除する行の番号</param>
        /// <param name="columnIndex">削除する列の番号</param>
        public void RemoveParentThan(int rowIndex, int columnIndex)
        {
            var tmpChildren = Children.OfType<TableCell>().ToList();
            tmpChildren.ForEach(x =>
            {
                // Mirror of the insert. Cells exactly on the given row or column shift too and
                // stay in Children, so with (2, 3) a cell at (2, 3) becomes (1, 2), and one at (0,
                // 0) is unchanged.
                if (x.RowIndex >= rowIndex)
                {
                    x.RowIndex--;
                }
                if (x.ColumnIndex >= columnIndex)
                {
                    x.ColumnIndex--;
                }
            });
        }

        /// <summary>
        /// 指定したテーブルセルの矩形外かどうかを判定します。
        /// </summary>
        /// <param name="rowIndex">判定する行の位置</param>
        /// <param name="columnIndex">判定する列の位置</param>
        /// <returns>判定結果（true：矩形外、false：矩形内）</returns>
        public bool IsRectOutside(int rowIndex, int columnIndex)
        {
            var tmpChildren = Children.OfType<TableCell>().ToList();
            // The vertical range is built like the horizontal one, from ParentCellHeight: row 1
            // with height 3 passes positions 0 and 4.
            var currentCell = tmpChildren.FirstOrDefault(x => (x.RowIndex == rowIndex && x.ColumnIndex == columnIndex));
            // With no cell at exactly this position the result is true, and neither search runs.
            if (currentCell == null)
            {
                return true;
            }
            // 左右に空白がないか判定する。
            var leftRightCellSpace = CheckSpace(rowIndex, columnIndex, tmpChildren,
                Math.Min(columnIndex - 1, columnIndex + currentCell.ParentCellWidth)
                , Math.Max(columnIndex - 1, columnIndex + currentCell.ParentCellWidth));

            // 上下に空白がないか判定する。
            var topBottomCellSpace = CheckSpace(rowIndex, columnIndex
                , tmpChildren.OrderBy(x => x.ColumnIndex).ThenBy(x => x.RowIndex).ThenBy(x => x.ParentCellHeight).ToList()
                , Math.Min(rowIndex - 1, rowIndex + currentCell.ParentCellHeight)
                , Math.Max(rowIndex - 1, rowIndex + currentCell.ParentCellHeight));
            // The horizontal search spans from the column before the cell to the column after its
            // span: column 3 with ParentCellWidth 2 checks 2 to 5. The vertical call passes the
            // list sorted by column, then row. Space in either
            // direction means outside.
            return leftRightCellSpace || topBottomCellSpace;
        }

        // 指定どおりに永遠に始めの要素が欠落していたため＋1を付けました。
        private bool CheckSpace(int rowIndex, int columnIndex, List<TableCell> tmpChildren, int firstPos, int secondPos)
        {
            CustomPrintLogger? logger;

            // The logger is resolved on every call. If resolving throws, it stays null, logging is
            // skipped, and the search still runs.
            try
            {
                logger = App.Container.Resolve<CustomPrintLogger>();
            }
            catch
            {
                logger = null;
            }

            logger?.TraceLogAsync($"--- CheckSpace 開始 --- rowIndex: {rowIndex}, columnIndex: {columnIndex}, firstPos: {firstPos}, secondPos: {secondPos}");

            // The ends are ordered whatever the argument order, and the end is widened by one:
            // positions 5 and 2 give a range of 2 to 6.
            int searchStartPos = Math.Min(firstPos, secondPos);
            int searchEndPos = Math.Max(firstPos, secondPos) + 1;
            logger?.TraceLogAsync($"  探索範囲 (searchStartPos - searchEndPos): {searchStartPos} - {searchEndPos}");

            // Only cells at exactly rowIndex and columnIndex qualify, so every later filter works
            // on cells that share one position and one column.
            var targetList = tmpChildren.FindAll(
                x => x.RowIndex == rowIndex
                && x.ColumnIndex == columnIndex);
            logger?.TraceLogAsync($"  探索ターゲット (targetList) 件数: {targetList.Count}");

            var ordered = targetList.OrderByDescending(
                x => x.ColumnIndex);
            // No cell at the position counts as space, so the method returns true.
            if (ordered.Count() < 1)
            {
                logger?.TraceLogAsync("  対象が見つからなかったため処理を終了します。");
                return true;
            }

            var first = ordered.First();
            logger?.TraceLogAsync($"  基準となるセル(first) -> RowIndex: {first.RowIndex}, ColumnIndex: {first.ColumnIndex}");

            // Since candidates sit at columnIndex, this keeps a cell only if columnIndex is below
            // data.Master.NumColumn and its ParentCellWidth is 0 or more.
            ordered = ordered.Where(
                x => x.ColumnIndex < Math.Min(
                    data.Master.NumColumn, columnIndex + x.ParentCellWidth + 1));
            var firstRowIndex = first.RowIndex;
            // Keeps the leading run whose row equals firstRowIndex. The first cell is compared
            // through that variable itself, so it matches whatever value the variable holds when
            // the query runs.
            var searchTarget = ordered.TakeWhile(
                x => (ReferenceEquals(x, first) ? firstRowIndex : x.RowIndex) == firstRowIndex);
            logger?.TraceLogAsync($"  特定後 searchTarget 件数: {searchTarget.Count()}");

            // The queries below are lazy, so they see firstRowIndex after this assignment.
            if (firstRowIndex == 0)
            {
                // Once firstRowIndex is int.MinValue, only first can still match when the queries
                // run, so a reference cell on row 0 narrows the search to at most that one cell.
                firstRowIndex = int.MinValue;
                logger?.TraceLogAsync("  first.RowIndex が 0 だったため int.MinValue に設定しました。");
            }

            // The column test columnIndex <= ColumnIndex holds for every candidate, since all
            // share columnIndex.
            var searchSource = searchTarget.Where(
                x => (ReferenceEquals(x, first) ? firstRowIndex : x.RowIndex) == firstRowIndex
                && columnIndex <= x.ColumnIndex);
            logger?.TraceLogAsync($"  基準行抽出後 searchSource 件数: {searchSource.Count()}");

            searchSource = searchSource.OrderBy(
                x => x.ColumnIndex);
            // An empty set after filtering returns true.
            if (searchSource.Count() == 0)
            {
                logger?.TraceLogAsync("  searchSource が空になったため処理を終了します。");
                return true;
            }

            var searchCurrent = searchSource.First();
            logger?.TraceLogAsync($"  初期探索 searchCurrent(Column) = {searchCurrent.ColumnIndex}");

            // All candidates share one column, so this loop either never runs or drops every
            // candidate in one pass and returns true.
            while (searchCurrent.ColumnIndex == searchStartPos)
            {
                logger?.TraceLogAsync($"  ⇒ 条件一致: searchCurrent.ColumnIndex({searchCurrent.ColumnIndex}) == searchStartPos({searchStartPos})");

                searchSource = searchSource.Where(
                    x => x.ColumnIndex != searchStartPos);
                logger?.TraceLogAsync($"    更新後 searchSource Count: {searchSource.Count()}");

                if (searchSource.Count() == 0)
                {
                    logger?.TraceLogAsync("    searchSource が空になったためループ終了、処理を終了します。");
                    return true;
                }

                searchSource = searchSource.OrderBy(
                    x => x.ColumnIndex);
                searchCurrent = searchSource.First();
                logger?.TraceLogAsync($"    次の searchCurrent(Column) = {searchCurrent.ColumnIndex}");
            }

            // Only a lowest column beyond searchEndPos returns false, meaning no space; every
            // other path returns true. With range 2 to 6 and the cell at column 3, 3 is neither 2
            // nor above 6, so the result is true.
            if (searchCurrent.ColumnIndex > searchEndPos)
            {
                logger?.TraceLogAsync($"---CheckSpace 終了--- searchCurrent({searchCurrent.ColumnIndex}) > searchEndPos({searchEndPos}) のため false を返します。");
                return false;
            }

            logger?.TraceLogAsync("---CheckSpace 終了---条件に当てはまらず true を返します。");
            return true;
        }

        /// <summary>
        /// 指定したテーブルセルを取得します。
        /// </summary>
        /// <param name="rowIndex">行インデックス</param>
        /// <param name="columnIndex">列インデックス</param>
        /// <returns>取得したテーブルセル。</returns>
        public IEnumerable<TableCell> FindCell(int rowIndex, int columnIndex)
        {
            // Lazy query: cells are tested with IsInclude only when enumerated, against Children
            // as they are at that moment, and several cells may match.
            return Children.OfType<TableCell>().Where(x => x.IsInclude(rowIndex, columnIndex));
        }
    }
}
