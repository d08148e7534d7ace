using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CompressZipTool
{
    /// <summary>
    /// Custom panel with gradient background for modern header
    /// </summary>
    public class GradientPanel : Panel
    {
        /// <summary>
        /// Header gradient defaults. BuildUI overrides both, so these only apply to panels created
        /// elsewhere.
        /// </summary>
        public Color ColorTop { get; set; } = Color.FromArgb(29, 78, 163);
        public Color ColorBottom { get; set; } = Color.FromArgb(37, 99, 235);

        public GradientPanel()
        {
            // A resize repaints the whole panel, so the gradient is redrawn at the new size.
            ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A zero-sized panel would give the brush equal start and end points, which
            // LinearGradientBrush rejects with an exception.
            if (Width <= 0 || Height <= 0) return;

            // The gradient runs diagonally from the top-left corner to the bottom-right, so it
            // follows the panel's current size on every paint.
            using (LinearGradientBrush brush = new LinearGradientBrush(
                new Point(0, 0), new Point(Width, Height),
                ColorTop, ColorBottom))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }
}
