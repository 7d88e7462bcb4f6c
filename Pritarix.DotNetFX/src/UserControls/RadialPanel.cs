/*
 * Places children evenly around an ellipse centred in the panel. Each child keeps its desired size
 * and has its centre on the ellipse.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pritarix.DotNetFX.UserControls
{
	public class RadialPanel : Panel
	{
		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (UIElement item in Children)
			{
				// Children are measured with unlimited space, so DesiredSize reflects their
				// natural size, which arrangement then uses directly.
				item?.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			}

			return base.MeasureOverride(availableSize);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (Children.Count == 0)
			{
				return finalSize;
			}

			double theta = 0;
			// Equal angular step in radians. With 4 children the step is 90 degrees, which puts
			// the items at right, top, left and bottom.
			double deltaTheta = (360d / Children.Count) * Math.PI / 180;

			// The semi-axes are half the width and half the height divided by 1.2, which pulls the
			// ellipse in from the edges. For example, a 600-pixel width gives a = 250.
			double a = finalSize.Width / (1.2 * 2); // major Axis
			double b = finalSize.Height / (1.2 * 2); // minor Axis
			
			for (int i = 0; i < Children.Count; i++)
			{
				UIElement item = Children[i];

				if (item != null)
				{

					//Polar Equation.
					Point coords = new Point(Math.Cos(theta) * a, -Math.Sin(theta) * b);
					// The sine is negated because screen y grows downward, so increasing theta
					// runs counter-clockwise. Subtracting half the desired size centres each child
					// on its point.
					Point finalPos = new Point((finalSize.Width / 2) + coords.X - item.DesiredSize.Width / 2, (finalSize.Height / 2) + coords.Y - item.DesiredSize.Height / 2);
					item.Arrange(new Rect(finalPos.X, finalPos.Y, item.DesiredSize.Width, item.DesiredSize.Height));
					theta += deltaTheta;
				}
			}

			return finalSize;
		}
	}
}
