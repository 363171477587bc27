/*
 * Draws a filled, closed triangle with its tip at VertexPoint and a base TriangleWidth wide, lying
 * TriangleHeigth behind the tip. All four properties are registered with AffectsRender, so
 * changing any of them redraws the shape from DefiningGeometry.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// A filled triangle whose tip is at VertexPoint and points "Right" or "Bottom".
    /// </summary>
    public class Triangle : Shape
    {
        public Triangle()
        {
            // Looked up once from the application's resources, so Application.Current must hold
            // AppTextColor when the shape is built, or FindResource throws. Later changes of that
            // resource don't reach Fill.
            Fill = (SolidColorBrush)Application.Current.FindResource("AppTextColor");
        }

        /// <summary>
        /// Only the exact, case-sensitive "Bottom" points down; any other value, "bottom" included,
        /// draws the right-pointing shape.
        /// </summary>
        public static readonly DependencyProperty PointToProperty = DependencyProperty.Register("PointTo",
            typeof(string), typeof(Triangle), new FrameworkPropertyMetadata("Right", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty VertexPointProperty = DependencyProperty.Register("VertexPoint",
            typeof(Point), typeof(Triangle), new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TriangleWidthProperty = DependencyProperty.Register("TriangleWidth",
            typeof(double), typeof(Triangle), new FrameworkPropertyMetadata(8d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TriangleHeigthProperty = DependencyProperty.Register("TriangleHeigth",
            typeof(double), typeof(Triangle), new FrameworkPropertyMetadata(6d, FrameworkPropertyMetadataOptions.AffectsRender));

        public string PointTo
        {
            get => (string)GetValue(PointToProperty);
            set => SetValue(PointToProperty, value);
        }

        public Point VertexPoint
        {
            get => (Point)GetValue(VertexPointProperty);
            set => SetValue(VertexPointProperty, value);
        }

        public double TriangleWidth
        {
            get => (double)GetValue(TriangleWidthProperty);
            set => SetValue(TriangleWidthProperty, value);
        }

        public double TriangleHeigth
        {
            get => (double)GetValue(TriangleHeigthProperty);
            set => SetValue(TriangleHeigthProperty, value);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var v = VertexPoint;
                double half = TriangleWidth / 2;
                // The base lies TriangleHeigth behind the tip, across the pointing direction.
                Point a, b;
                // Example with tip (10, 10), width 8 and height 6: Bottom gives base corners (6,
                // 4) and (14, 4), above the tip; otherwise the corners are (4, 6) and (4, 14),
                // left of the tip.
                if (PointTo == "Bottom")
                {
                    a = new Point(v.X - half, v.Y - TriangleHeigth);
                    b = new Point(v.X + half, v.Y - TriangleHeigth);
                }
                else
                {
                    a = new Point(v.X - TriangleHeigth, v.Y - half);
                    b = new Point(v.X - TriangleHeigth, v.Y + half);
                }
                // The figure runs from the tip to a and then to b, and is closed, so the third
                // side back to the tip is drawn too.
                var figure = new PathFigure(v, [new LineSegment(a, true), new LineSegment(b, true)], true);
                return new PathGeometry([figure]);
            }
        }
    }
}
