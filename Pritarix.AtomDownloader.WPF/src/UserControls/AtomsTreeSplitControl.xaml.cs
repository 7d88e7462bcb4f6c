/*
 * Sizes the tree column of a three-column grid and keeps the splitter inside limits. On load,
 * column 0 gets half the available width minus column 1 and column 2's minimum, and the first tree
 * item is selected. Every resize and every splitter drag recomputes column 0's MaxWidth from the
 * full width. The tree's Tag remembers the last selected item, so a later load keeps the user's
 * choice. Submenu choices pass their data to a command held in the parent item's Tag.
 */
namespace Pritarix.AtomDownloader.WPF.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Pritarix.Standard.ExtensionsUtils;
    using Pritarix.Standard.MVVM;

    /// <summary>
    /// Interaction logic for AtomsTreeSplitControl.xaml
    /// </summary>
    public partial class AtomsTreeSplitControl : UserControl
    {
        public AtomsTreeSplitControl()
        {
            this.InitializeComponent();
        }
        private void OnAtomsTreeViewLoaded(object sender, RoutedEventArgs e)
        {
            ItemContainerGenerator itemContainerGenerator = this.atomsTreeView?.ItemContainerGenerator;
            if (itemContainerGenerator == null) return;
            if (itemContainerGenerator.Items == null) return;
            if (itemContainerGenerator.Items.Count <= 0) return;

            // Example: with an ActualWidth of 1000 and no MaxWidth, maxSize is 500; with
            // col2.MinWidth 200 and col1 5, leftSize is 295, and it is raised to col0.MinWidth if
            // that is larger.
            double maxSize = Math.Min(this.mainGrid.ActualWidth / 2, this.mainGrid.MaxWidth / 2);
            double leftSize = maxSize - (this.col2.MinWidth + this.col1.ActualWidth);

            leftSize = Math.Max(leftSize, this.col0.MinWidth);

            this.col0.Width = new GridLength(leftSize, GridUnitType.Pixel);

            // Tag holds a TreeViewItem once OnAtomsTreeViewSelectedItem has run, so a repeated
            // Loaded event keeps the existing selection.
            if (this.atomsTreeView?.Tag is TreeViewItem) return;

            // Items holds the bound data items rather than their containers, so the first item is
            // selected through its view model.
            if (itemContainerGenerator.Items[0] is TreeViewItemViewModel itemViewModel)
                itemViewModel.IsSelected = true;
        }
        private void OnAtomsTreeViewSelectedItem(object sender, RoutedEventArgs e)
        {
            if (this.atomsTreeView != null)
            {
                this.atomsTreeView.Tag = e.OriginalSource;
            }
        }

        /// <summary>
        /// A choice of a menu item's list (a sample rate, a gain) runs the command held in the menu item's Tag with that choice.
        /// </summary>
        private void OnChoiceMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Clicks bubble up from a choice to its parent MenuItem; the check skips clicks on the
            // parent itself, and the choice's DataContext is the list element.
            if (e.OriginalSource != sender && e.OriginalSource is MenuItem choice)
                ((sender as MenuItem)?.Tag as ICommand)?.Execute(choice.DataContext);
        }

        private void OnAtomsTreeSplitControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateGridSplitterWidths();
        }
        private void OnSplitterGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateGridSplitterWidths();
        }

        /// <summary>
        /// All three triggers recompute the cap, so it follows every width change.
        /// </summary>
        private void GridSplitterDragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.UpdateGridSplitterWidths();
        }

        /// <summary>
        /// This method is used to allow the splitter control to have a maximum width change.
        /// </summary>
        private void UpdateGridSplitterWidths()
        {
            // Example: at an ActualWidth of 1000 the cap is 1000 minus 205, which is 795, or
            // col0.MinWidth if that is larger, so the splitter cannot squeeze column 2 below its
            // minimum.
            var maxSize = Math.Min(mainGrid.ActualWidth, mainGrid.MaxWidth);
            var rightSize = maxSize - (col2.MinWidth + col1.ActualWidth);

            this.col0.MaxWidth = Math.Max(rightSize, col0.MinWidth);
        }
    }
}
