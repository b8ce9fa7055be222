/*
 * Migrates the user's word-list database file to the current data layout, either silently or
 * behind a small progress dialog. HandleDataFile parses the stored version and picks one of three
 * routes. A missing or unparsable version replaces the file with the base template. Otherwise one
 * of two migrations backs the file up, puts a fresh template copy in its place, and copies the old
 * rows from the backup into it, re-keying words and learning progress by their index in the
 * English dictionary. In dialog mode the work runs on a worker thread started at Load and reports
 * through SetArgsAndRePaint, which marshals to the UI thread with BeginInvoke; in background mode
 * the constructor does the work and exits the process on success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Velnetix.Ehc.Core;
using Velnetix.Ehc.UI.Controls;
using Velnetix.EhcData;
using Velnetix.NewWordList.V3.ComponentModel;
using System.IO;
using System.Data.SqlServerCe;
using System.Reflection;
using System.Threading;
using System.Data;
using Microsoft.VisualBasic;

namespace Velnetix.NewWordList
{
    public class HotFixFrm : NewWordListBaseForm
    {
        /// <summary>
        /// When true, each migrated word keeps its old DeletedFlag, UnitID and LastModifiedTime;
        /// when false those become 0, "1000" and the parsed add time. HandleDataFileV13andV20Helper
        /// may turn it on after reading NotebookUnit, and it then stays on for the rest of the
        /// form's life.
        /// </summary>
        bool isAfterAddingNotebook = false;
        /// <summary>
        /// Time of the last progress post. SetTextToShow posts at most once per second measured
        /// from here, and each helper resets it when it starts.
        /// </summary>
        DateTime startTime;
        /// <summary>
        /// Records which of the two progress texts SetTextToShow showed last, so that successive
        /// posts alternate between them.
        /// </summary>
        bool isStr1 = false;
        /// <summary>
        /// Stored data-file version as text, given by the caller; HandleDataFile parses it into
        /// inVersion.
        /// </summary>
        string currentVersion = null;

        /// <summary>
        /// When true, nothing calls SetArgsAndRePaint or SetTextToShow, and the migration catch
        /// blocks rethrow instead of showing an error. The constructor sets it from its argument
        /// and clears it before building the window.
        /// </summary>
        bool BackgroundUpdate = false;

        /// <summary>
        /// Parsed form of currentVersion. The migrations return without work while it is null, and
        /// the helpers read it to choose the VocaPhrase and tbTemp columns and to decide whether
        /// the note column is copied.
        /// </summary>
        Version inVersion;

        private System.ComponentModel.IContainer components = null;
        private EhcBorderPanel pnlContainer;
        private System.Windows.Forms.Panel pnlTitle;
        public System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.PictureBox ptbError;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTip;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;

        public string VERSION_LASTEST
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            }
        }


        /// <summary>
        /// Argument array last handed to BeginInvoke; SetArgsAndRePaint replaces it on every call.
        /// </summary>
        private object[] args = new object[3];

        /// <summary>
        /// inCurrentVersion is the stored version of the data file. With backgroundupdate set, the
        /// constructor runs the migration itself without a window and ends the process as soon as
        /// one attempt succeeds.
        /// </summary>
        public HotFixFrm(string inCurrentVersion, bool isAfterAddingNotebook = false, bool backgroundupdate = false)
        {
            BackgroundUpdate = backgroundupdate;

            this.isAfterAddingNotebook = isAfterAddingNotebook;

            // maxCount counts failed background attempts and j is the last attempt index, so the
            // loop allows three tries, numbered 0, 1 and 2.
            int maxCount = 0, j = 2;

            currentVersion = inCurrentVersion;

            // In background mode no window is built. HandleDataFile runs here up to three times
            // (maxCount 0, 1, 2), sleeping one second after each exception. The first success ends
            // the whole process with Environment.Exit(0); construction goes on to build the form,
            // which tries once more, only after three failures.
            if (BackgroundUpdate)
            {
                while (maxCount <= j)
                {
                    try
                    {
                        HandleDataFile();
                    }
                    catch
                    {
                        maxCount++;
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }

                    Environment.Exit(0);
                }
                // The form's own attempt shows its progress and its failure.
                BackgroundUpdate = false;
            }

            // Double-buffered user painting, with all painting done in WM_PAINT, so the frequently
            // changing progress text is redrawn in one pass.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.SuspendLayout();

            InitializeComponent();
            _movingHelper = new FormMover(this, pnlTitle);

            // Set after InitializeComponent, so this 340 by 130 size replaces the designer's 488
            // by 273 client size.
            this.Width = 340;
            this.Height = 130;
            this.ResumeLayout();
        }



        /// <summary>
        /// Chooses the route from currentVersion. Empty or unparsable text goes to
        /// HandleDataFileWithWrongVersion; otherwise the parsed version picks one of the two
        /// migrations. The form runs this on a worker thread from Load, and background mode calls
        /// it from the constructor.
        /// </summary>
        private void HandleDataFile()
        {
            if (String.IsNullOrEmpty(currentVersion))
            {
                HandleDataFileWithWrongVersion();
                return;
            }

            try
            {
                // new Version needs two to four numeric parts, such as "2.1" or "2.1.3"; text such
                // as "2" or "v2.1" throws and is handled exactly like an empty version.
                inVersion = new Version(currentVersion);
            }
            catch (Exception)
            {
                HandleDataFileWithWrongVersion();
                return;
            }

            // Worked cases: 3.0 and 2.2 go to the newer migration; 2.1, 2.0 and 1.9 fall through
            // to the older one, since 2.1 fails Minor > 1 and 1.9 fails Major > 1.
            if (inVersion.Major >= 3 ||
                (inVersion.Major > 1 && inVersion.Minor > 1))
            {
                HandleDataFileAboveV21();
                return;
            }

            HandleDataFileV13andV20();
        }

        /// <summary>
        /// No migration takes place here. The user's file is saved under a timestamped .bak name,
        /// replaced by a copy of the base template, and stamped with the current version, so the
        /// old rows remain only in the backup. Nothing here catches exceptions, so any failure goes
        /// straight to the caller.
        /// </summary>
        private void HandleDataFileWithWrongVersion()
        {
            // The backup name is the data file path followed by a 12-digit local timestamp and
            // .bak. File.Copy without overwrite throws when that name already exists, for example
            // when two runs fall in the same second.
            var reciteDatabaseCopy = SettingHelper.ReciteDataFile + string.Format(".{0}.bak", DateTime.Now.ToString("yyMMddHHmmss"));
            // The copy comes before the delete, so the user's file is never removed without a
            // backup on disk.
            File.Copy(SettingHelper.ReciteDataFile, reciteDatabaseCopy);
            File.Delete(SettingHelper.ReciteDataFile);
            File.Copy(SettingHelper.RicteBaseFile, SettingHelper.ReciteDataFile);
            SqlCeBase.UpdateDateTimeForExistWord(SettingHelper.ReciteDataFile);

            SettingHelper.ReciteDataVersion = VERSION_LASTEST;
        }

        /// <summary>
        /// Migration for files of version 2.2 or above, or of any major version 3 or higher. It
        /// backs up the user's file, swaps in a template copy, finds the dictionary folder, and
        /// lets HandleDataFileV21AboveHelper copy rows from the backup into the new file.
        /// </summary>
        private void HandleDataFileAboveV21()
        {
            if (inVersion == null)
            {
                return;
            }
            string str1 = "正在更新数据.";
            if (!BackgroundUpdate)
            {
                // First progress text, with the button hidden so the dialog cannot be closed
                // mid-update.
                SetArgsAndRePaint(str1, false);
            }


            var reciteDatabasePath = SettingHelper.ReciteDataFile;
            var reciteDatabaseCopy = SettingHelper.ReciteDataFile +
                                     string.Format(".{0}.bak", DateTime.Now.ToString("yyMMddHHmmss"));
            // Backup, delete and template copy must run in this order: the helper below reads the
            // old rows from the backup path and writes them into the template copy that now sits
            // at the data file path.
            File.Copy(SettingHelper.ReciteDataFile, reciteDatabaseCopy);
            File.Delete(SettingHelper.ReciteDataFile);
            File.Copy(SettingHelper.RicteBaseFile, SettingHelper.ReciteDataFile);
            //更新所有单词的创建时间
            try
            {
                // A failure here is ignored, so the migration still runs on the template copy.
                SqlCeBase.UpdateDateTimeForExistWord(SettingHelper.ReciteDataFile);
            }
            catch (Exception)
            { }

            // The dictionary search starts from the directory that holds the executing assembly.
            string exeLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string s_CurPath = System.IO.Path.GetDirectoryName(exeLocation);
            string full_path = System.IO.Path.GetFullPath(s_CurPath);
            // The loop walks up one directory per pass from the assembly folder until BingDict.exe
            // is found. If it reaches the root of the assembly's drive, it gives up and falls back
            // to the relative "..\\..\\", which then resolves against the working directory.
            int depth = 0;
            string up_dir = "";
            //查找词典程序所在目录
            do
            {
                up_dir = "";
                for (int i = 0; i < depth; ++i)
                    up_dir += "..\\";

                full_path = Path.GetFullPath(s_CurPath + up_dir);
                if (File.Exists(Path.Combine(full_path, "BingDict.exe")))
                    break;
                if (full_path == Path.GetPathRoot(full_path))
                {
                    full_path = "..\\..\\";
                    break;
                }
                ++depth;
            }
            while (true);
            // The path is built with Path.DirectorySeparatorChar under the folder found above.
            // BinaryIndexDict is created inside the try below, so any exception from opening it
            // takes the same restore path as a failed migration.
            var dictPath = Path.Combine(full_path, "data" + Path.DirectorySeparatorChar + "EN" + Path.DirectorySeparatorChar + "eng");

            try
            {
                BinaryIndexDict engDict = new BinaryIndexDict(dictPath);

                // Argument order matters: the first file is read for the old rows and the second
                // receives them, so the backup goes first and the live data file second.
                HandleDataFileV21AboveHelper(reciteDatabaseCopy, SettingHelper.ReciteDataFile,
                    new WordDefiSearcherByIdx(SqlCeHelper.GetWordAndDefiByIdx), engDict, SqlCeBase.GetPureDefiByHeadword);

                // Reached only when the helper returned without an exception.
                SettingHelper.ReciteDataVersion = VERSION_LASTEST;
                if (!BackgroundUpdate)
                {
                    SetArgsAndRePaint("数据更新成功!", true);
                }
            }
            catch (Exception err)
            {
                // A failed migration puts the user's data back and keeps the stored version, so
                // the next start tries again. The user sees the error with a Close button; in the
                // background the failure goes to the constructor's attempts.
                File.Copy(reciteDatabaseCopy, SettingHelper.ReciteDataFile, true);
                if (!BackgroundUpdate)
                {
                    SetArgsAndRePaint("数据更新时产生错误!", true, false);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Looks a word up by dictionary id, returning a string and handing back the definition and
        /// pronunciation through out parameters; HandleDataFileV13andV20Helper stores the returned
        /// string as the headword.
        /// </summary>
        public delegate string WordDefiSearcherByIdx(int idx, out string defiString, out string pron);

        /// <summary>
        /// Looks a headword up, returning a string and giving back its id and pronunciation through
        /// out parameters; HandleDataFileV13andV20Helper treats an id of -1 as no match.
        /// </summary>
        public delegate string WordDefiSearcherByWord(string word, out int cntId, out string pron);

        /// <summary>
        /// Copies learning progress (VocaModel), notebook units and the word list (NewWordList)
        /// from the file at reciteDataFile into the file at reciteBaseFile, re-keying each word by
        /// its index in engDict. All reads are done first through reciteConStr. All writes go
        /// through one connection on reciteBaseConStr in two transactions, first the word list,
        /// then progress, headwords and units. Progress rows not matched to a dictionary word are
        /// parked by old id and settled while the word list is written.
        /// </summary>
        public void HandleDataFileV21AboveHelper(string reciteDataFile, string reciteBaseFile,
            WordDefiSearcherByIdx findWordDefiByIdx, BinaryIndexDict engDict, WordDefiSearcherByWord findWordDefiByWord)
        {
            // The two progress texts that SetTextToShow alternates between.
            string str1 = "正在更新数据.";
            string str2 = "正在更新数据..";
            // Resetting the throttle means the first progress post comes no sooner than one second
            // from here.
            startTime = DateTime.Now;
            isStr1 = true;
            DataTable table, table4;
            DataTable table3 = null;

            var vocaModelDict = new Dictionary<int, VocaModel>();
            var headwordDict = new Dictionary<int, ModelHeadword>();
            // Keyed by GUID, so a repeated GUID keeps its first row.
            var noteBookUnitDict = new Dictionary<string, FCNoteBookUnit>();

            // Old cntId to headword, taken from the source's ModelHeadwords table; for a repeated
            // id the first row wins.
            var cntIdHeadWordDict = new Dictionary<int, string>();
            // reciteConStr opens the file passed first and reciteBaseConStr the file passed
            // second; rows are read through the first and written through the second.
            string reciteConStr = string.Format("Data Source={0};encryption mode=platform default;Password=YOUR_DB_PASSWORD;", reciteDataFile);
            string reciteBaseConStr = string.Format("Data Source={0};encryption mode=platform default;Password=YOUR_DB_PASSWORD;", reciteBaseFile);

            string sql = "select * from VocaModel";

            // Every source table is read fully into memory before the target connection opens.
            table = SqlCeBase.ExecuteDataTable(reciteConStr, sql);

            sql = "select * from ModelHeadwords";
            table4 = SqlCeBase.ExecuteDataTable(reciteConStr, sql);
            int cntId;
            foreach (DataRow row in table4.Rows)
            {
                cntId = Convert.ToInt32(row["cntId"]);
                if (!cntIdHeadWordDict.ContainsKey(cntId))
                {
                    cntIdHeadWordDict.Add(cntId, row["headword"].ToString());
                }
            }

            sql = "select * from NotebookUnit";
            table3 = SqlCeBase.ExecuteDataTable(reciteConStr, sql);

            sql = "select * from NewWordList";

            var listTable = SqlCeBase.ExecuteDataTable(reciteConStr, sql);
            //获取目前拥有的最大cntId号码
            sql = "select max(cntId) from NewWordList";
            // Largest old word id, the starting point for ids handed to words the dictionary
            // lacks. It is converted only when the word list has rows.
            var maxAddTime = SqlCeBase.ExecuteScalar(reciteConStr, sql);

            VocaModel newItem;
            // Filled by engDict.FindIndex through ref; the same variable is reused as scratch by
            // both loops.
            int newCntId = 0;
            string headword;
            //先转移背单词数据开始
            var tempVocaModelDict = new Dictionary<int, VocaModel>();
            {
                // tempVocaModelDict, declared above, holds progress rows by old cntId until the
                // word-list loop finds their word.
                FCNoteBookUnit noteBookUnit;
                // Nine columns and nine parameters; the parameter objects are created on the first
                // row and reused for the rest.
                string insertSql = @"insert into NewWordList (cntId,headword,defi,addTime,phonetic,UnitID,lastmodifiedtime,DeletedFlag,note) values (@cnt,@hd,@df,@at,@pn,@unitId,@modified,@del,@note) ";
                // The target is a fresh template copy, so this clears the template's NewWordList
                // before the old words go in.
                string deleteAllSql = @"delete from NewWordList";
                if (!BackgroundUpdate)
                {
                    SetTextToShow(str1, str2);
                }
                using (SqlCeConnection conn = new SqlCeConnection(reciteBaseConStr))
                {
                    // One connection serves both transactions below and is closed by the using
                    // block.
                    conn.Open();

                    //更新背单词内容数据
                    foreach (DataRow row in table.Rows)
                    {
                        // Each source progress row becomes a VocaModel. Convert throws on a null
                        // or non-numeric value, which ends the whole migration.
                        newItem = new VocaModel();
                        newItem.cntId = Convert.ToInt32(row["cntId"]);
                        newItem.lastAttempt = row["lastAttempt"].ToString();
                        newItem.learnedness = Convert.ToDouble(row["learnedness"]);
                        newItem.rateOfIncrease = Convert.ToDouble(row["rateOfIncrease"]);
                        newItem.nextRateOfIncrease = Convert.ToDouble(row["nextRateOfIncrease"]);
                        newItem.preBucket = Convert.ToInt32(row["previousBucket"]);

                        // Progress is re-keyed through its headword: old id to headword via
                        // ModelHeadwords, then headword to new id via engDict. For example, old id
                        // 57 with headword "apple" found at index 812 is stored under 812 and
                        // gains a headword entry from 812 to "apple". When two old ids reach the
                        // same new id, the first row wins and the later one is dropped.
                        if (cntIdHeadWordDict.ContainsKey(newItem.cntId))
                        {
                            headword = cntIdHeadWordDict[newItem.cntId];

                            if (engDict.FindIndex(headword, ref newCntId))
                            {
                                if (!vocaModelDict.ContainsKey(newCntId))
                                {
                                    newItem.cntId = newCntId;
                                    vocaModelDict.Add(newCntId, newItem);

                                    if (!headwordDict.ContainsKey(newCntId))
                                    {
                                        headwordDict.Add(newCntId, new ModelHeadword { cntId = newCntId, headWord = headword });
                                    }
                                }
                            }
                            else if (!tempVocaModelDict.ContainsKey(newItem.cntId))
                            {
                                // Headword not in the dictionary, so the row is parked under its
                                // old id for the word-list loop.
                                tempVocaModelDict.Add(newItem.cntId, newItem);
                            }
                        }
                        else
                        {
                            // No headword is known for this id either; it is parked the same way
                            // and can still match a word-list row by old id.
                            if (!tempVocaModelDict.ContainsKey(newItem.cntId))
                            {
                                tempVocaModelDict.Add(newItem.cntId, newItem);
                            }
                        }
                    }

                    if (!BackgroundUpdate)
                    {
                        SetTextToShow(str1, str2);
                    }

                    //保存背单词记录时，一并更新数据集合
                    foreach (DataRow row in table3.Rows)
                    {
                        noteBookUnit = new FCNoteBookUnit();
                        noteBookUnit.GUID = row["GUID"].ToString();
                        noteBookUnit.DisplayName = row["DisplayName"].ToString();
                        noteBookUnit.CreateTime = Convert.ToDateTime(row["CreateTime"]);
                        noteBookUnit.LastModifiedTime = Convert.ToDateTime(row["LastModifiedTime"]);
                        noteBookUnit.LastModifiedDevice = row["LastModifiedDevice"].ToString();
                        noteBookUnit.DeletedFlag = Convert.ToBoolean(row["DeletedFlag"]);
                        noteBookUnit.IsReadOnly = Convert.ToBoolean(row["IsReadOnly"]);

                        // GUID "1000" is left out; it is the same value the word-list insert uses
                        // as the default UnitID.
                        if (noteBookUnit.GUID == "1000")
                        {
                            continue;
                        }

                        if (!noteBookUnitDict.ContainsKey(noteBookUnit.GUID))
                        {
                            noteBookUnitDict.Add(noteBookUnit.GUID, noteBookUnit);
                        }

                    }

                    // With an empty or missing word list the delete is skipped as well, so the
                    // template's own NewWordList rows stay in place.
                    if (listTable != null && listTable.Rows.Count != 0)
                    {
                        // Read only when rows exist, so the max is a number, e.g. 523 or 1000004.
                        var cntIndex = Convert.ToInt32(maxAddTime);

                        // Delete and all inserts share one transaction; on any exception it rolls
                        // back and the exception goes up to the caller's catch.
                        using (var action = conn.BeginTransaction())
                        {
                            try
                            {
                                //先执行清除单词数据库的过程
                                new SqlCeCommand
                                {
                                    // Because the delete runs inside the transaction, a rollback
                                    // brings back the template's rows along with undoing the
                                    // inserts.
                                    Connection = conn,
                                    Transaction = action,
                                    CommandText = deleteAllSql
                                }.ExecuteNonQuery();

                                //转移单词数据
                                SqlCeCommand command = new SqlCeCommand();
                                command.Connection = conn;
                                command.Transaction = action;

                                bool first = true;

                                command.CommandText = insertSql;

                                string addTimeString;
                                string tempHeadword;
                                int cntIdUInt32;
                                object definition, addTime, phonetic, note;
                                object deletedFlag;
                                object unitId;
                                object modified;
                                foreach (DataRow row in listTable.Rows)
                                {
                                    // Three cases decide the new id. A dictionary hit takes the
                                    // dictionary id; otherwise an old id of 1000000 or more (one
                                    // handed out for a word the dictionary lacks) keeps its id;
                                    // anything else gets the next id from cntIndex. In each case
                                    // the parked progress follows its word and is removed from
                                    // tempVocaModelDict.
                                    addTimeString = row["cntId"].ToString().Trim();
                                    // Old id and trimmed headword of the word. addTimeString holds
                                    // the id to insert and starts as the old id.
                                    cntIdUInt32 = Convert.ToInt32(row["cntId"]);
                                    tempHeadword = row["headword"].ToString().Trim();
                                    // On a dictionary hit the word takes its dictionary index as
                                    // id, and progress parked under the old id follows it unless
                                    // that index already has progress.
                                    if (engDict.FindIndex(tempHeadword, ref newCntId))
                                    {
                                        if (tempVocaModelDict.ContainsKey(cntIdUInt32))
                                        {
                                            newItem = tempVocaModelDict[cntIdUInt32];
                                            newItem.cntId = newCntId;

                                            if (!vocaModelDict.ContainsKey(newCntId))
                                            {
                                                vocaModelDict.Add(newCntId, newItem);
                                            }

                                            tempVocaModelDict.Remove(cntIdUInt32);
                                        }
                                        addTimeString = newCntId.ToString();
                                    }
                                    else if (cntIdUInt32 >= 1000000)
                                    {
                                        // An id of 1000000 or above that is not in the dictionary
                                        // is kept, and so is the id of its parked progress.
                                        if (tempVocaModelDict.ContainsKey(cntIdUInt32))
                                        {
                                            if (!vocaModelDict.ContainsKey(cntIdUInt32))
                                            {
                                                vocaModelDict.Add(cntIdUInt32, tempVocaModelDict[cntIdUInt32]);
                                            }

                                            tempVocaModelDict.Remove(cntIdUInt32);
                                        }
                                    }
                                    else
                                    {
                                        // Worked numbers: with a max old id of 523 the first such
                                        // word gets 1000001 and the next 1000002; with a max of
                                        // exactly 1000000 the first also gets 1000001; with
                                        // 1000005 it gets 1000006. Since the counter starts above
                                        // every old id, it never reuses an old id of 1000000 or
                                        // more.
                                        if (cntIndex > 1000000)
                                        {
                                            cntIndex++;
                                        }
                                        else
                                        {
                                            cntIndex = 1000001;
                                        }
                                        if (tempVocaModelDict.ContainsKey(cntIdUInt32))
                                        {
                                            // If the new id already has progress, the parked row
                                            // is dropped, but it is still removed from the park.
                                            if (!vocaModelDict.ContainsKey(cntIndex))
                                            {
                                                tempVocaModelDict[cntIdUInt32].cntId = cntIndex;
                                                vocaModelDict.Add(cntIndex, tempVocaModelDict[cntIdUInt32]);
                                            }

                                            tempVocaModelDict.Remove(cntIdUInt32);
                                        }
                                        addTimeString = cntIndex.ToString();
                                    }

                                    definition = row["defi"];
                                    addTime = row["addTime"];
                                    phonetic = row["phonetic"];
                                    note = string.Empty;
                                    // The note column is read only from sources of major version 3
                                    // or above; for example, a 2.2 file gets an empty note.
                                    if (inVersion.Major > 2)
                                    {
                                        note = row["note"];
                                    }
                                    // Defaults for files without notebooks: not deleted, the
                                    // default unit "1000", and the add time reused as
                                    // last-modified time. DateTime.Parse throws on text it cannot
                                    // read.
                                    deletedFlag = 0;
                                    unitId = "1000";
                                    modified = DateTime.Parse(row["addtime"].ToString());

                                    // Files with notebooks keep their own deletion flag, unit and
                                    // modification time.
                                    if (isAfterAddingNotebook)
                                    {
                                        deletedFlag = row["DeletedFlag"];
                                        unitId = row["UnitID"];
                                        modified = row["LastModifiedTime"];
                                    }

                                    // Parameters.Add runs only for the first row; later rows set
                                    // new values on the same parameter objects, so one command
                                    // serves every insert.
                                    if (first)
                                    {
                                        command.Parameters.Add("@cnt", addTimeString);
                                        command.Parameters.Add("@hd", tempHeadword);
                                        command.Parameters.Add("@df", definition);
                                        command.Parameters.Add("@at", addTime);
                                        command.Parameters.Add("@pn", phonetic);
                                        command.Parameters.Add("@del", deletedFlag);
                                        command.Parameters.Add("@unitId", unitId);
                                        command.Parameters.Add("@modified", modified);
                                        command.Parameters.Add("@note", note);
                                        first = false;
                                    }
                                    else
                                    {
                                        command.Parameters["@cnt"].Value = addTimeString;
                                        command.Parameters["@hd"].Value = tempHeadword;
                                        command.Parameters["@df"].Value = definition;
                                        command.Parameters["@at"].Value = addTime;
                                        command.Parameters["@pn"].Value = phonetic;
                                        command.Parameters["@del"].Value = deletedFlag;
                                        command.Parameters["@unitId"].Value = unitId;
                                        command.Parameters["@modified"].Value = modified;
                                        command.Parameters["@note"].Value = note;
                                    }
                                    // One insert per word; a failure here triggers the rollback
                                    // below.
                                    command.ExecuteNonQuery();

                                    if (!BackgroundUpdate)
                                    {
                                        SetTextToShow(str1, str2);
                                    }
                                }

                                // Committed only after every word is inserted, so the target ends
                                // up with either all old words or its untouched template rows.
                                action.Commit();
                            }
                            catch (Exception err)
                            {
                                action.Rollback();
                                // Rethrown after the rollback, so the migration stops before any
                                // progress is written.
                                throw err;
                            }
                        }
                    }

                    if (!BackgroundUpdate)
                    {
                        SetTextToShow(str1, str2);
                    }

                    //更新背单词记录&背单词内容表
                    using (var action = conn.BeginTransaction())
                    {
                        try
                        {
                            // Units, progress and headword maps are written only after the
                            // word-list loop, because that loop moves parked progress into
                            // vocaModelDict. Progress still parked at this point is not written.
                            SqlCeHelper.UpdateNotebookUnit_Items(new List<FCNoteBookUnit>(noteBookUnitDict.Values), conn, action);
                            SqlCeHelper.UpdateVocaModel_Items(new List<VocaModel>(vocaModelDict.Values), conn, action);
                            SqlCeHelper.UpdateModelHeadwords_Items(new List<ModelHeadword>(headwordDict.Values), conn, action);
                            action.Commit();
                        }
                        catch (Exception err)
                        {
                            action.Rollback();
                            if (!BackgroundUpdate)
                            {
                                // Uses the two-argument overload, so isOk is true and the button
                                // reads as OK for btnOk_Click.
                                SetArgsAndRePaint("背单词记录导入失败!", true);
                            }
                            throw err;
                        }
                    }

                }

                // The version is stamped here and again by the caller after this helper returns.
                SettingHelper.ReciteDataVersion = VERSION_LASTEST;
                if (!BackgroundUpdate)
                {
                    SetArgsAndRePaint("数据更新成功!", true);
                }
            }
        }

        /// <summary>
        /// Older-format counterpart of HandleDataFileV21AboveHelper with the same read-then-write
        /// shape. Old ids map to new ones through the target's VocaPhrase table instead of through
        /// headwords. Progress still parked after the word list is written gets a second chance
        /// through the target's tbTemp tables and findWordDefiByWord.
        /// </summary>
        public void HandleDataFileV13andV20Helper(string reciteDataFile, string reciteBaseFile,
            WordDefiSearcherByIdx findWordDefiByIdx, BinaryIndexDict engDict, WordDefiSearcherByWord findWordDefiByWord)
        {
            string str1 = "正在更新数据.";
            string str2 = "正在更新数据..";
            startTime = DateTime.Now;
            isStr1 = true;
            DataTable table, table3, table4;
            DataTable table5 = null;

            var vocaModelDict = new Dictionary<int, VocaModel>();
            var headwordDict = new Dictionary<int, ModelHeadword>();
            var noteBookUnitDict = new Dictionary<string, FCNoteBookUnit>();
            string reciteConStr = string.Format("Data Source={0};encryption mode=platform default;Password=YOUR_DB_PASSWORD;", reciteDataFile);
            string reciteBaseConStr = string.Format("Data Source={0};encryption mode=platform default;Password=YOUR_DB_PASSWORD;", reciteBaseFile);

            string sql = "select * from VocaModel";

            table = SqlCeBase.ExecuteDataTable(reciteConStr, sql);

            // A file not flagged as having notebooks is probed: a non-null NotebookUnit result
            // turns the field on for the rest of the form's life.
            if (!isAfterAddingNotebook)
            {
                sql = "select * from NotebookUnit";
                table5 = SqlCeBase.ExecuteDataTable(reciteConStr, sql);
                if (table5 != null)
                {
                    isAfterAddingNotebook = true;
                }
            }


            // NotebookUnit is read for every file flagged as having notebooks.
            if (isAfterAddingNotebook)
            {
                sql = "select * from NotebookUnit";
                table5 = SqlCeBase.ExecuteDataTable(reciteConStr, sql);
            }


            sql = "select * from NewWordList";

            var listTable = SqlCeBase.ExecuteDataTable(reciteConStr, sql);
            // Versions up to and including 1.7.0 use the V13 columns and tables, later ones the
            // V20 ones; e.g. 1.7.0 reads oldCntIdV13, while 1.8 and 2.1 read oldCntIdV20.
            if (inVersion.CompareTo(new Version("1.7.0")) <= 0)
            {
                sql = "select distinct cntId,oldCntIdV13 as oldCntId from VocaPhrase";
            }
            else
            {
                sql = "select distinct cntId,oldCntIdV20 as oldCntId from VocaPhrase";
            }
            // These two lookup tables are read from the target, the fresh template copy, not from
            // the user's file.
            table3 = SqlCeBase.ExecuteDataTable(reciteBaseConStr, sql);
            if (inVersion.CompareTo(new Version("1.7.0")) <= 0)
            {
                sql = "select cntId,headword from tbTempV13;";
            }
            else
            {
                sql = "select cntId,headword from tbTempV20;";
            }
            table4 = SqlCeBase.ExecuteDataTable(reciteBaseConStr, sql);
            //获取目前拥有的最大cntId号码
            sql = "select max(cntId) from NewWordList";
            var maxAddTime = SqlCeBase.ExecuteScalar(reciteConStr, sql);
            // Old id to new id; when VocaPhrase lists an old id twice, its first row wins.
            var oldIdNewIdDict = new Dictionary<int, int>();
            int oldCntId;
            foreach (DataRow row in table3.Rows)
            {
                oldCntId = Convert.ToInt32(row["oldCntId"]);
                if (!oldIdNewIdDict.ContainsKey(oldCntId))
                {
                    oldIdNewIdDict.Add(oldCntId, Convert.ToInt32(row["cntId"]));
                }
            }
            VocaModel newItem;
            int newCntId = 0;
            string hw, pn;
            //先转移背单词数据开始
            var tempVocaModelDict = new Dictionary<int, VocaModel>();
            {
                FCNoteBookUnit noteBookUnit;
                // UnitID is fixed to '1000' in the statement itself, so every word written by this
                // helper lands in the default unit.
                string insertSql = @"insert into NewWordList (cntId,headword,defi,note,addTime,phonetic,UnitID,lastmodifiedtime,DeletedFlag) values (@cnt,@hd,@df,@note,@at,@pn,'1000',@modified,@del) ";
                string deleteAllSql = @"delete from NewWordList";
                if (!BackgroundUpdate)
                {
                    SetTextToShow(str1, str2);
                }
                using (SqlCeConnection conn = new SqlCeConnection(reciteBaseConStr))
                {
                    conn.Open();

                    //更新背单词内容数据
                    foreach (DataRow row in table.Rows)
                    {
                        newItem = new VocaModel();
                        newItem.cntId = Convert.ToInt32(row["cntId"]);
                        newItem.lastAttempt = row["lastAttempt"].ToString();
                        newItem.learnedness = Convert.ToDouble(row["learnedness"]);
                        newItem.rateOfIncrease = Convert.ToDouble(row["rateOfIncrease"]);
                        newItem.nextRateOfIncrease = Convert.ToDouble(row["nextRateOfIncrease"]);
                        newItem.preBucket = Convert.ToInt32(row["previousBucket"]);

                        // A mapped old id moves the progress to its new id, and the string that
                        // findWordDefiByIdx returns for that id becomes its headword; unmapped ids
                        // are parked by old id.
                        if (oldIdNewIdDict.TryGetValue(newItem.cntId, out newCntId))
                        {
                            if (!vocaModelDict.ContainsKey(newCntId))
                            {
                                newItem.cntId = newCntId;
                                vocaModelDict.Add(newCntId, newItem);

                                if (!headwordDict.ContainsKey(newCntId))
                                {
                                    headwordDict.Add(newCntId, new ModelHeadword { cntId = newCntId, headWord = findWordDefiByIdx(Convert.ToInt32(newCntId), out hw, out pn) });
                                }
                            }
                        }
                        else if (!tempVocaModelDict.ContainsKey(newItem.cntId))
                        {
                            tempVocaModelDict.Add(newItem.cntId, newItem);
                        }
                    }

                    if (!BackgroundUpdate)
                    {
                        SetTextToShow(str1, str2);
                    }

                    // Units are collected only for files flagged as having notebooks; otherwise
                    // noteBookUnitDict stays empty and the unit write below gets an empty list.
                    if (isAfterAddingNotebook)
                    {
                        //保存背单词记录时，一并更新数据集合
                        foreach (DataRow row in table5.Rows)
                        {
                            noteBookUnit = new FCNoteBookUnit();
                            noteBookUnit.GUID = row["GUID"].ToString();
                            noteBookUnit.DisplayName = row["DisplayName"].ToString();
                            noteBookUnit.CreateTime = Convert.ToDateTime(row["CreateTime"]);
                            noteBookUnit.LastModifiedTime = Convert.ToDateTime(row["LastModifiedTime"]);
                            noteBookUnit.LastModifiedDevice = row["LastModifiedDevice"].ToString();
                            noteBookUnit.DeletedFlag = Convert.ToBoolean(row["DeletedFlag"]);
                            noteBookUnit.IsReadOnly = Convert.ToBoolean(row["IsReadOnly"]);

                            if (noteBookUnit.GUID == "1000")
                            {
                                continue;
                            }

                            if (!noteBookUnitDict.ContainsKey(noteBookUnit.GUID))
                            {
                                noteBookUnitDict.Add(noteBookUnit.GUID, noteBookUnit);
                            }

                        }
                    }

                    if (listTable != null && listTable.Rows.Count != 0)
                    {
                        // Same id counter as the newer helper: the max old id, or 1000001 for the
                        // first new id when that max is 1000000 or less.
                        var cntIndex = Convert.ToInt32(maxAddTime);

                        using (var action = conn.BeginTransaction())
                        {
                            try
                            {
                                //先执行清除背单词表,以及其他记录表的操作
                                new SqlCeCommand { Connection = conn, Transaction = action, CommandText = deleteAllSql }.ExecuteNonQuery();

                                //转移背单词数据
                                SqlCeCommand command = new SqlCeCommand();
                                command.Connection = conn;
                                command.Transaction = action;

                                bool first = true;

                                command.CommandText = insertSql;

                                string addTimeString;
                                string tempHeadword;
                                int cntIdUInt32;
                                object definition, addTime, phonetic, note;
                                object deletedFlag;
                                object unitId;
                                object modified;
                                foreach (DataRow row in listTable.Rows)
                                {
                                    addTimeString = row["cntId"].ToString().Trim();
                                    cntIdUInt32 = Convert.ToInt32(row["cntId"]);
                                    tempHeadword = row["headword"].ToString().Trim();
                                    // Same three id cases as in HandleDataFileV21AboveHelper:
                                    // dictionary index, kept id of 1000000 or more, or the next id
                                    // from cntIndex.
                                    if (engDict.FindIndex(tempHeadword, ref newCntId))
                                    {
                                        if (tempVocaModelDict.ContainsKey(cntIdUInt32))
                                        {
                                            newItem = tempVocaModelDict[cntIdUInt32];
                                            newItem.cntId = newCntId;
                                            if (!vocaModelDict.ContainsKey(newCntId))
                                            {
                                                vocaModelDict.Add(newCntId, newItem);
                                            }

                                            tempVocaModelDict.Remove(cntIdUInt32);
                                        }
                                        addTimeString = newCntId.ToString();
                                    }
                                    else if (cntIdUInt32 >= 1000000)
                                    {
                                        if (tempVocaModelDict.ContainsKey(cntIdUInt32))
                                        {
                                            if (!vocaModelDict.ContainsKey(cntIdUInt32))
                                            {
                                                vocaModelDict.Add(cntIdUInt32, tempVocaModelDict[cntIdUInt32]);
                                            }

                                            tempVocaModelDict.Remove(cntIdUInt32);
                                        }
                                    }
                                    else
                                    {
                                        if (cntIndex > 1000000)
                                        {
                                            cntIndex++;
                                        }
                                        else
                                        {
                                            cntIndex = 1000001;
                                        }
                                        if (tempVocaModelDict.ContainsKey(cntIdUInt32))
                                        {
                                            if (!vocaModelDict.ContainsKey(cntIndex))
                                            {
                                                tempVocaModelDict[cntIdUInt32].cntId = cntIndex;
                                                vocaModelDict.Add(cntIndex, tempVocaModelDict[cntIdUInt32]);
                                            }

                                            tempVocaModelDict.Remove(cntIdUInt32);
                                        }
                                        addTimeString = cntIndex.ToString();
                                    }

                                    definition = row["defi"];
                                    addTime = row["addTime"];
                                    phonetic = row["phonetic"];
                                    note = string.Empty;
                                    // When reached from HandleDataFileV13andV20 the major version
                                    // is below 3, so the note stays empty.
                                    if (inVersion.Major > 2)
                                    {
                                        note = row["note"];
                                    }
                                    deletedFlag = 0;
                                    unitId = "1000";
                                    modified = DateTime.Parse(row["addtime"].ToString());
                                    if (isAfterAddingNotebook)
                                    {
                                        deletedFlag = row["DeletedFlag"];
                                        unitId = row["UnitID"];
                                        modified = row["LastModifiedTime"];
                                    }

                                    if (first)
                                    {
                                        command.Parameters.Add("@cnt", addTimeString);
                                        command.Parameters.Add("@hd", tempHeadword);
                                        command.Parameters.Add("@df", definition);
                                        command.Parameters.Add("@at", addTime);
                                        command.Parameters.Add("@pn", phonetic);
                                        command.Parameters.Add("@del", deletedFlag);
                                        command.Parameters.Add("@unitId", unitId);
                                        command.Parameters.Add("@modified", modified);
                                        command.Parameters.Add("@note", note);
                                        first = false;
                                    }
                                    else
                                    {
                                        command.Parameters["@cnt"].Value = addTimeString;
                                        command.Parameters["@hd"].Value = tempHeadword;
                                        command.Parameters["@df"].Value = definition;
                                        command.Parameters["@at"].Value = addTime;
                                        command.Parameters["@pn"].Value = phonetic;
                                        command.Parameters["@del"].Value = deletedFlag;
                                        command.Parameters["@unitId"].Value = unitId;
                                        command.Parameters["@modified"].Value = modified;
                                        command.Parameters["@note"].Value = note;
                                    }
                                    command.ExecuteNonQuery();

                                    if (!BackgroundUpdate)
                                    {
                                        SetTextToShow(str1, str2);
                                    }
                                }

                                action.Commit();
                            }
                            catch (Exception err)
                            {
                                action.Rollback();
                                throw err;
                            }
                        }
                    }

                    // Second chance for progress no word-list row claimed: the old id is looked up
                    // in tbTemp for a headword, and that headword in findWordDefiByWord for a new
                    // id. Entries with no headword, an id of -1, or an id that already has
                    // progress are not written.
                    if (tempVocaModelDict.Count > 0)
                    {
                        var activePhraseDict = new Dictionary<int, string>();
                        foreach (DataRow row in table4.Rows)
                        {
                            // cntId must be distinct in that table, because Dictionary.Add throws
                            // on a repeated key and the exception ends the migration.
                            activePhraseDict.Add(Convert.ToInt32(row["cntId"]), row["headword"].ToString().Trim());
                        }
                        hw = null;
                        foreach (var kvp in tempVocaModelDict)
                        {
                            if (activePhraseDict.TryGetValue(kvp.Key, out hw))
                            {
                                // A returned id of -1 means the headword was not found.
                                findWordDefiByWord(hw, out newCntId, out pn);
                                if (newCntId != -1)
                                {
                                    if (!vocaModelDict.ContainsKey(newCntId))
                                    {
                                        kvp.Value.cntId = newCntId;
                                        vocaModelDict.Add(newCntId, kvp.Value);

                                        if (!headwordDict.ContainsKey(newCntId))
                                        {
                                            headwordDict.Add(newCntId, new ModelHeadword { cntId = newCntId, headWord = hw });
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (!BackgroundUpdate)
                    {
                        SetTextToShow(str1, str2);
                    }

                    //更新背单词记录&背单词内容表
                    using (var action = conn.BeginTransaction())
                    {
                        try
                        {
                            SqlCeHelper.UpdateNotebookUnit_Items(new List<FCNoteBookUnit>(noteBookUnitDict.Values), conn, action);
                            SqlCeHelper.UpdateVocaModel_Items(new List<VocaModel>(vocaModelDict.Values), conn, action);
                            SqlCeHelper.UpdateModelHeadwords_Items(new List<ModelHeadword>(headwordDict.Values), conn, action);
                            action.Commit();
                        }
                        catch (Exception err)
                        {
                            action.Rollback();
                            if (!BackgroundUpdate)
                            {
                                SetArgsAndRePaint("背单词记录导入失败!", true);
                            }
                            throw err;
                        }
                    }
                }

                // The version is stamped here and again by the caller after this helper returns.
                SettingHelper.ReciteDataVersion = VERSION_LASTEST;
                if (!BackgroundUpdate)
                {
                    SetArgsAndRePaint("数据更新成功!", true);
                }
            }
        }

        /// <summary>
        /// Migration for files below 2.2, and below major version 3. It does the same backup, swap
        /// and dictionary search as HandleDataFileAboveV21, then hands the rows to
        /// HandleDataFileV13andV20Helper.
        /// </summary>
        private void HandleDataFileV13andV20()
        {
            if (inVersion == null)
            {
                return;
            }
            string str1 = "正在更新数据.";
            if (!BackgroundUpdate)
            {
                SetArgsAndRePaint(str1, false);
            }

            var reciteDatabasePath = SettingHelper.ReciteDataFile;
            var reciteDatabaseCopy = SettingHelper.ReciteDataFile +
                                     string.Format(".{0}.bak", DateTime.Now.ToString("yyMMddHHmmss"));
            File.Copy(SettingHelper.ReciteDataFile, reciteDatabaseCopy);
            File.Delete(SettingHelper.ReciteDataFile);
            File.Copy(SettingHelper.RicteBaseFile, SettingHelper.ReciteDataFile);
            //更新所有单词的创建时间，因为旧版本中没有
            SqlCeBase.UpdateDateTimeForExistWord(SettingHelper.ReciteDataFile);

            string exeLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string s_CurPath = System.IO.Path.GetDirectoryName(exeLocation);
            string full_path = System.IO.Path.GetFullPath(s_CurPath);
            int depth = 0;
            string up_dir = "";
            //查找词典程序所在目录
            do
            {
                up_dir = "";
                for (int i = 0; i < depth; ++i)
                    up_dir += "..\\";

                full_path = Path.GetFullPath(s_CurPath + up_dir);
                if (File.Exists(Path.Combine(full_path, "BingDict.exe")))
                    break;
                if (full_path == Path.GetPathRoot(full_path))
                {
                    full_path = "..\\..\\";
                    break;
                }
                ++depth;
            }
            while (true);
            var dictPath = Path.Combine(full_path, "data" + Path.DirectorySeparatorChar + "EN" + Path.DirectorySeparatorChar + "eng");


            try
            {
                BinaryIndexDict engDict = new BinaryIndexDict(dictPath);

                HandleDataFileV13andV20Helper(reciteDatabaseCopy, SettingHelper.ReciteDataFile,
                    new WordDefiSearcherByIdx(SqlCeHelper.GetWordAndDefiByIdx), engDict, SqlCeBase.GetPureDefiByHeadword);

                SettingHelper.ReciteDataVersion = VERSION_LASTEST;
                if (!BackgroundUpdate)
                {
                    SetArgsAndRePaint("数据更新成功!", true);
                }
            }
            catch(Exception)
            {
                // On failure the backup is copied back over the data file and the stored version
                // stays unchanged; in background mode the exception goes on to the constructor's
                // retry loop.
                File.Copy(reciteDatabaseCopy, SettingHelper.ReciteDataFile, true);
                if (!BackgroundUpdate)
                {
                    SetArgsAndRePaint("数据更新时产生错误!", true, false);
                }
                else
                    throw;
            }
        }

        //确定按钮处理事件，根据按钮文字返回对话框结果并关闭窗口
        private void btnOk_Click(object sender, EventArgs e)
        {
            // The text starts as the designer's "确定", and ControlRePaint sets "确定" for isOk true
            // and "关闭" otherwise, so a finished update returns OK and a migration error returns
            // No.
            if (btnOk.Text.IndexOf("确定") >= 0)
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                DialogResult = System.Windows.Forms.DialogResult.No;
            }
            this.Close();
        }

        //窗体加载函数，在后台线程中更新数据文件
        private void ExpAndImpFrm_Load(object sender, EventArgs e)
        {
            // The update runs off the UI thread so that the dialog can repaint; the thread is a
            // foreground thread, so the process stays up until it ends.
            var proStart = new ThreadStart(HandleDataFile);
            Thread m_Thread = new Thread(proStart);
            m_Thread.Start();
        }

        //委托调用的函数，只要牵涉到UI线程操作，都需要绕回UI线程才能正确执行
        public delegate void ChangeControlStatusDelete(string text, bool isDisplay, bool isOk);
        /// <summary>
        /// Runs on the UI thread through BeginInvoke. It sets the message, shows or hides the
        /// button, and labels the button with the text that btnOk_Click maps to OK or No.
        /// </summary>
        public void ControlRePaint(string text, bool isDisplay, bool isOk)
        {
            lblTip.Text = text;
            btnOk.Visible = isDisplay;
            if (isOk == false)
            {
                btnOk.Text = "关闭";
            }
            else
            {
                btnOk.Text = "确定";
            }
        }

        //数据更新过程中实时更新处理状态
        public void SetArgsAndRePaint(string text, bool isDisplay)
        {
            // isOk defaults to true, so a button shown through this overload gives
            // DialogResult.OK.
            SetArgsAndRePaint(text, isDisplay, true);
        }

        public void SetArgsAndRePaint(string text, bool isDisplay, bool isOk)
        {
            // Each call posts an array of its own: the calls queued before it have not run yet.
            args = new object[3];
            args[0] = text;
            args[1] = isDisplay;
            args[2] = isOk;

            // BeginInvoke queues the call on the UI thread and returns at once, so the worker
            // never waits for a repaint. It needs the form's handle, which exists by the time Load
            // starts the worker.
            this.BeginInvoke(new ChangeControlStatusDelete(ControlRePaint), args);
        }

        //限制ui线程的请求间隔
        public void SetTextToShow(string str1, string str2)
        {
            // Throttles progress posts: calls 0.4 s and 0.9 s after startTime post nothing, while
            // a call at 1.2 s posts the other text and restarts the one-second window.
            TimeSpan space = DateTime.Now.Subtract(startTime);
            if (space.TotalMilliseconds >= 1000)
            {
                if (isStr1)
                {
                    SetArgsAndRePaint(str2, false);
                    isStr1 = false;
                }
                else
                {
                    SetArgsAndRePaint(str1, false);
                    isStr1 = true;
                }

                startTime = DateTime.Now;
            }
            else
            {
                return;
            }
        }

        private void HotFixFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Releases the designer components, then lets the base form dispose itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It wires Load to ExpAndImpFrm_Load, which starts the update, and the
        /// button to btnOk_Click; the label's initial text is replaced by the first progress post.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlContainer = new EhcBorderPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblTip = new System.Windows.Forms.Label();
            this.pnlTitle = new System.Windows.Forms.Panel();
            this.ptbError = new System.Windows.Forms.PictureBox();
            this.lblTitle = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.pnlContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbError)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.BackColor = System.Drawing.Color.Transparent;
            this.pnlContainer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlContainer.BorderColor = System.Drawing.Color.Empty;
            this.pnlContainer.BorderWidth = 1;
            this.pnlContainer.Controls.Add(this.panel1);
            this.pnlContainer.Controls.Add(this.pnlTitle);
            this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(488, 273);
            this.pnlContainer.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.lblTip);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 33);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(488, 240);
            this.panel1.TabIndex = 5;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(142, 57);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(60, 25);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblTip
            // 
            this.lblTip.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTip.Location = new System.Drawing.Point(7, 15);
            this.lblTip.Name = "lblTip";
            this.lblTip.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblTip.Size = new System.Drawing.Size(330, 27);
            this.lblTip.TabIndex = 0;
            this.lblTip.Text = "数据导出成功!";
            this.lblTip.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitle.Controls.Add(this.ptbError);
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitle.Location = new System.Drawing.Point(0, 0);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(488, 33);
            this.pnlTitle.TabIndex = 0;
            // 
            // ptbError
            // 
            this.ptbError.BackColor = System.Drawing.Color.Transparent;
            this.ptbError.Image = global::Velnetix.NewWordList.Properties.Resources.alert;
            this.ptbError.Location = new System.Drawing.Point(10, 6);
            this.ptbError.Name = "ptbError";
            this.ptbError.Size = new System.Drawing.Size(20, 20);
            this.ptbError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ptbError.TabIndex = 5;
            this.ptbError.TabStop = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(31, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(40, 16);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "提示";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // HotFixFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::Velnetix.NewWordList.Properties.Resources.headBG;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(488, 273);
            this.Controls.Add(this.pnlContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "HotFixFrm";
            this.Opacity = 1D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ReNameFrm";
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HotFixFrm_FormClosing);
            this.Load += new System.EventHandler(this.ExpAndImpFrm_Load);
            this.pnlContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.pnlTitle.ResumeLayout(false);
            this.pnlTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptbError)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
