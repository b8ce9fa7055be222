/*
 * Resizes a borderless form when the user drags near its right or bottom edge with the left
 * button. The grab strip is the larger of the form's Padding on that side and 12 pixels. Mouse
 * down decides which sizes will change and records the cursor and the form size. Mouse move
 * applies the cursor's travel, but never below MinimumSize. Mouse up clears the state and raises
 * ResizeFinish. Only mouse events on the form itself count, not events on child controls covering
 * the strip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velnetix.Ehc.UI.Controls
{
    /// <summary>
    /// 拖动无边框窗体的边缘来改变窗体大小：窗体自身露出的边缘（Padding）是拖动区，
    /// 右下角同时改变宽和高。拖动结束时引发ResizeFinish。
    /// </summary>
    public class FormStretcher
    {
        private const int CornerSize = 12;

        private readonly Form _form;
        private Point _grabPoint;
        private Size _grabSize;
        private bool _stretchWidth;
        private bool _stretchHeight;

        public event EventHandler ResizeFinish;

        public FormStretcher(Form form)
        {
            _form = form;
            form.MouseDown += Form_MouseDown;
            form.MouseMove += Form_MouseMove;
            form.MouseUp += Form_MouseUp;
        }

        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            // E.g. client width 400 and Padding.Right 5 give a strip of max(5,12) = 12, so a press
            // at X ≥ 388 stretches the width; a press in the bottom-right 12×12 corner sets both
            // flags.
            _stretchWidth = e.X >= _form.ClientSize.Width - Math.Max(_form.Padding.Right, CornerSize);
            _stretchHeight = e.Y >= _form.ClientSize.Height - Math.Max(_form.Padding.Bottom, CornerSize);
            _grabPoint = Cursor.Position;
            _grabSize = _form.Size;
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            bool right = e.X >= _form.ClientSize.Width - Math.Max(_form.Padding.Right, CornerSize);
            bool bottom = e.Y >= _form.ClientSize.Height - Math.Max(_form.Padding.Bottom, CornerSize);
            // The cursor shape is updated on every move, even when nothing is being dragged, so it
            // shows which edge would be grabbed.
            _form.Cursor = right && bottom ? Cursors.SizeNWSE : bottom ? Cursors.SizeNS : right ? Cursors.SizeWE : Cursors.Default;

            if (e.Button != MouseButtons.Left || !(_stretchWidth || _stretchHeight))
                return;
            // The size is measured from the size at the press plus the cursor's total screen
            // travel; a 400-wide form dragged 30 pixels right becomes 430 wide.
            int width = _stretchWidth ? _grabSize.Width + Cursor.Position.X - _grabPoint.X : _grabSize.Width;
            int height = _stretchHeight ? _grabSize.Height + Cursor.Position.Y - _grabPoint.Y : _grabSize.Height;
            _form.Size = new Size(Math.Max(width, _form.MinimumSize.Width), Math.Max(height, _form.MinimumSize.Height));
        }

        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            // A release with no stretch in progress raises no event.
            if (!(_stretchWidth || _stretchHeight))
                return;
            _stretchWidth = _stretchHeight = false;
            if (ResizeFinish != null)
                ResizeFinish(_form, EventArgs.Empty);
        }
    }
}
