/*
 * Tests sign-in, sign-off and syncing against an account whose settings are written to
 * SyncService.ini, with a cloud folder under the test data root. The two-machine test runs the
 * second machine's sync in Ui.OnMachine, using its own proxy on the same folder, and then checks
 * that this machine receives the deletion. The waits poll the form's private _isSyncing field and
 * the scripts the form sends to its page. Tests clear those scripts first, so only later ones
 * count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SkyDriveSyncUtil;
using Velnetix.Ehc.Core;
using Velnetix.NewWordList;
using Xunit;

namespace NewWordList.Tests
{
    public class SyncTests
    {
        /// <summary>Points this machine's sync stand-in at the account and the shared cloud folder.</summary>
        private static void UseAccount(string cloud)
        {
            // Writes the account and the store folder that syncing reads. The CID value names the
            // account's file in the cloud folder, which SyncWhileSignedOutSignsInFirst waits for.
            ConfigManager conf = new ConfigManager(Path.Combine(IOUtility.AppDataDir, "NewWordList", "config", "SyncService.ini"), false);
            conf.SetValue("Account", "CID", "alice");
            conf.SetValue("Account", "FirstName", "Alice");
            conf.SetValue("Account", "LastName", "Liddell");
            conf.SetValue("Store", "Folder", cloud);
        }

        private static string NewCloud()
        {
            // A fresh folder per test keeps each test's cloud data apart.
            return Path.Combine(Ui.DataRoot, "cloud-" + Guid.NewGuid().ToString("N"));
        }

        private static void SyncAndWait(VocaFrm frm)
        {
            Ui.Do(() => frm.Sync());
            // Sync runs in the background, and the field turns false when it ends.
            Ui.WaitFor(() => !Ui.Field<bool>(frm, "_isSyncing"), 30);
        }

        [Fact]
        public void SignInShowsTheUserAndSignOffTheLoginLink()
        {
            VocaFrm frm = Ui.Start();
            UseAccount(NewCloud());

            Assert.True(Ui.Do(() => frm.SignIn()));
            Ui.WaitFor(() => Ui.Field<Label>(frm, "UserNameLbl").Visible);
            // The label shows the last name before the first name.
            Assert.Equal("Liddell Alice", Ui.Do(() => Ui.Field<Label>(frm, "UserNameLbl").Text));
            Assert.False(Ui.Do(() => Ui.Field<LinkLabel>(frm, "LogonLbl").Visible));

            // This menu item signs off, after which no stored user is logged in.
            Ui.Do(() => Ui.Field<ToolStripMenuItem>(frm, "ToolStripMenuItem").PerformClick());
            Assert.True(Ui.Do(() => Ui.Field<LinkLabel>(frm, "LogonLbl").Visible));
            Assert.Null(SqlCeHelper.GetUserInfo_LoggedIn());
        }

        [Fact]
        public void TwoMachinesShareNotebooksWordsAndDeletions()
        {
            string cloud = NewCloud();
            WordTests.Prepare("Shared");
            UseAccount(cloud);
            WordTests.AddWords("Shared", "apple", "Banana");
            VocaFrm frm = Ui.Restart();
            Ui.Do(() => frm.SignIn());
            Ui.WaitFor(() => Ui.Field<Label>(frm, "UserNameLbl").Visible);
            SyncAndWait(frm);
            // The sync's worker ends with the purge; this machine's data must not change under it.
            System.Threading.Thread.Sleep(1000);

            Ui.OnMachine("second-" + Guid.NewGuid().ToString("N"), delegate()
            {
                UseAccount(cloud);
                NWLSyncProxy proxy = new NWLSyncProxy();
                proxy.SignIn();
                UserInfo user = SqlCeHelper.GetUserInfo_LoggedIn();
                // The first sync brings both words to this machine.
                proxy.StartSync(user);
                Assert.NotNull(WordTests.Word("Shared", "apple"));
                FCVocaPhraseList list = FCVocaPhraseList.Load(true, true, NotebookTests.Book("Shared").GUID);
                // Removes id 12, which the later checks show to be Banana, so the next sync
                // uploads a deletion.
                list.Remove(new List<string> { "12" }, NotebookTests.Book("Shared").GUID);
                proxy.StartSync(user);
                // The result code is compared with NWLSyncErrors.OK as an int.
                Assert.Equal((int)NWLSyncErrors.OK, proxy.GetSyncResult());
            });

            lock (Ui.Scripts)
                Ui.Scripts.Clear();
            SyncAndWait(frm);
            Assert.Null(WordTests.Word("Shared", "Banana"));
            Assert.NotNull(WordTests.Word("Shared", "apple"));
            // The deletion has been carried, so the row is purged.
            Ui.WaitFor(() => Convert.ToInt64(Data.Scalar("select count(*) from NewWordList where cntId = 12")) == 0);
            lock (Ui.Scripts)
                Assert.Contains(Ui.Scripts, s => s.Contains("endSyncFront"));
        }

        [Fact]
        public void SyncWhileSignedOutSignsInFirst()
        {
            string cloud = NewCloud();
            VocaFrm frm = Ui.Start();
            UseAccount(cloud);

            Ui.Do(() => frm.Sync());
            // The account file appears in the cloud folder once the sync has signed in by itself
            // and run.
            Ui.WaitFor(() => File.Exists(Path.Combine(cloud, "alice.xml")) && !Ui.Field<bool>(frm, "_isSyncing"), 30);
            Assert.True(Ui.Do(() => Ui.Field<Label>(frm, "UserNameLbl").Visible));
            // The sync's worker ends after the state shows it; the next start must not close the
            // window under it.
            System.Threading.Thread.Sleep(1000);

            // A change after the sync still shows as not synced after a restart.
            Ui.Answer(Ui.Fill("txtName", "After"));
            Ui.Run(frm.AddNotebook);
            Ui.Restart();
            lock (Ui.Scripts)
                Ui.Scripts.Clear();
            // After the restart, the page is told that changes are waiting, because a notebook was
            // added after the sync.
            Ui.WaitFor(delegate() { lock (Ui.Scripts) return Ui.Scripts.Exists(s => s.Contains("hasNewWordFront")); });
        }
    }
}
