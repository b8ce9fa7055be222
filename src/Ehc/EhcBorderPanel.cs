/*
 * Panel that draws a rectangular border of BorderColor and BorderWidth inside its edges after
 * normal painting, and repaints whenever either property is set. Nothing is drawn while the color
 * is Empty (the default) or the width is 0 or less.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Velnetix.Ehc.UI.Controls
{
    /// <summary>
    /// 带边框的Panel
    /// </summary>
    public class EhcBorderPanel : Panel
    {
        private Color _borderColor = Color.Empty;
        private int _borderWidth = 1;

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        public int BorderWidth
        {
            get { return _borderWidth; }
            set { _borderWidth = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_borderColor.IsEmpty || _borderWidth <= 0)
                return;
            using (Pen pen = new Pen(_borderColor, _borderWidth))
            {
                // A pen is centred on its line, so offsetting by half the width keeps the whole
                // stroke inside; width 4 on a 100×50 panel draws at (2,2) with size 96×46,
                // covering pixels 0 to 100.
                float half = _borderWidth / 2f;
                e.Graphics.DrawRectangle(pen, half, half, Width - _borderWidth, Height - _borderWidth);
            }
        }
    }
}
