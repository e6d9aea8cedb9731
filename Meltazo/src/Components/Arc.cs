using System;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Meltazo
{
    ///
    /// The Arc is used to draw dash circle in the Home page.
    /// The Angle defines the clockwise angle that the drawing the arc begins and ends from the positive Y axis.
    /// 
    public class Arc : Shape
    {
        //The coordinate of center point
        private double xRadius, yRadius;
        
        //The angle denotes the start anlge
        public static readonly DependencyProperty StartAngleProperty = 
                DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        //The angle denotes the end anlge
        public static readonly DependencyProperty EndAngleProperty = 
                DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        //Override the shape paint method
        protected override Geometry DefiningGeometry
        {
            get
            {
                return GetArcGeometry();
            }
        }

        //Get and set the value of the start angle
        public double StartAngle
        {
            get
            {
                return (double)GetValue(StartAngleProperty);
            }

            set
            {
                SetValue(StartAngleProperty, value);
            }
        }

        //Get and set the value of the end angle
        public double EndAngle
        {
            get
            {
                return (double)GetValue(EndAngleProperty);
            }

            set
            {
                SetValue(EndAngleProperty, value);
            }
        }


        //Get the object of the arc geomentry
        private Geometry GetArcGeometry()
        {
            // Ordering the angles makes the sweep always run clockwise from the smaller to the
            // larger angle, so swapping StartAngle and EndAngle draws the same slice.
            Point startPoint = PointAtAngle(Math.Min(StartAngle, EndAngle));
            Point endPoint = PointAtAngle(Math.Max(StartAngle, EndAngle));
            
            // The radius is half the size less half the stroke, clamped at 0, so the stroke stays
            // inside the bounds. A width of 100 with stroke 10 gives radius 45, and the translate
            // below shifts by 5.
            Size arcSize = new Size(Math.Max(0, (RenderSize.Width - StrokeThickness) / 2), 
                                 Math.Max(0, (RenderSize.Height - StrokeThickness) / 2));

            StreamGeometry streamGeometry = new StreamGeometry();

            // Create an arc geometry
            using (StreamGeometryContext geometryContext = streamGeometry.Open())
            {
                // xRadius and yRadius are set as a side effect of the PointAtAngle calls above, so
                // those calls must run first.
                Point centerPoint = new Point(0 + xRadius, 0 + yRadius);

                // A filled, closed figure from the centre. The two unstroked lines make a pie
                // slice whose only stroked edge is the arc.
                geometryContext.BeginFigure(centerPoint, true, true);
                geometryContext.LineTo(startPoint, false, false);
                // The large-arc flag is set above 180 degrees, so 0 to 270 takes the long way
                // round.
                geometryContext.ArcTo(endPoint, arcSize, 0, Math.Abs(EndAngle - StartAngle) > 180, SweepDirection.Clockwise, true, false);
                geometryContext.LineTo(centerPoint, false, false);
            }

            //Set the translate transform for arc geometry
            streamGeometry.Transform = new TranslateTransform(StrokeThickness / 2, 
                    StrokeThickness / 2 );
            
            return streamGeometry;
        }

        //Comput the start point and end point, according to the start or end angle
        private Point PointAtAngle(double angle)
        {
            // 0 degrees is the top centre and angles grow clockwise. 0 gives (xRadius, 0) and 90
            // gives (2*xRadius, yRadius).
            double radianAngle = angle * (Math.PI / 180);
            //The angle of radian and whole circle is 90 degree, so subtract 90 degree to set radianAngle
            double modAngle = radianAngle - Math.PI / 2;
            
            xRadius = (RenderSize.Width - StrokeThickness) / 2;
            yRadius = (RenderSize.Height - StrokeThickness) / 2;
            double x = xRadius + xRadius * Math.Cos(modAngle);
            double y = yRadius + yRadius * Math.Sin(modAngle);

            return new Point(x, y);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return base.MeasureOverride(availableSize);
        }
        /// <summary>
        /// Takes the full size offered. RenderSize, and so the radius, follows it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
              base.ArrangeOverride(finalSize);

            return finalSize;
        }
    }
}
