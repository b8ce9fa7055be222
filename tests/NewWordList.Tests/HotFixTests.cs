/*
 * Tests the data migration that runs at start when the stored data version is older than 3.1.0. A
 * 3.0 or 2.0 file is migrated, and a file with an unusable version is replaced by the base file.
 * Each test writes old-layout rows straight into the database with Data.Scalar and sets
 * SettingHelper.ReciteDataVersion. It then restarts the program or runs it with /update, and
 * checks the new ids, the backup file beside the data file, and the stored version. The failure
 * test moves the eng data file away so that migration fails, and moves it back in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Velnetix.NewWordList;
using Xunit;

namespace NewWordList.Tests
{
    public class HotFixTests
    {
        private static void AddOldWord(int cntId, string headword, string unitId, string note)
        {
            // Inserts a word row that is not deleted, with a fixed definition and add time. @p0 to
            // @p4 take the arguments in order.
            Data.Scalar("insert into NewWordList (cntId, headword, defi, addTime, phonetic, UnitID, LastModifiedTime, DeletedFlag, note) values (@p0, @p1, 'old defi', '2019-05-01 08:00:00', '', @p2, @p3, 0, @p4)",
                cntId, headword, unitId, new DateTime(2019, 5, 1), note);
        }

        private static void AddProgress(int cntId)
        {
            // Gives an old id one learning-progress row, which the migration must carry over to
            // the word's new id.
            Data.Scalar("insert into VocaModel (cntId, lastAttempt, learnedness, rateOfIncrease, nextRateOfIncrease, previousBucket) values (@p0, '2019-05-02', 0.5, 1.0, 1.5, 2)", cntId);
        }

        /// <summary>A 3.0 data file: a notebook of its own, words known and unknown to the
        /// dictionary (old ids below and above 1000000), a note and progress.</summary>
        private static void MakeV30File()
        {
            Ui.Start();
            Data.Scalar("insert into NotebookUnit (GUID, DisplayName, CreateTime, LastModifiedTime, DeletedFlag, IsReadOnly) values ('g1', 'Old Book', @p0, @p0, 0, 0)", new DateTime(2019, 1, 1));
            AddOldWord(500, "apple", "g1", "a note");
            AddOldWord(42, "zzword", "g1", "");
            // Unit "1000" puts yyword in the notebook whose GUID is "1000", and AssertV30Migrated
            // loads that notebook separately.
            AddOldWord(43, "yyword", "1000", "");
            // Old id 1000007 is above 1000000 and is kept. zzword (42) and yyword (43) are unknown
            // to the dictionary, so they get 1000008 and 1000009, the next ids after it.
            AddOldWord(1000007, "qqword", "g1", "");
            AddProgress(500);
            Data.Scalar("insert into ModelHeadwords (cntId, headword) values (500, 'apple')");
            // Set after all rows are written, so the restart finds a 3.0 file with everything in
            // it.
            SettingHelper.ReciteDataVersion = "3.0";
        }

        /// <summary>Starts the program again, answering the update dialog once it has ended and
        /// the program's timers have ticked a while, as for a user who reads it.</summary>
        private static void RestartAndUpdate(Func<Form, bool> ended)
        {
            // Answers the dialog only after it reports the end and three more seconds have passed,
            // so the program's timers run meanwhile.
            DateTime read = DateTime.Now.AddSeconds(3);
            Ui.When(f => ended(f) && DateTime.Now > read, Ui.Ok);
            Ui.Restart();
            // Every successful path, replacement included, must leave version 3.1.0.
            Assert.Equal("3.1.0", SettingHelper.ReciteDataVersion);
        }

        private static bool Succeeded(Form f)
        {
            return Ui.Find(f, "lblTip").Text == "数据更新成功!";
        }

        private static string[] Backups()
        {
            // Backups sit beside the data file and are named after it with a middle part and .bak,
            // so this pattern finds all of them.
            return Directory.GetFiles(Path.GetDirectoryName(SettingHelper.ReciteDataFile), "ReciteData.sdf.*.bak");
        }

        private static object InBackup(string sql)
        {
            string[] backups = Backups();
            // Exactly one backup must exist, so each of these tests runs a single migration.
            Assert.Single(backups);
            return SqlCeBase.ExecuteScalar(string.Format("Data Source={0};", backups[0]), sql);
        }

        private static void AssertV30Migrated()
        {
            FCVocaPhraseList old = FCVocaPhraseList.Load(true, true, "g1");
            // apple is known to the dictionary, so it moves from old id 500 to 11 and keeps its
            // note.
            Assert.Equal(11, old.GetPhrase("11").Key);
            Assert.Equal("a note", old.GetPhrase("11").Note);
            Assert.Equal("zzword", old.GetPhrase("1000008").SrcPhrase);
            Assert.Equal("qqword", old.GetPhrase("1000007").SrcPhrase);
            Assert.Equal("yyword", FCVocaPhraseList.Load(true, true, "1000").GetPhrase("1000009").SrcPhrase);
            // The progress row follows apple from id 500 to 11.
            Assert.Equal(1L, Convert.ToInt64(Data.Scalar("select count(*) from VocaModel where cntId = 11")));
            // The backup still holds the old id 42, which shows it was taken before the ids
            // changed.
            Assert.Equal(42L, Convert.ToInt64(InBackup("select cntId from NewWordList where headword = 'zzword'")));
        }

        [Fact]
        public void AV30FileIsMigratedOnStartWithFreshIdsForUnknownWords()
        {
            MakeV30File();

            RestartAndUpdate(Succeeded);

            Assert.Contains("数据更新成功!", Ui.Messages);
            AssertV30Migrated();
            Assert.Contains("Old Book", Ui.Page());
        }

        [Fact]
        public void AV20FileMapsItsProgressThroughTheBaseFileIdTables()
        {
            Ui.Start();
            // Dropping NotebookUnit gives the 2.0 layout, and its words then land in the default
            // notebook.
            Data.Scalar("drop table NotebookUnit");
            AddOldWord(311, "apple", "1000", "");
            AddOldWord(42, "zzword", "1000", "");
            AddProgress(311);
            SettingHelper.ReciteDataVersion = "2.0";

            RestartAndUpdate(Succeeded);

            FCVocaPhraseList list = FCVocaPhraseList.Load(true, true, FCNoteBookUnit.Default.GUID);
            Assert.Equal("apple", list.GetPhrase("11").SrcPhrase);
            // Old id 311 maps to 11 through the base file's id tables, while 42, unknown there,
            // gets the first fresh id, 1000001.
            Assert.Equal("zzword", list.GetPhrase("1000001").SrcPhrase);
            Assert.Equal("apple", Data.Scalar("select headword from ModelHeadwords where cntId = 11"));
            Assert.Equal(1L, Convert.ToInt64(Data.Scalar("select count(*) from VocaModel where cntId = 11")));
        }

        [Fact]
        public void AFileWithoutAUsableVersionIsReplacedByTheBaseFile()
        {
            Ui.Start();
            AddOldWord(500, "apple", "1000", "");
            SettingHelper.ReciteDataVersion = "abc";

            // No success tip is checked here, so the dialog is answered once the version reads
            // 3.1.0.
            RestartAndUpdate(f => SettingHelper.ReciteDataVersion == "3.1.0");

            // The base file replaces the data file, so the old word survives only in the backup.
            Assert.Equal(0L, Convert.ToInt64(Data.Scalar("select count(*) from NewWordList")));
            Assert.Equal(1L, Convert.ToInt64(InBackup("select count(*) from NewWordList")));
        }

        /// <summary>Starts the program with the /update switch on this machine's user data.</summary>
        private static Process StartUpdate()
        {
            // Runs the built NewWordList.exe under mono from the test assembly's folder. The
            // quotes keep a path with spaces as one argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Path.GetDirectoryName(typeof(VocaFrm).Assembly.Location), "NewWordList.exe") + "\" /update");
            start.UseShellExecute = false;
            // Passes on the same config home, so the child process reads and writes this test's
            // user data.
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            return Process.Start(start);
        }

        [Fact]
        public void TheUpdateSwitchMigratesInTheBackgroundAndExits()
        {
            MakeV30File();
            using (Process update = StartUpdate())
            {
                // Waits up to 60 seconds. Exit code 0 means the background migration succeeded.
                Assert.True(update.WaitForExit(60000));
                Assert.Equal(0, update.ExitCode);
            }

            Assert.Equal("3.1.0", SettingHelper.ReciteDataVersion);
            AssertV30Migrated();
        }

        [Fact]
        public void AFailedMigrationLeavesTheUsersDataAndVersionForTheNextStart()
        {
            string eng = Path.Combine(Path.GetDirectoryName(typeof(VocaFrm).Assembly.Location), "data", "EN", "eng");
            File.Move(eng, eng + ".away");
            try
            {
                // A 2.0 file, in the update dialog.
                Ui.Start();
                Data.Scalar("drop table NotebookUnit");
                AddOldWord(311, "apple", "1000", "");
                SettingHelper.ReciteDataVersion = "2.0";
                Ui.When(f => Ui.Find(f, "lblTip").Text == "数据更新时产生错误!", Ui.Ok);
                Ui.Run(delegate() { using (HotFixFrm hotFix = new HotFixFrm("2.0")) hotFix.ShowDialog(); });
                // After a failed migration the old version and rows remain, so the next start
                // tries again.
                Assert.Equal("2.0", SettingHelper.ReciteDataVersion);
                Assert.Equal("apple", Data.Scalar("select headword from NewWordList"));

                // A 3.0 file in the background: three attempts, then the dialog's own, which waits.
                MakeV30File();
                using (Process update = StartUpdate())
                {
                    // Four backups mean the three background attempts and the dialog's own attempt
                    // have each begun. An early exit also ends the wait, and the next assertion
                    // then catches it.
                    Ui.WaitFor(() => Backups().Length == 4 || update.HasExited, 30);
                    // The extra two seconds show that the process stays in its dialog waiting for
                    // an answer instead of exiting.
                    System.Threading.Thread.Sleep(2000);
                    Assert.False(update.HasExited);
                    update.Kill();
                    update.WaitForExit();
                }
                // The version stays 3.0 and the rows are left for the next start.
                Assert.Equal("3.0", SettingHelper.ReciteDataVersion);
                Assert.Equal(4L, Convert.ToInt64(Data.Scalar("select count(*) from NewWordList")));
            }
            finally
            {
                File.Move(eng + ".away", eng);
            }
        }
    }
}
