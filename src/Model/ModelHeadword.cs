/*
 * Holds one headword record: the word text and its cntId.
 */
namespace Velnetix.NewWordList.V3.ComponentModel
{
    /// <summary>
    /// 背单词记录所对应的单词（ModelHeadwords表的一行）
    /// </summary>
    public class ModelHeadword
    {
        public int cntId;
        public string headWord;
    }
}
