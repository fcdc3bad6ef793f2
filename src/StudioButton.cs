using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrimeVio
{
    /// <summary>Rounded custom-painted button: primary is filled with its tone, the other kind is outlined.</summary>
    public sealed class StudioButton : Control
    {
        readonly bool _primary;
        bool _hover;

        /// <summary>Colour of the button; the accent when not set.</summary>
        public Color? CustomTone { get; set; }

        public StudioButton(string text, bool primary, int width, int height)
        {
            Text = text;
            _primary = primary;
            Size = new Size(width, height);
            Cursor = Cursors.Hand;
            Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        protected override void OnMouseEnter(EventArgs e) { _hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { _hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            MinerTheme.Quality(g);
            var rect = new Rectangle(1, 1, Width - 3, Height - 3);
            Color tone = CustomTone ?? MinerTheme.Accent;
            bool hover = _hover && Enabled;

            int fillAlpha = _primary ? (hover ? 255 : 215) : (hover ? 60 : 24);
            if (!Enabled) fillAlpha /= 3;
            using (var path = MinerTheme.RoundedRect(rect, 10))
            using (var fill = new SolidBrush(MinerTheme.Alpha(tone, fillAlpha)))
            using (var pen = new Pen(MinerTheme.Alpha(tone, Enabled ? (hover ? 255 : 170) : 70), 1.4f))
            {
                g.FillPath(fill, path);
                g.DrawPath(pen, path);
            }

            Color text = !Enabled ? MinerTheme.TextMuted : (_primary ? Color.White : (hover ? MinerTheme.TextMain : tone));
            var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            using (var b = new SolidBrush(text))
                g.DrawString(Text, Font, b, new RectangleF(0, 0, Width, Height), sf);
            sf.Dispose();
        }
    }
}
