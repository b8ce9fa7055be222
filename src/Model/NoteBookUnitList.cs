/*
 * Keeps an in-memory copy of the notebook rows that SqlCeBase.GetBookUnit returns and writes every
 * change straight to the data file. The add, rename and remove methods each write to the database
 * first and then call ReLoad, which builds a new list from the file and swaps it into UnitList.
 * Name checks go through SqlCeHelper.IsNotebookNameTaken before anything is written. A failed
 * check returns false with NameExistsMsg and leaves both the file and UnitList untouched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 未删除的生词本列表，按创建时间排序（系统生词本最先创建，排在最前）
    /// </summary>
    public class NoteBookUnitList
    {
        private const string NameExistsMsg = "生词本名称已存在！";

        /// <summary>
        /// ReLoad replaces this list as a whole rather than editing it in place, so a reference
        /// taken before a write keeps the old rows.
        /// </summary>
        public List<FCNoteBookUnit> UnitList { get; private set; }

        /// <summary>
        /// Reads the data file at once, so the list is usable as soon as it is constructed.
        /// </summary>
        public NoteBookUnitList()
        {
            ReLoad();
        }

        public int Count()
        {
            return UnitList.Count;
        }

        /// <summary>
        /// 按GUID取生词本，不存在时返回null
        /// </summary>
        public FCNoteBookUnit GetNoteBook(string guid)
        {
            // GUIDs are compared with ordinal, case-sensitive string equality, so the text must
            // match exactly as ReLoad read it.
            return UnitList.Find(u => u.GUID == guid);
        }

        /// <summary>
        /// 添加生词本；GUID已存在（如已删除的系统生词本）时覆盖该行。名称已被使用时返回false
        /// </summary>
        public bool AddNewBookUnit(FCNoteBookUnit unit, out string errMsg)
        {
            if (SqlCeHelper.IsNotebookNameTaken(unit.DisplayName, unit.GUID))
            {
                errMsg = NameExistsMsg;
                return false;
            }

            // The stored name is trimmed. The unit is stamped as modified now on this machine, and
            // DeletedFlag is cleared so the written row is marked as not deleted.
            unit.DisplayName = unit.DisplayName.Trim();
            unit.LastModifiedTime = DateTime.Now;
            unit.LastModifiedDevice = Environment.MachineName;
            unit.DeletedFlag = false;
            // The connection is disposed before ReLoad reads the file again.
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                SqlCeHelper.UpdateNotebookUnit_Items(new List<FCNoteBookUnit> { unit }, conn, null);
            }
            ReLoad();
            errMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// Same as the three-argument overload, but the added unit is discarded.
        /// </summary>
        public bool AddNewBookUnit(string name, out string errMsg)
        {
            FCNoteBookUnit newUnit;
            return AddNewBookUnit(name, out errMsg, out newUnit);
        }

        /// <summary>
        /// 以新的GUID添加生词本，newUnit为添加的生词本（失败时为null）
        /// </summary>
        public bool AddNewBookUnit(string name, out string errMsg, out FCNoteBookUnit newUnit)
        {
            // CreateTime is set only on this path; the unit overload keeps whatever CreateTime the
            // caller gave.
            FCNoteBookUnit unit = new FCNoteBookUnit
            {
                GUID = Guid.NewGuid().ToString(),
                DisplayName = name,
                CreateTime = DateTime.Now
            };
            // On success the returned unit is the copy reloaded into UnitList, not the object
            // built above, so it carries the values read back from the file.
            newUnit = AddNewBookUnit(unit, out errMsg) ? GetNoteBook(unit.GUID) : null;
            return newUnit != null;
        }

        /// <summary>
        /// 重命名生词本；名称已被其他生词本使用时返回false
        /// </summary>
        public bool RenameBookUnit(string guid, string name, out string errMsg)
        {
            if (SqlCeHelper.IsNotebookNameTaken(name, guid))
            {
                errMsg = NameExistsMsg;
                return false;
            }

            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            {
                // Only the name, modification time and device are updated, with no transaction. A
                // GUID that matches no row updates nothing and still returns true.
                SqlCeCommand cmd = new SqlCeCommand
                {
                    Connection = conn,
                    CommandText = "update NotebookUnit set DisplayName = @name, LastModifiedTime = @modified, LastModifiedDevice = @device where GUID = @guid"
                };
                cmd.Parameters.Add("@name", name.Trim());
                cmd.Parameters.Add("@modified", DateTime.Now);
                cmd.Parameters.Add("@device", Environment.MachineName);
                cmd.Parameters.Add("@guid", guid);
                cmd.ExecuteNonQuery();
            }
            ReLoad();
            errMsg = string.Empty;
            return true;
        }

        /// <summary>
        /// 删除生词本：生词本和其中的单词标记为已删除（同步后才真正删除），然后重新加载
        /// </summary>
        public void RemoveBookUnit(List<string> guids)
        {
            // One timestamp for the whole batch, so every notebook and word changed here shares
            // the same LastModifiedTime.
            DateTime now = DateTime.Now;
            using (SqlCeConnection conn = SqlCeBase.OpenDataFile())
            using (SqlCeTransaction tran = conn.BeginTransaction())
            {
                foreach (string guid in guids)
                {
                    SqlCeCommand cmd = new SqlCeCommand { Connection = conn, Transaction = tran };
                    cmd.Parameters.Add("@modified", now);
                    cmd.Parameters.Add("@device", Environment.MachineName);
                    cmd.Parameters.Add("@guid", guid);
                    cmd.CommandText = "update NotebookUnit set DeletedFlag = 1, LastModifiedTime = @modified, LastModifiedDevice = @device where GUID = @guid";
                    cmd.ExecuteNonQuery();
                    // Only words that are still live get the new timestamp; words that were
                    // already deleted keep their earlier LastModifiedTime.
                    cmd.CommandText = "update NewWordList set DeletedFlag = 1, LastModifiedTime = @modified where UnitID = @guid and DeletedFlag = 0";
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
            ReLoad();
        }

        public void ReLoad()
        {
            List<FCNoteBookUnit> list = new List<FCNoteBookUnit>();
            // Rows keep the order in which GetBookUnit returns them.
            foreach (DataRow row in SqlCeBase.GetBookUnit().Rows)
            {
                list.Add(new FCNoteBookUnit
                {
                    GUID = row["GUID"].ToString(),
                    DisplayName = row["DisplayName"].ToString(),
                    CreateTime = ToDateTime(row["CreateTime"]),
                    LastModifiedTime = ToDateTime(row["LastModifiedTime"]),
                    LastModifiedDevice = row["LastModifiedDevice"].ToString(),
                    DeletedFlag = Convert.ToBoolean(row["DeletedFlag"]),
                    IsReadOnly = Convert.ToBoolean(row["IsReadOnly"])
                });
            }
            UnitList = list;
        }

        private static DateTime ToDateTime(object value)
        {
            // A NULL date column becomes DateTime.MinValue, because Convert.ToDateTime would throw
            // on DBNull.
            return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
        }
    }
}
