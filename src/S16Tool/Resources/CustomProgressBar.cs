/*
 * Draws an animated progress bar. Callers set Percent, and a 30 ms paint timer moves
 * percentVisible toward it at a rate estimated from how fast Percent has been changing. Each tick
 * then repaints the fill, the glare and the frame. The fill turns to the finished colour once the
 * shown value reaches 100, and to the error colour after Error(). Hiding the control stops the
 * timer and resets both values to zero, and showing it resets them and restarts the timer.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace S16Tool.Resources
{
    public partial class CustomProgressBar : UserControl
    {
        /// <summary>
        /// percent is the target set by callers, and percentVisible is what is drawn; the timer
        /// moves percentVisible toward percent.
        /// </summary>
        private float percent;          //0-100
        private float percentVisible;   //0-100
        private bool continuous = true;
        private Color startClr = SystemColors.Highlight; //Progress bart mindentött színben festjük. 
        private Color finishClr = Color.Green;          //Ez a szín, amikor a progresssbar elérte a 100%-ot.
        private Color errorClr = Color.Red;

        private Pen rightPen = new Pen(Color.FromArgb(171, 173, 179));
        private Pen leftPen = new Pen(Color.FromArgb(211, 211, 211));
        private Pen upperPen = new Pen(Color.FromArgb(223, 229, 234));
        private Pen lowerPen = new Pen(Color.FromArgb(219, 223, 230));
        private Pen whitePen = new Pen(Color.FromArgb(50, Color.White));
        private Stopwatch progressWatch = new Stopwatch();  //Mérőóra a progressBar állápotának frissítéséhez
        private Stopwatch paintWatch = new Stopwatch();   //Mérőóra a painttimer intervallumának méréséhez
        /// <summary>
        /// Animation speed in percent per millisecond; the default 0.1 crosses the whole bar in
        /// about one second.
        /// </summary>
        private float percentsPerMilliseconds = 0.1f;                     //paintTimer ez alapján töltődik. Minden painttimer intervallumban  

        public CustomProgressBar()
        {
            InitializeComponent();
            percentLabel.ForeColor = Color.Black;
            ForeColor = SystemColors.Highlight;
            PaintTimer.Start();
        }


        /// <summary>
        /// Megmondja, hogy melyik százalékban van a progressbar állapota.
        /// </summary>
        public float Percent
        {
            get
            {
                return percent;
            }
            set
            {
                // Zero or below resets the rate and restarts the clock, so the next rise is timed
                // from this moment.
                if (value <= 0)
                {
                    percent = 0;
                    percentsPerMilliseconds = 0.1f;
                    progressWatch.Restart();
                }
                else if (value >= 100)
                {
                    // Once percent is 100, the tick takes its snapping branch and shows 100 at
                    // once instead of animating.
                    percent = 100;
                    progressWatch.Stop();
                }
                else
                {
                    float diffPercent = value - percent;   //Mekkora tartományban fog nőni a percent.
                    long ms = progressWatch.ElapsedMilliseconds;     //Mennyi ideig tartott a diffPercent-es differencia
                    percent = value;
                    if (ms == 0)
                    {
                        percentsPerMilliseconds = 0.1f;
                    }
                    else
                    {
                        // The rate is 1.1 × the jump divided by the time since the last update, so
                        // the display runs slightly ahead of the caller's pace. Example: going
                        // from 40 to 50 after 500 ms gives 1.1*10/500 = 0.022 %/ms, about 0.66 %
                        // per 30 ms tick. A decrease gives a negative rate, but the tick then
                        // snaps, because the shown value is no longer below the target.
                        percentsPerMilliseconds = 1.1f * diffPercent / ms;
                    }
                    progressWatch.Restart();
                }
            }
        }


        public bool Continuous
        {
            get
            {
                return continuous;
            }
            set
            {
                continuous = value;
            }
        }


        public Color StartColor
        {
            get
            {
                return startClr;
            }
            set
            {
                startClr = value;
            }
        }


        public Color FinishedColor
        {
            get
            {
                return finishClr;
            }
            set
            {
                finishClr = value;
            }
        }


        public Color ErrorColor
        {
            get
            {
                return errorClr;
            }
            set
            {
                errorClr = value;
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawPosition(e.Graphics);
            DrawGlare(e.Graphics);
            DrawFrame(e.Graphics);
            // The label is updated during painting and truncates the shown value, so 99.7 reads
            // "99%".
            percentLabel.Text = ((int)(percentVisible)).ToString() + "%";
        }


        void DrawPosition(Graphics graphics)//A belső Pozícióért felel.
        {
            // Scales the shown percent to pixels; for example, 50 % of the designer width of 356
            // is 178 px.
            int visibleP = (int)(percentVisible / 100 * Width);
            using (Brush solidBrush = new SolidBrush(Color.FromArgb(240, ForeColor)))
            {
                graphics.FillRectangle(solidBrush, 0, 0, visibleP, Height);
            }
        }


        void DrawGlare(Graphics graphics)
        {
            using (LinearGradientBrush verticalBrush = new LinearGradientBrush(new Rectangle(0, 0, Width, Height / 2), Color.FromArgb(240, Color.White), Color.FromArgb(60, Color.White), LinearGradientMode.Vertical))
            {
                using (LinearGradientBrush fdiagBrush = new LinearGradientBrush(new Rectangle(0, 0, Width, Height), Color.FromArgb(200, Color.White), Color.FromArgb(20, Color.White), LinearGradientMode.ForwardDiagonal))
                {
                    graphics.FillRectangle(fdiagBrush, fdiagBrush.Rectangle);
                    graphics.FillRectangle(verticalBrush, verticalBrush.Rectangle);
                }
            }
        }


        void DrawFrame(Graphics graphics)
        {
            graphics.DrawLine(rightPen, Width - 1, 0, Width - 1, Height - 1);
            graphics.DrawLine(upperPen, 0, 0, Width - 1, 0);
            graphics.DrawLine(leftPen, 0, 0, 0, Height - 1);
            graphics.DrawLine(lowerPen, 0, Height - 1, Width - 1, Height - 1);
            // Faint white inner outline, one pixel inside the four frame lines.
            graphics.DrawRectangle(whitePen, 1, 1, Width - 3, Height - 3);


        }

        void CustomPBar_SizeChanged(object sender, EventArgs e)
        {
            // For the designer size of 356×42, this places the label at (165, 15).
            percentLabel.Location = new Point(Width / 2 - 4 - 9, Height / 2 - 6);
        }


        void PaintTimer_Tick(object sender, EventArgs e)
        {
            if (continuous==true && percentVisible < percent)
            {
                // The value is animated only while the target is below 100 and the shown value is
                // above 0. Since percentVisible starts at 0, the first non-zero Percent after a
                // reset appears at once, and only later rises glide.
                if (percent < 100 && percentVisible > 0)
                {
                    // Advances by the real time since the previous tick, so a late tick moves
                    // further. An overshoot is snapped back to percent on the next tick.
                    percentVisible += percentsPerMilliseconds * paintWatch.ElapsedMilliseconds;
                }
                else
                {
                    percentVisible = percent;
                }
            }
            else
            {
                percentVisible = percent;
            }

            if (percentVisible >= 100)
            {
                ForeColor = finishClr;
            }
            else
            {
                ForeColor = startClr;
            }

            Invalidate();
            // Restarted last, so the next tick measures only its own interval.
            paintWatch.Restart();
        }


        private void CustomProgressBar_VisibleChanged(object sender, System.EventArgs e)
        {
            if (Visible == true)
            {
                ForeColor = startClr;
                // Going through the setter also resets the rate and restarts progressWatch.
                Percent = 0;
                PaintTimer.Start();
            }
            else
            {
                PaintTimer.Stop();
                Percent = 0;
                // Cleared directly, because the stopped timer will not bring the shown value down.
                percentVisible = 0f;
                Invalidate();
            }
        }


        /// <summary>
        /// Stopping the timer keeps the error colour, since otherwise the next tick would set the
        /// colour back to start or finish. Error has no effect while the control is hidden.
        /// </summary>
        public void Error()
        {
            if (Visible)
            {
                ForeColor = errorClr;
                PaintTimer.Stop();
            }
        }
    }
}
