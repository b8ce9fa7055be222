/*
 * Wraps SQL Server Compact access for the word-list data. Two general helpers take any connection
 * string and turn every error into null. The rest work on the user's data file named by
 * SettingHelper.ReciteDataFile. OpenDataFile, Query and FindHeadword are internal building blocks
 * that SqlCeHelper also calls, passing its own connection and transaction. Each public method
 * opens its own connection and disposes it before returning, so calls share no connection or
 * state.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 数据文件的基本操作：查询，以及用户数据文件中的词库查找
    /// </summary>
    public static class SqlCeBase
    {
        /// <summary>
        /// OpenDataFile and UpdateDateTimeForExistWord fill {0} with a data file path;
        /// ExecuteDataTable and ExecuteScalar use the caller's connection string instead.
        /// </summary>
        private const string ConnStrFormat = "Data Source={0};encryption mode=platform default;Password=YOUR_DB_PASSWORD;";

        /// <summary>
        /// 执行查询，返回结果表；查询失败（如表不存在）时返回null
        /// </summary>
        public static DataTable ExecuteDataTable(string connStr, string sql)
        {
            // Any exception, whether from opening the file or from running the SQL, becomes a null
            // result.
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connStr))
                {
                    conn.Open();
                    return Query(new SqlCeCommand { Connection = conn, CommandText = sql });
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 执行查询，返回第一行第一列；查询失败时返回null
        /// </summary>
        public static object ExecuteScalar(string connStr, string sql)
        {
            // Null comes back both when the query fails and when it returns no rows; a row whose
            // first column is NULL yields DBNull.Value instead.
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connStr))
                {
                    conn.Open();
                    return new SqlCeCommand { Connection = conn, CommandText = sql }.ExecuteScalar();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 旧版本的单词没有添加时间：给数据文件中没有添加时间的单词以当前时间作为添加和修改时间
        /// </summary>
        public static void UpdateDateTimeForExistWord(string file)
        {
            // Opens the file passed in rather than the configured data file.
            using (SqlCeConnection conn = new SqlCeConnection(string.Format(ConnStrFormat, file)))
            {
                conn.Open();
                SqlCeCommand cmd = new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "update NewWordList set addTime = @addTime, LastModifiedTime = @modified where addTime is null or addTime = ''"
                };
                // addTime is stored as text in yyyy-MM-dd HH:mm:ss form, while LastModifiedTime
                // gets a DateTime value.
                cmd.Parameters.Add("@addTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                cmd.Parameters.Add("@modified", DateTime.Now);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在用户数据文件的词库中查找单词（不区分大小写），返回释义；找不到时cntId为-1，音标和返回值为空
        /// </summary>
        public static string GetPureDefiByHeadword(string word, out int cntId, out string pron)
        {
            using (SqlCeConnection conn = OpenDataFile())
            {
                string defi;
                cntId = FindHeadword(conn, null, word, out defi, out pron);
                return defi;
            }
        }

        /// <summary>
        /// 未删除的生词本，按创建时间排序
        /// </summary>
        public static DataTable GetBookUnit()
        {
            using (SqlCeConnection conn = OpenDataFile())
            {
                return Query(new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "select * from NotebookUnit where DeletedFlag = 0 order by CreateTime"
                });
            }
        }

        /// <summary>
        /// 打开用户数据文件的连接
        /// </summary>
        internal static SqlCeConnection OpenDataFile()
        {
            SqlCeConnection conn = new SqlCeConnection(string.Format(ConnStrFormat, SettingHelper.ReciteDataFile));
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Runs cmd through a SqlCeDataAdapter into a new table; the command's connection and
        /// transaction stay under the caller's control.
        /// </summary>
        internal static DataTable Query(SqlCeCommand cmd)
        {
            DataTable table = new DataTable();
            new SqlCeDataAdapter(cmd).Fill(table);
            return table;
        }

        /// <summary>
        /// 在词库中查找单词（不区分大小写），返回其id，找不到时返回-1
        /// </summary>
        internal static int FindHeadword(SqlCeConnection conn, SqlCeTransaction tran, string word, out string defi, out string pron)
        {
            SqlCeCommand cmd = new SqlCeCommand
            {
                Connection = conn,
                Transaction = tran,
                CommandText = "select cntId, defi, phonetic from VocaPhrase where lower(headword) = lower(@headword) order by cntId"
            };
            // Null becomes an empty string and surrounding spaces are dropped, so "  Apple "
            // matches a stored headword "apple" once both sides are lowercased.
            cmd.Parameters.Add("@headword", (word ?? "").Trim());
            DataTable table = Query(cmd);
            if (table.Rows.Count == 0)
            {
                defi = string.Empty;
                pron = string.Empty;
                return -1;
            }
            // When several entries share a headword, the order by cntId makes the lowest id win.
            DataRow row = table.Rows[0];
            // A NULL defi or phonetic comes out as an empty string through ToString.
            defi = row["defi"].ToString();
            pron = row["phonetic"].ToString();
            return Convert.ToInt32(row["cntId"]);
        }
    }
}
