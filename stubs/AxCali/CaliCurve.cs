// Stand-in for the Cali ActiveX curve control (AxCali.CaliCurve); there is no ActiveX here.
// A plain Windows Forms control that keeps the values it is given and draws them as a line
// scrolling from the right, each scaled between the maximum and minimum given with it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AxCali
{
    public class CaliCurve : Control
    {
        private readonly List<PointF> points = new List<PointF>();
        private int lineWidth = 1;

        public CaliCurve()
        {
            DoubleBuffered = true;
        }

        /// <summary>
        /// Adds one value, drawn with the given line width on a scale from MinValue (bottom) to
        /// MaxValue (top).
        /// </summary>
        public void DrawCurve(int LineWidth, float MaxValue, float MinValue, float Value)
        {
            lineWidth = LineWidth;
            float range = MaxValue - MinValue;
            points.Add(new PointF(Value, range == 0 ? 0 : (Value - MinValue) / range));
            if (points.Count > Math.Max(Width, 2)) points.RemoveAt(0);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (points.Count < 2) return;
            PointF[] line = new PointF[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                float y = Math.Max(0, Math.Min(1, points[i].Y));
                line[i] = new PointF(Width - points.Count + i, (Height - 1) * (1 - y));
            }
            using (Pen pen = new Pen(Color.Blue, lineWidth))
            {
                e.Graphics.DrawLines(pen, line);
            }
            e.Graphics.DrawString(points[points.Count - 1].X.ToString(), Font, Brushes.Black, 2, 2);
        }
    }
}
