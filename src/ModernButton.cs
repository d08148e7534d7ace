/*
 * Draws a borderless flat button by hand. The mouse enter and leave overrides flip a hover flag
 * and request a repaint. The paint override fills the whole client area with HoverColor while
 * hovered, or BackColor otherwise, then centres the text in ForeColor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CompressZipTool
{
    /// <summary>
    /// Custom flat button with a hover color
    /// </summary>
    public class ModernButton : Button
    {
        public Color HoverColor { get; set; } = Color.FromArgb(55, 65, 81);
        /// <summary>
        /// Set only by the mouse enter and leave overrides, and read only by OnPaint.
        /// </summary>
        private bool isHovered = false;

        public ModernButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            isHovered = true;
            // Invalidate queues a repaint, so the colour change shows at once.
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            isHovered = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// The base painting is never called. The fill and the centred text below are all that is
        /// drawn, and a disabled button looks the same as an enabled one.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            Color drawColor = isHovered ? HoverColor : BackColor;
            using (SolidBrush brush = new SolidBrush(drawColor))
            using (SolidBrush textBrush = new SolidBrush(ForeColor))
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.FillRectangle(brush, ClientRectangle);
                g.DrawString(Text, Font, textBrush, new RectangleF(0, 0, Width, Height), sf);
            }
        }
    }
}
