// A stand-in for the notebook's sync library, its sign-in service and cloud store: no network, no
// password; the cloud store is a folder.
//
// Settings: %AppData%\NewWordList\config\SyncService.ini
//   [Account] CID (default: the system user name), FirstName (default: the CID), LastName (default: "")
//   [Store]   Folder (the cloud folder; default: %AppData%\NewWordList\cloud)
// The cloud folder holds one file per user, <CID>.xml: a DataSet written with its schema, with the
// tables NotebookUnit and NewWordList as in the data file, deleted rows included.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Text;
using Velnetix.Ehc.Core;
using Velnetix.NewWordList;

namespace SkyDriveSyncUtil
{
    public class NWLSyncProxy
    {
        private const string NotebookTable = "NotebookUnit";
        private const string WordTable = "NewWordList";

        // Signed in through SignIn, or by the program handing a signed-in user to StartSync.
        private volatile bool _signedIn;
        // Set while StartSync runs; _stage is then the stage it is in.
        private volatile bool _busy;
        private volatile NWLSyncState _stage = NWLSyncState.OnLine;
        private volatile int _result = (int)NWLSyncErrors.OK;
        // One sync at a time.
        private readonly object _syncLock = new object();

        public NWLSyncProxy()
        {
        }

        /// <summary>
        /// Signs in the account named in the settings by writing it as signed in to the data file.
        /// </summary>
        public void SignIn()
        {
            ConfigManager conf = Settings();
            string cid = Environment.UserName;
            conf.GetValue("Account", "CID", ref cid);
            if (string.IsNullOrEmpty(cid)) cid = string.IsNullOrEmpty(Environment.UserName) ? "user" : Environment.UserName;
            string firstName = cid;
            conf.GetValue("Account", "FirstName", ref firstName);
            string lastName = "";
            conf.GetValue("Account", "LastName", ref lastName);

            SqlCeHelper.UpdateUserInfo_LoginStatus(new UserInfo { CID = cid, FirstName = firstName, LastName = lastName, IsLogin = true });
            _signedIn = true;
        }

        public void Logout()
        {
            _signedIn = false;
        }

        public NWLSyncState GetSyncStatus()
        {
            if (_busy) return _stage;
            return _signedIn ? NWLSyncState.OnLine : NWLSyncState.WaitingSignIn;
        }

        public int GetSyncResult()
        {
            return _result;
        }

        /// <summary>
        /// Syncs the user's notebooks and words with the user's file in the cloud folder, on the
        /// caller's thread. Any failure is caught and reported by GetSyncResult.
        /// </summary>
        public void StartSync(UserInfo user)
        {
            lock (_syncLock)
            {
                // The program hands over the user its data file holds as signed in.
                if (user != null) _signedIn = true;
                _stage = NWLSyncState.DownLoading;
                _busy = true;
                string temp = null;
                try
                {
                    if (user == null || string.IsNullOrEmpty(user.CID)) throw new ArgumentException("no user");

                    string folder = "";
                    Settings().GetValue("Store", "Folder", ref folder);
                    if (folder == "") folder = Path.Combine(IOUtility.AppDataDir, "NewWordList", "cloud");
                    string cloudFile = Path.Combine(folder, FileNameOf(user.CID) + ".xml");

                    DataSet cloud = NewSet();
                    if (File.Exists(cloudFile)) ReadCloud(cloudFile, cloud);

                    _stage = NWLSyncState.Merging;
                    string connStr = string.Format("Data Source={0};encryption mode=platform default;Password=YOUR_DB_PASSWORD;", SettingHelper.ReciteDataFile);
                    DataSet local = NewSet();
                    CopyRows(ReadLocal(connStr, "select * from NotebookUnit"), local.Tables[NotebookTable]);
                    CopyRows(ReadLocal(connStr, "select * from NewWordList"), local.Tables[WordTable]);

                    DataSet merged = NewSet();
                    List<DataRow> notebooksIn = Merge(local.Tables[NotebookTable], cloud.Tables[NotebookTable], merged.Tables[NotebookTable]);
                    List<DataRow> wordsIn = Merge(local.Tables[WordTable], cloud.Tables[WordTable], merged.Tables[WordTable]);
                    WriteLocal(connStr, notebooksIn, wordsIn);

                    _stage = NWLSyncState.Uploading;
                    Directory.CreateDirectory(folder);
                    temp = cloudFile + "." + Guid.NewGuid().ToString("N") + ".tmp";
                    merged.WriteXml(temp, XmlWriteMode.WriteSchema);
                    if (File.Exists(cloudFile)) File.Replace(temp, cloudFile, null);
                    else File.Move(temp, cloudFile);
                    temp = null;

                    ConfigManager status = new ConfigManager(Path.Combine(IOUtility.AppDataDir, "NewWordList\\config\\SkyDriveSyncStatus.ini"), false);
                    status.SetValue(user.CID, "SyncDateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    _result = (int)NWLSyncErrors.OK;
                }
                catch (Exception)
                {
                    _result = (int)NWLSyncErrors.SyncError;
                    try
                    {
                        if (temp != null && File.Exists(temp)) File.Delete(temp);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    _busy = false;
                }
            }
        }

        private static ConfigManager Settings()
        {
            return new ConfigManager(Path.Combine(IOUtility.AppDataDir, "NewWordList", "config", "SyncService.ini"), false);
        }

        private static string FileNameOf(string cid)
        {
            StringBuilder name = new StringBuilder();
            foreach (char c in cid)
                name.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' || c == '@' ? c : '_');
            return name.ToString();
        }

        /// <summary>
        /// The two tables with fixed column types, whatever types the data file or the cloud file
        /// gives them.
        /// </summary>
        private static DataSet NewSet()
        {
            DataSet set = new DataSet("NWLCloud");
            set.CaseSensitive = true;
            DataTable notebooks = set.Tables.Add(NotebookTable);
            AddColumns(notebooks, "GUID", typeof(string), "DisplayName", typeof(string), "CreateTime", typeof(DateTime),
                "LastModifiedTime", typeof(DateTime), "LastModifiedDevice", typeof(string), "DeletedFlag", typeof(bool), "IsReadOnly", typeof(bool));
            notebooks.PrimaryKey = new[] { notebooks.Columns["GUID"] };

            DataTable words = set.Tables.Add(WordTable);
            AddColumns(words, "cntId", typeof(int), "headword", typeof(string), "defi", typeof(string), "addTime", typeof(string),
                "phonetic", typeof(string), "UnitID", typeof(string), "LastModifiedTime", typeof(DateTime), "DeletedFlag", typeof(bool), "note", typeof(string));
            words.PrimaryKey = new[] { words.Columns["UnitID"], words.Columns["cntId"] };
            return set;
        }

        private static void AddColumns(DataTable table, params object[] namesAndTypes)
        {
            for (int i = 0; i < namesAndTypes.Length; i += 2)
            {
                DataColumn column = table.Columns.Add((string)namesAndTypes[i], (Type)namesAndTypes[i + 1]);
                if (column.DataType == typeof(DateTime)) column.DateTimeMode = DataSetDateTime.Unspecified;
            }
        }

        private static DataTable ReadLocal(string connStr, string sql)
        {
            DataTable table = SqlCeBase.ExecuteDataTable(connStr, sql);
            if (table == null) throw new InvalidOperationException("cannot read the data file: " + sql);
            return table;
        }

        private static void ReadCloud(string path, DataSet cloud)
        {
            DataSet file = new DataSet();
            file.ReadXml(path);
            foreach (DataTable table in cloud.Tables)
            {
                if (!file.Tables.Contains(table.TableName)) throw new InvalidDataException("no table " + table.TableName);
                CopyRows(file.Tables[table.TableName], table);
            }
        }

        /// <summary>
        /// Copies the rows into the fixed-type table; the key columns and LastModifiedTime must be there.
        /// </summary>
        private static void CopyRows(DataTable from, DataTable to)
        {
            foreach (DataColumn key in to.PrimaryKey)
                if (!from.Columns.Contains(key.ColumnName)) throw new InvalidDataException("no column " + key.ColumnName);
            if (!from.Columns.Contains("LastModifiedTime")) throw new InvalidDataException("no column LastModifiedTime");

            int[] sourceColumn = new int[to.Columns.Count];
            for (int i = 0; i < sourceColumn.Length; i++)
                sourceColumn[i] = from.Columns.IndexOf(to.Columns[i].ColumnName);
            int deleted = to.Columns.IndexOf("DeletedFlag");
            int readOnly = to.Columns.IndexOf("IsReadOnly");

            to.BeginLoadData();
            foreach (DataRow source in from.Rows)
            {
                object[] values = new object[sourceColumn.Length];
                for (int i = 0; i < values.Length; i++)
                    values[i] = sourceColumn[i] < 0 ? DBNull.Value : ConvertValue(source[sourceColumn[i]], to.Columns[i].DataType);
                if (values[deleted] == DBNull.Value) values[deleted] = false;
                if (readOnly >= 0 && values[readOnly] == DBNull.Value) values[readOnly] = false;
                to.Rows.Add(values);
            }
            to.EndLoadData();
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == null || value == DBNull.Value) return DBNull.Value;
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(int)) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime))
            {
                if (value is string && ((string)value).Trim() == "") return DBNull.Value;
                return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool))
            {
                if (value is bool) return value;
                string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
                bool flag;
                if (bool.TryParse(text, out flag)) return flag;
                return Convert.ToInt64(text, CultureInfo.InvariantCulture) != 0;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static DateTime ModifiedTime(DataRow row)
        {
            return row.IsNull("LastModifiedTime") ? DateTime.MinValue : Convert.ToDateTime(row["LastModifiedTime"]);
        }

        /// <summary>
        /// Fills merged with the union of both sides, the newer row winning for each key (the local
        /// one on a tie). Returns the cloud rows the local side must take: those that won, except
        /// deletions of rows the local side doesn't have.
        /// </summary>
        private static List<DataRow> Merge(DataTable local, DataTable cloud, DataTable merged)
        {
            List<DataRow> toLocal = new List<DataRow>();
            Dictionary<string, DataRow> index = new Dictionary<string, DataRow>(StringComparer.Ordinal);
            merged.BeginLoadData();
            foreach (DataRow row in local.Rows)
                index[KeyOf(row)] = merged.Rows.Add(row.ItemArray);

            foreach (DataRow row in cloud.Rows)
            {
                string key = KeyOf(row);
                DataRow mine;
                if (!index.TryGetValue(key, out mine))
                {
                    index[key] = merged.Rows.Add(row.ItemArray);
                    if (!(bool)row["DeletedFlag"]) toLocal.Add(row);
                }
                else if (ModifiedTime(row) > ModifiedTime(mine))
                {
                    mine.ItemArray = row.ItemArray;
                    toLocal.Add(row);
                }
            }
            merged.EndLoadData();
            return toLocal;
        }

        private static string KeyOf(DataRow row)
        {
            DataColumn[] key = row.Table.PrimaryKey;
            if (key.Length == 1) return Convert.ToString(row[key[0]], CultureInfo.InvariantCulture);
            return Convert.ToString(row[key[0]], CultureInfo.InvariantCulture) + "\n" + Convert.ToString(row[key[1]], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Inserts or replaces the rows in the data file, all in one transaction.
        /// </summary>
        private static void WriteLocal(string connStr, List<DataRow> notebooks, List<DataRow> words)
        {
            if (notebooks.Count == 0 && words.Count == 0) return;

            using (SqlCeConnection conn = new SqlCeConnection(connStr))
            {
                conn.Open();
                using (SqlCeTransaction transaction = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (DataRow row in notebooks)
                        {
                            Execute(conn, transaction, "delete from NotebookUnit where GUID = @GUID", row, "GUID");
                            Execute(conn, transaction, "insert into NotebookUnit (GUID, DisplayName, CreateTime, LastModifiedTime, LastModifiedDevice, DeletedFlag, IsReadOnly) " +
                                "values (@GUID, @DisplayName, @CreateTime, @LastModifiedTime, @LastModifiedDevice, @DeletedFlag, @IsReadOnly)",
                                row, "GUID", "DisplayName", "CreateTime", "LastModifiedTime", "LastModifiedDevice", "DeletedFlag", "IsReadOnly");
                        }
                        foreach (DataRow row in words)
                        {
                            Execute(conn, transaction, "delete from NewWordList where UnitID = @UnitID and cntId = @cntId", row, "UnitID", "cntId");
                            Execute(conn, transaction, "insert into NewWordList (cntId, headword, defi, addTime, phonetic, UnitID, LastModifiedTime, DeletedFlag, note) " +
                                "values (@cntId, @headword, @defi, @addTime, @phonetic, @UnitID, @LastModifiedTime, @DeletedFlag, @note)",
                                row, "cntId", "headword", "defi", "addTime", "phonetic", "UnitID", "LastModifiedTime", "DeletedFlag", "note");
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        private static void Execute(SqlCeConnection conn, SqlCeTransaction transaction, string sql, DataRow row, params string[] columns)
        {
            SqlCeCommand command = new SqlCeCommand();
            command.Connection = conn;
            command.Transaction = transaction;
            command.CommandText = sql;
            foreach (string column in columns)
                command.Parameters.Add("@" + column, row[column]);
            command.ExecuteNonQuery();
        }
    }
}
