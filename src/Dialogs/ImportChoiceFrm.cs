/*
 * Borderless dialog that asks whether imported words go into the current word book or become a new
 * one. A caller can preset the choice through IsMergeToCurBookSelected and read either property
 * once the dialog closes. Enter triggers OK and Esc triggers Cancel, and each button closes the
 * form with its own DialogResult.
 */
using Velnetix.Ehc.UI.Controls;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 选择导入方式：导入到生词本或导入为新的生词本
    /// </summary>
    public class ImportChoiceFrm : NewWordListBaseForm
    {
        private System.ComponentModel.IContainer components = null;
        private EhcBorderPanel pnlContainer;
        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.PictureBox ptbTitle;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.RadioButton rbMerge;
        private System.Windows.Forms.RadioButton rbNewBook;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public ImportChoiceFrm(string bookName)
        {
            InitializeComponent();
            _movingHelper = new FormMover(this, pnlTitle);
        }

        /// <summary>
        /// Both radio buttons sit in pnlBody, so checking one clears the other. Setting false only
        /// clears rbMerge, and the designer checks neither button, so both properties can read
        /// false.
        /// </summary>
        public bool IsMergeToCurBookSelected
        {
            get { return rbMerge.Checked; }
            set { rbMerge.Checked = value; }
        }

        public bool IsNewBookSelected
        {
            get { return rbNewBook.Checked; }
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
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.rbNewBook = new System.Windows.Forms.RadioButton();
            this.rbMerge = new System.Windows.Forms.RadioButton();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.ptbTitle = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlContainer.SuspendLayout();
            this.pnlBody.SuspendLayout();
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
            this.pnlContainer.Controls.Add(this.pnlBody);
            this.pnlContainer.Controls.Add(this.pnlTitle);
            this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(280, 150);
            this.pnlContainer.TabIndex = 0;
            // 
            // pnlBody
            // 
            this.pnlBody.Controls.Add(this.btnCancel);
            this.pnlBody.Controls.Add(this.btnOk);
            this.pnlBody.Controls.Add(this.rbNewBook);
            this.pnlBody.Controls.Add(this.rbMerge);
            this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBody.Location = new System.Drawing.Point(0, 33);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(280, 117);
            this.pnlBody.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(205, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(60, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(135, 80);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(60, 25);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // rbNewBook
            // 
            this.rbNewBook.AutoSize = true;
            this.rbNewBook.Location = new System.Drawing.Point(30, 42);
            this.rbNewBook.Name = "rbNewBook";
            this.rbNewBook.Size = new System.Drawing.Size(115, 17);
            this.rbNewBook.TabIndex = 1;
            this.rbNewBook.Text = "导入为新的生词本";
            this.rbNewBook.UseVisualStyleBackColor = true;
            // 
            // rbMerge
            // 
            this.rbMerge.AutoSize = true;
            this.rbMerge.Location = new System.Drawing.Point(30, 15);
            this.rbMerge.Name = "rbMerge";
            this.rbMerge.Size = new System.Drawing.Size(115, 17);
            this.rbMerge.TabIndex = 0;
            this.rbMerge.Text = "导入到当前生词本";
            this.rbMerge.UseVisualStyleBackColor = true;
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitle.Controls.Add(this.ptbTitle);
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(280, 33);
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
            this.lblTitle.Text = "导入";
            // 
            // ImportChoiceFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::Velnetix.NewWordList.Properties.Resources.headBG;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(280, 150);
            this.Controls.Add(this.pnlContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ImportChoiceFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ImportChoiceFrm";
            this.pnlContainer.ResumeLayout(false);
            this.pnlBody.ResumeLayout(false);
            this.pnlBody.PerformLayout();
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbTitle)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
