using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ResidentApplication
{
    /// <summary>
    /// MainWindow の円形プログレスバー（150×150 の Grid、StrokeThickness 10）の輪を描く
    /// </summary>
    public static class CircleProgressBar
    {
        private const double CENTER = 75;
        private const double RADIUS = 70;   // 線の太さの半分だけ内側

        /// <summary>
        /// fore は上から時計回りに 0 から value % までの弧、背景は残りの弧。
        /// 一周分は閉じた円になるので、Fill で中を塗れる
        /// </summary>
        public static void SetValue(ref Path bar, double value, bool fore)
        {
            double from = fore ? 0 : value;
            double to = fore ? value : 100;
            bar.Data = Arc(from, to);
        }

        private static Geometry Arc(double from, double to)
        {
            if (to - from >= 100)
            {
                return new EllipseGeometry(new Point(CENTER, CENTER), RADIUS, RADIUS);
            }

            if (to <= from)
            {
                return Geometry.Empty;
            }

            var figure = new PathFigure { StartPoint = PointAt(from) };
            figure.Segments.Add(new ArcSegment(PointAt(to), new Size(RADIUS, RADIUS), 0, to - from > 50, SweepDirection.Clockwise, true));
            return new PathGeometry(new[] { figure });
        }

        private static Point PointAt(double percent)
        {
            double angle = percent / 100 * 2 * Math.PI;
            return new Point(CENTER + RADIUS * Math.Sin(angle), CENTER - RADIUS * Math.Cos(angle));
        }
    }
}
