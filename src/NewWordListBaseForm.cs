/*
 * Gives the notebook forms shared Win32 style and system-command constants, a FormMover for
 * title-bar dragging, and a width clamp.
 */
using System;
using System.Windows.Forms;
using Velnetix.Ehc.UI.Controls;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 生词本窗体的基类
    /// </summary>
    public class NewWordListBaseForm : Form
    {
        protected const int WS_MINIMIZEBOX = 0x00020000;
        protected const int WS_MAXIMIZEBOX = 0x00010000;
        protected const int WS_SYSMENU = 0x00080000;
        protected const int WM_SYSCOMMAND = 0x0112;
        protected const int SC_MAXIMIZE = 0xF030;

        //拖动标题栏移动窗体
        protected FormMover _movingHelper;

        /// <summary>
        /// 把宽度限制在MinimumSize和MaximumSize之间（Mono设置这两个属性时不改变窗体大小）
        /// </summary>
        protected void FitWidthToSizeLimits()
        {
            int width = Width;
            if (MaximumSize.Width > 0)
                width = Math.Min(width, MaximumSize.Width);
            // Example: MinimumSize.Width 400, MaximumSize.Width 0 and Width 300 give 400. A zero
            // maximum means no upper limit.
            Width = Math.Max(width, MinimumSize.Width);
        }
    }
}
