/*
 * Integer spin control. A left click in the left or right 28-pixel band steps the value down or
 * up, with Shift multiplying the step by five. Each wheel event moves one step by scroll
 * direction. Every change goes through Value, which clamps to the construction range and raises
 * ValueChanged only when the clamped value differs. The value and suffix are drawn between the
 * bands, highlighting the one under the cursor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrimeVio
{
    /// <summary>
    /// Numeric stepper with minus/plus hover zones, shift-click for 5x step and mouse-wheel support.
    /// </summary>
    public sealed class StudioStepper : Control
    {
        int _val;
        readonly int _min, _max, _step;
        readonly string _suffix;
        /// <summary>
        /// Uses the same 28-pixel thresholds as OnMouseDown so the highlight always matches the
        /// band a click would hit.
        /// </summary>
        int _hoverPart;          // 0 none, 1 minus, 2 plus
        public event EventHandler ValueChanged;

        public int Value
        {
            get { return _val; }
            set
            {
                // With min 0 and max 10, setting 13 stores 10; setting 13 again while at 10
                // changes nothing and raises no event.
                int v = Math.Max(_min, Math.Min(_max, value));
                if (_val == v) return;
                _val = v;
                Invalidate();
                var h = ValueChanged;
                if (h != null) h(this, EventArgs.Empty);
            }
        }

        public StudioStepper(int initial, int min, int max, int width = 104, int step = 1, string suffix = "")
        {
            // The step is at least 1, so a click inside a band never leaves the value unchanged
            // unless it is already at the limit.
            _min = min; _max = max; _step = Math.Max(1, step); _suffix = suffix ?? "";
            // Written to the field directly, bypassing the setter, so no ValueChanged fires during
            // construction.
            _val = Math.Max(min, Math.Min(max, initial));
            Size = new Size(width, 30);
            Cursor = Cursors.Hand;
            DoubleBuffered = true;
            Font = new Font("Segoe UI", 9.2f, FontStyle.Bold);
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // On a control narrower than 56 pixels the bands overlap, and the minus band wins
            // because it is tested first.
            int part = e.X < 28 ? 1 : (e.X > Width - 28 ? 2 : 0);
            if (part != _hoverPart) { _hoverPart = part; Invalidate(); }
            base.OnMouseMove(e);
        }
        protected override void OnMouseLeave(EventArgs e) { _hoverPart = 0; Invalidate(); base.OnMouseLeave(e); }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            // With step 2, a Shift-click moves by 10.
            int delta = (ModifierKeys & Keys.Shift) == Keys.Shift ? _step * 5 : _step;
            if (e.X < 28) Value = _val - delta;
            else if (e.X > Width - 28) Value = _val + delta;
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Only the sign of Delta counts, and Shift is ignored here.
            Value = _val + (e.Delta > 0 ? _step : -_step);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            MinerTheme.Quality(g);
            var rect = new Rectangle(1, 1, Width - 3, Height - 3);
            using (var path = MinerTheme.RoundedRect(rect, 9))
            using (var fill = new SolidBrush(Color.FromArgb(232, 13, 11, 26)))
            using (var pen = new Pen(MinerTheme.Alpha(MinerTheme.Accent, _hoverPart != 0 ? 130 : 48), 1f))
            { g.FillPath(fill, path); g.DrawPath(pen, path); }

            // The drawn buttons are 24 pixels wide, inside the 28-pixel hit bands.
            var r1 = new Rectangle(3, 3, 24, Height - 6);
            var r2 = new Rectangle(Width - 27, 3, 24, Height - 6);
            if (_hoverPart == 1) using (var p = MinerTheme.RoundedRect(r1, 6)) using (var b = new SolidBrush(MinerTheme.Alpha(MinerTheme.Accent, 70))) g.FillPath(b, p);
            if (_hoverPart == 2) using (var p = MinerTheme.RoundedRect(r2, 6)) using (var b = new SolidBrush(MinerTheme.Alpha(MinerTheme.Accent, 70))) g.FillPath(b, p);

            var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            using (var f = new Font("Segoe UI", 11f, FontStyle.Bold))
            using (var b2 = new SolidBrush(MinerTheme.TextSoft))
            { g.DrawString("−", f, b2, r1, sf); g.DrawString("+", f, b2, r2, sf); }
            using (var b = new SolidBrush(MinerTheme.TextMain))
                g.DrawString(_val + _suffix, Font, b, new Rectangle(26, 0, Width - 52, Height), sf);
            sf.Dispose();
        }
    }
}
