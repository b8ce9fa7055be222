/*
 * Borderless prompt with two modes: a yes/no question in lblMsg, or a message in lnkMsg that has
 * at most one clickable link and a single OK button. Each constructor disposes the other mode's
 * controls and points msgLabel and buttons at its own. FitMessage then uses those fields to wrap
 * the text, set the form height and center the buttons. It runs in each constructor and again in
 * OnLoad.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Velnetix.Ehc.UI.Controls;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 询问框：是/否两个按钮；或显示带链接的消息，只有确定按钮
    /// </summary>
    public class PmtFrm : NewWordListBaseForm
    {
        private System.ComponentModel.IContainer components = null;
        private EhcBorderPanel pnlContainer;
        private System.Windows.Forms.Panel pnlTitle;
        private System.Windows.Forms.PictureBox ptbTitle;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.LinkLabel lnkMsg;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.Button btnNo;
        private System.Windows.Forms.Button btnOk;

        //当前显示的消息控件和按钮：询问时是lblMsg和是/否，带链接时是lnkMsg和确定
        private Label msgLabel;
        /// <summary>
        /// FitMessage takes the size of buttons[0] for the whole row, so this array must never be
        /// empty.
        /// </summary>
        private Button[] buttons;
        private string linkUrl;

        public PmtFrm()
            : this("部分单词已存在，是否覆盖？")
        {
        }

        public PmtFrm(string message)
        {
            InitializeComponent();
            _movingHelper = new FormMover(this, pnlTitle);

            // The removed controls are disposed, so one instance cannot switch to the other mode.
            RemoveControl(lnkMsg);
            RemoveControl(btnOk);
            AcceptButton = btnYes;
            CancelButton = btnNo;

            msgLabel = lblMsg;
            buttons = new Button[] { btnYes, btnNo };
            lblMsg.Text = message;
            FitMessage();
        }

        /// <summary>
        /// content中的&lt;a href='...'&gt;文字&lt;/a&gt;显示为可点击的链接，其余标签去掉
        /// </summary>
        public PmtFrm(string content, bool isLink)
        {
            InitializeComponent();
            _movingHelper = new FormMover(this, pnlTitle);

            RemoveControl(lblMsg);
            RemoveControl(btnYes);
            RemoveControl(btnNo);
            AcceptButton = btnOk;
            // Both Enter and Esc close the form with OK.
            CancelButton = btnOk;

            msgLabel = lnkMsg;
            buttons = new Button[] { btnOk };
            content = content ?? "";
            // Only the first anchor matches. Group 1 is the href in single or double quotes and
            // group 2 is the inner text, matched case-insensitively and across lines. Any later
            // anchors are stripped to plain text.
            Match link = Regex.Match(content, "<a\\s[^>]*?href\\s*=\\s*['\"]([^'\"]*)['\"][^>]*>(.*?)</a\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (link.Success)
            {
                string before = StripTags(content.Substring(0, link.Index));
                string text = StripTags(link.Groups[2].Value);
                string after = StripTags(content.Substring(link.Index + link.Length));
                lnkMsg.Text = before + text + after;
                // Lengths are measured after stripping, so the area indexes into the final text.
                // For example, "See <b>x</b> <a href='u'>here</a>." gives "See x here." with
                // LinkArea(6, 4).
                lnkMsg.LinkArea = new LinkArea(before.Length, text.Length);
                linkUrl = link.Groups[1].Value;
            }
            else
            {
                lnkMsg.Text = StripTags(content);
                lnkMsg.LinkArea = new LinkArea(0, 0);
            }
            FitMessage();
        }

        public void SetMsgTitle(string title)
        {
            lblTitle.Text = title;
        }

        private static string StripTags(string html)
        {
            // Removes everything from "<" to the next ">". A "<" with no closing ">" stays in the
            // text.
            return Regex.Replace(html, "<[^>]*>", "");
        }

        private void RemoveControl(Control control)
        {
            pnlBody.Controls.Remove(control);
            control.Dispose();
        }

        //调用者可能已改变宽度，显示前按最终宽度重新排版
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FitMessage();
        }

        //消息按窗体宽度换行，窗体高度随消息行数变化，按钮居中放在底部
        private void FitMessage()
        {
            FitWidthToSizeLimits();

            // The margins match the label's left offset, so with Left 15 and a width of 300 the
            // label is 270 wide.
            msgLabel.Width = ClientSize.Width - msgLabel.Left * 2;
            int textHeight = TextRenderer.MeasureText(msgLabel.Text, msgLabel.Font,
                new Size(msgLabel.Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
            msgLabel.Height = textHeight + 4;

            // If the text measures 16 px, the label height is 20 and its bottom is 40, so the form
            // height is 33+40+12+25+12 = 122.
            int height = pnlTitle.Height + msgLabel.Bottom + 12 + buttons[0].Height + 12;
            // Raises a nonzero MaximumSize so that the next line is not clamped.
            if (MaximumSize.Height > 0 && MaximumSize.Height < height)
                MaximumSize = new Size(MaximumSize.Width, height);
            Height = height;

            int top = ClientSize.Height - pnlTitle.Height - 12 - buttons[0].Height;
            // The row width is n*(w+10)-10. Two 60 px buttons at width 300 start at 85, and one
            // button starts at 120.
            int left = (ClientSize.Width - (buttons.Length * (buttons[0].Width + 10) - 10)) / 2;
            foreach (Button button in buttons)
            {
                button.Location = new Point(left, top);
                left += button.Width + 10;
            }
        }

        private void lnkMsg_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Any failure to start the link is swallowed, and the dialog stays open.
                Process.Start(linkUrl);
            }
            catch (Exception)
            {
            }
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
            this.btnNo = new System.Windows.Forms.Button();
            this.btnYes = new System.Windows.Forms.Button();
            this.lnkMsg = new System.Windows.Forms.LinkLabel();
            this.lblMsg = new System.Windows.Forms.Label();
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
            this.pnlContainer.Size = new System.Drawing.Size(300, 130);
            this.pnlContainer.TabIndex = 0;
            // 
            // pnlBody
            // 
            this.pnlBody.Controls.Add(this.btnOk);
            this.pnlBody.Controls.Add(this.btnNo);
            this.pnlBody.Controls.Add(this.btnYes);
            this.pnlBody.Controls.Add(this.lnkMsg);
            this.pnlBody.Controls.Add(this.lblMsg);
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
            // btnNo
            // 
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnNo.Location = new System.Drawing.Point(155, 60);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(60, 25);
            this.btnNo.TabIndex = 1;
            this.btnNo.Text = "否";
            this.btnNo.UseVisualStyleBackColor = true;
            // 
            // btnYes
            // 
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYes.Location = new System.Drawing.Point(85, 60);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(60, 25);
            this.btnYes.TabIndex = 0;
            this.btnYes.Text = "是";
            this.btnYes.UseVisualStyleBackColor = true;
            // 
            // lnkMsg
            // 
            this.lnkMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkMsg.Location = new System.Drawing.Point(15, 20);
            this.lnkMsg.Name = "lnkMsg";
            this.lnkMsg.Size = new System.Drawing.Size(270, 20);
            this.lnkMsg.TabIndex = 2;
            this.lnkMsg.TabStop = true;
            this.lnkMsg.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkMsg_LinkClicked);
            // 
            // lblMsg
            // 
            this.lblMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMsg.Location = new System.Drawing.Point(15, 20);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(270, 20);
            this.lblMsg.TabIndex = 3;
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
            // PmtFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::Velnetix.NewWordList.Properties.Resources.headBG;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(300, 130);
            this.Controls.Add(this.pnlContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PmtFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "PmtFrm";
            this.pnlContainer.ResumeLayout(false);
            this.pnlBody.ResumeLayout(false);
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbTitle)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
