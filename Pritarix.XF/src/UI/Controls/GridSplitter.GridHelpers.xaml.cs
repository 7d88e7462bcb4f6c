/*
 * Static helpers walk a Xamarin.Forms Grid's children to save, restore, set, hide and unhide the
 * sizes of GridSplitter children, and go into nested Grid children when asked. Other helpers hand
 * leftover or missing space to rows and columns so their sizes again add up to the grid's laid-out
 * size. Every summing and adjusting method reads sizes through GetRowDefinitionActualHeight and
 * GetColumnDefinitionActualWidth. Instance helpers work on the splitter's parent Grid: they track
 * a master splitter through _gridSplitterMasterId, where -1 means none, and they record the rows
 * or columns beside the splitter so that Auto lengths can be put back later.
 */
using System;
using System.Linq;
using System.Reflection;
using Pritarix.Standard.Models.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.XF.UI.Controls
{
    public partial class GridSplitter : ContentView
    {
        /// <summary>
        /// Scans the children from last to first, so it returns the column splitter added last in
        /// child order (any splitter for which IsRowSplitter is false). It returns null for a null
        /// grid or a grid with no such splitter.
        /// </summary>
        public static GridSplitter LastColumnSplitter(Grid grid)
        {
            if (grid == null)
                return null;

            for (int index = grid.Children.Count - 1; index >= 0; index--)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gridSplitter = (child as GridSplitter);
                    if (!gridSplitter.IsRowSplitter())
                    {
                        // return the last column splitter found
                        return gridSplitter;
                    }
                }
            }
            return null;
        }

        public static double GetRowDefinitionActualHeight(RowDefinition row)
        {
            double rowHeight;
            // An absolute length already is the size. Star and Auto rows only know their size
            // after layout, so the laid-out value is read instead.
            if (row.Height.IsAbsolute)
            {
                rowHeight = row.Height.Value;
            }
            else
            {
                // ActualHeight is found by name through reflection. First throws if the row type
                // has no property with that name.
                var prop = row.GetType().GetRuntimeProperties().First(p => p.Name == "ActualHeight");
                rowHeight = (double)prop.GetValue(row);
            }
            // Negative values are clamped, so callers that sum rows never subtract space. For
            // example, -3 becomes 0.
            return Math.Max(0, rowHeight);
        }
        /// <summary>
        /// Works like GetRowDefinitionActualHeight for columns. An absolute width is returned as it
        /// is, any other width comes from the ActualWidth property read by reflection, and the
        /// result is clamped to at least 0.
        /// </summary>
        public static double GetColumnDefinitionActualWidth(ColumnDefinition column)
        {
            double columnWidth;
            if (column.Width.IsAbsolute)
            {
                columnWidth = column.Width.Value;
            }
            else
            {
                var prop = column.GetType().GetRuntimeProperties().First(p => p.Name == "ActualWidth");
                columnWidth = (double)prop.GetValue(column);
            }
            return Math.Max(0, columnWidth);
        }

        /// <summary>
        /// Copies each splitter's current SplitterSize into LastSplitterSize so
        /// RestoreGridSplittersSize can bring it back. Only children that are themselves Grids are
        /// recursed into; a Grid wrapped in another container is not reached.
        /// </summary>
        public static void SaveGridSplittersSize(Grid grid, bool saveChildrenGrid = true)
        {
            if (grid == null)
                return;

            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gsChild = (child as GridSplitter);
                    {
                        gsChild.LastSplitterSize = gsChild.SplitterSize;
                    }
                }
                else if (saveChildrenGrid && child is Grid)
                {
                    SaveGridSplittersSize(child as Grid, saveChildrenGrid);
                }
            }
        }

        /// <summary>
        /// Undoes SaveGridSplittersSize. A LastSplitterSize of -1 means nothing was saved, and that
        /// splitter keeps its current size.
        /// </summary>
        public static void RestoreGridSplittersSize(Grid grid, bool restoreChildrenGrid = true)
        {
            if (grid == null)
                return;

            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gsChild = (child as GridSplitter);
                    if (gsChild.LastSplitterSize != -1)
                    {
                        gsChild.SplitterSize = gsChild.LastSplitterSize;
                    }
                }
                else if (restoreChildrenGrid && child is Grid)
                {
                    RestoreGridSplittersSize(child as Grid, restoreChildrenGrid);
                }
            }
        }
        /// <summary>
        /// The size is clamped to 0 or more before use, so -5 sets every splitter to 0. When
        /// forceNonSplitterResize is true, the row or column holding each splitter also becomes an
        /// absolute length of that size. The splitter's row or column index must exist in the
        /// definitions, or the indexer throws.
        /// </summary>
        public static void SetGridSplittersSize(Grid grid, double size, bool forceNonSplitterResize, bool setChildrenGrid = true)
        {
            if (grid == null)
                return;

            size = Math.Max(0, size);
            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gsChild = (child as GridSplitter);
                    if (forceNonSplitterResize)
                    {
                        if (gsChild.IsRowSplitter())
                        {
                            int row = Grid.GetRow(gsChild);
                            RowDefinition rDef = grid.RowDefinitions[row];
                            rDef.Height = new GridLength(size);
                        }
                        else
                        {
                            int column = Grid.GetColumn(gsChild);
                            ColumnDefinition cDef = grid.ColumnDefinitions[column];
                            cDef.Width = new GridLength(size);
                        }
                    }

                    {
                        gsChild.SplitterSize = size;
                    }
                }
                else if (setChildrenGrid && child is Grid)
                {
                    SetGridSplittersSize(child as Grid, size, forceNonSplitterResize, setChildrenGrid);
                }
            }
        }
        /// <summary>
        /// Collapses each splitter's own row or column to 0 and then hides and disables the
        /// splitter. Calling it twice without UnhideGridSplitters in between overwrites the saved
        /// size and visibility with 0 and false.
        /// </summary>
        public static void HideGridSplitters(Grid grid, bool hideChildrenGrid = true)
        {
            if (grid == null)
                return;

            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gsChild = (child as GridSplitter);

                    if (gsChild.IsRowSplitter())
                    {
                        int row = Grid.GetRow(gsChild);
                        RowDefinition rDef = grid.RowDefinitions[row];
                        rDef.Height = new GridLength(0);
                    }
                    else
                    {
                        int column = Grid.GetColumn(gsChild);
                        ColumnDefinition cDef = grid.ColumnDefinitions[column];
                        cDef.Width = new GridLength(0);
                    }

                    // The size and visibility are saved before they are zeroed and hidden below.
                    // Reversing these steps would store 0 and false, and UnhideGridSplitters would
                    // then restore an invisible, zero-sized splitter.
                    gsChild.LastSplitterSize = gsChild.SplitterSize;
                    gsChild.LastSplitterVisible = gsChild.IsVisible;
                    gsChild.SplitterSize = 0;
                    gsChild.IsEnabled = false;
                    gsChild.IsVisible = false;
                }
                else if (hideChildrenGrid && child is Grid)
                {
                    HideGridSplitters(child as Grid, hideChildrenGrid);
                }
            }
        }
        /// <summary>
        /// Reverses HideGridSplitters. It uses the saved size unless that is -1, in which case it
        /// falls back to the current SplitterSize. It reopens the splitter's row or column to that
        /// absolute size, enables the splitter and restores its saved visibility.
        /// </summary>
        public static void UnhideGridSplitters(Grid grid, bool unhideChildrenGrid = true)
        {
            if (grid == null)
                return;

            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    double splitterSize;
                    GridSplitter gsChild = (child as GridSplitter);
                    if (gsChild.LastSplitterSize != -1)
                    {
                        splitterSize = gsChild.LastSplitterSize;
                    }
                    else
                    {
                        splitterSize = gsChild.SplitterSize;
                    }

                    if (gsChild.IsRowSplitter())
                    {
                        int row = Grid.GetRow(gsChild);
                        RowDefinition rDef = grid.RowDefinitions[row];
                        rDef.Height = new GridLength(splitterSize);
                    }
                    else
                    {
                        int column = Grid.GetColumn(gsChild);
                        ColumnDefinition cDef = grid.ColumnDefinitions[column];
                        cDef.Width = new GridLength(splitterSize);
                    }

                    gsChild.SplitterSize = splitterSize;
                    gsChild.IsEnabled = true;
                    gsChild.IsVisible = gsChild.LastSplitterVisible;

                }
                else if (unhideChildrenGrid && child is Grid)
                {
                    UnhideGridSplitters(child as Grid, unhideChildrenGrid);
                }
            }
        }

        /// <summary>
        /// Gives the difference between the grid's height and the sum of its rows' laid-out heights
        /// to the bottom-most row that qualifies, working upward. Rows for which IsSplitterInRow is
        /// true are never changed. It does nothing for a null grid, a grid of height 0 (not laid
        /// out yet) or a grid with fewer than two rows.
        /// </summary>
        public static void AdjustRowsHeight(Grid grid, bool resizeFixedRow=true)
        {
            LogManager.Write($"AdjustRowsHeight ", "");

            if (grid == null)
                return;

            if (grid.Height == 0)
                return;

            int rowCount = grid.RowDefinitions.Count();
            if (rowCount <= 1)
                return;

            double height = 0;
            double computeAllRowsHeightSize = 0;

            computeAllRowsHeightSize = ComputeRowsHeight(grid);

            // Positive means rows must grow and negative means they must shrink. For example, a
            // grid of height 300 with rows of 100, 10 and 150 gives +40.
            double computedSizeDelta = grid.Height - computeAllRowsHeightSize;

            // Exact comparison: any nonzero rounding difference still triggers an adjustment.
            if (computedSizeDelta == 0)
                return;

            double newColumnOrRowSize = 0;
            // Scans from the last row upward, so the bottom rows absorb the change first.
            for (int rowIndex = rowCount - 1; rowIndex >= 0; rowIndex--)
            {
                var row = grid.RowDefinitions[rowIndex];
                height = GetRowDefinitionActualHeight(row);

                if (!IsSplitterInRow(grid, rowIndex))
                {
                    int aboveRowIndex = rowIndex - 1;
                    int belowRowIndex = rowIndex + 1;

                    // When fixed rows are protected, a row is skipped if the row just above it
                    // (index 1 or more) or just below it (before the last row) passes
                    // IsFixedSplitterInRow.
                    if (!resizeFixedRow)
                    {

                        bool isFixedSplitter = false;
                        if (aboveRowIndex >= 1)
                            isFixedSplitter = IsFixedSplitterInRow(grid, aboveRowIndex);
                        if (!isFixedSplitter && belowRowIndex < (rowCount - 1))
                            isFixedSplitter = IsFixedSplitterInRow(grid, belowRowIndex);
                        if (isFixedSplitter)
                            continue;
                    }

                    // Row 0 and row 1 have no candidate row above at index 1 or more, so they skip
                    // the IsAnySplitterInRowMinimized check. Other rows are changed only when that
                    // check fails for the row above.
                    if ((aboveRowIndex < 1) || (!IsAnySplitterInRowMinimized(grid, aboveRowIndex)))
                    {
                        // Growth always fits in the first eligible row, because the height is at
                        // least 0 and the delta is positive. Shrinking can overflow a row. For
                        // example, rows of 100, 10 and 150 in a grid of height 90 give a delta of
                        // -170. Row 2 becomes 0 and carries -20 upward, row 1 holds a splitter and
                        // is skipped, and row 0 ends at 80.
                        newColumnOrRowSize = height + computedSizeDelta;
                        if (newColumnOrRowSize <= 0)
                        {
                            computedSizeDelta += height;
                            // The row is pinned at 0 and the rest of the shrink moves on to the
                            // next row up. The loop continues instead of breaking.
                            row.Height = new GridLength(0);
                        }
                        else
                        {
                            // The row becomes an absolute length, so any earlier star or Auto
                            // setting is replaced. Once one row has absorbed the remaining delta,
                            // the loop ends.
                            row.Height = new GridLength(newColumnOrRowSize);
                            break;
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Mirrors AdjustRowsHeight across columns. It walks from the right-most column leftward,
        /// skips columns for which IsSplitterInColumn is true, and gives the grid's width minus the
        /// summed column widths to the first column that qualifies. Columns that overflow to 0 or
        /// below are pinned at 0 and carry the rest onward.
        /// </summary>
        public static void AdjustColumnsWidth(Grid grid, bool resizeFixedColumn = true)
        {
            LogManager.Write($"AdjustColumnsWidth ", "");

            if (grid == null)
                return;

            if (grid.Width == 0)
                return;

            int columnCount = grid.ColumnDefinitions.Count();
            if (columnCount <= 1)
                return;

            double width = 0;
            double computeAllColumnsWidthSize = 0;

            computeAllColumnsWidthSize = ComputeColumnsWidth(grid);

            double computedSizeDelta = grid.Width - computeAllColumnsWidthSize;

            if (computedSizeDelta == 0)
                return;

            double newColumnOrRowSize = 0;
            for (int columnIndex = columnCount - 1; columnIndex >= 0; columnIndex--)
            {
                var column = grid.ColumnDefinitions[columnIndex];
                width = GetColumnDefinitionActualWidth(column);

                if (!IsSplitterInColumn(grid, columnIndex))
                {
                    int leftColumnIndex = columnIndex - 1;
                    int rightColumnIndex = columnIndex + 1;

                    if (!resizeFixedColumn)
                    {

                        bool isFixedSplitter = false;
                        if (leftColumnIndex >= 1)
                            isFixedSplitter = IsFixedSplitterInColumn(grid, leftColumnIndex);
                        if (!isFixedSplitter && rightColumnIndex < (columnCount - 1))
                            isFixedSplitter = IsFixedSplitterInColumn(grid, rightColumnIndex);
                        if (isFixedSplitter)
                            continue;
                    }

                    // Here the column to the left is checked with IsAnySplitterInColumnMaximized,
                    // where the row version checks IsAnySplitterInRowMinimized. Columns 0 and 1
                    // skip the check.
                    if ((leftColumnIndex < 1) || (!IsAnySplitterInColumnMaximized(grid, leftColumnIndex)))
                    {
                        newColumnOrRowSize = width + computedSizeDelta;
                        if (newColumnOrRowSize <= 0)
                        {
                            computedSizeDelta += width;
                            column.Width = new GridLength(0);
                        }
                        else
                        {
                            column.Width = new GridLength(newColumnOrRowSize);
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Columns are adjusted before rows. The single flag protects both fixed columns and fixed
        /// rows.
        /// </summary>
        public static void AdjustGridColumnsAndRowsSizes(Grid grid, bool resizeFixedColumn = true)
        {
            LogManager.Write($"AdjustGridColumnsAndRowsSizes", "");

            AdjustColumnsWidth(grid, resizeFixedColumn);
            AdjustRowsHeight(grid, resizeFixedColumn);
        }

        /// <summary>
        /// Calls UpdateRow or UpdateColumn on each splitter in child order. It goes into direct
        /// Grid children only when adjustGridChildren is true.
        /// </summary>
        [Obsolete]
        public static void AdjustSplittersInGrid(Grid grid, bool adjustGridChildren = true)
        {
            if (grid == null)
                return;

            // The null-conditional operators are never needed here, because a null grid has
            // already returned.
            LogManager.Write($"AdjustSplittersInGrid grid with  Height={grid?.Height} Width={grid?.Width} ", "");
            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gridSplitter = (child as GridSplitter);
                    if (gridSplitter.IsRowSplitter())
                    {
                        gridSplitter.UpdateRow();
                    }
                    else
                    {
                        gridSplitter.UpdateColumn();
                    }
                }
                else if (child is Grid)
                {
                    if (adjustGridChildren)
                        AdjustSplittersInGrid(child as Grid, adjustGridChildren);
                }
            }
        }
        /// <summary>
        /// Visits every cell from the bottom-right corner back to the top-left. Each splitter that
        /// GetGridSplitter finds at a cell is updated as a row or column splitter. Only a height of
        /// 0 stops it; a width of 0 does not.
        /// </summary>
        [Obsolete]
        public static void ResizeSplittersAdjacentCells(Grid grid)
        {
            LogManager.Write($"ResizeSplittersAdjacentCells ", "");

            if (grid == null)
                return;

            if (grid.Height == 0)
                return;

            int rowCount = grid.RowDefinitions.Count();
            int columnCount = grid.ColumnDefinitions.Count();

            for (int columnIndex = columnCount - 1; columnIndex >= 0; columnIndex--)
            {
                for (int rowIndex = rowCount - 1; rowIndex >= 0; rowIndex--)
                {
                    GridSplitter gridSplitter = GetGridSplitter(grid, columnIndex, rowIndex);
                    if (gridSplitter != null)
                    {
                        if (gridSplitter.IsRowSplitter())
                        {
                            gridSplitter.UpdateRow();
                        }
                        else
                        {
                            gridSplitter.UpdateColumn();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Updating comes before saving, so the sizes recorded as normal are the ones after
        /// UpdateRow or UpdateColumn. A grid with no such splitter is skipped through the
        /// null-conditional calls.
        /// </summary>
        [Obsolete]
        public static void AdjustCellsAroundLastSplitter(Grid grid)
        {
            var lastRowSplitter = LastRowSplitter(grid);
            lastRowSplitter?.UpdateRow();
            lastRowSplitter?.SaveNormalRowSize();

            var lastColumnSplitter = LastColumnSplitter(grid);
            lastColumnSplitter?.UpdateColumn();
            lastColumnSplitter?.SaveNormalColumnSize();
        }
        /// <summary>
        /// Passing -1 makes ComputeColumnsWidthOnRight start at column 0, so it sums the laid-out
        /// width of every column. A null grid gives 0.
        /// </summary>
        public static double ComputeColumnsWidth(Grid grid)
        {
            if (grid == null)
                return 0;

            return ComputeColumnsWidthOnRight(grid, -1);
        }

        /// <summary>
        /// Passing -1 makes ComputeRowsHeightBelow start at row 0, so it sums every row's laid-out
        /// height. A null grid gives 0.
        /// </summary>
        public static double ComputeRowsHeight(Grid grid)
        {
            if (grid == null)
                return 0;

            return ComputeRowsHeightBelow(grid, -1);
        }

        /// <summary>
        /// True when any splitter among the parent grid's children, including this one, has a
        /// master id other than -1. It returns false when the parent is not a Grid.
        /// </summary>
        private bool IsMasterSplitterSet()
        {
            var grid = (Parent as Grid);
            if (grid == null)
                return false;

            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gridSplitter = (child as GridSplitter);
                    if (gridSplitter._gridSplitterMasterId != -1)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resets every sibling splitter's master id to -1 and then stores splitterId on this
        /// splitter only. Afterwards no other sibling appears as having a master set.
        /// </summary>
        private void SetMasterSplitter(int splitterId)
        {
            var grid = (Parent as Grid);
            if (grid == null)
                return;

            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gridSplitter = (child as GridSplitter);
                    gridSplitter._gridSplitterMasterId = -1;
                }
            }
            _gridSplitterMasterId = splitterId;
        }
        /// <summary>
        /// This splitter counts as master when its stored master id equals its own _splitterId. A
        /// splitter given another splitter's id by SetMasterSplitter is not master.
        /// </summary>
        private bool IsMasterSplitter()
        {
            return _gridSplitterMasterId == _splitterId;
        }

        /// <summary>
        /// Adds up the laid-out height of the row each row splitter sits in. Two row splitters in
        /// the same row count that row twice.
        /// </summary>
        private double ComputeCombinedHeightOfAllGridSplitterRows()
        {
            var grid = (Parent as Grid);
            if (grid == null)
                return 0;

            double height = 0;
            for (int index = 0; index < grid.Children.Count; index++)
            {
                var child = grid.Children[index];
                if (child is GridSplitter)
                {
                    GridSplitter gridSplitter = (child as GridSplitter);
                    if (gridSplitter.IsRowSplitter())
                    {
                        int aboveRow = Grid.GetRow(gridSplitter);
                        RowDefinition aboveRowDef = grid.RowDefinitions[aboveRow];
                        height += GetRowDefinitionActualHeight(aboveRowDef);
                    }
                }
            }
            return height;
        }

        /// <summary>
        /// Returns 0 when the parent is not a Grid. Otherwise it defers to the static overload.
        /// </summary>
        private double ComputeColumnsWidthOnRight(int columnIndex)
        {
            var grid = (Parent as Grid);
            if (grid == null)
                return 0;

            return ComputeColumnsWidthOnRight(grid, columnIndex);

        }

        /// <summary>
        /// Sums the columns whose index is strictly greater than columnIndex. For example, widths
        /// of 50, 5, 120 and 80 with columnIndex 1 give 200. An index at or past the last column
        /// gives 0.
        /// </summary>
        private static double ComputeColumnsWidthOnRight(Grid grid, int columnIndex)
        {
            if (grid == null)
                return 0;
            double width = 0;
            int columnDefinitionsCount = grid.ColumnDefinitions.Count();

            for (int index = columnIndex + 1; index < columnDefinitionsCount; index++)
            {
                var column = grid.ColumnDefinitions[index];
                width += GetColumnDefinitionActualWidth(column);
            }
            return width;
        }

        /// <summary>
        /// Returns 0 when the parent is not a Grid. Otherwise it defers to the static overload.
        /// </summary>
        private double ComputeRowsHeightBelow(int rowIndex)
        {
            var grid = (Parent as Grid);
            if (grid == null)
                return 0;

            return ComputeRowsHeightBelow(grid, rowIndex);
        }
        /// <summary>
        /// Sums the rows whose index is strictly greater than rowIndex. For example, heights of 40,
        /// 6 and 90 with rowIndex 0 give 96.
        /// </summary>
        private static double ComputeRowsHeightBelow(Grid grid, int rowIndex)
        {
            if (grid == null)
                return 0;
            double height = 0;
            int rowDefinitionsCount = grid.RowDefinitions.Count();

            for (int index = rowIndex + 1; index < rowDefinitionsCount; index++)
            {
                var row = grid.RowDefinitions[index];
                height += GetRowDefinitionActualHeight(row);
            }
            return height;
        }

        /// <summary>
        /// Records the laid-out height and the GridLength of the rows directly above and below this
        /// splitter, so they can be restored later.
        /// </summary>
        private void SaveNormalRowSize() //normal
        {
            var grid = (Parent as Grid);
            if (grid == null)
                return;

            var rowOfGridSplitter = Grid.GetRow(this);
            int rowCount = grid.RowDefinitions.Count();
            var lastRowOfGridSplitter = rowOfGridSplitter + Grid.GetRowSpan(this);
            // Returns early unless there are at least two rows, the splitter has a row both above
            // and below it, and its span ends before the last row. For example, with 3 rows, row 1
            // and span 1 pass (1 + 1 = 2 < 3), but span 2 fails (3 >= 3).
            if ((rowCount <= 1) || (rowOfGridSplitter == 0) || (rowOfGridSplitter == (rowCount - 1)) || (lastRowOfGridSplitter >= rowCount))
                return;

            // Before layout, the actual heights are not meaningful, so nothing is recorded.
            if (grid.Height == 0)
                return;

            // The neighbours are taken at the splitter's row plus or minus one, whatever its span.
            RowDefinition aboveRow = grid.RowDefinitions[rowOfGridSplitter - 1];
            RowDefinition belowRow = grid.RowDefinitions[rowOfGridSplitter + 1];

            LastAboveRowHeight = GetRowDefinitionActualHeight(aboveRow);
            LastBelowRowHeight = GetRowDefinitionActualHeight(belowRow);

            LastAboveRowGridLength = aboveRow.Height;
            LastBelowRowGridLength = belowRow.Height;

            LogManager.Write($"LastAboveRowHeight= {LastAboveRowHeight}", "");
            LogManager.Write($"LastBelowRowHeight= {LastBelowRowHeight}", "");
        }

        /// <summary>
        /// Column counterpart of SaveNormalRowSize. It records the laid-out width and GridLength of
        /// the columns directly left and right of the splitter, under the same guards on count,
        /// position, span and a laid-out width.
        /// </summary>
        private void SaveNormalColumnSize() // normal
        {
            var grid = (Parent as Grid);
            if (grid == null)
                return;

            var columnOfGridSplitter = Grid.GetColumn(this);
            int colCount = grid.ColumnDefinitions.Count();
            var lastColumnOfGridSplitter = columnOfGridSplitter + Grid.GetColumnSpan(this);
            if ((colCount <= 1) || (columnOfGridSplitter == 0) || (columnOfGridSplitter == (colCount - 1)) || (lastColumnOfGridSplitter >= colCount))
                return;

            if (grid.Width == 0)
                return;

            ColumnDefinition leftColumn = grid.ColumnDefinitions[columnOfGridSplitter - 1];
            ColumnDefinition rightColumn = grid.ColumnDefinitions[columnOfGridSplitter + 1];

            LastLeftColumnWidth = GetColumnDefinitionActualWidth(leftColumn);
            LastRightColumnWidth = GetColumnDefinitionActualWidth(rightColumn);

            LastLeftColumnGridLength = leftColumn.Width;
            LastRightColumnGridLength = rightColumn.Width;

            LogManager.Write($"LastLeftColumnWidth= {LastLeftColumnWidth}", "");
            LogManager.Write($"LastRightColumnWidth= {LastRightColumnWidth}", "");
        }

        /// <summary>
        /// Only saved lengths that were Auto are written back to the rows around the splitter.
        /// Absolute and star rows keep whatever size they have now.
        /// </summary>
        private void RestoreRowDefintion()
        {
            if (LastBelowRowGridLength.IsAuto)
            {
                var belowRow = GetRowDefintionBelow();
                belowRow.Height = LastBelowRowGridLength;
            }
            if (LastAboveRowGridLength.IsAuto)
            {
                var aboveRow = GetRowDefintionAbove();
                aboveRow.Height = LastAboveRowGridLength;
            }
        }
        /// <summary>
        /// Column counterpart of RestoreRowDefintion. It writes back only the left and right widths
        /// that were saved as Auto.
        /// </summary>
        private void RestoreColumnDefintion()
        {
            if (LastLeftColumnGridLength.IsAuto)
            {
                var leftColumn = GetColumnDefinitionLeft();
                leftColumn.Width = LastLeftColumnGridLength;
            }
            if (LastRightColumnGridLength.IsAuto)
            {
                var rightColumn = GetColumnDefinitionRight();
                rightColumn.Width = LastRightColumnGridLength;
            }
        }
    }

}
