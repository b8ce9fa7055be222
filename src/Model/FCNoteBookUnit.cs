/*
 * Holds one notebook's id, display name, times, last device and flags. Default builds the system
 * notebook with the fixed GUID "1000".
 */
using System;

namespace Velnetix.NewWordList
{
    /// <summary>
    /// 生词本（NotebookUnit表的一行）
    /// </summary>
    public class FCNoteBookUnit
    {
        public string GUID { get; set; }
        public string DisplayName { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime LastModifiedTime { get; set; }
        public string LastModifiedDevice { get; set; }
        public bool DeletedFlag { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 系统生词本，不可改名和删除；每次取得一个新的对象，时间为当前时间
        /// </summary>
        public static FCNoteBookUnit Default
        {
            get
            {
                // A fresh object is built on every read, so two reads differ in their times and
                // changing one object leaves others untouched; DeletedFlag and IsReadOnly stay
                // false.
                return new FCNoteBookUnit
                {
                    GUID = "1000",
                    DisplayName = "默认生词本",
                    CreateTime = DateTime.Now,
                    LastModifiedTime = DateTime.Now,
                    LastModifiedDevice = Environment.MachineName
                };
            }
        }
    }
}
