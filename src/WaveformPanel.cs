namespace Mob
{
    /// <summary>
    /// Draws the waveform as vertical lines mirrored about the centre of the top
    /// ClientSize.Height - 30 px; the bottom 30 px lie under TrackBar_Time.
    /// </summary>
    public class WaveformPanel : Panel
    {
        private float[] waveformData;
        private Color waveformColor = Color.Blue;

        /// <summary>Values 0..~1; null or empty draws nothing. Setting repaints.</summary>
        public float[] WaveformData
        {
            get { return waveformData; }
            set { waveformData = value; Invalidate(); }
        }

        /// <summary>Setting repaints.</summary>
        public Color WaveformColor
        {
            get { return waveformColor; }
            set { waveformColor = value; Invalidate(); }
        }

        public float VerticalScale { get; set; } = 4f;
        public float PixelsPerSample { get; set; } = 1f;
        public int SampleStep { get; set; } = 1;
        public float OffsetX { get; set; } = 0f;

        public WaveformPanel()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        // Mono stacks a control added after its siblings above them, whatever its z-order, once
        // it is shown, and restacks the form's children again whenever a window it owns is added
        // or removed, leaving the panel above some of them. Raising the siblings, back to front,
        // restores the form's order: the panel at the back. This runs once the handle exists and
        // after each activation or deactivation of the form, when other windows open or close.
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RaiseSiblings();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent is Form form)
            {
                form.Activated += (s, a) => RaiseSiblings();
                form.Deactivate += (s, a) => RaiseSiblings();
            }
        }

        private void RaiseSiblings()
        {
            Parent.BeginInvoke(new Action(() =>
            {
                foreach (Control c in Parent.Controls.Cast<Control>().Where(c => c != this).Reverse().ToArray())
                {
                    c.BringToFront();
                }
            }));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            float[] data = waveformData;
            if (data == null || data.Length == 0) return;

            float half = (ClientSize.Height - 30) / 2f; // 描画域の中心線 = 半分の高さ
            int step = Math.Max(1, SampleStep);

            using (Pen pen = new Pen(waveformColor))
            {
                for (int i = 0; i < data.Length; i += step)
                {
                    float x = OffsetX + i * PixelsPerSample;
                    if (x > ClientSize.Width) break;

                    // 倍率をかけても描画域を超えないよう 1 で頭打ち
                    float h = Math.Min(1f, data[i] * VerticalScale) * half;
                    e.Graphics.DrawLine(pen, x, half - h, x, half + h);
                }
            }
        }
    }
}
