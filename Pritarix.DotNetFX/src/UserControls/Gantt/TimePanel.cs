/*
 * Places each child horizontally in proportion to where its attached Date falls between MinDate
 * and MaxDate, converting ticks to pixels from the arrange width. Measuring gives every child the
 * full available size but requests no space for the panel, so the panel's size comes from its
 * parent. Arranging walks the children in collection order and carries the right edge of the last
 * visible child, so a later child that starts too close to it is given an empty slot. Mouse
 * movement turns the pointer's x into a time with the same scale and raises PropertyChanged for
 * LastMouseTimePosition.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace Pritarix.DotNetFX.UserControls.Gantt
{
    public class TimePanel : Panel, INotifyPropertyChanged
    {
        /// <summary>
        /// AffectsParentArrange means that changing a child's Date runs this panel's arrange again.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.RegisterAttached(
                "Date",
                typeof( DateTime ),
                typeof( TimePanel ),
                new FrameworkPropertyMetadata( DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsParentArrange ) );

        public static readonly DependencyProperty MinDateProperty =
            DependencyProperty.Register(
                "MinDate",
                typeof( DateTime ),
                typeof( TimePanel ),
                new FrameworkPropertyMetadata( DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsMeasure ) );

        public static readonly DependencyProperty MaxDateProperty =
            DependencyProperty.Register(
                "MaxDate",
                typeof( DateTime ),
                typeof( TimePanel ),
                new FrameworkPropertyMetadata( DateTime.MaxValue, FrameworkPropertyMetadataOptions.AffectsMeasure ) );

        /// <summary>
        /// This is a plain field rather than a dependency property, so changes are announced only
        /// through INotifyPropertyChanged.
        /// </summary>
        DateTime _lastMouseTimePosition;
        
        public static DateTime GetDate( DependencyObject obj )
        {
            return (DateTime)obj.GetValue( DateProperty );
        }

        public static void SetDate( DependencyObject obj, DateTime value )
        {
            obj.SetValue( DateProperty, value );
        }

        public DateTime MinDate
        {
            get { return (DateTime)GetValue( MinDateProperty ); }
            set { SetValue( MinDateProperty, value ); }
        }

        public DateTime MaxDate
        {
            get { return (DateTime)GetValue( MaxDateProperty ); }
            set { SetValue( MaxDateProperty, value ); }
        }

        public DateTime LastMouseTimePosition
        {
            get { return _lastMouseTimePosition; }
            set
            {
                SetProperty( ref _lastMouseTimePosition, value );
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach( UIElement child in Children )
            {
                if( child == null )
                {
                    continue;
                }

                child.Measure( availableSize );
            }

            // Returning zero lets the parent decide the width, which then sets the pixel scale
            // used in ArrangeOverride.
            return new Size( 0, 0 );
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var timeSpanTicks = ( MaxDate - MinDate ).Ticks;
            
            // When MaxDate is not after MinDate, the divisor stays 1 to avoid dividing by zero or
            // by a negative span.
            double denominator = 1;
            if( timeSpanTicks > 0 )
            {
                denominator = timeSpanTicks;
            }

            var width = finalSize.Width;
            // From here on, width holds pixels per tick. For example, 500 pixels over one day
            // (864,000,000,000 ticks) gives about 5.8e-10.
            width = finalSize.Width / denominator;

            // Zero means no child has been shown yet, so the overlap test is skipped for the first
            // visible child.
            double previousElementRightX = 0;
            foreach (UIElement child in Children)
            {
                if( child == null )
                {
                    continue;
                }
                ArrangeChildElement( child, MinDate, width, finalSize.Height, ref previousElementRightX );
            }

            return finalSize;
        }

        private void ArrangeChildElement( UIElement childElement, DateTime minDate, double pixelsPerTick, double elementHeight, ref double previousElementRightX )
        {
            if( childElement == null )
            {
                return;
            }

            var elementTimeSpanTicks = ( GetDate( childElement ) - minDate ).Ticks;
            // When the span is zero or negative, maxElementX is at most 0, so any child with a
            // positive width is hidden.
            var totalTimeSpanTicks = ( MaxDate - MinDate ).Ticks;
            
            var childElementX = elementTimeSpanTicks * pixelsPerTick;
            var childElementWidth = childElement.DesiredSize.Width;

            var maxElementX = totalTimeSpanTicks * pixelsPerTick;

            double tolerance = 10;
            // Alignment moves the anchor point. Center puts the middle on the date and Right puts
            // the right edge on it, so a 40-pixel centered child dated at x=100 starts at 80.
            if( childElement is FrameworkElement f )
            {
                double x = 0;
                if( f.HorizontalAlignment == HorizontalAlignment.Center )
                {
                    x = -childElementWidth / 2;
                }
                else if( f.HorizontalAlignment == HorizontalAlignment.Right )
                {
                    x = -childElementWidth;
                }

                childElementX += x;
            }

            // Children that start left of the panel or end past its right end get a zero-size
            // slot.
            if( childElementX < 0 )
            {
                childElement.Arrange( new Rect( childElementX, 0, 0, 0 ) );
                return;
            }

            if( childElementX + childElementWidth > maxElementX )
            {
                childElement.Arrange( new Rect( childElementX, 0, 0, 0 ) );
                return;
            }

            // A child is hidden unless it starts at least 10 pixels past the previous visible
            // right edge. With a previous edge at 120, a child at 125 is hidden (130 > 125), while
            // one at 131 is shown.
            if( previousElementRightX != 0 && previousElementRightX != -1 && ( previousElementRightX + tolerance ) > childElementX )
            {
                childElement.Arrange( new Rect( childElementX, 0, 0, 0 ) );
                return;
            }
            
            // Only shown children move the edge forward, so hidden ones never push later children
            // out.
            if( previousElementRightX != -1 )
            {
                previousElementRightX = childElementX + childElementWidth;
            }
            childElement.Arrange(new Rect(childElementX, 0, childElementWidth, elementHeight));
        }

        /// <summary>
        /// This reverses the arrange scale. A negative offset gives MinDate and an offset beyond
        /// the width gives MaxDate. Over a 10-hour span and 1000 pixels, an offset of 250 gives
        /// MinDate plus 2.5 hours.
        /// </summary>
        public DateTime PixelToTime(double pixelOffset, double width)
        {
            var timeSpanTicks = ( MaxDate - MinDate ).Ticks;
            
            double denominator = 1;
            if( timeSpanTicks > 0 )
            {
                denominator = timeSpanTicks;
            }

            if( double.IsNaN( width ) || width < 0 )
            {
                width = 0;
            }

            long elapsedTicks = 0;
            if( width > 0 )
            {
                var offsetTicks = Math.Max( pixelOffset, 0 ) * denominator / width;
                elapsedTicks = offsetTicks >= timeSpanTicks ? timeSpanTicks : (long)offsetTicks;
            }
            return MinDate.AddTicks( elapsedTicks );
        }

        protected override void OnMouseMove( MouseEventArgs e )
        {
            base.OnMouseMove( e );

            var position = e.GetPosition( this );
            LastMouseTimePosition = PixelToTime( position.X, ActualWidth );

            // The event is left unhandled so that ancestors still receive it as it bubbles up.
            e.Handled = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        /// <summary>
        /// Returns false and raises nothing when the value is equal. When the value changes,
        /// onChanged runs before PropertyChanged is raised with the caller's member name.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null, Action onChanged = null)
        {
            if( EqualityComparer<T>.Default.Equals( storage, value ) )
            {
                return false;
            }
            
            storage = value;
            onChanged?.Invoke();
            OnPropertyChanged( propertyName );
            return true;
        }
    }
}
