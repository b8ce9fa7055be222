/*
 * Dialog for adding a word: the user types a word, its phonetic, explanation and note, and the OK
 * button completes the dialog. On OK, a dictionary lookup fills the explanation and phonetic boxes
 * if they are still empty. SqlCeHelper then supplies the new word's id. Callers read the trimmed
 * Txt properties and NWLID once ShowDialog returns OK. The Cancel button and Escape close the
 * dialog with Cancel, and dragging the title panel moves the borderless window.
 */
using System;
using System.Windows.Forms;
using Velnetix.Ehc.UI.Controls;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 添加单词：确定时从词典补全空着的释义和音标，并取得新单词的编号
    /// </summary>
    public class ReNameFrm : NewWordListBaseForm
    {
        private System.ComponentModel.IContainer components = null;
        private EhcBorderPanel pnlContainer;
        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.PictureBox ptbTitle;
        protected System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.Label lblPhrase;
        protected System.Windows.Forms.TextBox txtPhrase;
        private System.Windows.Forms.Label lblPhonetic;
        protected System.Windows.Forms.TextBox txtPhonetic;
        private System.Windows.Forms.Label lblExplanation;
        private System.Windows.Forms.TextBox txtExplanation;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.TextBox txtNote;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public ReNameFrm()
            : this("", "", "")
        {
        }

        public ReNameFrm(string headword)
            : this(headword, "", "")
        {
        }

        public ReNameFrm(string headword, string explanation, string note)
        {
            InitializeComponent();
            // FormMover attaches to pnlTitle's mouse events, so this must run after
            // InitializeComponent has created pnlTitle.
            _movingHelper = new FormMover(this, pnlTitle);

            txtPhrase.Text = headword;
            txtExplanation.Text = explanation;
            txtNote.Text = note;
        }

        /// <summary>
        /// Each Txt property trims the box text, so "  apple " reads as "apple" and a box holding
        /// only spaces reads as empty.
        /// </summary>
        public string TxtPhrase
        {
            get { return txtPhrase.Text.Trim(); }
        }

        public string TxtExplanation
        {
            get { return txtExplanation.Text.Trim(); }
        }

        public string TxtPhonetic
        {
            get { return txtPhonetic.Text.Trim(); }
        }

        public string TxtNote
        {
            get { return txtNote.Text.Trim(); }
        }

        /// <summary>
        /// 新单词的编号：词典中的编号，或大于1000000的新编号
        /// </summary>
        public int NWLID { get; private set; }

        //确定按钮处理事件：单词不为空时查词典补全释义和音标，并取得编号
        protected virtual void btnOk_Click(object sender, EventArgs e)
        {
            string headword = TxtPhrase;
            // With an empty word nothing is looked up and NWLID keeps its current value (0 on a
            // new form), yet the dialog still closes with OK.
            if (headword.Length > 0)
            {
                int cntId;
                string pron;
                string defi = SqlCeBase.GetPureDefiByHeadword(headword, out cntId, out pron);

                // Filling is skipped when the lookup gives cntId -1, and only boxes that are still
                // empty are filled, so text the user typed is never replaced.
                if (cntId != -1)
                {
                    if (TxtExplanation.Length == 0 && !string.IsNullOrEmpty(defi))
                        txtExplanation.Text = defi;
                    if (TxtPhonetic.Length == 0 && !string.IsNullOrEmpty(pron))
                        txtPhonetic.Text = pron;
                }

                NWLID = SqlCeHelper.GetNextNewWordId(headword);
            }

            // Setting DialogResult closes the modal dialog; the filled boxes stay readable through
            // the Txt properties afterwards.
            DialogResult = DialogResult.OK;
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
            this.txtNote = new System.Windows.Forms.TextBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.txtExplanation = new System.Windows.Forms.TextBox();
            this.lblExplanation = new System.Windows.Forms.Label();
            this.txtPhonetic = new System.Windows.Forms.TextBox();
            this.lblPhonetic = new System.Windows.Forms.Label();
            this.txtPhrase = new System.Windows.Forms.TextBox();
            this.lblPhrase = new System.Windows.Forms.Label();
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
            this.pnlContainer.Size = new System.Drawing.Size(380, 330);
            this.pnlContainer.TabIndex = 0;
            // 
            // pnlBody
            // 
            this.pnlBody.Controls.Add(this.btnCancel);
            this.pnlBody.Controls.Add(this.btnOk);
            this.pnlBody.Controls.Add(this.txtNote);
            this.pnlBody.Controls.Add(this.lblNote);
            this.pnlBody.Controls.Add(this.txtExplanation);
            this.pnlBody.Controls.Add(this.lblExplanation);
            this.pnlBody.Controls.Add(this.txtPhonetic);
            this.pnlBody.Controls.Add(this.lblPhonetic);
            this.pnlBody.Controls.Add(this.txtPhrase);
            this.pnlBody.Controls.Add(this.lblPhrase);
            this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBody.Location = new System.Drawing.Point(0, 33);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(380, 297);
            this.pnlBody.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(305, 255);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(60, 25);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(235, 255);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(60, 25);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // txtNote
            // 
            this.txtNote.AcceptsReturn = true;
            this.txtNote.Location = new System.Drawing.Point(65, 165);
            this.txtNote.Multiline = true;
            this.txtNote.Name = "txtNote";
            this.txtNote.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNote.Size = new System.Drawing.Size(300, 75);
            this.txtNote.TabIndex = 7;
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Location = new System.Drawing.Point(15, 168);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(43, 13);
            this.lblNote.TabIndex = 6;
            this.lblNote.Text = "附注：";
            // 
            // txtExplanation
            // 
            this.txtExplanation.AcceptsReturn = true;
            this.txtExplanation.Location = new System.Drawing.Point(65, 75);
            this.txtExplanation.Multiline = true;
            this.txtExplanation.Name = "txtExplanation";
            this.txtExplanation.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtExplanation.Size = new System.Drawing.Size(300, 80);
            this.txtExplanation.TabIndex = 5;
            // 
            // lblExplanation
            // 
            this.lblExplanation.AutoSize = true;
            this.lblExplanation.Location = new System.Drawing.Point(15, 78);
            this.lblExplanation.Name = "lblExplanation";
            this.lblExplanation.Size = new System.Drawing.Size(43, 13);
            this.lblExplanation.TabIndex = 4;
            this.lblExplanation.Text = "释义：";
            // 
            // txtPhonetic
            // 
            this.txtPhonetic.Location = new System.Drawing.Point(65, 45);
            this.txtPhonetic.Name = "txtPhonetic";
            this.txtPhonetic.Size = new System.Drawing.Size(300, 20);
            this.txtPhonetic.TabIndex = 3;
            // 
            // lblPhonetic
            // 
            this.lblPhonetic.AutoSize = true;
            this.lblPhonetic.Location = new System.Drawing.Point(15, 48);
            this.lblPhonetic.Name = "lblPhonetic";
            this.lblPhonetic.Size = new System.Drawing.Size(43, 13);
            this.lblPhonetic.TabIndex = 2;
            this.lblPhonetic.Text = "音标：";
            // 
            // txtPhrase
            // 
            this.txtPhrase.Location = new System.Drawing.Point(65, 15);
            this.txtPhrase.Name = "txtPhrase";
            this.txtPhrase.Size = new System.Drawing.Size(300, 20);
            this.txtPhrase.TabIndex = 1;
            // 
            // lblPhrase
            // 
            this.lblPhrase.AutoSize = true;
            this.lblPhrase.Location = new System.Drawing.Point(15, 18);
            this.lblPhrase.Name = "lblPhrase";
            this.lblPhrase.Size = new System.Drawing.Size(43, 13);
            this.lblPhrase.TabIndex = 0;
            this.lblPhrase.Text = "单词：";
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitle.Controls.Add(this.ptbTitle);
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(380, 33);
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
            this.lblTitle.Text = "添加单词";
            // 
            // ReNameFrm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::Velnetix.NewWordList.Properties.Resources.headBG;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(380, 330);
            this.Controls.Add(this.pnlContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ReNameFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ReNameFrm";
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
