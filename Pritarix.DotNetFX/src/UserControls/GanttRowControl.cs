/*
 * Draws one row of a timeline. It fills the background, then paints each Marker in ItemsSource as
 * a full-height bar. Each bar's left edge and width come from the marker's StartDate and EndDate,
 * scaled linearly so that MinDate sits at the left edge and MaxDate at the right edge. Bars are
 * clipped to the control's bounds and coloured by indexing Brushes with the marker's State.
 * Replacing ItemsSource moves the CollectionChanged subscription from the old collection to the
 * new one. Any replacement or collection change triggers a redraw.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Pritarix.Standard.Models.DatesTimes;
using Pritarix.Standard.MVVM;
using System.Collections.Specialized;

namespace Pritarix.DotNetFX.UserControls
{
	/// <summary>
	/// A Gantt Chart Row For Usage in ListBox, etc
	/// </summary>
	public class GanttRowControl : FrameworkElement
	{
		#region Dependency Properties

		/// <summary>
		/// Changes go through OnItemsSourceChanged, which rewires the collection subscription. This
		/// property carries no render flag, so the InvalidateVisual call in that handler is what
		/// redraws the row.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(ObservableRangeCollection<Marker>), typeof(GanttRowControl),
			new PropertyMetadata(OnItemsSourceChanged));

		/// <summary>
		/// AffectsRender makes assigning a new array redraw the row. Changing an element inside the
		/// same array does not, because the property value itself is unchanged.
		/// </summary>
		public static readonly DependencyProperty BrushesProperty = DependencyProperty.Register("Brushes", typeof(Brush[]), typeof(GanttRowControl),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Shares Panel's Background property instead of registering a new one. OnRender fills the
		/// whole area with it before drawing any bars, and a null brush leaves that fill empty.
		/// </summary>
		public static readonly DependencyProperty BackgroundProperty = System.Windows.Controls.Panel.BackgroundProperty.AddOwner(typeof(GanttRowControl));

		/// <summary>
		/// Attached with AffectsParentArrange, so setting it on an element asks that element's
		/// parent to arrange again.
		/// </summary>
		public static readonly DependencyProperty StartDateProperty = DependencyProperty.RegisterAttached("StartDate",
			typeof(DateTime), typeof(GanttRowControl),			new FrameworkPropertyMetadata(DateTime.MinValue,
				FrameworkPropertyMetadataOptions.AffectsParentArrange));

		public static readonly DependencyProperty EndDateProperty = DependencyProperty.RegisterAttached("EndDate",				typeof(DateTime), typeof(GanttRowControl),				new FrameworkPropertyMetadata(DateTime.MaxValue,
				FrameworkPropertyMetadataOptions.AffectsParentArrange));

		/// <summary>
		/// MinDate and MaxDate set the visible window, and OnRender maps that span onto the full
		/// rendered width.
		/// </summary>
		public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register(
			"MinDate", typeof(DateTime), typeof(GanttRowControl),
			new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register(
			"MaxDate", typeof(DateTime), typeof(GanttRowControl),
			new FrameworkPropertyMetadata(DateTime.MaxValue, FrameworkPropertyMetadataOptions.AffectsRender));

		#endregion Dependency Properties

		#region Attached Dependency Properties

		#region StartDate attached property

		public static DateTime GetStartDate(DependencyObject obj)
		{
			return (DateTime)obj.GetValue(StartDateProperty);
		}

		public static void SetStartDate(DependencyObject obj, DateTime value)
		{
			obj.SetValue(StartDateProperty, value);
		}

		#endregion

		#region EndDate attached property

		public static DateTime GetEndDate(DependencyObject obj)
		{
			return (DateTime)obj.GetValue(EndDateProperty);
		}

		public static void SetEndDate(DependencyObject obj, DateTime value)
		{
			obj.SetValue(EndDateProperty, value);
		}

		#endregion

		#endregion Attached Dependency Properties

		#region Public Props

		public DateTime MinDate
		{
			get { return (DateTime)GetValue(MinDateProperty); }
			set { SetValue(MinDateProperty, value); }
		}

		public DateTime MaxDate
		{
			get { return (DateTime)GetValue(MaxDateProperty); }
			set { SetValue(MaxDateProperty, value); }
		}

		public ObservableRangeCollection<Marker> ItemsSource
		{
			get { return (ObservableRangeCollection<Marker>)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public Brush[] Brushes
		{
			get { return (Brush[])GetValue(BrushesProperty); }
			set { SetValue(BrushesProperty, value); }
		} // Brushes

		public Brush Background
		{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
		} // Background

		#endregion Public Props

		#region Event Handler Methods

		private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as GanttRowControl).OnItemsSourceChanged(args);
		}

		/// <summary>
		/// The old collection is unhooked before the new one is hooked, so a discarded collection
		/// no longer invalidates this control. The final redraw covers the swap itself, including a
		/// change to null.
		/// </summary>
		private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs args)
		{
			if (args.OldValue != null)
			{
				(args.OldValue as ObservableRangeCollection<Marker>).CollectionChanged -= OnCollectionChanged;
			}

			if (args.NewValue != null)
			{
				(args.NewValue as ObservableRangeCollection<Marker>).CollectionChanged += OnCollectionChanged;
			}

			InvalidateVisual();
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			InvalidateVisual();
		}

		private void OnItemPropertyChanged(object sender, ItemPropertyChangedEventArgs args)
		{
			InvalidateVisual();
		}

		#endregion Event Handler Methods

		#region OnRender() Override

		/// <summary>
		/// Solely responsible for rendering the entire area the control covers.
		/// The background is filled first, then each marker is drawn as a rectangle
		/// positioned between MinDate and MaxDate, using the brush chosen by its state.
		/// </summary>
		/// <param name="dc">Drawing Context -- this basically provides the graphics drawing for rendering.</param>
		protected override void OnRender(DrawingContext dc)
		{
			// The background is drawn first so the bars paint over it. It is drawn even when there
			// are no markers or brushes.
			dc.DrawRectangle(Background, null, new Rect(RenderSize));

			// Without markers or a brush table there is nothing more to draw, and only the
			// background remains.
			if (ItemsSource == null || Brushes == null)
			{
				return;
			}

			var totalTicks = (MaxDate - MinDate).Ticks;
			double scale = 1;

			// A zero or negative span falls back to a divisor of 1, which avoids dividing by zero.
			if (totalTicks > 0)
			{
				scale = totalTicks;
			}

			// Pixels per tick. For example, a 10-day window on a 500-pixel-wide control gives 50
			// pixels per day.
			double scaleRatio = RenderSize.Width / scale; // PartitionFactor

			foreach (var marker in ItemsSource)
			{
				if (marker != null)
				{
					var ticks = (marker.EndDate - marker.StartDate).Ticks;
					
					// Offset from MinDate in pixels. A marker that starts before the window gives
					// a negative value, which is trimmed below.
					double startPosition = (marker.StartDate - MinDate).Ticks * scaleRatio;
					double width = ticks * scaleRatio;
					double totalWidth = RenderSize.Width;

					// Trims the part that lies left of the window. A bar with start -100 and width
					// 150 becomes 50 pixels wide at x = 0, and a bar lying wholly before the
					// window ends with width 0.
					if (startPosition < 0)
					{
						width += startPosition;
						startPosition = 0;
						if (width < 0)
						{
							width = 0;
						}
					}
					// Trims the part past the right edge. On a 500-pixel row, a bar at start 450
					// with width 100 becomes 50 wide, and a bar starting at 600 gets width 0.
					if (startPosition + width > totalWidth)
					{
						width = totalWidth - startPosition;
						if (width < 0)
						{
							width = 0;
						}
					}

					// The marker's State is used directly as an index into Brushes, so each state
					// value needs a brush at that position.
					dc.DrawRectangle(Brushes[marker.State], null,
									 new Rect(startPosition, 0, width, RenderSize.Height));
				}
			}
		}

		#endregion OnRender() Override
	}

}
