/*
 * Keeps the undeleted words of one notebook in PhraseList, kept in step with the NewWordList table
 * of the SQL CE data file. Load fills the list. The AddPhrase, EditPharse and Remove methods write
 * to the database first and then update the list. Duplicate words are found through
 * FCVocaPhrase.Equals, so "Apple" and "apple" count as one word. SaveXmlToDisk and SaveTxtToDisk
 * export HTML-decoded text. LoadFromDisk reads such xml back into a list with no notebook, whose
 * entries have Key 0, ready to be passed to AddPhrase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 一个生词本中未删除的单词，以及单词的导出（xml、txt）和导入（xml）
    /// </summary>
    public class FCVocaPhraseList
    {
        // 单词所在的生词本，Load时设置
        private string _unitGuid;

        public List<FCVocaPhrase> PhraseList { get; private set; }

        public FCVocaPhraseList()
        {
            PhraseList = new List<FCVocaPhrase>();
        }

        public int Count()
        {
            return PhraseList.Count;
        }

        /// <summary>
        /// 读取生词本中未删除的单词
        /// </summary>
        /// <param name="chroOralph">true按添加时间排序，false按单词（不区分大小写）排序</param>
        /// <param name="ascOrDesc">true升序，false降序；相同时按id同方向排序</param>
        public static FCVocaPhraseList Load(bool chroOralph, bool ascOrDesc, string unitGuid)
        {
            // Only these fixed strings are placed into the SQL text, while the notebook id goes in
            // as a parameter; equal sort values are ordered by cntId in the same direction, so
            // repeated loads give the same order.
            string order = chroOralph ? "addTime" : "lower(headword)";
            string direction = ascOrDesc ? "asc" : "desc";
            FCVocaPhraseList list = new FCVocaPhraseList();
            list._unitGuid = unitGuid;
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                SqlCeCommand cmd = new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "select * from NewWordList where UnitID = @unitId and DeletedFlag = 0 order by "
                        + order + " " + direction + ", cntId " + direction
                };
                cmd.Parameters.Add("@unitId", unitGuid);
                foreach (DataRow row in SqlCeBase.Query(cmd).Rows)
                {
                    list.PhraseList.Add(new FCVocaPhrase
                    {
                        Key = Convert.ToInt32(row["cntId"]),
                        SrcPhrase = row["headword"].ToString(),
                        Explanation = row["defi"].ToString(),
                        SoundMark = row["phonetic"].ToString(),
                        Note = row["note"].ToString(),
                        UnitID = row["UnitID"].ToString(),
                        AddTime = row["addTime"].ToString(),
                        LastModifiedTime = row["LastModifiedTime"] == DBNull.Value
                            ? string.Empty : Convert.ToDateTime(row["LastModifiedTime"]).ToString("yyyy-MM-dd HH:mm:ss")
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// 添加单词到p.UnitID的生词本（id为p.Key）。已有该单词时：cover为false返回false，为true则覆盖已有的单词
        /// </summary>
        public bool AddPhrase(FCVocaPhrase p, bool cover)
        {
            // IndexOf matches by headword ignoring case, not by Key, so an entry with a different
            // id still counts as already present.
            int index = PhraseList.IndexOf(p);
            if (index >= 0 && !cover)
                return false;

            // When covering, p takes the existing entry's id, so the written word and the list
            // entry it replaces share one id.
            if (index >= 0)
                p.Key = PhraseList[index].Key;
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                SqlCeHelper.WritePhrase(conn, null, p);
            }
            // The list changes only after WritePhrase returns; if it throws, PhraseList stays as
            // it was.
            if (index >= 0)
                PhraseList[index] = p;
            else
                PhraseList.Add(p);
            return true;
        }

        /// <summary>
        /// 只加入内存中的列表（单词已写入数据库）；已有的同一单词被替换
        /// </summary>
        public void AddPhrase(List<FCVocaPhrase> list)
        {
            foreach (FCVocaPhrase p in list)
            {
                // No database work happens here; the words must already be stored.
                int index = PhraseList.IndexOf(p);
                if (index >= 0)
                    PhraseList[index] = p;
                else
                    PhraseList.Add(p);
            }
        }

        public void AddPhrase(List<FCVocaPhrase> list, out int addedCnt)
        {
            AddPhrase(list, out addedCnt, false);
        }

        /// <summary>
        /// 把单词写入本列表的生词本（复制到生词本）：已有的单词跳过，cover为true时覆盖（保留已有单词的id）
        /// </summary>
        /// <param name="addedCnt">写入的单词数</param>
        public void AddPhrase(List<FCVocaPhrase> list, out int addedCnt, bool cover)
        {
            // All writes share one transaction that is committed after the loop; addedCnt counts
            // both new and covered words.
            addedCnt = 0;
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            using (SqlCeTransaction tran = conn.BeginTransaction())
            {
                foreach (FCVocaPhrase p in list)
                {
                    int index = PhraseList.IndexOf(p);
                    // A word repeated within the incoming list is found in PhraseList after its
                    // first copy is added, so later copies are skipped unless cover is true.
                    if (index >= 0 && !cover)
                        continue;

                    // _unitGuid is null for a list made by the constructor or by LoadFromDisk, in
                    // which case p.UnitID is kept as given.
                    if (_unitGuid != null)
                        p.UnitID = _unitGuid;
                    if (index >= 0)
                        p.Key = PhraseList[index].Key;
                    SqlCeHelper.WritePhrase(conn, tran, p);
                    if (index >= 0)
                        PhraseList[index] = p;
                    else
                        PhraseList.Add(p);
                    addedCnt++;
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// 修改p.UnitID的生词本中id为p.Key的单词的释义、音标和附注
        /// </summary>
        public bool EditPharse(FCVocaPhrase p)
        {
            // One timestamp is used for both the database row and the LastModifiedTime string, so
            // the two agree.
            DateTime now = DateTime.Now;
            int updated;
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                SqlCeCommand cmd = new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "update NewWordList set defi = @defi, phonetic = @phonetic, note = @note, LastModifiedTime = @modified where UnitID = @unitId and cntId = @cntId and DeletedFlag = 0"
                };
                cmd.Parameters.Add("@defi", p.Explanation);
                cmd.Parameters.Add("@phonetic", p.SoundMark);
                cmd.Parameters.Add("@note", p.Note);
                cmd.Parameters.Add("@modified", now);
                cmd.Parameters.Add("@unitId", p.UnitID);
                cmd.Parameters.Add("@cntId", p.Key);
                updated = cmd.ExecuteNonQuery();
            }
            // Zero rows means no undeleted word with that id in that notebook; the list is then
            // left unchanged and false is returned.
            if (updated == 0)
                return false;

            p.LastModifiedTime = now.ToString("yyyy-MM-dd HH:mm:ss");
            FCVocaPhrase inList = PhraseList.Find(x => x.Key == p.Key);
            // When p is the list's own object it already holds the new values; otherwise those
            // values are copied into the list entry with the same id.
            if (inList != null && inList != p)
            {
                inList.Explanation = p.Explanation;
                inList.SoundMark = p.SoundMark;
                inList.Note = p.Note;
                inList.LastModifiedTime = p.LastModifiedTime;
            }
            return true;
        }

        /// <summary>
        /// 删除单词：标记为已删除（同步后才真正删除），并从列表中去掉
        /// </summary>
        public void Remove(List<string> keys, string unitGuid)
        {
            DateTime now = DateTime.Now;
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            using (SqlCeTransaction tran = conn.BeginTransaction())
            {
                foreach (string key in keys)
                {
                    int cntId;
                    // Keys that are not integers are skipped; each other key gets its own UPDATE
                    // inside the single transaction.
                    if (!int.TryParse(key, out cntId))
                        continue;
                    SqlCeCommand cmd = new SqlCeCommand
                    {
                        Connection = conn,
                        Transaction = tran,
                        CommandText = "update NewWordList set DeletedFlag = 1, LastModifiedTime = @modified where UnitID = @unitId and cntId = @cntId"
                    };
                    cmd.Parameters.Add("@modified", now);
                    cmd.Parameters.Add("@unitId", unitGuid);
                    cmd.Parameters.Add("@cntId", cntId);
                    cmd.ExecuteNonQuery();
                    // The list entry is removed by id alone, whatever unitGuid was passed.
                    PhraseList.RemoveAll(x => x.Key == cntId);
                }
                tran.Commit();
            }
        }

        /// <summary>
        /// 按id取单词，不存在时返回null
        /// </summary>
        public FCVocaPhrase GetPhrase(string key)
        {
            // Compares the decimal text of Key, so "7" matches id 7 but "007" does not.
            return PhraseList.Find(x => x.Key.ToString() == key);
        }

        /// <summary>
        /// 是否有该单词（不区分大小写）
        /// </summary>
        public bool HasPhraseBySrcPhrase(string src)
        {
            return PhraseList.Exists(x => x.SameHeadword(src));
        }

        /// <summary>
        /// 导出为xml文件（UTF-8），内容为用户输入的文字（已解码），可再导入
        /// </summary>
        public void SaveXmlToDisk(string path)
        {
            // UTF8Encoding(true) writes a byte-order mark; Decode turns HTML entities back into
            // plain text, and null fields become empty elements.
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(true), Indent = true };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("NewWordList");
                foreach (FCVocaPhrase p in PhraseList)
                {
                    writer.WriteStartElement("Phrase");
                    // The element names match what LoadFromDisk reads, with AddTime written as
                    // Date, so an exported file can be imported again.
                    writer.WriteElementString("Eng", Decode(p.SrcPhrase));
                    writer.WriteElementString("Defi", Decode(p.Explanation));
                    writer.WriteElementString("Phonetic", Decode(p.SoundMark));
                    writer.WriteElementString("Date", Decode(p.AddTime));
                    writer.WriteElementString("Note", Decode(p.Note));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// 导出为txt文件（UTF-8，用于背诵）：每行一个单词，“单词  音标  释义  附注”
        /// </summary>
        public void SaveTxtToDisk(string path)
        {
            List<string> lines = new List<string>();
            foreach (FCVocaPhrase p in PhraseList)
            {
                List<string> parts = new List<string>();
                foreach (string field in new string[] { p.SrcPhrase, p.SoundMark, p.Explanation, p.Note })
                {
                    // Line breaks become spaces so each word stays on one line, and empty fields
                    // are dropped; e.g. "apple", "", "n. fruit", "" gives "apple  n. fruit".
                    string text = Decode(field).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();
                    if (text != "")
                        parts.Add(text);
                }
                lines.Add(string.Join("  ", parts.ToArray()));
            }
            File.WriteAllLines(path, lines.ToArray(), new UTF8Encoding(true));
        }

        /// <summary>
        /// 读取导出的xml文件；文件不存在或不是生词本xml时返回null。
        /// 条目中缺少的Defi、Date为null，缺少的Eng、Phonetic、Note为空字符串
        /// </summary>
        public static FCVocaPhraseList LoadFromDisk(string path)
        {
            if (!File.Exists(path))
                return null;

            XmlDocument doc = new XmlDocument();
            // A file that cannot be parsed returns null, just like a wrong root element.
            try
            {
                doc.Load(path);
            }
            catch (Exception)
            {
                return null;
            }
            if (doc.DocumentElement == null || doc.DocumentElement.Name != "NewWordList")
                return null;

            FCVocaPhraseList list = new FCVocaPhraseList();
            // Only Phrase elements directly under the root are read; Key stays 0 and UnitID stays
            // null.
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("Phrase"))
            {
                FCVocaPhrase p = new FCVocaPhrase();
                p.Eng = ElementText(node, "Eng") ?? string.Empty;
                p.Defi = ElementText(node, "Defi");
                p.Date = ElementText(node, "Date");
                p.Phonetic = ElementText(node, "Phonetic") ?? string.Empty;
                p.Note = ElementText(node, "Note") ?? string.Empty;
                // The imported values are copied into the database-side fields, so the entries can
                // be passed to AddPhrase as they are.
                p.SrcPhrase = p.Eng;
                p.Explanation = p.Defi;
                p.SoundMark = p.Phonetic;
                p.AddTime = p.Date;
                list.PhraseList.Add(p);
            }
            return list;
        }

        private static string ElementText(XmlNode node, string name)
        {
            XmlNode child = node.SelectSingleNode(name);
            // SelectSingleNode takes the first child with that name, and InnerText joins all the
            // text inside it.
            return child == null ? null : child.InnerText;
        }

        private static string Decode(string text)
        {
            // Null becomes "" before decoding, so the result is never null.
            return HttpUtility.HtmlDecode(text ?? string.Empty);
        }
    }
}
