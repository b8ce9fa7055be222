/*
 * Shows a borderless notice with no buttons, a fixed title and the caller's message centred
 * beneath it. The constructor builds the controls, gives FormMover the form and its title panel,
 * and sets the text.
 */
using Velnetix.Ehc.UI.Controls;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 操作进行中显示的无按钮提示窗口，由调用者关闭
    /// </summary>
    public class AutoMessageFrm : NewWordListBaseForm
    {
        private System.ComponentModel.IContainer components = null;
        private EhcBorderPanel pnlContainer;
        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.PictureBox ptbTitle;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblMsg;

        /// <summary>
        /// StartPosition is Manual, so the caller sets Location before showing the form.
        /// </summary>
        public AutoMessageFrm(string message)
        {
            InitializeComponent();
            _movingHelper = new FormMover(this, pnlTitle);

            lblMsg.Text = message;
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
            this.lblMsg = new System.Windows.Forms.Label();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.ptbTitle = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlContainer.SuspendLayout();
            this.pnlTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbTitle)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.BackColor = System.Drawing.Color.Transparent;
            this.pnlContainer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlContainer.BorderColor = System.Drawing.Color.Empty;
            this.pnlContainer.BorderWidth = 1;
            this.pnlContainer.Controls.Add(this.lblMsg);
            this.pnlContainer.Controls.Add(this.pnlTitle);
            this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(200, 90);
            this.pnlContainer.TabIndex = 0;
            // 
            // lblMsg
            // 
            this.lblMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMsg.Location = new System.Drawing.Point(0, 33);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(200, 57);
            this.lblMsg.TabIndex = 1;
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitle.Controls.Add(this.ptbTitle);
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(200, 33);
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
            // AutoMessageFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::Velnetix.NewWordList.Properties.Resources.headBG;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(200, 90);
            this.Controls.Add(this.pnlContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AutoMessageFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "AutoMessageFrm";
            this.pnlContainer.ResumeLayout(false);
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbTitle)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
