/*
 * Holds one VocaModel row: cntId, the last attempt as text, three double rates, and the
 * previousBucket column as preBucket.
 */
namespace Velnetix.NewWordList.V3.ComponentModel
{
    /// <summary>
    /// 一个单词的背单词记录（VocaModel表的一行）
    /// </summary>
    public class VocaModel
    {
        public int cntId;
        public string lastAttempt;
        public double learnedness;
        public double rateOfIncrease;
        public double nextRateOfIncrease;
        /// <summary>
        /// previousBucket列
        /// </summary>
        public int preBucket;
    }
}
