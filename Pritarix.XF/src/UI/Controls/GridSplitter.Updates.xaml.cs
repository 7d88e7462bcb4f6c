/*
 * Resizes the rows or columns of the parent Grid when this splitter moves, and keeps the
 * splitter's tool images (minimize, maximize, previous full maximize, restore) in step with its
 * state. UpdateRow and UpdateColumn shift the boundary between the track before and the track
 * after the splitter, keeping their sum, then hand off to AdjustRowsHeight or AdjustColumnsWidth.
 * The OneSplitter variants resize only the track before, capped by the Grid's own extent.
 * SplitterState drives UpdateToolItems, which shows either each slot's own symbol or the restore
 * symbol. Property handlers funnel into UpdateAllButVerticalOrientationProperties, which reapplies
 * the enable flags, splitter sizes, the drag grabber and default images.
 */
using System;
using System.Linq;
using Pritarix.Standard.Models.Diagnostics;
using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
	public partial class GridSplitter : ContentView
	{
		#region Update Splitter Definition
		/// <summary>
		/// Moves the boundary between the rows on either side of the splitter by offsetY, keeping
		/// their combined height. Example: before 100, after 200, pair 300, offset +50 gives 150
		/// and 150; offset +250 is capped to 299 and 1; offset -150 floors the before row at 0,
		/// leaving 300 for the after row.
		/// </summary>
		private void UpdateRow(double offsetY = 0)
		{
			if (!(Parent is Grid Grid1)) return;
			var rowIndex = Grid.GetRow(this);
			int nbRowDefinition = Grid1.RowDefinitions.Count();
			// The splitter must sit strictly inside the rows and its span must stop short of the
			// last row, so rows rowIndex-1 and rowIndex+1 both exist. With 3 rows, row 1 and span
			// 1 pass (1+1=2 < 3); row 0 or row 2 return.
			if((nbRowDefinition <= 1) || (rowIndex==0) || (rowIndex >= (nbRowDefinition - 1)) || (rowIndex + Grid.GetRowSpan(this))>=nbRowDefinition) return;
			// Here we need to find the grid row before splitter
			var splitterRow = Grid1.RowDefinitions[rowIndex];
			var splitterRowActualHeight = GetRowDefinitionActualHeight(splitterRow);
			// A -1 result stops the update before any definition is changed.
			if (splitterRowActualHeight == -1) return;
			ScrollView scrollViewParent = null;
			// Walks up the ancestors and stops at the first enabled, visible vertical ScrollView.
			for (var parent = Grid1.Parent; parent != null; parent = parent.Parent)
				if (parent is ScrollView tmp)
					if (tmp.Orientation == ScrollOrientation.Vertical)
						if ((tmp.IsEnabled) && (tmp.IsVisible))
						{
							scrollViewParent = tmp;
							break;
						}
			if (Grid1.Height == 0) return;
			// Taken before any definition changes, so the last-row case below compares the Grid's
			// height against the old total.
			var oldComputeGridRowHeight = ComputeParentGridRowsHeight();
			var rowBeforeSplitter = Grid1.RowDefinitions[rowIndex - 1];
			var rowAfterSplitter = Grid1.RowDefinitions[rowIndex + 1];
			var rowBeforeSplitterHeight = GetRowDefinitionActualHeight(rowBeforeSplitter);
			var rowBeforeSplitterActualHeight = rowBeforeSplitterHeight;
			var rowAfterSplitterHeight = GetRowDefinitionActualHeight(rowAfterSplitter);
			var rowAfterSplitterMaxHeight = rowAfterSplitterHeight;
			var pairRowsHeight = rowAfterSplitterHeight + rowBeforeSplitterHeight;
			rowBeforeSplitterActualHeight = rowBeforeSplitterActualHeight + offsetY;
			var incertitude = 0.0;
			if (scrollViewParent != null) incertitude = 0;
			// Capping at pair-1 leaves at least one unit for the row after the splitter.
			if (rowBeforeSplitterActualHeight >= pairRowsHeight - incertitude) rowBeforeSplitterActualHeight = pairRowsHeight - 1 - incertitude;
			if (rowBeforeSplitterActualHeight < 0) rowBeforeSplitterActualHeight = 0;
			rowAfterSplitterMaxHeight = pairRowsHeight - rowBeforeSplitterActualHeight;
			if (rowAfterSplitterMaxHeight < 0) rowAfterSplitterMaxHeight = 0;
			// The before row is written only while the after row keeps positive space, and an Auto
			// row keeps auto sizing unless ForceAbsoluteSize is set.
			if (rowAfterSplitterMaxHeight > 0)
				if (ForceAbsoluteSize || !rowBeforeSplitter.Height.IsAuto)
					rowBeforeSplitter.Height = new GridLength(rowBeforeSplitterActualHeight);
			// Pins the splitter's own row to its current measured height as an absolute length.
			splitterRow.Height = new GridLength(splitterRowActualHeight);
			if (ForceAbsoluteSize || (!(rowAfterSplitter.Height.IsAuto)))
				rowAfterSplitter.Height = new GridLength(rowAfterSplitterMaxHeight);
			// basic computation suppose we are at the edge
			if(rowIndex==(nbRowDefinition -2))
			{ var delta = Math.Max(0, Grid1.Height - oldComputeGridRowHeight);
				// When the splitter is second to last, the after row is the last row and also
				// takes any unused Grid height. Example: Grid height 500 and rows totalling 480
				// give delta 20; if the rows exceed the Grid, delta is floored at 0, so this row
				// never shrinks here.
				rowAfterSplitterMaxHeight = Math.Max(0, rowAfterSplitterMaxHeight + delta);
				if (ForceAbsoluteSize || (!(rowAfterSplitter.Height.IsAuto)))
					rowAfterSplitter.Height = new GridLength(rowAfterSplitterMaxHeight);
			}
			// Runs only after all three definitions are set, so it sees the new sizes.
			AdjustRowsHeight(Grid1, true);
		}

		/// <summary>
		/// Column counterpart of UpdateRow, with the same index checks, clamps and pair-preserving
		/// arithmetic applied to widths.
		/// </summary>
		private void UpdateColumn(double offsetX = 0)
		{
			if (!(Parent is Grid Grid1)) return;
			var colIndex = Grid.GetColumn(this);
			int nbColumnDefinition = Grid1.ColumnDefinitions.Count();
			if ((nbColumnDefinition <= 1) || (colIndex==0) || (colIndex >= (nbColumnDefinition - 1)) || (colIndex + Grid.GetColumnSpan(this)) >= nbColumnDefinition) return;
			// The zero-width check runs before the splitter column is read, and again after the
			// ScrollView search.
			if (Grid1.Width == 0) return;

			var splitterCol = Grid1.ColumnDefinitions[colIndex];
			var splitterColActualWidth = GetColumnDefinitionActualWidth(splitterCol);
			if (splitterColActualWidth == -1) return;

			ScrollView scrollViewParent = null;
			for (var parent = Grid1.Parent; parent != null; parent = parent.Parent)
				if (parent is ScrollView tmp)
					if (tmp.Orientation == ScrollOrientation.Horizontal)
						if ((tmp.IsEnabled) && (tmp.IsVisible))
						{
							scrollViewParent = tmp;
							break;
						}
			if (Grid1.Width == 0) return;
			var oldComputeGridColumnsWidth = ComputeParentGridColumnsWidth();
			var colBeforeSplitter = Grid1.ColumnDefinitions[colIndex - 1];
			var colAfterSplitter = Grid1.ColumnDefinitions[colIndex + 1];
			var colBeforeSplitterWidth = GetColumnDefinitionActualWidth(colBeforeSplitter); 
			var colBeforeSplitterActualWidth = colBeforeSplitterWidth;
			var colAfterSplitterWidth = GetColumnDefinitionActualWidth(colAfterSplitter);
			var colAfterSplitterMaxWidth = colAfterSplitterWidth;
			var pairsColumsWidth = colBeforeSplitterWidth + colAfterSplitterWidth;
			colBeforeSplitterActualWidth = colBeforeSplitterActualWidth + offsetX;
			var incertitude = 0.0;
			if (scrollViewParent != null) incertitude = 0;
			// Capping at pair-1 leaves at least one unit for the column after the splitter.
			if (colBeforeSplitterActualWidth >= pairsColumsWidth - incertitude) colBeforeSplitterActualWidth = pairsColumsWidth - 1 - incertitude;
			if (colBeforeSplitterActualWidth < 0) colBeforeSplitterActualWidth = 0;
			colAfterSplitterMaxWidth = pairsColumsWidth - colBeforeSplitterActualWidth;
			if (colAfterSplitterMaxWidth < 0) colAfterSplitterMaxWidth = 0;
			if (colAfterSplitterMaxWidth > 0)
				if (ForceAbsoluteSize || (!colBeforeSplitter.Width.IsAuto))
					colBeforeSplitter.Width = new GridLength(colBeforeSplitterActualWidth);
			splitterCol.Width = new GridLength(splitterColActualWidth);
			if (ForceAbsoluteSize || (!colAfterSplitter.Width.IsAuto))
				colAfterSplitter.Width = new GridLength(colAfterSplitterMaxWidth);
			// basic computation suppose we are at the edge
			if (colIndex == (nbColumnDefinition - 2))
			{
				// Unlike the row version, delta is not floored, so the last column can also
				// shrink. Example: Grid width 400 and columns totalling 450 give delta -50,
				// removed from the last column, with the result floored at 0.
				var delta = Grid1.Width - oldComputeGridColumnsWidth;
				colAfterSplitterMaxWidth = Math.Max(0, colAfterSplitterMaxWidth + delta);
				if (ForceAbsoluteSize || (!colAfterSplitter.Width.IsAuto))
					colAfterSplitter.Width = new GridLength(colAfterSplitterMaxWidth);
			}
			AdjustColumnsWidth(Grid1, true);
		}

		/// <summary>
		/// Resizes only the row before the splitter, leaving rows after it untouched, with no pair
		/// preservation. The cap is the Grid height minus the splitter row height, less 12 inside a
		/// vertical ScrollView. Example: height 600, splitter 10, inside a scroll view gives a cap
		/// of 578.
		/// </summary>
		private void UpdateRowOneSplitterOnly(double offsetY)
		{
			if (!(Parent is Grid Grid1)) return;
			var rowIndex = Grid.GetRow(this);
			int nbRowDefinition = Grid1.RowDefinitions.Count();
			if ((nbRowDefinition <= 1) || (rowIndex==0) || (rowIndex >= (nbRowDefinition - 1)) || (rowIndex + Grid.GetRowSpan(this))>=nbRowDefinition) return;
			// Here we need to find the grid row before splitter
			var splitterRow = Grid1.RowDefinitions[rowIndex];
			// Unlike UpdateRow, this result has no -1 check before it is used.
			var splitterRowActualHeight = GetRowDefinitionActualHeight(splitterRow);
			ScrollView scrollViewParent = null;
			for (var parent = Grid1.Parent; parent != null; parent = parent.Parent)
				if (parent is ScrollView tmp)
					if (tmp.Orientation == ScrollOrientation.Vertical)
						if ((tmp.IsEnabled)&&(tmp.IsVisible))
						{
							scrollViewParent = tmp;
							break;
						}

			if (Grid1.Height == 0) return;

			var rowBeforeSplitter = Grid1.RowDefinitions[rowIndex - 1];
			var rowBeforeSplitterActualHeight = GetRowDefinitionActualHeight(rowBeforeSplitter) + offsetY;
			var incertitude = 0.0;
			if (scrollViewParent != null) incertitude = 12.0;
			// Values at or above the cap are set to the cap, so the before row never pushes the
			// splitter past the Grid's bottom.
			if (rowBeforeSplitterActualHeight >= Grid1.Height - splitterRowActualHeight - incertitude) rowBeforeSplitterActualHeight = Grid1.Height - splitterRowActualHeight - incertitude;
			if (rowBeforeSplitterActualHeight < 0) rowBeforeSplitterActualHeight = 0;

			if (ForceAbsoluteSize || (!rowBeforeSplitter.Height.IsAuto))
				rowBeforeSplitter.Height = new GridLength(rowBeforeSplitterActualHeight);
			splitterRow.Height = new GridLength(splitterRowActualHeight);
		}

		/// <summary>
		/// Column counterpart of UpdateRowOneSplitterOnly. The margin is 0 whether or not a
		/// horizontal ScrollView is found, so the cap is the Grid width minus the splitter column
		/// width.
		/// </summary>
		private void UpdateColumnOneSplitter(double offsetX)
		{
			if (!(Parent is Grid Grid1)) return;
			var colIndex = Grid.GetColumn(this);
			var nbColumnDefinition = Grid1.ColumnDefinitions.Count();
			if ((nbColumnDefinition <= 1) || (colIndex==0) || (colIndex >= (nbColumnDefinition - 1)) || (colIndex + Grid.GetColumnSpan(this))>=nbColumnDefinition) return;
			var splitterCol = Grid1.ColumnDefinitions[colIndex];
			var splitterColActualWidth = GetColumnDefinitionActualWidth(splitterCol);

			ScrollView scrollViewParent = null;
			for (var parent = Grid1.Parent; parent != null; parent = parent.Parent)
				if (parent is ScrollView tmp)
					if (tmp.Orientation == ScrollOrientation.Horizontal)
						if ((tmp.IsEnabled) && (tmp.IsVisible))
						{
							scrollViewParent = tmp;
							break;
						}
			if (Grid1.Width == 0) return;
			var colBeforeSplitter = Grid1.ColumnDefinitions[colIndex - 1];
			var colBeforeSplitterActualWidth = GetColumnDefinitionActualWidth(colBeforeSplitter) + offsetX;
			var incertitude = 0.0;
			if (scrollViewParent != null) incertitude = 0;
			if (colBeforeSplitterActualWidth >= Grid1.Width - splitterColActualWidth - incertitude) colBeforeSplitterActualWidth = Grid1.Width - splitterColActualWidth - incertitude;
			if (colBeforeSplitterActualWidth < 0) colBeforeSplitterActualWidth = 0;

			if (ForceAbsoluteSize || (!colBeforeSplitter.Width.IsAuto))
				colBeforeSplitter.Width = new GridLength(colBeforeSplitterActualWidth);
			splitterCol.Width = new GridLength(splitterColActualWidth);
		}
		#endregion

		/// <summary>
		/// Restores the three normal tool symbols and the Normal state only when leaving another
		/// state. No state event is raised here.
		/// </summary>
		private void SetRowOrColumnToNormal()
		{
			if (SplitterState != GridSplitterState.Normal)
			{
				DisplayMinimizeSymbol();
				DisplayMaximizeSymbol();
				DisplayPreviousFullMaximizeSymbol();
				SplitterState = GridSplitterState.Normal;
			}
		}

		private void EnableImage(Image image,bool enable)
		{
		}

		/// <summary>
		/// The slot source is assigned before the null check, so MinimizeSlotImageSource changes
		/// even when the image control is absent; MinimizeEnabled is set only when the image
		/// exists.
		/// </summary>
		private void DisplayMinimizeSymbol()
		{
			MinimizeSlotImageSource = MinimizeImageSource;
			var img = MinimizeSlotImage;
			if (img == null) return;
			img.Source = MinimizeSlotImageSource;
			MinimizeEnabled = EnableMinimize;
			EnableImage(img, MinimizeEnabled);
		}


		private void DisplayMaximizeSymbol()
		{
			MaximizeSlotImageSource = MaximizeImageSource;
			var img = MaximizeSlotImage;
			if (img == null) return;
			img.Source = MaximizeSlotImageSource;
			MaximizeEnabled = EnableMaximize;
			EnableImage(img, MaximizeEnabled);
		}

		/// <summary>
		/// Unlike minimize and maximize, this writes no Enabled property and passes
		/// EnablePreviousFullMaximize straight through.
		/// </summary>
		private void DisplayPreviousFullMaximizeSymbol()
		{
			PreviousFullMaximizeSlotImageSource = PreviousFullMaximizeImageSource;
			var img = PreviousFullMaximizeSlotImage;
			if (img == null) return;
			img.Source = PreviousFullMaximizeSlotImageSource;
			EnableImage(img, EnablePreviousFullMaximize);
		}

		/// <summary>
		/// Shows the restore image in the minimize slot, used while the state is Minimized.
		/// </summary>
		private void DisplayRestoreSymbolInsteadOfMinimize()
		{
			MinimizeSlotImageSource = RestoreImageSource;
			var img = MinimizeSlotImage;
			if (img == null) return;
			img.Source = MinimizeSlotImageSource;
			MinimizeEnabled = EnableMinimize;
			EnableImage(img, MinimizeEnabled);
		}

		/// <summary>
		/// Shows the restore image in the maximize slot, used while the state is Maximized.
		/// </summary>
		private void DisplayRestoreSymbolInsteadOfMaximize()
		{
			MaximizeSlotImageSource = RestoreImageSource;
			var img = MaximizeSlotImage;
			if (img == null) return;
			img.Source = MaximizeSlotImageSource;
			MaximizeEnabled = EnableMaximize;
			EnableImage(img, MaximizeEnabled);
		}

		private void DisplayRestoreSymbolInsteadOfPreviousFullMaximize()
		{
			PreviousFullMaximizeSlotImageSource = RestoreImageSource;
			var img = PreviousFullMaximizeSlotImage;
			if (img == null) return;
			img.Source = PreviousFullMaximizeSlotImageSource;
			EnableImage(img, EnablePreviousFullMaximize);
		}

		/// <summary>
		/// Clears the flag and the image's enable state; the slot's image source is left as it was.
		/// </summary>
		private void HideMinimizeSlot()
		{
			MinimizeEnabled = false;
			EnableImage(MinimizeSlotImage, false);
		}

		private void HideMaximizeSlot()
		{
			MaximizeEnabled = false;
			EnableImage(MaximizeSlotImage, false);
		}

		/// <summary>
		/// Rebuilds every tool item from SplitterState whenever the splitter's control grid exists.
		/// </summary>
		private void UpdateToolsItem(int itemIndex, bool enable)
		{
			var splitterGrid = GridSplitterControl;
			if (splitterGrid == null) return;
			UpdateToolItems();
		}

		/// <summary>
		/// Applies size to every GridSplitter child of the parent Grid whose row equals rowIndex.
		/// Negative sizes become 0. When forceNonSplitterResize is set, the row definition is
		/// written once, even if several splitters share that row.
		/// </summary>
		private void SetRowSplittersSize(int rowIndex, double size, bool forceNonSplitterResize)
		{
			if (!(Parent is Grid grid)) return;
			var rowResized = false;
			size= Math.Max(0, size);
			for (var i = 0; i < grid.Children.Count; i++)
			{
				var childSplitter = grid.Children[i];
				if (childSplitter is GridSplitter)
				{
					var gridSplitter2 = childSplitter as GridSplitter;
					if (gridSplitter2.IsRowSplitter())
					{
						var row = Grid.GetRow(gridSplitter2);
						if (rowIndex == row)
						{
							if (forceNonSplitterResize && (rowResized == false))
							{
								rowResized = true;
								var rowDefinition = grid.RowDefinitions[row];
								rowDefinition.Height = new GridLength(size);
							}
							gridSplitter2.SetSplitterSize(size);
						}
					}
				}
			}
		}

		/// <summary>
		/// Column counterpart of SetRowSplittersSize, matching only column splitters on
		/// columnIndex.
		/// </summary>
		private void SetColumnSplittersSize(int columnIndex, double size, bool forceNonSplitterResize)
		{
			if (!(Parent is Grid grid)) return;
			var columnResized = false;
			size = Math.Max(0, size);
			for (var i = 0; i < grid.Children.Count; i++)
			{
				var childSplitter = grid.Children[i];
				if (childSplitter is GridSplitter)
				{
					var gridSplitter2 = childSplitter as GridSplitter;
					if (!gridSplitter2.IsRowSplitter())
					{
						var col = Grid.GetColumn(gridSplitter2);
						if (columnIndex == col)
						{
							if (forceNonSplitterResize && (columnResized == false))
							{
								columnResized = true;
								var columnDefinition = grid.ColumnDefinitions[col];
								columnDefinition.Width = new GridLength(size);
							}
							gridSplitter2.SetSplitterSize(size);
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies one size to every GridSplitter in the parent Grid. With forceNonSplitterResize,
		/// each splitter's own row or column definition is also set, so a track shared by several
		/// splitters is written more than once.
		/// </summary>
		private void SetAllSplittersSize(double size, bool forceNonSplitterResize)
		{
			if (!(Parent is Grid grid)) return;
			size = Math.Max(0, size);
			for (var i = 0; i < grid.Children.Count; i++)
			{
				var childSplitter = grid.Children[i];
				if (childSplitter is GridSplitter)
				{
					var gridSplitter2 = childSplitter as GridSplitter;
					if (forceNonSplitterResize)
					{
						if (gridSplitter2.IsRowSplitter())
						{
							var row = Grid.GetRow(gridSplitter2);
							var rowDefinition = grid.RowDefinitions[row];
							rowDefinition.Height = new GridLength(size);
						}
						else
						{
							var col = Grid.GetColumn(gridSplitter2);
							var columnDefinition = grid.ColumnDefinitions[col];
							columnDefinition.Width = new GridLength(size);
						}
					}
					gridSplitter2.SetSplitterSize(size);
				}
			}
		}

		/// <summary>
		/// Maps the state to slot symbols: Minimized swaps minimize for restore, Maximized swaps
		/// maximize for restore, FullMaximized hides both and shows restore in the
		/// previous-full-maximize slot. Normal shows all three default symbols.
		/// </summary>
		private void UpdateToolItems()
		{
			switch (SplitterState)
			{
				case GridSplitterState.Normal:
					DisplayMinimizeSymbol();
					DisplayMaximizeSymbol();
					DisplayPreviousFullMaximizeSymbol();
					break;

				case GridSplitterState.Minimized:
					DisplayRestoreSymbolInsteadOfMinimize();
					DisplayMaximizeSymbol();
					DisplayPreviousFullMaximizeSymbol();
					break;

				case GridSplitterState.Maximized:
					DisplayRestoreSymbolInsteadOfMaximize();
					DisplayMinimizeSymbol();
					DisplayPreviousFullMaximizeSymbol();
					break;

				case GridSplitterState.FullMaximized:
					HideMinimizeSlot();
					HideMaximizeSlot();
					DisplayRestoreSymbolInsteadOfPreviousFullMaximize();
					break;
			}
		}


		/// <summary>
		/// Subscribers get the new state first and the old second, before the transition is logged.
		/// </summary>
		private void SendSplitterStateEvent(GridSplitterState NewState, GridSplitterState OldState)
		{
			StateUpdated?.Invoke(this, new GridSplitterStateEventArgs(NewState,OldState));
			LogManager.Write("SendSplitterStateEvent " + OldState.ToString() + " " + NewState.ToString());
		}

		/// <summary>
		/// Reapplies every other property, then refreshes the enable state of all three image
		/// slots.
		/// </summary>
		private void UpdateVerticalOrientation()
		{
			UpdateAllButVerticalOrientationProperties();
			UpdateAllSlotWithImages();
		}

		#region Update Events
		private void UpdateEnableMaximize()
		{
			if (IsRowSplitter()) UpdateToolsItem(2, EnableMaximize);
			else UpdateToolsItem(1, EnableMaximize);
		}

		private void UpdateMaximizeEnabled()
		{

		}

		private void UpdateEnableMinimize()
		{
			if (IsRowSplitter()) UpdateToolsItem(1, EnableMinimize);
			else UpdateToolsItem(0, EnableMinimize);
		}

		private void UpdateMinimizeEnabled()
		{

		}

		/// <summary>
		/// Always resets EnablePreviousFullMaximize to false before refreshing the tools.
		/// </summary>
		private void UpdateEnablePreviousFullMaximize()
		{
			EnablePreviousFullMaximize = false;
			if (IsRowSplitter()) UpdateToolsItem(3, EnablePreviousFullMaximize);
			else UpdateToolsItem(2, EnablePreviousFullMaximize);
		}

		/// <summary>
		/// A negative AllSplittersSize counts as unset and leaves every splitter as it is.
		/// </summary>
		private void UpdateAllSplittersSize(bool forceNonSplitterResize)
		{
			if (AllSplittersSize < 0) return;
			SetAllSplittersSize(AllSplittersSize, forceNonSplitterResize);
		}

		/// <summary>
		/// LastSplitterSize is captured only while it is -1, so it keeps the SplitterSize from
		/// before the first override. The same size feeds both the splitter and tool item
		/// resources.
		/// </summary>
		private void SetSplitterSize(double size)
		{
			if (LastSplitterSize==-1) LastSplitterSize = SplitterSize;
			Resources["splitterSize"] = size;
			Resources["toolItemSize"] = size;
		}

		/// <summary>
		/// Passes this splitter's own SplitterSize to every splitter on the same row or column.
		/// </summary>
		private void UpdateSplitterSize(bool forceEntireRowOrColumnResize)
		{
			if (IsRowSplitter())
			{
				var rowIndex = Grid.GetRow(this);
				SetRowSplittersSize(rowIndex, SplitterSize, forceEntireRowOrColumnResize);
			}
			else
			{
				var colIndex = Grid.GetColumn(this);
				SetColumnSplittersSize(colIndex, SplitterSize, forceEntireRowOrColumnResize);
			}
		}

		/// <summary>
		/// Shows and enables the grabber only when EnableDrag is set, and skips the update while
		/// the grabber is absent.
		/// </summary>
		private void UpdateEnableDrag()
		{
			if (GridSplitterGrabber == null) return;
			if (EnableDrag)
			{
				GridSplitterGrabber.IsVisible = true;
				GridSplitterGrabber.IsEnabled = true;
			}
			else

			{
				GridSplitterGrabber.IsVisible = false;
				GridSplitterGrabber.IsEnabled = false;
			}
		}

		private void UpdateBackgroundColor()
		{
		}

		private void UpdateBorderColor()
		{
		}

		private void UpdateGrabberColor()
		{
		}

		private void UpdateToolItemBackgroundColor()
		{
		}

		/// <summary>
		/// A null source falls back to the row or column default according to orientation, then the
		/// minimize slot is refreshed.
		/// </summary>
		private void UpdateMinimizeImageSource()
		{
			if (MinimizeImageSource == null)
			{
				if (IsRowSplitter()) MinimizeImageSource = DefaultMinimizeRowImageSource;
				else MinimizeImageSource = DefaultMinimizeColumnImageSource;
			}
			UpdateEnableMinimize();
		}

		private void UpdateMaximizeImageSource()
		{
			if (MaximizeImageSource == null)
			{
				if (IsRowSplitter()) MaximizeImageSource = DefaultMaximizeRowImageSource;
				else MaximizeImageSource = DefaultMaximizeColumnImageSource;
			}
			UpdateEnableMaximize();
		}

		private void UpdateRestoreImageSource()
		{
			if (RestoreImageSource == null)
			{
				if (IsRowSplitter()) RestoreImageSource = DefaultRestoreRowImageSource;
				else RestoreImageSource = DefaultRestoreColumnImageSource;
			}
			UpdateAllSlotWithImages();
		}

		private void UpdatePreviousFullMaximizeImageSource()
		{
			if (PreviousFullMaximizeImageSource == null)
			{
				if (IsRowSplitter()) PreviousFullMaximizeImageSource = DefaultPreviousFullMaximizeRowImageSource;
				else PreviousFullMaximizeImageSource = DefaultPreviousFullMaximizeColumnImageSource;
			}
			UpdateEnablePreviousFullMaximize();
		}

		private void UpdateAllSlotWithImages()
		{
			UpdateEnableMinimize();
			UpdateEnableMaximize();
			UpdateEnablePreviousFullMaximize();
		}

		private void UpdateMinimizeSlotImageSource()
		{
		}

		private void UpdateMaximizeSlotImageSource()
		{
		}

		private void UpdatePreviousFullMaximizeSlotImageSource()
		{
		}

		/// <summary>
		/// Enable flags and sizes come first; the image defaults are filled in before the restore
		/// source, which refreshes all slots last.
		/// </summary>
		private void UpdateAllButVerticalOrientationProperties()
		{
			UpdateEnableMinimize();
			UpdateEnableMaximize();
			UpdateEnablePreviousFullMaximize();
			UpdateAllSplittersSize(true);
			UpdateSplitterSize(true);
			UpdateEnableDrag();
			UpdateBackgroundColor();
			UpdateBorderColor();
			UpdateGrabberColor();
			UpdateToolItemBackgroundColor();
			UpdateMinimizeImageSource();
			UpdateMaximizeImageSource();
			UpdatePreviousFullMaximizeImageSource();
			UpdateRestoreImageSource();
			UpdateMinimizeSlotImageSource();
			UpdateMaximizeSlotImageSource();
			UpdatePreviousFullMaximizeSlotImageSource();
			UpdateMaximizeEnabled();
			UpdateMinimizeEnabled();
		}

		/// <summary>
		/// UpdateVerticalOrientation already calls UpdateAllButVerticalOrientationProperties, so
		/// those updates run twice here.
		/// </summary>
		private void UpdateAllProperties()
		{
			UpdateVerticalOrientation();
			UpdateAllButVerticalOrientationProperties();
		}
		#endregion
	}
}
