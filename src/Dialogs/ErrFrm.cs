/*
 * Shows a borderless message dialog whose height follows the wrapped message. FitMessage sizes the
 * label to the form's width, grows the form to fit, and centres the OK button under the text. It
 * runs in the constructor and again in OnLoad.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velnetix.Ehc.UI.Controls;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 消息框：图标、自动换行的消息和确定按钮
    /// </summary>
    public class ErrFrm : NewWordListBaseForm
    {
        private System.ComponentModel.IContainer components = null;
        private EhcBorderPanel pnlContainer;
        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.PictureBox ptbTitle;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.PictureBox ptbIcon;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.Button btnOk;

        public ErrFrm(string message)
        {
            InitializeComponent();
            _movingHelper = new FormMover(this, pnlTitle);

            lblMsg.Text = message;
            FitMessage();
        }

        /// <summary>
        /// 消息旁边的图标
        /// </summary>
        public Image ErrImage
        {
            set { ptbIcon.Image = value; }
        }

        public void SetMsgTitle(string title)
        {
            lblTitle.Text = title;
        }

        //调用者可能已改变宽度，显示前按最终宽度重新排版
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FitMessage();
        }

        //消息按窗体宽度换行，窗体高度随消息行数变化
        private void FitMessage()
        {
            FitWidthToSizeLimits();

            // Keeps 15 pixels on the right: at the designed width of 300, with the label at 57,
            // the label is 228 wide.
            lblMsg.Width = ClientSize.Width - lblMsg.Left - 15;
            int textHeight = TextRenderer.MeasureText(lblMsg.Text, lblMsg.Font,
                new Size(lblMsg.Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
            // Never shorter than the 32-pixel icon: a one-line message measuring 16 high becomes
            // 20, then 32.
            lblMsg.Height = Math.Max(textHeight + 4, ptbIcon.Height);

            // With the label at 12 and 32 high: 33 + 44 + 12 + 25 + 12 = 126.
            int height = pnlTitle.Height + lblMsg.Bottom + 12 + btnOk.Height + 12;
            // Lifts a too-small height cap so it cannot clip the new height.
            if (MaximumSize.Height > 0 && MaximumSize.Height < height)
                MaximumSize = new Size(MaximumSize.Width, height);
            Height = height;

            // Coordinates are within the body panel, hence subtracting the title height: at width
            // 300 and height 126 the button sits at (120, 56).
            btnOk.Location = new Point((ClientSize.Width - btnOk.Width) / 2,
                ClientSize.Height - pnlTitle.Height - 12 - btnOk.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlContainer = new EhcBorderPanel();
            this.pnlBody = new System.Windows.Forms.Panel();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblMsg = new System.Windows.Forms.Label();
            this.ptbIcon = new System.Windows.Forms.PictureBox();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.ptbTitle = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlContainer.SuspendLayout();
            this.pnlBody.SuspendLayout();
            this.pnlTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptbTitle)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.BackColor = System.Drawing.Color.Transparent;
            this.pnlContainer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlContainer.BorderColor = System.Drawing.Color.Empty;
            this.pnlContainer.BorderWidth = 1;
            this.pnlContainer.Controls.Add(this.pnlBody);
            this.pnlContainer.Controls.Add(this.pnlTitle);
            this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(300, 130);
            this.pnlContainer.TabIndex = 0;
            // 
            // pnlBody
            // 
            this.pnlBody.Controls.Add(this.btnOk);
            this.pnlBody.Controls.Add(this.lblMsg);
            this.pnlBody.Controls.Add(this.ptbIcon);
            this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBody.Location = new System.Drawing.Point(0, 33);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(300, 97);
            this.pnlBody.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(120, 60);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(60, 25);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // lblMsg
            // 
            this.lblMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMsg.Location = new System.Drawing.Point(57, 12);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(228, 36);
            this.lblMsg.TabIndex = 1;
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ptbIcon
            // 
            this.ptbIcon.BackColor = System.Drawing.Color.Transparent;
            this.ptbIcon.Image = global::Velnetix.NewWordList.Properties.Resources.alert;
            this.ptbIcon.Location = new System.Drawing.Point(15, 14);
            this.ptbIcon.Name = "ptbIcon";
            this.ptbIcon.Size = new System.Drawing.Size(32, 32);
            this.ptbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ptbIcon.TabIndex = 2;
            this.ptbIcon.TabStop = false;
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitle.Controls.Add(this.ptbTitle);
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(300, 33);
            this.pnlTitle.TabIndex = 0;
            // 
            // ptbTitle
            // 
            this.ptbTitle.BackColor = System.Drawing.Color.Transparent;
            this.ptbTitle.Image = global::Velnetix.NewWordList.Properties.Resources.NewWordList.ToBitmap();
            this.ptbTitle.Location = new System.Drawing.Point(10, 6);
            this.ptbTitle.Name = "ptbTitle";
            this.ptbTitle.Size = new System.Drawing.Size(20, 20);
            this.ptbTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ptbTitle.TabIndex = 1;
            this.ptbTitle.TabStop = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(31, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(40, 16);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "提示";
            // 
            // ErrFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::Velnetix.NewWordList.Properties.Resources.headBG;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CancelButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(300, 130);
            this.Controls.Add(this.pnlContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ErrFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ErrFrm";
            this.pnlContainer.ResumeLayout(false);
            this.pnlBody.ResumeLayout(false);
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptbTitle)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
