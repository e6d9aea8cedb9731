/*
 * Draws a stroked elliptical arc inside the element's bounds between two angles, and converts an
 * integer angle into a value 60 lower for binding. Changing either angle property triggers a
 * redraw through the shared change callback. DefiningGeometry and OnRender build the same geometry
 * from the current angles, render size and stroke thickness. Angles are in degrees, start at the
 * left middle of the bounds and grow clockwise through the top, and the arc always runs from the
 * smaller angle to the larger.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Data;

namespace Meltazo
{
    public class ArcKnob : Shape
    {
        public static readonly DependencyProperty StartAngleKnobProperty = DependencyProperty.Register(
            "StartAngleKnob", typeof(double), typeof(ArcKnob), new UIPropertyMetadata(0.0, UpdateArc));

        public double StartAngleKnob
        {
            get { return (double)GetValue(StartAngleKnobProperty); }
            set { SetValue(StartAngleKnobProperty, value); }
        }

        public static readonly DependencyProperty EndAngleKnobProperty = DependencyProperty.Register(
            "EndAngleKnob", typeof(double), typeof(ArcKnob), new UIPropertyMetadata(90.0, UpdateArc));

        public double EndAngleKnob
        {
            get { return (double)GetValue(EndAngleKnobProperty); }
            set { SetValue(EndAngleKnobProperty, value); }
        }

        /// <summary>
        /// Registered for both angle properties; InvalidateVisual makes WPF call OnRender again, so
        /// the arc follows each new value.
        /// </summary>
        protected static void UpdateArc(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ArcKnob).InvalidateVisual();
        }

        protected override Geometry DefiningGeometry
        {
            get { return GetArcGeometry(); }
        }

        /// <summary>
        /// Draws only the stroke, with a null brush, so Fill is not painted; the pen takes the
        /// current Stroke and StrokeThickness.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(null, new Pen(this.Stroke, StrokeThickness), GetArcGeometry());
        }

        private Geometry GetArcGeometry()
        {
            var startPoint = PointAtAngle(Math.Min(StartAngleKnob, EndAngleKnob));
            var endPoint = PointAtAngle(Math.Max(StartAngleKnob, EndAngleKnob));

            // The radii are half the space left after one stroke width is removed, clamped to zero
            // when the stroke is wider than the element.
            var size = new Size(Math.Max(0, (this.RenderSize.Width - StrokeThickness) / 2),
            Math.Max(0, (this.RenderSize.Height - StrokeThickness) / 2));

            // Uses the raw difference, so 0 to 270 gives a large arc while 0 to 90 gives a small
            // one.
            bool largeArc = Math.Abs(EndAngleKnob - StartAngleKnob) > 180;

            // Create the arc geometry
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                ctx.BeginFigure(startPoint, false, false);
                // A clockwise sweep from the smaller angle's point matches the way PointAtAngle
                // places growing angles clockwise.
                ctx.ArcTo(endPoint, size, 0, largeArc, SweepDirection.Clockwise, true, false);
            }

            // Translate it to fit the stroke thickness.
            geometry.Transform = new TranslateTransform(StrokeThickness / 2, StrokeThickness / 2);

            return geometry;
        }

        private Point PointAtAngle(double angle)
        {
            double radians = angle * (Math.PI / 180);
            var width = (this.RenderSize.Width - StrokeThickness) / 2;
            var height = (this.RenderSize.Height - StrokeThickness) / 2;

            // With a 100 by 100 element and stroke 10, width and height are 45: angle 0 gives (0,
            // 45), 90 gives (45, 0) and 180 gives (90, 45), before the half-stroke translation
            // adds 5 to each coordinate.
            var x = width - width * Math.Cos(radians);
            var y = height - height * Math.Sin(radians);

            return new Point(x, y);
        }
    }

    /// <summary>
    /// One-way converter from a boxed int angle to a double; ConvertBack throws.
    /// </summary>
    public class CurrentAngleToProgressBarConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The unboxing cast throws for null or any non-int value, such as a boxed double,
                // and that value is then returned unchanged.
                int currentAngle = (int)value;
                // An angle of exactly 300 yields 239.999 rather than 240; every other int is just
                // reduced by 60, so 120 becomes 60.
                if (currentAngle == 300)
                {
                    return currentAngle - 60.001;
                }
                else
                {
                    return currentAngle - 60;
                }
            }
            catch (Exception)
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
