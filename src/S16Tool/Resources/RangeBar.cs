/*
 * Draws a horizontal gauge: a red–yellow–green–yellow–red gradient background, a marker at Value's
 * position between Minimum and Maximum, a glare, the value as centred text, and a frame. Value's
 * setter turns the value into a pixel column. The gradient brushes are built for the current size
 * and rebuilt on each non-zero resize. Nothing is painted while Maximum equals Minimum.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace S16Tool.Resources
{
    public class RangeBar : UserControl
    {
        private int valueField;

        /// <summary>
        /// Pixel column of the marker; it is computed only in Value's setter.
        /// </summary>
        int centerPosition;

        /// <summary>
        /// One quarter of the width, since the background has four gradient segments.
        /// </summary>
        float segmentWidth;

        LinearGradientBrush leftBrush;

        LinearGradientBrush leftMiddleBrush;

        LinearGradientBrush rightMiddleBrush;

        LinearGradientBrush rightBrush;

        LinearGradientBrush verticalBrush;

        Pen upperPen = new Pen(Color.FromArgb(171, 173, 179));

        Pen leftPen = new Pen(Color.FromArgb(211, 211, 211));

        Pen lowerPen = new Pen(Color.FromArgb(227, 233, 239));

        Pen rightPen = new Pen(Color.FromArgb(219, 223, 230));

        Pen whitePen = new Pen(Color.FromArgb(50,Color.White));

        public RangeBar()
        {
            ResizeBrushes();
            SizeChanged += RangeBar_SizeChanged;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer,true);
        }

        #region Properties

        public int Minimum
        {
            get;
            set;
        }


        public int Maximum
        {
            get;
            set;
        }


        public int Value
        {
            get
            {
                return valueField;
            }
            set
            {
                // An unchanged value returns early, so changes to Minimum, Maximum or the width do
                // not move the marker until Value itself changes.
                if (value == valueField)
                {
                    return;
                }
                valueField = value;
                // Example: with Minimum -50, Maximum 50, Value 25 and Width 200, the relative
                // value is 0.75 and the position is 150. Values outside the range land outside
                // 0..Width.
                float relativeValue = (float)(valueField - Minimum) / (float)(Maximum - Minimum);
                centerPosition = (int)(relativeValue * Width);
                Invalidate();
            }
        }

        #endregion Properties

        protected override void OnPaint(PaintEventArgs e)
        {
            if (Maximum == Minimum)
            {
                return;
            }
            // Order sets the layering: the background first, then the marker, the glare over both,
            // and the text and frame on top.
            FillBackGround(e.Graphics);
            DrawPosition(e.Graphics);
            DrawGlare(e.Graphics);
            DrawValue(e.Graphics);
            DrawFrame(e.Graphics);
        }

        void FillBackGround(Graphics graphics)
        {
            graphics.FillRectangle(leftBrush, leftBrush.Rectangle);
            graphics.FillRectangle(leftMiddleBrush, leftMiddleBrush.Rectangle);
            graphics.FillRectangle(rightMiddleBrush, rightMiddleBrush.Rectangle);
            graphics.FillRectangle(rightBrush, rightBrush.Rectangle);
        }

        void DrawPosition(Graphics graphics)
        {
            graphics.DrawLine(Pens.Gray, centerPosition, 0, centerPosition, Height);
            // A 6 px wide black triangle points down from the top edge; the grey one below points
            // up from the bottom edge.
            graphics.FillPolygon(Brushes.Black, new Point[]{new Point(centerPosition-3,0),new Point(centerPosition+3,0),new Point(centerPosition,4)});
            graphics.FillPolygon(Brushes.Gray, new Point[] { new Point(centerPosition-3,Height-1),new Point(centerPosition+3, Height - 1), new Point(centerPosition, Height - 5) });
        }

        void DrawValue(Graphics graphics)
        {
            SizeF textSize = TextRenderer.MeasureText(Value.ToString(), Font);
            // Centres the text using its measured size.
            PointF textLow=new PointF(Width/2f-textSize.Width/2f,Height/2f-textSize.Height/2f);
            graphics.DrawString(Value.ToString(),Font,Brushes.Black,textLow);
        }

        void DrawGlare(Graphics graphics)
        {
            // The glare covers only the upper half, fading from nearly opaque to faint white.
            graphics.FillRectangle(verticalBrush, verticalBrush.Rectangle);
        }

        void DrawFrame(Graphics graphics)
        {
            graphics.DrawLine(upperPen, 0, 0, Width-1, 0);
            graphics.DrawLine(leftPen, 0, 0, 0, Height-1);
            graphics.DrawLine(lowerPen, 0, Height-1, Width-1, Height-1);
            graphics.DrawLine(rightPen, Width-1, 0, Width-1, Height-1);
            graphics.DrawRectangle(whitePen,1,1,Width-3,Height-3);
        }

        void RangeBar_SizeChanged(object sender, EventArgs e)
        {
            // A zero width or height leaves no gradient to build, so the brushes of the last size
            // are kept until the control has a size again.
            if (Width == 0 || Height == 0)
            {
                return;
            }
            // The old brushes are disposed before new ones replace the fields.
            DisposeBrushes();
            ResizeBrushes();
        }

        void ResizeBrushes()
        {
            // Example: a width of 200 gives 50 px segments, going red to yellow, yellow to green,
            // green to yellow and yellow to red.
            segmentWidth = Width / 4f;

            leftBrush = new LinearGradientBrush(new RectangleF(0, 0, segmentWidth, Height), Color.Red, Color.Yellow, LinearGradientMode.Horizontal);

            leftMiddleBrush = new LinearGradientBrush(new RectangleF(segmentWidth, 0, segmentWidth, Height), Color.Yellow, Color.LimeGreen, LinearGradientMode.Horizontal);

            rightMiddleBrush = new LinearGradientBrush(new RectangleF(2 * segmentWidth, 0, segmentWidth, Height), Color.LimeGreen, Color.Yellow, LinearGradientMode.Horizontal);

            rightBrush = new LinearGradientBrush(new RectangleF(3 * segmentWidth, 0, segmentWidth, Height), Color.Yellow, Color.Red, LinearGradientMode.Horizontal);

            verticalBrush = new LinearGradientBrush(new RectangleF(0, 0, Width, Height/2f), Color.FromArgb(240,Color.White), Color.FromArgb(60, Color.White), LinearGradientMode.Vertical);
        }

        void DisposeBrushes()
        {
            leftBrush.Dispose();
            leftMiddleBrush.Dispose();
            rightMiddleBrush.Dispose();
            rightBrush.Dispose();
            verticalBrush.Dispose();
        }

        /// <summary>
        /// Releases the brushes and pens created by this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeBrushes();
                upperPen.Dispose();
                leftPen.Dispose();
                lowerPen.Dispose();
                rightPen.Dispose();
                whitePen.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
