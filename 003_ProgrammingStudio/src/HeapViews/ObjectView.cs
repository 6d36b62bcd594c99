/*
 * Draws an object as two concentric discs with method names on the ring between them: a thin
 * radial line marks each slot, and each name is rotated to lie midway between two lines. The
 * constructor creates every shape once and adds it as a child, then DoLayout sets positions and
 * transforms from the diameter and the name count.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Collections.Generic;
using Common;
namespace ProgrammingStudio.HeapViews
{
    class ObjectView : Canvas
    {
        private Ellipse outerDisc;
        private Ellipse innerDisc;
        private List<Line> lines;
        private List<TextBlock> methodNameViews;
        private List<string> methodNames;
        private double nameFontSize = 14;
        private double diameter = 150;

        internal ObjectView()
        {
            this.outerDisc = new Ellipse();
            this.outerDisc.Fill = new SolidColorBrush(Color.FromArgb(255, 153, 204, 255));
            this.outerDisc.Stroke = Brushes.Black;
            this.outerDisc.StrokeThickness = 2;
            this.Children.Add(this.outerDisc);

            this.innerDisc = new Ellipse();
            this.innerDisc.Fill = new SolidColorBrush(Color.FromArgb(255, 48, 152, 255));
            this.innerDisc.Stroke = Brushes.Black;
            this.innerDisc.StrokeThickness = 2;
            this.Children.Add(this.innerDisc);

            this.lines = new List<Line>();
            this.methodNames = new List<string>();
            // Fifteen placeholder names, "method0(...)" to "method14(...)", which set how many
            // slots the ring has.
            for (int i = 0; i < 15; i++)
            {
                this.methodNames.Add("method" + i + "(...)");
            }
            this.methodNameViews = new List<TextBlock>();
            foreach (string name in this.methodNames)
            {
                TextBlock textBlock = new TextBlock();
                textBlock.Text = name;
                textBlock.Foreground = Brushes.Black;
                textBlock.FontFamily = new FontFamily("Courier new");
                textBlock.FontSize = this.nameFontSize;
                textBlock.FontWeight = System.Windows.FontWeights.Bold;

                this.methodNameViews.Add(textBlock);
                this.Children.Add(textBlock);
            }
            for (int i = 0; i < this.methodNames.Count; i++)
            {
                Line line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1;

                this.lines.Add(line);
                this.Children.Add(line);
            }

            // DoLayout indexes lines and methodNameViews by the name count, so it must run after
            // both lists are filled.
            this.DoLayout();
        }

        public double Diameter
        {
            set
            {
                this.diameter = value;
            }
        }

        private void DoLayout()
        {
            Canvas.SetLeft(this.outerDisc, 0);
            Canvas.SetTop(this.outerDisc, 0);
            this.outerDisc.Width = this.diameter;
            this.outerDisc.Height = this.diameter;
            // Inner disc is 45% of the outer diameter: with 150 it is 67.5 wide, offset by 150 ×
            // 0.55 / 2 = 41.25 so both discs share the centre 75,75.
            double innerDiscRelative = 0.45;
            Canvas.SetLeft(this.innerDisc, this.diameter * (1 - innerDiscRelative) / 2);
            Canvas.SetTop(this.innerDisc, this.diameter * (1 - innerDiscRelative) / 2);
            this.innerDisc.Width = this.diameter * innerDiscRelative;
            this.innerDisc.Height = this.diameter * innerDiscRelative;

            // Angle between slots in radians; fifteen names give 2π/15, that is 24 degrees.
            double diff = Math.PI * 2 / this.methodNames.Count;
            double angle = 0;
            double centre = this.diameter / 2;
            for (int i = 0; i < this.methodNames.Count; i++)
            {
                Line line = this.lines[i];
                // Angle runs clockwise from twelve o'clock: sine gives x, and cosine is subtracted
                // from y because canvas y grows downward. Each line runs from the inner rim
                // (radius 33.75 at diameter 150) to the outer rim (radius 75).
                line.X1 = centre + Math.Sin(angle) * this.diameter * innerDiscRelative / 2;
                line.Y1 = centre - Math.Cos(angle) * this.diameter * innerDiscRelative / 2;
                line.X2 = centre + Math.Sin(angle) * this.diameter / 2;
                line.Y2 = centre - Math.Cos(angle) * this.diameter / 2;

                TextBlock textBlock = this.methodNameViews[i];
                // Names start 20% beyond the inner rim: 150 × 0.45 / 2 × 1.2 = 40.5 pixels right
                // of centre, with the text vertically centred on the centre line.
                double w = this.diameter * innerDiscRelative / 2 * 1.2;
                double h = this.nameFontSize;
                Canvas.SetLeft(textBlock, centre + w);
                Canvas.SetTop(textBlock, centre - h / 2);
                TransformGroup transformGroup = new TransformGroup();
                // Rotation is about (-w, h/2) in the text block's own coordinates, which is the
                // disc centre. Unrotated text points at 90° from twelve o'clock, so subtracting 90
                // aligns it with its spoke and adding half a slot centres it between spokes: slot
                // 0 gets 0 − 90 + 12 = −78°.
                RotateTransform rotateTransform = new RotateTransform(RadiansToDegrees(angle) - 90 + RadiansToDegrees(diff / 2),
                                                                      -w,
                                                                      h / 2);
                transformGroup.Children.Add(rotateTransform);
                textBlock.RenderTransform = transformGroup;
                
                angle += diff;
            }
        }

        private double RadiansToDegrees(double radians)
        {
            return radians / Math.PI * 180;
        }
        private double DegreesToRadians(double degrees)
        {
            return degrees / 180 * Math.PI;
        }
    }
}
