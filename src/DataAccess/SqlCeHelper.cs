/*
 * Reads and writes the user's data file: new-word entries, notebooks, review records, logged-in
 * users and per-module sync state. Most writes go through Upsert, which tries an update keyed on
 * the row's identity and falls back to an insert when nothing matched. Public methods open their
 * own connection through SqlCeBase.OpenDataFile, while the list writers take the caller's
 * connection and transaction so several lists can be saved as one unit. Phrase imports run in one
 * transaction that writes the update list before the add list, taking new ids from
 * GetNextNewWordId, which checks the dictionary table before allocating a fresh id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using SkyDriveSyncUtil;
using Velnetix.NewWordList.V3.ComponentModel;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 用户数据文件的读写：单词、生词本、背单词记录、登录用户和同步状态
    /// </summary>
    public static class SqlCeHelper
    {
        /// <summary>
        /// Followed by a counter starting at 1 in GetNextNewImportedName.
        /// </summary>
        private const string ImportedNamePrefix = "导入的生词本";

        /// <summary>
        /// 标记数据有改动，需要同步：每个用户在该模块的同步状态设为HasNew
        /// </summary>
        public static void HasNewForSync(string module)
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                // Every user row gets HasNew for the module, and with no users nothing is written.
                // Each status write is a separate statement outside any transaction.
                DataTable users = SqlCeBase.Query(new SqlCeCommand { Connection = conn, CommandText = "select CID from UserInfo" });
                foreach (DataRow row in users.Rows)
                    WriteSyncStatus(conn, module, row["CID"].ToString(), (int)NWLSyncState.HasNew);
            }
        }

        /// <summary>
        /// 按词库id取单词，释义和音标由out参数返回；找不到时都为空
        /// </summary>
        public static string GetWordAndDefiByIdx(int idx, out string defi, out string pron)
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                SqlCeCommand cmd = new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "select headword, defi, phonetic from VocaPhrase where cntId = @cntId"
                };
                // Looks only in the dictionary table VocaPhrase, not in NewWordList.
                cmd.Parameters.Add("@cntId", idx);
                DataTable table = SqlCeBase.Query(cmd);
                // A missing id gives three empty strings rather than null.
                if (table.Rows.Count == 0)
                {
                    defi = string.Empty;
                    pron = string.Empty;
                    return string.Empty;
                }
                defi = table.Rows[0]["defi"].ToString();
                pron = table.Rows[0]["phonetic"].ToString();
                return table.Rows[0]["headword"].ToString();
            }
        }

        /// <summary>
        /// 写入生词本（按GUID插入或覆盖）
        /// </summary>
        public static void UpdateNotebookUnit_Items(List<FCNoteBookUnit> items, SqlCeConnection conn, SqlCeTransaction tran)
        {
            // Each item gets a fresh command whose parameters serve both the update and the insert
            // in Upsert. An empty list writes nothing, and nothing here commits tran.
            foreach (FCNoteBookUnit unit in items)
            {
                SqlCeCommand cmd = new SqlCeCommand { Connection = conn, Transaction = tran };
                cmd.Parameters.Add("@guid", unit.GUID);
                cmd.Parameters.Add("@name", unit.DisplayName);
                cmd.Parameters.Add("@created", unit.CreateTime);
                cmd.Parameters.Add("@modified", unit.LastModifiedTime);
                cmd.Parameters.Add("@device", unit.LastModifiedDevice);
                cmd.Parameters.Add("@deleted", unit.DeletedFlag);
                cmd.Parameters.Add("@readOnly", unit.IsReadOnly);
                // GUID identifies the row, so writing a unit that is already present replaces all
                // its other columns, DeletedFlag included.
                Upsert(cmd,
                    "update NotebookUnit set DisplayName = @name, CreateTime = @created, LastModifiedTime = @modified, LastModifiedDevice = @device, DeletedFlag = @deleted, IsReadOnly = @readOnly where GUID = @guid",
                    "insert into NotebookUnit (GUID, DisplayName, CreateTime, LastModifiedTime, LastModifiedDevice, DeletedFlag, IsReadOnly) values (@guid, @name, @created, @modified, @device, @deleted, @readOnly)");
            }
        }

        /// <summary>
        /// 写入背单词记录（按cntId插入或覆盖）
        /// </summary>
        public static void UpdateVocaModel_Items(List<VocaModel> items, SqlCeConnection conn, SqlCeTransaction tran)
        {
            foreach (VocaModel model in items)
            {
                SqlCeCommand cmd = new SqlCeCommand { Connection = conn, Transaction = tran };
                cmd.Parameters.Add("@cntId", model.cntId);
                cmd.Parameters.Add("@lastAttempt", model.lastAttempt);
                cmd.Parameters.Add("@learnedness", model.learnedness);
                cmd.Parameters.Add("@rate", model.rateOfIncrease);
                cmd.Parameters.Add("@nextRate", model.nextRateOfIncrease);
                cmd.Parameters.Add("@bucket", model.preBucket);
                // Keyed by cntId alone, giving one review record per word id.
                Upsert(cmd,
                    "update VocaModel set lastAttempt = @lastAttempt, learnedness = @learnedness, rateOfIncrease = @rate, nextRateOfIncrease = @nextRate, previousBucket = @bucket where cntId = @cntId",
                    "insert into VocaModel (cntId, lastAttempt, learnedness, rateOfIncrease, nextRateOfIncrease, previousBucket) values (@cntId, @lastAttempt, @learnedness, @rate, @nextRate, @bucket)");
            }
        }

        /// <summary>
        /// 写入背单词记录所对应的单词（按cntId插入或覆盖）
        /// </summary>
        public static void UpdateModelHeadwords_Items(List<ModelHeadword> items, SqlCeConnection conn, SqlCeTransaction tran)
        {
            foreach (ModelHeadword item in items)
            {
                SqlCeCommand cmd = new SqlCeCommand { Connection = conn, Transaction = tran };
                cmd.Parameters.Add("@cntId", item.cntId);
                cmd.Parameters.Add("@headword", item.headWord);
                // An existing cntId only has its headword changed.
                Upsert(cmd,
                    "update ModelHeadwords set headword = @headword where cntId = @cntId",
                    "insert into ModelHeadwords (cntId, headword) values (@cntId, @headword)");
            }
        }

        /// <summary>
        /// 导入到当前生词本：update中的单词按UnitID和Key覆盖，add中的单词取得id后加入；全部成功或全部不做
        /// </summary>
        public static bool AddAndUpdatePhraseToMergeNWL(List<FCVocaPhrase> update, List<FCVocaPhrase> add)
        {
            // Same body as AddAndUpdatePhraseInNWL. Both return false, with nothing committed, if
            // any write throws.
            return AddAndUpdatePhrases(update, add);
        }

        /// <summary>
        /// 导入到新的生词本，同AddAndUpdatePhraseToMergeNWL
        /// </summary>
        public static bool AddAndUpdatePhraseInNWL(List<FCVocaPhrase> update, List<FCVocaPhrase> add)
        {
            return AddAndUpdatePhrases(update, add);
        }

        /// <summary>
        /// 标记生词本在当前时间被修改
        /// </summary>
        public static void UpdateNotebookUnit_Item(string guid)
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                SqlCeCommand cmd = new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "update NotebookUnit set LastModifiedTime = @modified, LastModifiedDevice = @device where GUID = @guid"
                };
                // Stamps the current time and this machine's name; an unknown guid updates no row
                // and inserts nothing.
                cmd.Parameters.Add("@modified", DateTime.Now);
                cmd.Parameters.Add("@device", Environment.MachineName);
                cmd.Parameters.Add("@guid", guid);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 导入新生词本时的名称：“导入的生词本1”、“导入的生词本2”……中第一个未被使用的
        /// </summary>
        public static string GetNextNewImportedName()
        {
            // Tries the prefix with 1, then 2, 3 and so on until a name is free. If the prefix
            // with 1 and with 2 are both held by undeleted notebooks, the result ends in 3. Each
            // try reruns the notebook query.
            for (int i = 1; ; i++)
            {
                string name = ImportedNamePrefix + i;
                if (!IsNotebookNameTaken(name, null))
                    return name;
            }
        }

        /// <summary>
        /// 新单词的id：词库中有该单词时为其词库id，否则为1000000以上的新id
        /// </summary>
        public static int GetNextNewWordId(string headword)
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                // Wraps the private overload with a connection of its own and no transaction.
                return GetNextNewWordId(conn, null, headword);
            }
        }

        /// <summary>
        /// 已登录的用户及其生词本同步状态；没有已登录用户时返回null
        /// </summary>
        public static UserInfo GetUserInfo_LoggedIn()
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                DataTable users = SqlCeBase.Query(new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "select CID, FirstName, LastName from UserInfo where IsLogin = 1"
                });
                // Only the first row is used if several have IsLogin = 1.
                if (users.Rows.Count == 0)
                    return null;

                UserInfo user = new UserInfo
                {
                    CID = users.Rows[0]["CID"].ToString(),
                    FirstName = users.Rows[0]["FirstName"].ToString(),
                    LastName = users.Rows[0]["LastName"].ToString(),
                    IsLogin = true
                };
                SqlCeCommand cmd = new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "select Status from SyncStatus where Module = @module and CID = @cid"
                };
                // Sync status is read for the NewWordList module only.
                cmd.Parameters.Add("@module", "NewWordList");
                cmd.Parameters.Add("@cid", user.CID);
                object status = cmd.ExecuteScalar();
                // Without a status row, or with a NULL status, SyncStatus keeps whatever default
                // UserInfo gives it.
                if (status != null && status != DBNull.Value)
                    user.SyncStatus = Convert.ToInt32(status);
                return user;
            }
        }

        /// <summary>
        /// 保存用户的姓名和登录状态（按CID插入或覆盖）
        /// </summary>
        public static void UpdateUserInfo_LoginStatus(UserInfo user)
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                SqlCeCommand cmd = new SqlCeCommand { Connection = conn };
                cmd.Parameters.Add("@cid", user.CID);
                cmd.Parameters.Add("@firstName", user.FirstName);
                cmd.Parameters.Add("@lastName", user.LastName);
                cmd.Parameters.Add("@isLogin", user.IsLogin);
                // CID identifies the user; a new CID is inserted with the given name and login
                // flag.
                Upsert(cmd,
                    "update UserInfo set FirstName = @firstName, LastName = @lastName, IsLogin = @isLogin where CID = @cid",
                    "insert into UserInfo (CID, FirstName, LastName, IsLogin) values (@cid, @firstName, @lastName, @isLogin)");
            }
        }

        /// <summary>
        /// 所有用户设为未登录
        /// </summary>
        public static void UpdateUserInfo_LogoffAll()
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                // Clears the login flag on every user row, with no filter.
                new SqlCeCommand { Connection = conn, CommandText = "update UserInfo set IsLogin = 0" }.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 保存用户在该模块的同步状态
        /// </summary>
        public static void UpdateUserInfo_SyncStatus(string module, string cid, int state)
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                // A single status write on its own connection; HasNewForSync uses the same helper
                // for each user.
                WriteSyncStatus(conn, module, cid, state);
            }
        }

        /// <summary>
        /// 同步完成后，删除标记为已删除的单词和生词本
        /// </summary>
        public static void RemoveFromNewWordListAndNotebookUnit_DeletedItems()
        {
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            using (SqlCeTransaction tran = conn.BeginTransaction())
            {
                // Both deletes share one transaction, so words and notebooks are purged together;
                // if either throws, Commit is never reached.
                new SqlCeCommand { Connection = conn, Transaction = tran, CommandText = "delete from NewWordList where DeletedFlag = 1" }.ExecuteNonQuery();
                new SqlCeCommand { Connection = conn, Transaction = tran, CommandText = "delete from NotebookUnit where DeletedFlag = 1" }.ExecuteNonQuery();
                tran.Commit();
            }
        }

        /// <summary>
        /// 写入一个单词（按UnitID和Key插入或覆盖，已删除的行恢复），修改时间为当前时间
        /// </summary>
        internal static void WritePhrase(SqlCeConnection conn, SqlCeTransaction tran, FCVocaPhrase p)
        {
            // One timestamp feeds both the text copy on p and the DateTime written to the row, so
            // the two agree to the second.
            DateTime now = DateTime.Now;
            // p is changed in place, so the caller's object carries the new modification time
            // afterwards.
            p.LastModifiedTime = now.ToString("yyyy-MM-dd HH:mm:ss");
            SqlCeCommand cmd = new SqlCeCommand { Connection = conn, Transaction = tran };
            cmd.Parameters.Add("@cntId", p.Key);
            cmd.Parameters.Add("@unitId", p.UnitID);
            cmd.Parameters.Add("@headword", p.SrcPhrase);
            cmd.Parameters.Add("@defi", p.Explanation);
            cmd.Parameters.Add("@phonetic", p.SoundMark);
            cmd.Parameters.Add("@note", p.Note);
            cmd.Parameters.Add("@addTime", p.AddTime);
            cmd.Parameters.Add("@modified", now);
            // A row matches only when both UnitID and cntId match, so the same word id can live in
            // several notebooks. An update also sets DeletedFlag back to 0, bringing a deleted
            // entry back.
            Upsert(cmd,
                "update NewWordList set headword = @headword, defi = @defi, phonetic = @phonetic, note = @note, addTime = @addTime, LastModifiedTime = @modified, DeletedFlag = 0 where UnitID = @unitId and cntId = @cntId",
                "insert into NewWordList (cntId, headword, defi, addTime, phonetic, UnitID, LastModifiedTime, DeletedFlag, note) values (@cntId, @headword, @defi, @addTime, @phonetic, @unitId, @modified, 0, @note)");
        }

        /// <summary>
        /// 未删除的生词本中是否已有该名称（不区分大小写，忽略前后空格）；exceptGuid的生词本除外
        /// </summary>
        internal static bool IsNotebookNameTaken(string name, string exceptGuid)
        {
            // Only undeleted notebooks are checked, since GetBookUnit filters on DeletedFlag = 0,
            // and each call opens a new connection.
            DataTable units = SqlCeBase.GetBookUnit();
            foreach (DataRow row in units.Rows)
            {
                // With exceptGuid null every row is compared. Names are trimmed and compared
                // case-insensitively, so " Words " clashes with "words".
                if (row["GUID"].ToString() != exceptGuid
                    && string.Equals(row["DisplayName"].ToString().Trim(), (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private static bool AddAndUpdatePhrases(List<FCVocaPhrase> update, List<FCVocaPhrase> add)
        {
            try
            {
                using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
                using (SqlCeTransaction tran = conn.BeginTransaction())
                {
                    // Updates go first, and any that insert a new row raise the maximum cntId seen
                    // by the id lookup below.
                    foreach (FCVocaPhrase p in update)
                        WritePhrase(conn, tran, p);

                    // 同一批中重复的单词用同一个id，后面的覆盖前面的
                    Dictionary<string, int> batchIds = new Dictionary<string, int>();
                    foreach (FCVocaPhrase p in add)
                    {
                        // The batch key is the headword uppercased, with null treated as empty, so
                        // "Apple" and "APPLE" in one add list share an id.
                        string head = (p.SrcPhrase ?? "").ToUpper();
                        int id;
                        if (!batchIds.TryGetValue(head, out id))
                        {
                            // Runs inside tran, so rows inserted earlier in this batch count
                            // toward the maximum id. Two new words in a row, with a table maximum
                            // of 1000005, get 1000006 and then 1000007.
                            id = GetNextNewWordId(conn, tran, p.SrcPhrase);
                            batchIds.Add(head, id);
                        }
                        // Key is overwritten on the caller's object before it is written.
                        p.Key = id;
                        WritePhrase(conn, tran, p);
                    }
                    tran.Commit();
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception lands here; the transaction is disposed without Commit, so none of
                // the batch is kept.
                return false;
            }
        }

        private static int GetNextNewWordId(SqlCeConnection conn, SqlCeTransaction tran, string headword)
        {
            string defi, pron;
            // A dictionary hit returns the dictionary id, so the same word gets the same id in
            // every notebook.
            int cntId = SqlCeBase.FindHeadword(conn, tran, headword, out defi, out pron);
            if (cntId != -1)
                return cntId;

            object max = new SqlCeCommand { Connection = conn, Transaction = tran, CommandText = "select max(cntId) from NewWordList" }.ExecuteScalar();
            // An empty NewWordList gives NULL from max, which is treated as 0.
            int maxId = max == null || max == DBNull.Value ? 0 : Convert.ToInt32(max);
            // New ids stay above 1000000: a maximum of 42, or none at all, yields 1000001, while a
            // maximum of 1000005 yields 1000006.
            return maxId > 1000000 ? maxId + 1 : 1000001;
        }

        private static void WriteSyncStatus(SqlCeConnection conn, string module, string cid, int state)
        {
            // Keyed by module and CID together, so each user has one status per module.
            SqlCeCommand cmd = new SqlCeCommand { Connection = conn };
            cmd.Parameters.Add("@module", module);
            cmd.Parameters.Add("@cid", cid);
            cmd.Parameters.Add("@status", state);
            Upsert(cmd,
                "update SyncStatus set Status = @status where Module = @module and CID = @cid",
                "insert into SyncStatus (Module, CID, Status) values (@module, @cid, @status)");
        }

        /// <summary>
        /// 先按updateSql更新，没有更新到行时按insertSql插入；两者使用cmd中相同的参数
        /// </summary>
        private static void Upsert(SqlCeCommand cmd, string updateSql, string insertSql)
        {
            // The update runs first, and the insert runs only when it touches zero rows. Both
            // reuse the same parameter collection, so every parameter either statement names must
            // already be on cmd.
            cmd.CommandText = updateSql;
            if (cmd.ExecuteNonQuery() == 0)
            {
                cmd.CommandText = insertSql;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
