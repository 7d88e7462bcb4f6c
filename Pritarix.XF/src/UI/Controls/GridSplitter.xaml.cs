/*
 * A splitter view that sits inside a parent Grid and resizes the rows or columns on either side of
 * it, either by dragging or by minimize, maximize and full-maximize buttons. A drag enters through
 * UpdateGrid, which resets the row or column to normal, applies the offset on the splitter's own
 * axis, and records the result as the normal size. Each tap handler captures the current
 * SplitterState, swaps the button symbols, sets the new state and pushes a large or remembered
 * offset, then reports the old and new state and asks the parent grid to readjust. The grid's
 * first layout-changed event turns its row and column sizes into absolute values, and only after
 * that do size-changed events reach the master splitter's readjustment. Template parts are looked
 * up by name on every read, picking the row or column variant from IsRowSplitter.
 */
using System;
using System.Linq;
using Pritarix.Standard.Models.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using VisualTreeHelper = Pritarix.XF.UI.VisualTreeHelper;

namespace Pritarix.XF.UI.Controls
{
    /// <summary>
    /// Class representing a draggable splitter
    /// </summary>
    public partial class GridSplitter : ContentView
    {
        #region Private Variables

        /// <summary>
        /// Remembered sizes of the neighbouring rows and columns; the restore branches of the tap
        /// handlers pass them as the offset to UpdateRow or UpdateColumn.
        /// </summary>
        private double _lastAboveRowHeight;
        private double _lastBelowRowHeight;
        private double _lastLeftColumnWidth;
        private double _lastRightColumnWidth;
        /// <summary>
        /// Each starts as an absolute length of zero, through GridLength's implicit conversion from
        /// double.
        /// </summary>
        private GridLength _lastAboveRowGridLength = 0, _lastBelowRowGridLength = 0;
        private GridLength _lastLeftColumnGridLength = 0, _lastRightColumnGridLength = 0;
        /// <summary>
        /// SplitterSize clamps itself to zero or more, so -1 lies outside any size that setter can
        /// store.
        /// </summary>
        private double _lastSplitterSize = -1;
        private bool _lastSplitterVisible = true;
        /// <summary>
        /// Set by the first OnGridLayoutChanged; until then OnGridSizeChanged does nothing.
        /// </summary>
        private bool _gridLayoutChangedProcessedOnce;
        private int _gridSplitterMasterId = -1;
        /// <summary>
        /// Given a value from the shared static counter in the constructor; the public SplitterId
        /// setter can replace it later.
        /// </summary>
        private int _splitterId;
        /// <summary>
        /// These image fields act only as caches: each slot image getter overwrites its field on
        /// every read, so each holds whichever row or column variant was looked up last.
        /// </summary>
        private Image _minimizeSlotImage;
        private Image _maximizeSlotImage;
        private Image _previousFullMaximizeSlotImage;

        private bool _enableParentAdjustGridColumnsAndRowsSizes = true;

        /// <summary>
        /// Holds the enum's default value until a tap handler or the public setter assigns one.
        /// </summary>
        private GridSplitterState _splitterState;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GridSplitter()
        {

            // Post-increment gives this instance the counter's current value and leaves the next
            // one for the next splitter. For example, with the counter at 3, this splitter gets id
            // 3 and the counter becomes 4. The id is already set while InitializeComponent runs.
            _splitterId = _splitterFirstId++;
            InitializeComponent();

        }

        #endregion

        #region public events

        /// <summary>
        /// Subscribers receive a GridSplitterStateEventArgs.
        /// </summary>
        public event EventHandler<GridSplitterStateEventArgs> StateUpdated;

        #endregion
        #region Private properties

        /// <summary>
        /// Plain wrappers over the remembered row heights; the minimize and maximize row handlers
        /// log and use these values when restoring.
        /// </summary>
        private double LastAboveRowHeight
        {
            get { return _lastAboveRowHeight; }
            set { _lastAboveRowHeight = value; }
        }

        private double LastBelowRowHeight
        {
            get { return _lastBelowRowHeight; }
            set { _lastBelowRowHeight = value; }
        }

        /// <summary>
        /// Plain wrappers over the remembered column widths; the column handlers pass them back to
        /// UpdateColumn when restoring.
        /// </summary>
        private double LastLeftColumnWidth
        {
            get { return _lastLeftColumnWidth; }
            set { _lastLeftColumnWidth = value; }
        }

        private double LastRightColumnWidth
        {
            get { return _lastRightColumnWidth; }
            set { _lastRightColumnWidth = value; }
        }

        /// <summary>
        /// GridLength counterparts of the remembered sizes, with no extra logic.
        /// </summary>
        private GridLength LastAboveRowGridLength
        {
            get { return _lastAboveRowGridLength; }
            set { _lastAboveRowGridLength = value; }
        }

        private GridLength LastBelowRowGridLength
        {
            get { return _lastBelowRowGridLength; }
            set { _lastBelowRowGridLength = value; }
        }

        private GridLength LastLeftColumnGridLength
        {
            get { return _lastLeftColumnGridLength; }
            set { _lastLeftColumnGridLength = value; }
        }

        private GridLength LastRightColumnGridLength
        {
            get { return _lastRightColumnGridLength; }
            set { _lastRightColumnGridLength = value; }
        }

        /// <summary>
        /// Public plain store for the last splitter thickness; -1 until something assigns it.
        /// </summary>
        public double LastSplitterSize
        {
            get { return _lastSplitterSize; }
            set { _lastSplitterSize = value; }
        }

        /// <summary>
        /// Public plain store; starts as true.
        /// </summary>
        public bool LastSplitterVisible
        {
            get { return _lastSplitterVisible; }
            set { _lastSplitterVisible = value; }
        }


        #endregion

        #region Public properties

        /// <summary>
        /// Gets the grid splitter control contained in the grid splitter template.
        /// </summary>
        public Grid GridSplitterControl
        {
            // The 'as' cast yields null when Content is not a Grid, so callers must allow for a
            // null result.
            get
            {
                return this.Content as Grid;
            }
        }

        /// <summary>
        /// Gets the minimize area visual element contained in the grid splitter template.
        /// </summary>
        public VisualElement MinimizeArea
        {
            get
            {
                // The part is searched by name on every read and not cached. Because the name
                // depends on IsRowSplitter, the same property returns a different element once the
                // orientation changes. The null initial value is overwritten in both branches.
                VisualElement minimizeVisualElement = null;
                if (IsRowSplitter())
                {
                    minimizeVisualElement =
                        VisualTreeHelper.GetChild<VisualElement>
                        (this, "minimizeRow");
                }
                else
                {
                    minimizeVisualElement =
                        VisualTreeHelper.GetChild<VisualElement>
                        (this, "minimizeColumn");
                }

                return minimizeVisualElement;
            }
        }

        /// <summary>
        /// Gets the maximize area visual element contained in the grid splitter template.
        /// </summary>
        public VisualElement MaximizeArea
        {
            get
            {
                // Same lookup pattern as MinimizeArea: the row splitter reads "maximizeRow" and
                // the column splitter reads "maximizeColumn".
                VisualElement maximizeVisualElement = null;
                if (IsRowSplitter())
                {
                    maximizeVisualElement =
                        VisualTreeHelper.GetChild<VisualElement>
                        (this, "maximizeRow");
                }
                else
                {
                    maximizeVisualElement =
                        VisualTreeHelper.GetChild<VisualElement>
                        (this, "maximizeColumn");
                }

                return maximizeVisualElement;
            }
        }

        /// <summary>
        /// Gets the previous full maximize area visual element contained in the grid splitter template.
        /// </summary>
        public VisualElement PreviousFullMaximizeArea
        {
            get
            {
                // Same pattern again, picking between the row and column names of the
                // full-maximize part.
                VisualElement previousFullMaximizeVisualElement = null;
                if (IsRowSplitter())
                {
                    previousFullMaximizeVisualElement =
                        VisualTreeHelper.GetChild<VisualElement>
                        (this, "previousFullMaximizeRow");
                }
                else
                {
                    previousFullMaximizeVisualElement =
                        VisualTreeHelper.GetChild<VisualElement>
                        (this, "previousFullMaximizeColumn");
                }

                return previousFullMaximizeVisualElement;
            }
        }

        /// <summary>
        /// Gets the grabber stack layout contained in the grid splitter template.
        /// </summary>
        public StackLayout GridSplitterGrabber
        {
            get
            {
                // A row splitter uses the horizontal grabber and a column splitter the vertical
                // one, since a splitter between rows lies across the grid.
                StackLayout grabberStackLayout = null;
                if (IsRowSplitter())
                {
                    grabberStackLayout =
                        VisualTreeHelper.GetChild<StackLayout>
                        (this, "horizontalGrabber");
                }
                else
                {
                    grabberStackLayout =
                        VisualTreeHelper.GetChild<StackLayout>
                        (this, "verticalGrabber");
                }

                return grabberStackLayout;
            }
        }

        /// <summary>
        /// Assigning this directly neither swaps any symbol nor reports a change. The tap handlers
        /// pair every change with Display calls and SendSplitterStateEvent.
        /// </summary>
        public GridSplitterState SplitterState
        {
            get { return _splitterState; }
            set { _splitterState = value; }
        }

        public Image MinimizeSlotImage
        {
            get
            {
                // A getter with a side effect: each read repeats the search and overwrites
                // _minimizeSlotImage.
                if (IsRowSplitter())
                {
                    _minimizeSlotImage =
                        VisualTreeHelper.GetChild<Image>
                        (this, "minimizeRowSlotImage");
                }
                else
                {
                    _minimizeSlotImage =
                        VisualTreeHelper.GetChild<Image>
                        (this, "minimizeColumnSlotImage");
                }

                return _minimizeSlotImage;
            }
        }

        public Image MaximizeSlotImage
        {
            get
            {
                // Same as MinimizeSlotImage, refreshing _maximizeSlotImage from the row or column
                // part.
                if (IsRowSplitter())
                {
                    _maximizeSlotImage =
                        VisualTreeHelper.GetChild<Image>
                        (this, "maximizeRowSlotImage");
                }
                else
                {
                    _maximizeSlotImage =
                        VisualTreeHelper.GetChild<Image>
                        (this, "maximizeColumnSlotImage");
                }

                return _maximizeSlotImage;
            }
        }

        public Image PreviousFullMaximizeSlotImage
        {
            get
            {
                // Same as MinimizeSlotImage, refreshing _previousFullMaximizeSlotImage.
                if (IsRowSplitter())
                {
                    _previousFullMaximizeSlotImage =
                        VisualTreeHelper.GetChild<Image>
                        (this, "previousFullMaximizeRowSlotImage");
                }
                else
                {
                    _previousFullMaximizeSlotImage =
                        VisualTreeHelper.GetChild<Image>
                        (this, "previousFullMaximizeColumnSlotImage");
                }

                return _previousFullMaximizeSlotImage;
            }
        }

        /// <summary>
        /// Publicly settable, so ids stay distinct only as long as no caller assigns one that
        /// another splitter already holds.
        /// </summary>
        public int SplitterId
        {
            get { return _splitterId; }
            set { _splitterId = value; }
        }

        /// <summary>
        /// Plain flag that defaults to true.
        /// </summary>
        public bool EnableParentAdjustGridColumnsAndRowsSizes
        {
            get
            {
                return _enableParentAdjustGridColumnsAndRowsSizes;
            }

            set
            {
                _enableParentAdjustGridColumnsAndRowsSizes = value;
            }
        }


        #endregion

        #region Xamarin properties

        /// <summary>
        /// Backed by a bindable property, so bindings and styles can set it.
        /// </summary>
        public bool VerticalOrientation
        {
            get { return (bool) GetValue(VerticalOrientationProperty); }
            set { SetValue(VerticalOrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the size of the splitter
        /// </summary>
        public double SplitterSize
        {
            get { return (double) GetValue(SplitterSizeProperty); }
            set
            {
                // Negative values become zero: -5 is stored as 0 and 12 stays 12. A binding writes
                // through SetValue and does not pass through this setter, so the clamp does not
                // apply there.
                value = Math.Max(0.0, value);
                SetValue(SplitterSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the native control template to use for the handheld platforms.
        /// </summary>
        public DataTemplate ControlTemplate
        {
            get { return (DataTemplate) GetValue(ControlTemplateProperty); }
            set { SetValue(ControlTemplateProperty, value); }
        }

        /// <summary>
        /// Indicates the thicknesses of all the splitters of the application. The value defines the maximum
        /// thickness that splitter could reach if required.
        /// </summary>
        public double AllSplittersSize
        {
            get { return (double) GetValue(AllSplittersSizeProperty); }
            set
            {
                // The value is stored before SetAllSplittersSize runs, so it can already be read
                // during that call. Bindings bypass this setter, and then SetAllSplittersSize is
                // not called.
                SetValue(AllSplittersSizeProperty, value);
                SetAllSplittersSize(value, true);
            }
        }

        /// <summary>
        /// Indicates whether or not rows and columns offer us a "maximize feature", which
        /// expands them to full row or column size (as opposed to height or width size).
        /// </summary>
        public bool EnableMaximize
        {
            // Bindable flag; this property and MaximizeEnabled are separate bindable values, and
            // neither setter touches the other.
            get { return (bool) GetValue(EnableMaximizeProperty); }
            set { SetValue(EnableMaximizeProperty, value); }
        }

        /// <summary>
        /// Indicates whether maximize is enabled or not.
        /// </summary>
        public bool MaximizeEnabled
        {
            get { return (bool) GetValue(MaximizeEnabledProperty); }
            set { SetValue(MaximizeEnabledProperty, value); }
        }

        /// <summary>
        /// Indicates whether or not rows and columns offer us a "minimize feature".
        /// </summary>
        public bool EnableMinimize
        {
            // Bindable flag, independent of MinimizeEnabled.
            get { return (bool) GetValue(EnableMinimizeProperty); }
            set { SetValue(EnableMinimizeProperty, value); }
        }

        /// <summary>
        /// Indicates whether minimize is enabled or not.
        /// </summary>
        public bool MinimizeEnabled
        {
            get { return (bool) GetValue(MinimizeEnabledProperty); }
            set { SetValue(MinimizeEnabledProperty, value); }
        }

        /// <summary>
        /// Indicates wheter this splitter can be maximized to full board size or not
        /// </summary>
        public bool EnablePreviousFullMaximize
        {
            get
            {
                return (bool) GetValue(EnablePreviousFullMaximizeProperty);
            }
            set
            {
                SetValue(EnablePreviousFullMaximizeProperty, false);
            }
        }

        /// <summary>
        /// Gets or sets whether this splitter can be dragged or not
        /// </summary>
        public bool EnableDrag
        {
            // UpdateGrid returns at once while this is false, so a drag changes nothing. The tap
            // handlers do not check it.
            get { return (bool) GetValue(EnableDragProperty); }
            set { SetValue(EnableDragProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether all columns and rows are always calculated in absolute sizes.
        /// </summary>        
        public bool ForceAbsoluteSize
        {
            // When true, ForceAllRowsToAbsoluteCoordinates and
            // ForceAllColumnsToAbsoluteCoordinates also convert Auto rows and columns.
            get { return (bool) GetValue(ForceAbsoluteSizeProperty); }
            set { SetValue(ForceAbsoluteSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background color of the splitter.
        /// </summary>
        public Color BackgroundColor
        {
            get { return (Color) GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the border color of the splitter.
        /// </summary>
        public Color BorderColor
        {
            get { return (Color) GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the grabber color of the splitter.
        /// </summary>
        public Color GrabberColor
        {
            get { return (Color) GetValue(GrabberColorProperty); }
                set { SetValue(GrabberColorProperty, value); }
            }

        /// <summary>
        /// Gets or sets the background color of the toolItem.
        /// </summary>
        public Color ToolItemBackgroundColor
        {
            get { return (Color) GetValue(ToolItemBackgroundColorProperty); }
                set { SetValue(ToolItemBackgroundColorProperty, value); }
            }

        /// <summary>
        /// Gets or sets the minimize image source to display on the splitter for minimize. 
        /// </summary>
        public ImageSource MinimizeImageSource
        {
            get
            {
                // A null stored value falls back to a default chosen by orientation. For example,
                // on an unset row splitter the getter returns DefaultMinimizeRowImageSource, while
                // GetValue itself still yields null.
                ImageSource value = (ImageSource) GetValue(MinimizeImageSourceProperty);
                if (value == null)
                {
                    {
                        if (IsRowSplitter())
                        {
                            return DefaultMinimizeRowImageSource;
                        }
                        else
                        {
                            return DefaultMinimizeColumnImageSource;
                        }
                    }
                }
                else
                {
                    return value;
                }
            }
            set { SetValue(MinimizeImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimize slot image source to display on the splitter for minimize.
        /// </summary>
        public ImageSource MinimizeSlotImageSource
        {
            get
            {
                // Falls back to the same defaults as MinimizeImageSource when no slot image source
                // has been set.
                ImageSource value = (ImageSource) GetValue(MinimizeSlotImageSourceProperty);
                if (value == null)
                {
                    {
                        if (IsRowSplitter())
                        {
                            return DefaultMinimizeRowImageSource;
                        }
                        else
                        {
                            return DefaultMinimizeColumnImageSource;
                        }
                            }
                        }
                        else
                        {
                            return value;
                        }

                    }
                    set { SetValue(MinimizeSlotImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximize image source to display on the splitter for maximize or restore.
        /// </summary>
        public ImageSource MaximizeImageSource
        {
            get
            {
                // Null falls back to the row or column maximize default; a value that has been set
                // is returned as is.
                ImageSource value = (ImageSource) GetValue(MaximizeImageSourceProperty);
                if (value == null)
                {
                    {
                        if (IsRowSplitter())
                        {
                            return DefaultMaximizeRowImageSource;
                        }
                        else
                        {
                            return DefaultMaximizeColumnImageSource;
                        }
                            }
                        }
                        else
                        {
                            return value;
                        }

                    }
                    set { SetValue(MaximizeImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximize slot image source to display on the splitter for maximize or restore.
        /// </summary>
        public ImageSource MaximizeSlotImageSource
        {
            get
            {
                // Shares its defaults with MaximizeImageSource.
                ImageSource value = (ImageSource) GetValue(MaximizeSlotImageSourceProperty);
                if (value == null)
                {
                    {
                        if (IsRowSplitter())
                        {
                            return DefaultMaximizeRowImageSource;
                        }
                        else
                        {
                            return DefaultMaximizeColumnImageSource;
                        }
                            }
                        }
                        else
                        {
                            return value;
                        }

                    }
                    set { SetValue(MaximizeSlotImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the restore image source to display on the splitter for maximize or restore.
        /// </summary>
        public ImageSource RestoreImageSource
        {
            get
            {
                // Null falls back to the row or column restore default.
                ImageSource value = (ImageSource) GetValue(RestoreImageSourceProperty);
                if (value == null)
                {
                    {
                        if (IsRowSplitter())
                        {
                            return DefaultRestoreRowImageSource;
                        }
                        else
                        {
                            return DefaultRestoreColumnImageSource;
                        }
                            }
                        }
                        else
                        {
                            return value;
                        }

                    }
                    set { SetValue(RestoreImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PreviousFullMaximize image source to display on the splitter for maximize or restore.
        /// </summary>
        public ImageSource PreviousFullMaximizeImageSource
        {
            get
            {
                // Null falls back to the row or column full-maximize default.
                ImageSource value = (ImageSource) GetValue(PreviousFullMaximizeImageSourceProperty);
                if (value == null)
                {
                    {
                        if (IsRowSplitter())
                        {
                            return DefaultPreviousFullMaximizeRowImageSource;
                        }
                        else
                        {
                            return DefaultPreviousFullMaximizeColumnImageSource;
                        }
                            }
                        }
                        else
                        {
                            return value;
                        }

                    }
                    set { SetValue(PreviousFullMaximizeImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PreviousFullMaximize slot image source to display on the splitter for maximize or restore.
        /// </summary>
        public ImageSource PreviousFullMaximizeSlotImageSource
        {
            get
            {
                // Shares its defaults with PreviousFullMaximizeImageSource.
                ImageSource value = (ImageSource) GetValue(PreviousFullMaximizeSlotImageSourceProperty);
                if (value == null)
                {
                    {
                        if (IsRowSplitter())
                        {
                            return DefaultPreviousFullMaximizeRowImageSource;
                        }
                        else
                        {
                            return DefaultPreviousFullMaximizeColumnImageSource;
                        }
                        }
                    }
                    else
                    {
                        return value;
                    }

                }
                set { SetValue(PreviousFullMaximizeSlotImageSourceProperty, value); }
        }

        #endregion

        #region public methods

        public virtual void ForceAllRowsToAbsoluteCoordinates()
        {
            // Works only when the direct parent is a Grid; a splitter nested deeper changes
            // nothing.
            Grid parentGrid = this.Parent as Grid;
            if (parentGrid == null)
            {
                return;
            }

            double height = 0;
            int rowDefinitionsCounter = parentGrid.RowDefinitions.Count();
            for (int i = 0; i < rowDefinitionsCounter; i++)
            {
                RowDefinition rd = parentGrid.RowDefinitions[i];
                // Unless ForceAbsoluteSize is set, Auto rows keep their Auto height. Star rows and
                // rows that are already absolute are always rewritten.
                if (!this.ForceAbsoluteSize)
                {
                    if (rd.Height.IsAuto)

                    {
                        continue;
                    }
                }

                // A return of -1 means no actual height was available, and then the row is left as
                // it was. For example, a 2* row measured at 240 becomes an absolute 240, and after
                // that the Grid no longer shares extra space out to it in proportion.
                height = GetRowDefinitionActualHeight(rd);
                if (height != -1)
                {
                    rd.Height = new GridLength(height);
                }
            }
        }

        public virtual void ForceAllColumnsToAbsoluteCoordinates()
        {
            Grid parentGrid = this.Parent as Grid;
            if (parentGrid == null)
            {
                return;
            }

            double width = 0;
            int columnDefinitionsCounter = parentGrid.ColumnDefinitions.Count();
            for (int i = 0; i < columnDefinitionsCounter; i++)
            {
                ColumnDefinition cd = parentGrid.ColumnDefinitions[i];
                // Same rule as for rows: Auto columns are skipped unless ForceAbsoluteSize is
                // true.
                if (!this.ForceAbsoluteSize)
                {
                    if (cd.Width.IsAuto)
                    {
                        continue;
                    }
                }

                // -1 leaves the column untouched; any other width replaces the definition with an
                // absolute length of that size.
                width = GetColumnDefinitionActualWidth(cd);
                if (width != -1)
                {
                    cd.Width = new GridLength(width);
                }
            }
        }

        /// <summary>
        /// Updates the row or column based on the dragged offset.
        /// </summary>
        /// <param name="dragOffsetX">The x-axis offset.</param>
        /// <param name="dragOffsetY">The y-axis offset.</param>
        public virtual void UpdateGrid(double dragOffsetX, double dragOffsetY)
        {
            // Both guards return before anything changes, so an ignored drag leaves the state and
            // the remembered sizes alone.
            if (!EnableDrag)
            {
                return;
            }

            if (!(Parent is Grid))
            {
                return;
            }

            // Only one offset is used: a row splitter takes the Y offset and a column splitter the
            // X offset, and the other is ignored.
            SetRowOrColumnToNormal();
            if (IsRowSplitter())
            {
                UpdateRow(dragOffsetY);
                // Saving after the move makes the dragged size the value that a later restore from
                // Minimized or Maximized returns to.
                SaveNormalRowSize();
            }
            else
            {
                UpdateColumn(dragOffsetX);
                SaveNormalColumnSize();
            }
        }

        #endregion
        #region EventHandlers

        private void OnGridLayoutChanged(object sender, EventArgs e)
        {

            // Logs every layout change with the splitter's id.
            LogManager.Write("onGridLayoutChanged: " + SplitterId.ToString(), "");

            // Only the first event converts the grid to absolute sizes; later events only log.
            // This also opens the gate that OnGridSizeChanged checks.
            if (!_gridLayoutChangedProcessedOnce)
            {
                _gridLayoutChangedProcessedOnce = true;
                ForceAllRowsToAbsoluteCoordinates();
                ForceAllColumnsToAbsoluteCoordinates();

                LogManager.Write("ForceAllRowsToAbsoluteCoordinates: " +
                                 SplitterId.ToString(), "");
            }

            _gridLayoutChangedProcessedOnce = true;

        }

        private void OnGridSizeChanged(object sender, EventArgs e)
        {

            LogManager.Write("onGridSizeChanged: " + (sender != null ? sender.ToString() : null) + " " + SplitterId.ToString() + " " + e,
                "");

            // Size changes before the first layout change are ignored. After that, among splitters
            // sharing a grid, only the one for which IsMasterSplitter holds readjusts it.
            if (_gridLayoutChangedProcessedOnce)
            {
                if (IsMasterSplitter())
                {
                    AdjustParentGridColumnsAndRowsSizes();
                }
            }

        }


        /// <summary>
        /// Transitions: Minimized goes to Normal, Normal to Minimized, Maximized to Minimized, and
        /// FullMaximized stays unchanged. The prior state is captured first so the event can carry
        /// both states.
        /// </summary>
        public void OnTappedMinimizeRowButton(object sender, EventArgs args)
        {
            GridSplitterState lastSplitterState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized:
                    LogManager.Write("OnTappedMinimizeRowButton:Minimized->Restore", "");
                    this.DisplayMinimizeSymbol();
                    this.DisplayMaximizeSymbol();
                    LogManager.Write("Restoring Row to " + LastBelowRowHeight.ToString(), "");
                    SplitterState = GridSplitterState.Normal;
                    // Restores by moving back by the remembered below-row height as a negative Y
                    // offset. This is the opposite direction to the +1000000 used when minimizing.
                    this.UpdateRow(-LastBelowRowHeight);
                    break;

                case GridSplitterState.Normal:
                    LogManager.Write("OnTappedMinimizeRowButton:Normal->Restore", "");
                    // Normal is the only branch that saves, so the size restored later is the last
                    // normal one. Going from Maximized to Minimized keeps the earlier saved
                    // values.
                    this.SaveNormalRowSize();
                    this.DisplayRestoreSymbolInsteadOfMinimize();
                    this.DisplayMaximizeSymbol();
                    LogManager.Write("Minimizing Row", "");
                    SplitterState = GridSplitterState.Minimized;
                    // 1000000 is far beyond any realistic row height, asking UpdateRow for the
                    // farthest move in the positive direction.
                    this.UpdateRow(1000000);
                    break;

                case GridSplitterState.Maximized:
                    LogManager.Write("OnTappedMinimizeRowButton:Maximized->Minimized", "");
                    this.DisplayRestoreSymbolInsteadOfMinimize();
                    this.DisplayMaximizeSymbol();
                    LogManager.Write("Minimizing Row", "");
                    SplitterState = GridSplitterState.Minimized;
                    this.UpdateRow(1000000);
                    break;

                case GridSplitterState.FullMaximized:
                    break;
            }

            // These two calls run even for FullMaximized, where nothing changed; the event then
            // receives equal old and new states.
            SendSplitterStateEvent(SplitterState, lastSplitterState);

            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Same state machine as the row version, but with the signs reversed: minimizing uses
        /// -1000000 and restoring moves forward by the remembered left-column width.
        /// </summary>
        public void OnTappedMinimizeColumnButton(object sender, EventArgs args)
        {
            GridSplitterState lastSplitterState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized:

                    this.DisplayMinimizeSymbol();
                    this.DisplayMaximizeSymbol();
                    LogManager.Write("Restoring Column to " + LastLeftColumnWidth.ToString(), "");
                    SplitterState = GridSplitterState.Normal;
                    this.UpdateColumn(LastLeftColumnWidth);
                    break;

                case GridSplitterState.Normal:
                    // Saved before the state changes so that a restore from Minimized returns to
                    // this width.
                    this.SaveNormalColumnSize();
                    this.DisplayRestoreSymbolInsteadOfMinimize();
                    this.DisplayMaximizeSymbol();
                    LogManager.Write("Minimizing Column", "");
                    SplitterState = GridSplitterState.Minimized;
                    this.UpdateColumn(-1000000);
                    break;

                case GridSplitterState.Maximized:
                    this.DisplayRestoreSymbolInsteadOfMinimize();
                    this.DisplayMaximizeSymbol();
                    LogManager.Write("Minimizing Column", "");
                    SplitterState = GridSplitterState.Minimized;
                    this.UpdateColumn(-1000000);
                    break;

                case GridSplitterState.FullMaximized:
                    break;
            }

            SendSplitterStateEvent(SplitterState, lastSplitterState);

            AdjustParentGridColumnsAndRowsSizes();
        }


        /// <summary>
        /// Transitions: Minimized or Normal go to Maximized, Maximized goes back to Normal, and
        /// FullMaximized is left unchanged. Maximizing a row pushes -1000000, the opposite
        /// direction to minimizing.
        /// </summary>
        public void OnTappedMaximizeRowButton(object sender, EventArgs args)
        {
            GridSplitterState lastSplitterState = SplitterState;
            switch (SplitterState)

            {
                case GridSplitterState.Minimized:
                    this.DisplayRestoreSymbolInsteadOfMaximize();
                    this.DisplayMinimizeSymbol();
                    SplitterState = GridSplitterState.Maximized;
                    this.UpdateRow(-1000000);
                    break;

                case GridSplitterState.Normal:
                    // Only the Normal branch saves, so maximizing straight from Minimized keeps
                    // the sizes saved before the earlier minimize.
                    this.SaveNormalRowSize();
                    this.DisplayRestoreSymbolInsteadOfMaximize();
                    this.DisplayMinimizeSymbol();
                    SplitterState = GridSplitterState.Maximized;
                    this.UpdateRow(-1000000);
                    break;

                case GridSplitterState.Maximized:
                    this.DisplayMinimizeSymbol();
                    this.DisplayMaximizeSymbol();
                    LogManager.Write("Restoring Row to " + LastAboveRowHeight.ToString(), "");
                    SplitterState = GridSplitterState.Normal;
                    // Restores by the remembered above-row height as a positive offset, reversing
                    // the negative push used to maximize.
                    this.UpdateRow(LastAboveRowHeight);
                    break;

                case GridSplitterState.FullMaximized:
                    break;
            }

            SendSplitterStateEvent(SplitterState, lastSplitterState);

            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Column mirror of the row maximize handler: maximizing pushes +1000000, and restoring
        /// moves back by the remembered right-column width as a negative offset.
        /// </summary>
        public void OnTappedMaximizeColumnButton(object sender, EventArgs args)
        {
            GridSplitterState lastSplitterState = SplitterState;

            switch (SplitterState)
            {
                case GridSplitterState.Minimized:
                    this.DisplayRestoreSymbolInsteadOfMaximize();
                    this.DisplayMinimizeSymbol();
                    SplitterState = GridSplitterState.Maximized;
                    this.UpdateColumn(1000000);
                    break;

                case GridSplitterState.Normal:
                    this.SaveNormalColumnSize();
                    this.DisplayRestoreSymbolInsteadOfMaximize();
                    this.DisplayMinimizeSymbol();
                    SplitterState = GridSplitterState.Maximized;
                    this.UpdateColumn(1000000);
                    break;

                case GridSplitterState.Maximized:
                    this.DisplayMinimizeSymbol();
                    this.DisplayMaximizeSymbol();
                    LogManager.Write("Restoring Column to " + LastRightColumnWidth.ToString(), "");
                    SplitterState = GridSplitterState.Normal;
                    this.UpdateColumn(-LastRightColumnWidth);
                    break;

                case GridSplitterState.FullMaximized:
                    break;
            }

            SendSplitterStateEvent(SplitterState, lastSplitterState);

            AdjustParentGridColumnsAndRowsSizes();
        }

        /// <summary>
        /// Any state other than FullMaximized switches to FullMaximized and hides the minimize and
        /// maximize slots. This handler calls neither UpdateRow nor UpdateColumn; the sizes are
        /// left to the AdjustParentGridColumnsAndRowsSizes call after the switch.
        /// </summary>
        public void OnTappedPreviousFullMaximizeRowButton(object sender, EventArgs args)
        {
            GridSplitterState lastSplitterState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized:

                    this.HideMinimizeSlot();
                    this.HideMaximizeSlot();
                    this.DisplayRestoreSymbolInsteadOfPreviousFullMaximize();
                    SplitterState = GridSplitterState.FullMaximized;

                    break;

                case GridSplitterState.Normal:
                    // As in the other handlers, only leaving Normal records the row sizes.
                    this.SaveNormalRowSize();
                    this.HideMinimizeSlot();
                    
                    this.HideMaximizeSlot();
                    this.DisplayRestoreSymbolInsteadOfPreviousFullMaximize();
                    SplitterState = GridSplitterState.FullMaximized;

                    break;

                case GridSplitterState.Maximized:
                    this.HideMinimizeSlot();
                    this.HideMaximizeSlot();
                    this.DisplayRestoreSymbolInsteadOfPreviousFullMaximize();
                    SplitterState = GridSplitterState.FullMaximized;

                    break;

                // Leaving FullMaximized always lands in Normal, even when the splitter was
                // Minimized or Maximized before. All three symbols are shown again.
                case GridSplitterState.FullMaximized:
                    this.DisplayMinimizeSymbol();
                    this.DisplayMaximizeSymbol();
                    this.DisplayPreviousFullMaximizeSymbol();
                    SplitterState = GridSplitterState.Normal;
                    break;
            }

            SendSplitterStateEvent(SplitterState, lastSplitterState);

            AdjustParentGridColumnsAndRowsSizes();
        }


        /// <summary>
        /// Column mirror of the full-maximize row handler; the only difference is that the Normal
        /// branch saves column sizes instead of row sizes.
        /// </summary>
        public void OnTappedPreviousFullMaximizeColumnButton(object sender, EventArgs args)
        {
            GridSplitterState lastSplitterState = SplitterState;
            switch (SplitterState)
            {
                case GridSplitterState.Minimized:

                    this.HideMinimizeSlot();
                    this.HideMaximizeSlot();
                    this.DisplayRestoreSymbolInsteadOfPreviousFullMaximize();
                    SplitterState = GridSplitterState.FullMaximized;

                    break;

                case GridSplitterState.Normal:
                    this.SaveNormalColumnSize();
                    this.HideMinimizeSlot();
                    this.HideMaximizeSlot();
                    this.DisplayRestoreSymbolInsteadOfPreviousFullMaximize();
                    SplitterState = GridSplitterState.FullMaximized;

                    break;

                case GridSplitterState.Maximized:
                    this.HideMinimizeSlot();
                    this.HideMaximizeSlot();
                    this.DisplayRestoreSymbolInsteadOfPreviousFullMaximize();
                    SplitterState = GridSplitterState.FullMaximized;

                    break;

                // The exit path matches the row version: symbols are restored and the state
                // returns to Normal, with no offset applied here.
                case GridSplitterState.FullMaximized:
                    this.DisplayMinimizeSymbol();
                    this.DisplayMaximizeSymbol();
                    this.DisplayPreviousFullMaximizeSymbol();
                    SplitterState = GridSplitterState.Normal;
                    break;
            }

            // Reported and readjusted on every tap, as in the other handlers.
            SendSplitterStateEvent(SplitterState, lastSplitterState);

            AdjustParentGridColumnsAndRowsSizes();
        }

        #endregion
    }
}
