/*
 * Reuses the add-word dialog from ReNameFrm to edit an existing phrase. Stored fields are
 * HTML-decoded for display and re-encoded when CurrentPhrase is read. OK only closes the dialog,
 * so the caller reads CurrentPhrase afterwards.
 */
using System;
using System.Web;
using System.Windows.Forms;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 编辑单词：与添加单词的界面相同，单词本身不能修改，可修改释义、音标和附注
    /// </summary>
    public class PhraseEditFrm : ReNameFrm
    {
        private FCVocaPhrase _phrase;

        /// <summary>
        /// phrase的各字段是HTML编码后保存的，显示时解码
        /// </summary>
        public PhraseEditFrm(FCVocaPhrase phrase)
            : base(HttpUtility.HtmlDecode(phrase.SrcPhrase), HttpUtility.HtmlDecode(phrase.Explanation), HttpUtility.HtmlDecode(phrase.Note))
        {
            _phrase = phrase;
            // The phonetic text is not a base constructor argument, so it is filled in after the
            // base constructor has run.
            txtPhonetic.Text = HttpUtility.HtmlDecode(phrase.SoundMark);
            // The word itself is locked, and tabbing skips it.
            txtPhrase.ReadOnly = true;
            txtPhrase.TabStop = false;
            lblTitle.Text = "编辑单词";
        }

        /// <summary>
        /// 编辑后的单词：原单词的副本，释义、音标和附注取自输入框（HTML编码）
        /// </summary>
        public FCVocaPhrase CurrentPhrase
        {
            get
            {
                // Each read builds a new FCVocaPhrase from _phrase and replaces three fields, so
                // "a<b" typed in is stored as "a&lt;b".
                FCVocaPhrase phrase = new FCVocaPhrase(_phrase);
                phrase.Explanation = HttpUtility.HtmlEncode(TxtExplanation);
                phrase.SoundMark = HttpUtility.HtmlEncode(TxtPhonetic);
                phrase.Note = HttpUtility.HtmlEncode(TxtNote);
                return phrase;
            }
        }

        //编辑时不查词典，也不取新编号
        protected override void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
    }
}
