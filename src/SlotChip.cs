/*
 * Draws one clickable slot chip. Each left click cycles a one-byte Mode through 0, 1, 2 and back
 * to 0, raising ModeChanged after the change. Callers can intercept the click through
 * BeforeLeftClick. Pickaxe and food slots keep their mode and are drawn with fixed labels and
 * tones. Hover only changes fill and outline strength.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrimeVio
{
    /// <summary>
    /// Premium hotbar slot chip with 3-state cycle: NORMAL → ALL → KEEP1 → NORMAL.
    /// Protected slots (pickaxe/food) render in their own tone and cannot cycle.
    /// </summary>
    public sealed class SlotChip : Control
    {
        /// <summary>
        /// Set by mouse enter and leave and read only while painting.
        /// </summary>
        bool _hover;

        public int SlotIndex { get; private set; }
        /// <summary>
        /// Setting Mode directly repaints nothing and raises no ModeChanged; only a click does
        /// both.
        /// </summary>
        public byte Mode { get; set; }          // 0 normal, 1 all, 2 keep1
        public bool IsPickaxe { get; set; }
        public bool IsFood { get; set; }
        /// <summary>Optional handler invoked BEFORE left-click mode cycle. Return true to swallow cycle.</summary>
        public Func<SlotChip, bool> BeforeLeftClick { get; set; }
        public event EventHandler ModeChanged;

        public SlotChip(int index, byte mode)
        {
            SlotIndex = index;
            Mode = mode;
            Size = new Size(76, 46);
            Cursor = Cursors.Hand;
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        protected override void OnMouseEnter(EventArgs e) { _hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { _hover = false; Invalidate(); base.OnMouseLeave(e); }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left) return;
            // The hook runs before the protection check, so it can take clicks on pickaxe and food
            // slots as well.
            if (BeforeLeftClick != null && BeforeLeftClick(this)) return; // hotbar pick mode consumed click
            if (IsPickaxe || IsFood) return;                             // protected slots don't cycle
            // Wraps after the last mode: 2 becomes 0.
            Mode = (byte)((Mode + 1) % 3);
            Invalidate();
            var h = ModeChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            MinerTheme.Quality(g);
            var rect = new Rectangle(1, 1, Width - 3, Height - 3);

            Color tone;
            string caption, mode;
            // Indices from 27 up are numbered from 1 (27 gives H1), and lower indices are shown
            // 1-based (0 gives 1). Pickaxe and food captions use the same minus-26 numbering.
            if (IsPickaxe)      { tone = MinerTheme.Amber;   caption = "⛏ " + (SlotIndex - 26); mode = "KILOF"; }
            else if (IsFood)    { tone = MinerTheme.Emerald; caption = "🍖 " + (SlotIndex - 26); mode = "JEDZENIE"; }
            else if (Mode == 1) { tone = MinerTheme.Danger;  caption = "✕"; mode = "WSZYSTKO"; }
            else if (Mode == 2) { tone = MinerTheme.Cyan;    caption = "1"; mode = "ZOSTAW 1"; }
            else                { tone = Color.FromArgb(80,74,112); caption = SlotIndex >= 27 ? ("H" + (SlotIndex - 26)) : (SlotIndex + 1).ToString(); mode = "—"; }

            // Active chips get a tinted fill, a thicker outline in their tone and larger white
            // caption text.
            bool active = IsPickaxe || IsFood || Mode != 0;
            using (var path = MinerTheme.RoundedRect(rect, 10))
            using (var fill = new SolidBrush(active ? MinerTheme.Alpha(tone, _hover ? 58 : 42) : (_hover ? Color.FromArgb(220,26,22,48) : Color.FromArgb(195,14,12,28))))
            using (var pen = new Pen(active ? MinerTheme.Alpha(tone,190) : MinerTheme.Alpha(Color.White,_hover ? 90 : 38), active ? 1.5f : 1f))
            {
                g.FillPath(fill, path);
                g.DrawPath(pen, path);
            }
            // Not in a using block, so it is disposed explicitly after both strings are drawn.
            var sf = new StringFormat { Alignment = StringAlignment.Center };
            using (var f = new Font("Segoe UI", active ? 10.5f : 9.2f, FontStyle.Bold))
            using (var b = new SolidBrush(active ? Color.White : MinerTheme.TextMuted))
                g.DrawString(caption, f, b, new RectangleF(0, 6, Width, 19), sf);
            using (var f = new Font("Segoe UI", 6.8f, FontStyle.Bold))
            using (var b = new SolidBrush(active ? tone : MinerTheme.TextMuted))
                g.DrawString(mode, f, b, new RectangleF(0, 27, Width, 14), sf);
            sf.Dispose();
        }
    }
}
