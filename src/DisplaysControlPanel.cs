/*
 * Lays out DisplaysControlItem children inside the largest rectangle of the given AspectRatio that
 * fits the available space. Each child's Position is read as fractions of that rectangle. Measure
 * and arrange share GetChildrenPosition, so both passes use the same fitted size. Any child that
 * is not a DisplaysControlItem throws InvalidOperationException.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CSM.Controls
{
	public class DisplaysControlPanel : Panel
	{
		public static readonly DependencyProperty AspectRatioProperty =
			DependencyProperty.Register("AspectRatio", typeof(double), typeof(DisplaysControlPanel),
				new FrameworkPropertyMetadata(1.75, FrameworkPropertyMetadataOptions.AffectsMeasure));

		public double AspectRatio
		{
			get { return (double)this.GetValue(AspectRatioProperty); }
			set { this.SetValue(AspectRatioProperty, value); }
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			// Proportional layout has nothing to scale against when the space is unbounded, for
			// example inside a StackPanel, so the panel then asks for no space.
			if (double.IsPositiveInfinity(availableSize.Width) || double.IsPositiveInfinity(availableSize.Height))
				return new Size();

			// The desired size becomes the fitted rectangle rather than the whole available size.
			availableSize = this.GetChildrenPosition(availableSize).Size;
			var total = this.Children.Count;
			for (var i = 0; i < total; ++i)
			{
				var child = this.Children[i] as DisplaysControlItem;
				if (child == null) throw new InvalidOperationException();
				Rect position = child.Position;
				if (position.IsEmpty)
					child.Measure(new Size(0, 0));
				else
					child.Measure(new Size(availableSize.Width * position.Width, availableSize.Height * position.Height));
			}

			return availableSize;
		}

		/// <summary>
		/// Children are placed with offsets and sizes scaled by the fitted size. Only the Size of
		/// the rectangle from GetChildrenPosition is used here.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			finalSize = this.GetChildrenPosition(finalSize).Size;
			int total = this.Children.Count;
			for (int i = 0; i < total; ++i)
			{
				var child = this.Children[i] as DisplaysControlItem;
				if (child == null) throw new InvalidOperationException();
				Rect position = child.Position;
				if (position.IsEmpty)
					child.Arrange(new Rect(new Size(0, 0)));
				else
					child.Arrange(new Rect(finalSize.Width * position.Left, finalSize.Height * position.Top, finalSize.Width * position.Width, finalSize.Height * position.Height));
			}

			return finalSize;
		}

		/// <summary>
		/// Fits a rectangle of ratio AspectRatio centered in size. Example at 1.75: for 800x400 the
		/// width 700 fits, giving X=50, Y=0, 700x400. For 600x400 the width 700 does not fit, so
		/// the rectangle is 600 by about 342.86 with Y about 28.57.
		/// </summary>
		private Rect GetChildrenPosition(Size size)
		{
			var rect = new Rect();
			var center = new Point(size.Width / 2, size.Height / 2);
			var aspectRatio = this.AspectRatio;
			var width = size.Height * aspectRatio;
			if (width < size.Width)
			{
				rect.X = center.X - width / 2;
				rect.Y = 0;
				rect.Width = width;
				rect.Height = size.Height;
			}
			else
			{
				rect.X = 0;
				rect.Width = size.Width;
				rect.Height = size.Width * (1 / aspectRatio);
				rect.Y = center.Y - rect.Height / 2;
			}

			return rect;
		}
	}
}
