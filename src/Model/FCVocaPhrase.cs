/*
 * Holds one word entry, with both the database-side fields and the fields read from an import
 * file. Equality compares only the headword, ignoring case, so FCVocaPhraseList's IndexOf treats
 * "Apple" and "apple" as the same entry whatever their Key or notebook. Hashing follows the same
 * rule.
 */
namespace Velnetix.NewWordList
{
    /// <summary>
    /// 生词本中的一个单词（NewWordList表的一行）。SrcPhrase、Explanation、SoundMark、Note
    /// 是保存在数据库中的文字（手工添加的单词是HTML编码过的）；Eng、Defi、Date、Phonetic是导入文件中的内容。
    /// </summary>
    public class FCVocaPhrase
    {
        /// <summary>
        /// 单词的id（cntId）：词典中的单词为词典id，其他单词为1000000以上的id
        /// </summary>
        public int Key { get; set; }
        public string SrcPhrase { get; set; }
        public string Explanation { get; set; }
        public string SoundMark { get; set; }
        public string Note { get; set; }
        public string UnitID { get; set; }
        public string AddTime { get; set; }
        public string LastModifiedTime { get; set; }

        public string Eng { get; set; }
        public string Defi { get; set; }
        public string Date { get; set; }
        public string Phonetic { get; set; }

        public FCVocaPhrase()
        {
        }

        /// <summary>
        /// All twelve properties are copied one by one; they are ints and immutable strings, so
        /// later changes to either object do not reach the other.
        /// </summary>
        public FCVocaPhrase(FCVocaPhrase other)
        {
            Key = other.Key;
            SrcPhrase = other.SrcPhrase;
            Explanation = other.Explanation;
            SoundMark = other.SoundMark;
            Note = other.Note;
            UnitID = other.UnitID;
            AddTime = other.AddTime;
            LastModifiedTime = other.LastModifiedTime;
            Eng = other.Eng;
            Defi = other.Defi;
            Date = other.Date;
            Phonetic = other.Phonetic;
        }

        /// <summary>
        /// 单词相同即为同一词条：SrcPhrase不区分大小写相同（与VocaFrm.FindPredicat一致）
        /// </summary>
        public override bool Equals(object obj)
        {
            FCVocaPhrase other = obj as FCVocaPhrase;
            return other != null && SameHeadword(other.SrcPhrase);
        }

        public override int GetHashCode()
        {
            // The hash uses the same upper-cased form as SameHeadword, so equal entries hash
            // alike; a null headword hashes as the empty string.
            return (SrcPhrase ?? "").ToUpper().GetHashCode();
        }

        internal bool SameHeadword(string srcPhrase)
        {
            // A null headword and "" compare equal; ToUpper uses the current culture.
            return (SrcPhrase ?? "").ToUpper() == (srcPhrase ?? "").ToUpper();
        }
    }
}
