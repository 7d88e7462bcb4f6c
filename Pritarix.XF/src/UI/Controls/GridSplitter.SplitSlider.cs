/*
 * Places this splitter in its parent layout and resizes the two neighbouring views as a slider's
 * selection changes. ApplyGridProperties adds the control to the parent, puts it in the column
 * between two views, hooks SelectionChanged and seeds the pixel properties. The handler then turns
 * the first selected value, a percentage, into width requests and pixel amounts. MainView and
 * SideView are set during placement and read by the handler, so placement must run first.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.XF.UI.Controls {
	[XamlFilePath("UI\\Controls\\GridSplitter.xaml")]
	public partial class GridSplitter : ContentView {

        #region Properties
        /// <summary>
        /// Read-only bindable property: outside code can bind to or read it, but only this class
        /// can write it through the private key.
        /// </summary>
        private static readonly BindablePropertyKey PixelsOnLeftPropertyKey = BindableProperty.CreateReadOnly(
            "PixelsOnLeft",
            typeof(double),
            typeof(GridSplitter),
            default(double));
        public static readonly BindableProperty PixelsOnLeftProperty = PixelsOnLeftPropertyKey.BindableProperty;
        public double PixelsOnLeft {
            get => (double)GetValue(PixelsOnLeftProperty);
            private set => SetValue(PixelsOnLeftPropertyKey, value);
        }

        private static readonly BindablePropertyKey PixelsOnRightPropertyKey = BindableProperty.CreateReadOnly(
            "PixelsOnRight",
            typeof(double),
            typeof(GridSplitter),
            default(double));
        public static readonly BindableProperty PixelsOnRightProperty = PixelsOnRightPropertyKey.BindableProperty;
        public double PixelsOnRight {
            get => (double)GetValue(PixelsOnRightProperty);
            private set => SetValue(PixelsOnRightPropertyKey, value);
        }
        #endregion

        #region Methods
        protected void ApplyGridProperties() {
            if (this.Parent == null) {
                // The placement work is queued to the main thread because it changes the parent's
                // children and the layout.
                Device.InvokeOnMainThreadAsync(() => {
                    // Index 1 holds ParentSet, 2 Column, 3 the column-definition count and 4
                    // ColumnSpan; the checks below read them by these positions.
                    var parentValues = new object[] { this.Parent, this.ParentSet, this.Column, this.ColumnDefinitions.Count, this.ColumnSpan };
                    Console.WriteLine(
                        $@"GridSplitter.ApplyGridPositions:
                    parentValues: {string.Join(", ", parentValues)}"
                        );
                    if (parentValues.Any(p => p == null)) return;
                    // ParentSet is set once the control has been added, so it is not added to the
                    // parent a second time.
                    if ((bool)parentValues[1]) return;
                    if ((int)parentValues[3] <= 3) return;
                    var parent = this.Parent;
                    if (parent is Layout<View>) {
                        var cast = (Layout<View>)parent;
                        cast.Children.Add(this);
                        this.ParentSet = true;

                        // Assumes the views and splitters alternate in the parent, so the view for
                        // Column n sits at child 2n and this splitter goes between children 2n and
                        // 2n+2.
                        var colIndex = (int)parentValues[2] * 2;
                        Grid.SetColumn(this, colIndex + 1);
                        Grid.SetRow(this, 0);
                        Grid.SetRowSpan(this, this.RowDefinitions.Count);
                        // Queued again so the views are read only after this control has been
                        // added to the parent.
                        Device.InvokeOnMainThreadAsync(() => {
                            this.MainView = cast.Children[colIndex];
                            this.SideView = cast.Children[colIndex + 2];
                            this.SplitSlider.SelectionChanged += SplitSlider_SelectionChanged;
                            this.SplitSlider.Maximum = 100 - (double)parentValues[4];

                            this.PixelsOnLeft = (double)parentValues[4] * MainView.Width / 100.0;
                            this.PixelsOnRight = (double)parentValues[4] * SideView.Width / 100.0;
                        });
                    }
                });
            }
        }
        #endregion

        #region Event Handlers
        private void SplitSlider_SelectionChanged(System.Collections.ObjectModel.ObservableCollection<double> selection) {
            Device.InvokeOnMainThreadAsync(() => {
                if (this.Parent == null) return;
                if (!(this.Parent is Layout<View>)) return;
                var totalWidth = MainView.Width + SideView.Width;
                // For example, with widths of 150 and 250 and a first value of 25, the total is
                // 400, the main view gets 100 and the side view 300.
                var newMainWidth = totalWidth * selection.First() / 100;
                var newSideWidth = totalWidth - newMainWidth;
                MainView.WidthRequest = newMainWidth;
                SideView.WidthRequest = newSideWidth;

                double onLeft, onRight;
                // For example, with a ColumnSpan of 99 the factor is 2: a value of 25 gives 50 on
                // both sides, and 75 gives 150 on the left and 50 on the right.
                if (selection.First() <= 50) {
                    onLeft = 2 * (100 - (double)this.ColumnSpan) * selection.First();
                    onRight = 100 - (2 * (100 - (double)this.ColumnSpan) * selection.First());
                } else {
                    onLeft = 100 + (2 * (100 - (double)this.ColumnSpan) * (selection.First() - 50));
                    onRight = 2 * (100 - (double)this.ColumnSpan) * (selection.First() - 50);
                }
                // The results are scaled from percentages to pixels of the combined width.
                this.PixelsOnLeft = onLeft * totalWidth / 100.0;
                this.PixelsOnRight = onRight * totalWidth / 100.0;

                ReCalculate(this.Parent as Layout<View>);
            });
        }
        #endregion
    }
}
