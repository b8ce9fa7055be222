/*
 * Moves a form while its left mouse button is held on a given control. Mouse down records the
 * cursor's offset from the form's top-left corner, each move places the form at the cursor minus
 * that offset, and mouse up ends the drag.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Velnetix.Ehc.UI.Controls
{
    /// <summary>
    /// 拖动控件来移动无边框窗体
    /// </summary>
    public class FormMover
    {
        private readonly Form _form;
        private Point _grabOffset;
        private bool _dragging;

        public FormMover(Form form, Control control)
        {
            _form = form;
            control.MouseDown += Control_MouseDown;
            control.MouseMove += Control_MouseMove;
            // Releasing any mouse button ends the drag.
            control.MouseUp += delegate { _dragging = false; };
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            _dragging = true;
            // Both steps use screen coordinates from Cursor.Position; e.g. form at (100,100) and
            // cursor at (130,110) give offset (30,10), and moving the cursor to (200,150) puts the
            // form at (170,140).
            _grabOffset = new Point(Cursor.Position.X - _form.Left, Cursor.Position.Y - _form.Top);
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
                _form.Location = new Point(Cursor.Position.X - _grabOffset.X, Cursor.Position.Y - _grabOffset.Y);
        }
    }
}
