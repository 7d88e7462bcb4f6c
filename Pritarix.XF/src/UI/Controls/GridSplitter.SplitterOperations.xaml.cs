/*
 * Lets a grid splitter react to being placed in a Grid and to its own property changes, find the
 * row and column definitions next to it, and move between minimized, normal and maximized states.
 * It also applies size, hide, save and restore operations to its parent grid or to the outermost
 * enclosing Grid. Most instance methods resolve Parent as a Grid, return false, null or 0 when
 * there is none, and then delegate to a static helper that scans grid.Children. Each state change
 * follows one order: update the tool symbols, set SplitterState, shift the row or column, raise
 * the state event, then re-adjust the parent grid's sizes.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;

using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.XF.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GridSplitter : ContentView
    {
        /// <summary>
        /// Does nothing unless the new parent is a Grid. If no master splitter id is set yet, this
        /// splitter's id becomes the master. Only the master subscribes to the grid's size, layout
        /// and property events, so the grid's handlers run once per event and not once per
        /// splitter. _gridLayoutChangedProcessedOnce is reset before subscribing so that the next
        /// layout pass counts as the first one. UpdateAllProperties runs for every splitter, master
        /// or not.
        /// </summary>
        protected override void OnParentSet()
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            LogManager.Write("OnParentSet()(): " + this.SplitterId.ToString());
            if (!IsMasterSplitterSet()) _gridSplitterMasterId = _splitterId;
            if(IsMasterSplitter())
            {
                _gridLayoutChangedProcessedOnce = false;
                grid.SizeChanged += OnGridSizeChanged;
                grid.LayoutChanged += OnGridLayoutChanged;
                grid.PropertyChanged += OnGridPropertyChanged;
            }
            UpdateAllProperties();
        }

        void OnGridPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Dispatches to one Update method per bindable property. The else-if chain means at most
        /// one branch runs per call. base.OnPropertyChanged is called last, so PropertyChanged
        /// subscribers only run after the splitter's visuals have been updated. Both size
        /// properties pass true to their update methods.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == VerticalOrientationProperty.PropertyName) UpdateVerticalOrientation();
            else if (propertyName == EnableMaximizeProperty.PropertyName) UpdateEnableMaximize();
            else if (propertyName == EnableMinimizeProperty.PropertyName) UpdateEnableMinimize();
            else if (propertyName == EnablePreviousFullMaximizeProperty.PropertyName) UpdateEnablePreviousFullMaximize();
            else if (propertyName == SplitterSizeProperty.PropertyName) UpdateSplitterSize(true);
            else if (propertyName == AllSplittersSizeProperty.PropertyName) UpdateAllSplittersSize(true);
            else if (propertyName == EnableDragProperty.PropertyName) UpdateEnableDrag();
            else if (propertyName == BackgroundColorProperty.PropertyName) UpdateBackgroundColor();
            else if (propertyName == GrabberColorProperty.PropertyName) UpdateGrabberColor();
            else if (propertyName == BorderColorProperty.PropertyName) UpdateBorderColor();
            else if (propertyName == ToolItemBackgroundColorProperty.PropertyName) UpdateToolItemBackgroundColor();
            else if (propertyName == MinimizeImageSourceProperty.PropertyName) UpdateMinimizeImageSource();
            else if (propertyName == MaximizeImageSourceProperty.PropertyName) UpdateMaximizeImageSource();
            else if (propertyName == RestoreImageSourceProperty.PropertyName) UpdateRestoreImageSource();
            else if (propertyName == PreviousFullMaximizeImageSourceProperty.PropertyName) UpdatePreviousFullMaximizeImageSource();
            else if (propertyName == MinimizeSlotImageSourceProperty.PropertyName) UpdateMinimizeSlotImageSource();
            else if (propertyName == MaximizeSlotImageSourceProperty.PropertyName) UpdateMaximizeSlotImageSource();
            else if (propertyName == PreviousFullMaximizeSlotImageSourceProperty.PropertyName) UpdatePreviousFullMaximizeSlotImageSource();
            else if (propertyName == MaximizeEnabledProperty.PropertyName) UpdateMaximizeEnabled();
            else if (propertyName == MinimizeEnabledProperty.PropertyName) UpdateMinimizeEnabled();
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// A splitter that is not vertical is a horizontal bar that divides rows. Every row/column
        /// choice in this class depends on this test.
        /// </summary>
        public bool IsRowSplitter()
        {
            return !VerticalOrientation;
        }

        /// <summary>
        /// Returns false when the splitter has no Grid parent, and otherwise asks the static
        /// overload about the parent grid. The wrappers that follow use the same pattern.
        /// </summary>
        public bool IsSplitterInColumn(int columnIndex)
        {
            var grid = Parent as Grid;
            if (grid == null) return false;
            return IsSplitterInColumn(grid, columnIndex);
        }

        public bool IsFixedSplitterInColumn(int columnIndex)
        {
            var grid = Parent as Grid;
            if (grid == null) return false;
            return IsFixedSplitterInColumn(grid, columnIndex);
        }

        public bool IsSplitterInRow(int rowIndex)
        {
            var grid = Parent as Grid;
            if (grid == null) return false;
            return IsSplitterInRow(grid, rowIndex);
        }

        public GridSplitter GetGridSplitter(int splitterColumnIndex, int splitterRowIndex)
        {
            var grid = Parent as Grid;
            if (grid == null) return null;
            return GetGridSplitter(grid, splitterColumnIndex, splitterRowIndex);
        }

        public bool IsAnySplitterInRowMinimized(int rowIndex)
        {
            var grid = Parent as Grid;
            if (grid == null) return false;
            return IsAnySplitterInRowMinimized(grid, rowIndex);
        }

        public bool IsAnySplitterInColumnMaximized(int columnIndex)
        {
            var grid = Parent as Grid;
            if (grid == null) return false;
            return IsAnySplitterInColumnMaximized(grid, columnIndex);
        }

        public bool IsFixedSplitterInRow(int rowIndex)
        {
            var grid = Parent as Grid;
            if (grid == null) return false;
            return IsFixedSplitterInRow(grid, rowIndex);
        }

        public GridSplitter LastRowSplitter()
        {
            var grid = Parent as Grid;
            if (grid == null) return null;
            return LastRowSplitter(grid);
        }

        public GridSplitter LastColumnSplitter()
        {
            var grid = Parent as Grid;
            if (grid == null) return null;
            return LastColumnSplitter(grid);
        }

        /// <summary>
        /// Returns null when the grid has fewer than two rows, when the splitter is in row 0, or
        /// when the grid's Height is still 0 (not laid out yet). Otherwise it returns the
        /// definition one row up; for example, a splitter in row 2 of a four-row grid gets
        /// RowDefinitions[1].
        /// </summary>
        public RowDefinition GetRowDefintionAbove()
        {
            var grid = Parent as Grid;
            if (grid == null) return null;
            var row = Grid.GetRow(this);
            var count = grid.RowDefinitions.Count();
            if (count <= 1 || row == 0) return null;
            if (grid.Height == 0) return null;
            return grid.RowDefinitions[row - 1];
        }

        /// <summary>
        /// Returns null when there are fewer than two rows, when the splitter is in the last row,
        /// or when row plus row span reaches the row count. For example, with 4 rows, row 1 and
        /// span 3, 1 + 3 = 4 &gt;= 4 gives null, while row 1 and span 1 gives RowDefinitions[2]. An
        /// unmeasured grid (Height 0) also gives null.
        /// </summary>
        public RowDefinition GetRowDefintionBelow()
        {
            var grid = Parent as Grid;
            if (grid == null) return null;
            var row = Grid.GetRow(this);
            var count = grid.RowDefinitions.Count();
            if (count <= 1 || row == count - 1 || (row + Grid.GetRowSpan(this) >= count)) return null;
            if (grid.Height == 0) return null;
            return grid.RowDefinitions[row + 1];
        }

        /// <summary>
        /// Column version of the row-above lookup. It uses Width instead of Height as the
        /// not-yet-laid-out guard, so column 3 in a measured five-column grid gives
        /// ColumnDefinitions[2].
        /// </summary>
        public ColumnDefinition GetColumnDefinitionLeft()
        {
            var grid = Parent as Grid;
            if (grid == null) return null;
            var column = Grid.GetColumn(this);
            var count = grid.ColumnDefinitions.Count();
            if (count <= 1 || column == 0) return null;
            if (grid.Width == 0) return null;
            return grid.ColumnDefinitions[column - 1];
        }

        /// <summary>
        /// Returns null for the last column or when column plus column span reaches the column
        /// count. For example, column 2 with span 1 in a four-column grid gives
        /// ColumnDefinitions[3], but span 2 gives null because 2 + 2 = 4.
        /// </summary>
        public ColumnDefinition GetColumnDefinitionRight()
        {
            var grid = Parent as Grid;
            if (grid == null) return null;
            var column = Grid.GetColumn(this);
            var count = grid.ColumnDefinitions.Count();
            if (count <= 1 || column == count - 1 || (column + Grid.GetColumnSpan(this) >= count)) return null;
            if (grid.Width == 0) return null;
            return grid.ColumnDefinitions[column + 1];
        }

        /// <summary>
        /// Minimizing an already minimized splitter returns at once and raises no event. From
        /// FullMaximized nothing changes, but the event is still raised (with equal old and new
        /// states) and the grid is still re-adjusted.
        /// </summary>
        public void MinimizeRow()
        {
            var previousState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized: return;
                // The normal row size is saved only when leaving Normal. Going from Maximized to
                // Minimized keeps the size saved earlier, so Restore goes back to the last normal
                // layout.
                case GridSplitterState.Normal:    SaveNormalRowSize(); 
                                                  DisplayRestoreSymbolInsteadOfMinimize();
                                                  DisplayMaximizeSymbol();
                                                  LogManager.Write("Minimizing Row");
                                                  SplitterState = GridSplitterState.Minimized;
                                                  // A very large positive delta pushes the row as far
                                                  // as UpdateRow allows. MaximizeRow uses the same
                                                  // magnitude with the opposite sign, so the two
                                                  // operations drive the row in opposite directions.
                                                  UpdateRow(1000000);
                                                  break;
                case GridSplitterState.Maximized: DisplayRestoreSymbolInsteadOfMinimize(); 
                                                  DisplayMaximizeSymbol(); 
                                                  LogManager.Write("Minimizing Row");
                                                  SplitterState = GridSplitterState.Minimized; 
                                                  UpdateRow(1000000);
                                                  break;
                case GridSplitterState.FullMaximized: break;
            }
            // The event carries both the new and the previous state so that listeners can tell
            // which transition happened.
            SendSplitterStateEvent(SplitterState, previousState);
            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Same transitions as MinimizeRow, but the sign convention is reversed: columns are
        /// minimized with a large negative delta and maximized with a large positive one.
        /// </summary>
        public void MinimizeColumn()
        {
            var previousState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized: return;
                case GridSplitterState.Normal:    SaveNormalColumnSize(); 
                                                  DisplayRestoreSymbolInsteadOfMinimize();
                                                  DisplayMaximizeSymbol();
                                                  LogManager.Write("Minimizing Column");
                                                  SplitterState = GridSplitterState.Minimized;
                                                  UpdateColumn(-1000000);
                                                  break;
                case GridSplitterState.Maximized: DisplayRestoreSymbolInsteadOfMinimize(); 
                                                  DisplayMaximizeSymbol(); 
                                                  LogManager.Write("Minimizing Column");
                                                  SplitterState = GridSplitterState.Minimized;
                                                  UpdateColumn(-1000000);
                                                  break;
                case GridSplitterState.FullMaximized: break;
            }
            SendSplitterStateEvent(SplitterState, previousState);
            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Maximizing an already maximized splitter returns with no event. Going from Minimized
        /// skips saving the size, so the saved size stays the one from the last Normal state.
        /// </summary>
        public void MaximizeRow()
        {
            var previousState = SplitterState;
            switch (SplitterState)
            {
                // No log line is written on the maximize paths, unlike minimize and restore.
                case GridSplitterState.Minimized: DisplayRestoreSymbolInsteadOfMaximize();
                                                  DisplayMinimizeSymbol(); 
                                                  SplitterState = GridSplitterState.Maximized;
                                                  UpdateRow(-1000000);
                                                  break;
                case GridSplitterState.Normal:    SaveNormalRowSize(); 
                                                  DisplayRestoreSymbolInsteadOfMaximize();
                                                  DisplayMinimizeSymbol(); 
                                                  SplitterState = GridSplitterState.Maximized; 
                                                  UpdateRow(-1000000);
                                                  break;
                case GridSplitterState.Maximized: return;
                case GridSplitterState.FullMaximized: break;
            }
            SendSplitterStateEvent(SplitterState, previousState);
            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Maximizes with +1000000 to UpdateColumn, the opposite sign of MinimizeColumn. A Normal
        /// state saves the column size first.
        /// </summary>
        public void MaximizeColumn()
        {
            var previousState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized: DisplayRestoreSymbolInsteadOfMaximize();
                                                  DisplayMinimizeSymbol(); 
                                                  SplitterState = GridSplitterState.Maximized;
                                                  UpdateColumn(1000000);
                                                  break;
                case GridSplitterState.Normal:    SaveNormalColumnSize(); 
                                                  DisplayRestoreSymbolInsteadOfMaximize();
                                                  DisplayMinimizeSymbol(); 
                                                  SplitterState = GridSplitterState.Maximized; 
                                                  UpdateColumn(1000000);
                                                  break;
                case GridSplitterState.Maximized: return;
                case GridSplitterState.FullMaximized: break;
            }
            SendSplitterStateEvent(SplitterState, previousState);
            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// The delta used depends on which state is being undone. From Minimized it applies
        /// -LastBelowRowHeight, from Maximized +LastAboveRowHeight. Both signs are opposite to the
        /// large delta that produced that state, so the row moves back toward the saved size.
        /// Restoring from Normal returns with no event.
        /// </summary>
        public void RestoreRow()
        {
            var previousState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized: DisplayMinimizeSymbol(); DisplayMaximizeSymbol(); 
                                                  LogManager.Write("Restoring Row to " + LastBelowRowHeight.ToString());
                                                  SplitterState = GridSplitterState.Normal;
                                                  UpdateRow(-LastBelowRowHeight);
                                                  break;
                case GridSplitterState.Normal: return;
                case GridSplitterState.Maximized: DisplayMinimizeSymbol(); DisplayMaximizeSymbol(); 
                                                  LogManager.Write("Restoring Row to " + LastAboveRowHeight.ToString());
                                                  SplitterState = GridSplitterState.Normal;
                                                  UpdateRow(LastAboveRowHeight);
                                                  break;
                case GridSplitterState.FullMaximized: break;
            }
            SendSplitterStateEvent(SplitterState, previousState);
            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// From Minimized it applies +LastLeftColumnWidth, and from Maximized
        /// -LastRightColumnWidth. These signs mirror the column minimize (negative) and maximize
        /// (positive) deltas, just as RestoreRow mirrors the row ones.
        /// </summary>
        public void RestoreColumn()
        {
            var previousState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized: DisplayMinimizeSymbol(); DisplayMaximizeSymbol(); 
                                                  LogManager.Write("Restoring Column to " + LastLeftColumnWidth.ToString());
                                                  SplitterState = GridSplitterState.Normal;
                                                  UpdateColumn(LastLeftColumnWidth);
                                                  break;
                case GridSplitterState.Normal: return;
                case GridSplitterState.Maximized: DisplayMinimizeSymbol(); DisplayMaximizeSymbol(); 
                                                  LogManager.Write("Restoring Column to " + LastRightColumnWidth.ToString());
                                                  SplitterState = GridSplitterState.Normal;
                                                  UpdateColumn(-LastRightColumnWidth);
                                                  break;
                case GridSplitterState.FullMaximized: break;
            }
            SendSplitterStateEvent(SplitterState, previousState);
            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Picks the row or column variant from the orientation. Maximize and Restore below
        /// dispatch the same way.
        /// </summary>
        public void Minimize()
        {
            if (IsRowSplitter()) MinimizeRow();
            else MinimizeColumn();
        }

        public void Maximize()
        {
            if (IsRowSplitter()) MaximizeRow();
            else MaximizeColumn();
        }

        public void Restore()
        {
            if (IsRowSplitter()) RestoreRow();
            else RestoreColumn();
        }

        /// <summary>
        /// Walks the Parent chain to the root element. If the splitter has no parent, it returns
        /// the splitter itself.
        /// </summary>
        public Element GetTopParent()
        {
            Element parent = this;
            var p = Parent;
            while (p != null)
            {
                parent = p;
                p = p.Parent;
            }
            return parent;
        }

        /// <summary>
        /// Walks all the way up and overwrites topGrid at each Grid found, so the outermost Grid
        /// wins. For example, a splitter in Grid A inside a StackLayout inside Grid B gets B.
        /// Returns null when no ancestor is a Grid.
        /// </summary>
        public Grid GetTopGrid()
        {
            Grid topGrid = null;
            var p = Parent;
            while (p != null)
            {
                if (p is Grid) topGrid = p as Grid;
                p = p.Parent;
            }
            return topGrid;
        }

        /// <summary>
        /// Only records sizes, so no layout adjustment follows, unlike the restore, set, hide and
        /// unhide operations below.
        /// </summary>
        public void SaveCurrentGridSplittersSize()
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            SaveGridSplittersSize(grid, true);
        }

        /// <summary>
        /// Starts from the outermost Grid found by GetTopGrid, not from the parent. Returns without
        /// action when there is none.
        /// </summary>
        public void SaveAllGridsSplittersSize()
        {
            var topGrid = GetTopGrid();
            if (topGrid == null) return;
            SaveGridSplittersSize(topGrid, true);
        }

        /// <summary>
        /// After restoring the saved sizes, the parent grid's rows and columns are re-adjusted so
        /// the restored values take effect.
        /// </summary>
        public void RestoreCurrentGridSplittersSize()
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            RestoreGridSplittersSize(grid, true);
            AdjustParentGridColumnsAndRowsSizes();
        }

        public void RestoreAllGridsSplittersSize()
        {
            var topGrid = GetTopGrid();
            if (topGrid == null) return;
            RestoreGridSplittersSize(topGrid, true);
            AdjustParentGridColumnsAndRowsSizes();
        }

        public void SetCurrentGridSplittersSize(double size)
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            SetGridSplittersSize(grid, size, true, true);
            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Unlike the other "All" operations in this class, which re-adjust only the parent grid,
        /// this one re-adjusts the top grid. It also does not go through the
        /// EnableParentAdjustGridColumnsAndRowsSizes check.
        /// </summary>
        public void SetAllGridsSplittersSize(double size)
        {
            var topGrid = GetTopGrid();
            if (topGrid == null) return;
            SetGridSplittersSize(topGrid, size, true, true);
            AdjustTopGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Hiding changes how much space splitters take, so the parent grid's sizes are recomputed
        /// afterwards. Unhide follows the same order.
        /// </summary>
        public void HideCurrentGridSplitters()
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            HideGridSplitters(grid, true);
            AdjustParentGridColumnsAndRowsSizes();
        }

        public void HideAllGridsSplitters()
        {
            var topGrid = GetTopGrid();
            if (topGrid == null) return;
            HideGridSplitters(topGrid, true);
            AdjustParentGridColumnsAndRowsSizes();
        }

        public void UnhideCurrentGridSplitters()
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            UnhideGridSplitters(grid, true);
            AdjustParentGridColumnsAndRowsSizes();
        }

        public void UnhideAllGridsSplitters()
        {
            var topGrid = GetTopGrid();
            if (topGrid == null) return;
            UnhideGridSplitters(topGrid, true);
            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// resizeFixedColumn defaults to true and is passed unchanged to the row helper, even
        /// though it is named for columns.
        /// </summary>
        public void AdjustParentGridRowsHeight(bool resizeFixedColumn = true)
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            AdjustRowsHeight(grid, resizeFixedColumn);
        }

        /// <summary>
        /// Same as the parent-grid version, but applied to the outermost enclosing Grid. Does
        /// nothing when there is none.
        /// </summary>
        public void AdjustTopGridRowsHeight(bool resizeFixedColumn = true)
        {
            var topGrid = GetTopGrid();
            if (topGrid == null) return;
            AdjustRowsHeight(topGrid, resizeFixedColumn);
        }

        public void AdjustParentGridColumnsWidth(bool resizeFixedColumn = true)
        {
            var grid = Parent as Grid;
            if (grid == null) return;
            AdjustColumnsWidth(grid, resizeFixedColumn);
        }

        public void AdjustTopGridColumnsWidth(bool resizeFixedColumn = true)
        {
            var topGrid = GetTopGrid();
            if (topGrid == null) return;
            AdjustColumnsWidth(topGrid, resizeFixedColumn);
        }

        /// <summary>
        /// The log line is written even when adjustment is disabled.
        /// EnableParentAdjustGridColumnsAndRowsSizes is the only gate, and every state change in
        /// this class calls this method. Column widths are adjusted before row heights.
        /// </summary>
        public void AdjustParentGridColumnsAndRowsSizes()
        {
            LogManager.Write("AdjustColumnsAndRowsSizes");
            if (!EnableParentAdjustGridColumnsAndRowsSizes) return;
            AdjustParentGridColumnsWidth();
            AdjustParentGridRowsHeight();
        }

        /// <summary>
        /// Has no enable check, so it always adjusts the top grid's widths and then its heights.
        /// </summary>
        public void AdjustTopGridColumnsAndRowsSizes()
        {
            AdjustTopGridColumnsWidth();
            AdjustTopGridRowsHeight();
        }

        /// <summary>
        /// Logs the splitter id and forwards to the static overload with the parent grid. Returns
        /// without action outside a Grid.
        /// </summary>
        [Obsolete]
        public void AdjustCellsAroundLastSplitter()
        {
            LogManager.Write("AdjustCellsAroundLastSplitter(): " + this.SplitterId.ToString());
            var grid = Parent as Grid;
            if (grid == null) return;
            AdjustCellsAroundLastSplitter(grid);
        }

        /// <summary>
        /// Returns 0 when there is no Grid parent. Callers cannot tell this apart from a measured
        /// total of 0.
        /// </summary>
        public double ComputeParentGridColumnsWidth()
        {
            var grid = Parent as Grid;
            if (grid == null) return 0;
            return ComputeColumnsWidth(grid);
        }

        public double ComputeParentGridRowsHeight()
        {
            var grid = Parent as Grid;
            if (grid == null) return 0;
            return ComputeRowsHeight(grid);
        }

        #region Static helper funcitions
        /// <summary>
        /// A linear scan of grid.Children that only considers vertical (column) splitters. It
        /// returns true at the first one whose Grid.Column equals columnIndex.
        /// </summary>
        public static bool IsSplitterInColumn(Grid grid, int columnIndex)
        {
            if (grid == null) return false;
            for (int n = 0; n < grid.Children.Count; n++)
            {
                var view = grid.Children[n];
                if (view is GridSplitter)
                {
                    var splitter = view as GridSplitter;
                    if (!splitter.IsRowSplitter())
                    {
                        var c = Grid.GetColumn(splitter);
                        if (columnIndex == c) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A fixed splitter is one with EnableDrag set to false. Only column splitters in the given
        /// column are checked, and the first match returns true.
        /// </summary>
        public static bool IsFixedSplitterInColumn(Grid grid, int columnIndex)
        {
            if (grid == null) return false;
            for (int n = 0; n < grid.Children.Count; n++)
            {
                var view = grid.Children[n];
                if (view is GridSplitter)
                {
                    var splitter = view as GridSplitter;
                    if (!splitter.IsRowSplitter())
                    {
                        var c = Grid.GetColumn(splitter);
                        if (columnIndex == c && !splitter.EnableDrag) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Row counterpart of IsSplitterInColumn. Only splitters that are not vertical are matched
        /// against Grid.Row.
        /// </summary>
        public static bool IsSplitterInRow(Grid grid, int rowIndex)
        {
            if (grid == null) return false;
            for (int n = 0; n < grid.Children.Count; n++)
            {
                var view = grid.Children[n];
                if (view is GridSplitter)
                {
                    var splitter = view as GridSplitter;
                    if (splitter.IsRowSplitter())
                    {
                        var r = Grid.GetRow(splitter);
                        if (rowIndex == r) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches splitters of either orientation on both row and column. If several share a cell,
        /// the first one in Children order is returned. Returns null when there is no match.
        /// </summary>
        public static GridSplitter GetGridSplitter(Grid grid, int splitterColumnIndex, int splitterRowIndex)
        {
            if (grid == null) return null;
            for (int n = 0; n < grid.Children.Count; n++)
            {
                var view = grid.Children[n];
                if (view is GridSplitter)
                {
                    var splitter = view as GridSplitter;
                    var r = Grid.GetRow(splitter);
                    var c = Grid.GetColumn(splitter);
                    if (r == splitterRowIndex && c == splitterColumnIndex)
                    {
                        return splitter;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only row splitters count. The result is true as soon as one in rowIndex has
        /// SplitterState Minimized. Other states, including FullMaximized, give false.
        /// </summary>
        public static bool IsAnySplitterInRowMinimized(Grid grid, int rowIndex)
        {
            if (grid == null) return false;
            for (int n = 0; n < grid.Children.Count; n++)
            {
                var view = grid.Children[n];
                if (view is GridSplitter)
                {
                    var splitter = view as GridSplitter;
                    if (splitter.IsRowSplitter())
                    {
                        var r = Grid.GetRow(splitter);
                        if (rowIndex == r && splitter.SplitterState == GridSplitterState.Minimized) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only column splitters count, and only the Maximized state matches, so a FullMaximized
        /// splitter in the column does not make this true.
        /// </summary>
        public static bool IsAnySplitterInColumnMaximized(Grid grid, int columnIndex)
        {
            if (grid == null) return false;
            for (int n = 0; n < grid.Children.Count; n++)
            {
                var view = grid.Children[n];
                if (view is GridSplitter)
                {
                    var splitter = view as GridSplitter;
                    if (!splitter.IsRowSplitter())
                    {
                        var c = Grid.GetColumn(splitter);
                        if (columnIndex == c && splitter.SplitterState == GridSplitterState.Maximized) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Row counterpart of IsFixedSplitterInColumn: true for a row splitter in rowIndex whose
        /// EnableDrag is false.
        /// </summary>
        public static bool IsFixedSplitterInRow(Grid grid, int rowIndex)
        {
            if (grid == null) return false;
            for (int n = 0; n < grid.Children.Count; n++)
            {
                var view = grid.Children[n];
                if (view is GridSplitter)
                {
                    var splitter = view as GridSplitter;
                    if (splitter.IsRowSplitter())
                    {
                        var r = Grid.GetRow(splitter);
                        if (rowIndex == r && !splitter.EnableDrag) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans Children from the end, so "last" means the last row splitter in child order, not
        /// the one with the highest row index. Returns null when the grid has no row splitter.
        /// </summary>
        public static GridSplitter LastRowSplitter(Grid grid)
        {
            if (grid == null) return null;
            var rows = grid.RowDefinitions.Count();
            for (int n = grid.Children.Count - 1; n >= 0; n--)
            {
                var view = grid.Children[n];
                if (view is GridSplitter)
                {
                    var splitter = view as GridSplitter;
                    if (splitter.IsRowSplitter())
                    {
                        return splitter;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
