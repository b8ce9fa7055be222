/*
 * Tests the main form's notebook actions: add, rename, delete, set default, paging, opening and
 * the context menu. Each is tried against the system notebook and against ordinary ones. Book and
 * NewBook read and create notebooks directly through NoteBookUnitList. Tests that create notebooks
 * this way restart the form so its page lists them. They then select a notebook by GUID on the UI
 * thread, run the action, and check the database and the page HTML.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Velnetix.NewWordList;
using Xunit;

namespace NewWordList.Tests
{
    public class NotebookTests
    {
        internal static FCNoteBookUnit Book(string name)
        {
            // Returns null when no listed notebook has the name. A notebook marked deleted is not
            // listed, as the delete test shows.
            return new NoteBookUnitList().UnitList.Find(b => b.DisplayName == name);
        }

        internal static FCNoteBookUnit NewBook(string name)
        {
            string errMsg;
            FCNoteBookUnit unit;
            // Fails the test with the refusal message if the name is rejected.
            Assert.True(new NoteBookUnitList().AddNewBookUnit(name, out errMsg, out unit), errMsg);
            return unit;
        }

        [Fact]
        public void AddNotebookRefusesAnEmptyOrTakenNameAndReopens()
        {
            VocaFrm frm = Ui.Start();

            // Answers an empty name, OK on the error, then a valid name in the dialog that opens
            // again.
            Ui.Answer(Ui.Fill("txtName", ""), Ui.Ok, Ui.Fill("txtName", "Nouns"));
            Assert.Contains("生词本名称不能为空！", Ui.Run(frm.AddNotebook));
            Assert.NotNull(Book("Nouns"));
            Assert.Contains("Nouns", Ui.Page());

            // Names are compared after trimming and lower-casing, so " NOUNS " clashes with Nouns.
            // Cancel closes the dialog that opens again.
            Ui.Answer(Ui.Fill("txtName", " NOUNS "), Ui.Ok, Ui.Cancel);
            Assert.Contains("生词本名称已存在！", Ui.Run(frm.AddNotebook));
            Assert.Single(new NoteBookUnitList().UnitList.FindAll(b => b.DisplayName.ToLower().Trim() == "nouns"));
        }

        [Fact]
        public void RenameNotebookRenamesAllButTheSystemNotebook()
        {
            Ui.Start();
            string guid = NewBook("Adverbs").GUID;
            VocaFrm frm = Ui.Restart();

            Ui.Do(() => frm.GetNotebookSingleSelected(FCNoteBookUnit.Default.GUID));
            // Renaming the system notebook shows no message at all.
            Assert.Empty(Ui.Run(frm.RenameNotebook));

            Ui.Do(() => frm.GetNotebookSingleSelected(guid));
            // A name with braces must reach the database and the page unchanged.
            Ui.Answer(Ui.Fill("txtName", "Adverbs {2}"));
            Ui.Run(frm.RenameNotebook);
            Assert.Equal("Adverbs {2}", new NoteBookUnitList().GetNoteBook(guid).DisplayName);
            Assert.Contains("<span>Adverbs {2}</span>", Ui.Page());
        }

        [Fact]
        public void DeleteNotebooksAsksAndRefusesTheSystemNotebook()
        {
            Ui.Start();
            string guid = NewBook("Trash").GUID;
            VocaFrm frm = Ui.Restart();

            Ui.Do(delegate()
            {
                frm.GetNotebookSingleSelected(guid);
                // The multiple selection is a comma-bounded list of GUIDs that includes the system
                // notebook, so the delete is refused with a message.
                frm.GetNotebookSuccessiveSlt("," + guid + "," + FCNoteBookUnit.Default.GUID + ",");
            });
            Assert.Contains("系统生词本不可删除！", Ui.Run(frm.DeleteNotebooks));

            Ui.Do(() => frm.GetNotebookSingleSelected(guid));
            // No to the confirmation keeps the notebook.
            Ui.Answer(Ui.No);
            Ui.Run(frm.DeleteNotebooks);
            Assert.NotNull(Book("Trash"));

            Ui.Do(() => frm.GetNotebookSingleSelected(guid));
            Ui.Answer(Ui.Yes);
            Ui.Run(frm.DeleteNotebooks);
            Assert.Null(Book("Trash"));
            Assert.DoesNotContain(guid, Ui.Page());
            // The row stays, marked deleted, until a sync has carried the deletion.
            Assert.True(System.Convert.ToBoolean(Data.Scalar("select DeletedFlag from NotebookUnit where GUID = @p0", guid)));
        }

        [Fact]
        public void SetDefaultNotebookMarksItAndOpensItDirectly()
        {
            Ui.Start();
            string guid = NewBook("Favourites").GUID;
            VocaFrm frm = Ui.Restart();

            Ui.Do(() => frm.GetNotebookSingleSelected(guid));
            Ui.Run(frm.SetDefaultNotebook);
            Assert.Equal(guid, SettingHelper.DefaultNotebook);
            // The default notebook's row shows the folder_B_1 icon right after its checkbox.
            Assert.Matches("id=\"" + guid + "\"[^>]*>\\s*<input[^>]*>\\s*<img src='img/folder_B_1.png'", Ui.Page());

            // A restart into the default notebook opens it directly instead of the list.
            Ui.Restart(toDefaultNotebook: true);
            Assert.Contains("当前词表：Favourites", Ui.Page());
        }

        [Fact]
        public void NotebooksArePagedTenAtATime()
        {
            Ui.Start();
            // Ten new notebooks plus the system notebook make eleven, which at ten per page gives
            // two pages.
            for (int i = 1; i <= 10; i++)
                NewBook("Pad " + i);
            VocaFrm frm = Ui.Restart();
            string pages = "/2";
            Assert.Contains("页码：1" + pages, Ui.Page());

            Ui.Run(frm.NoteBookNextPageClick);
            Assert.Contains("页码：2" + pages, Ui.Page());
            // The eleventh notebook, at index 10, shows on page two.
            Assert.Contains(new NoteBookUnitList().UnitList[10].GUID, Ui.Page());
            Ui.Run(frm.NoteBookPreviousPageClick);
            Assert.Contains("页码：1" + pages, Ui.Page());
        }

        [Fact]
        public void OpeningANotebookShowsItsWordList()
        {
            Ui.Start();
            string guid = NewBook("Opened").GUID;
            VocaFrm frm = Ui.Restart();

            Ui.Do(() => frm.GetNotebookSelected(guid, false));
            Ui.Run(frm.GotoSelectedBookunit);
            // Opening a notebook loads a new page, so the test waits until the page names it.
            Ui.WaitFor(() => Ui.Page().Contains("当前词表：Opened"));
            Assert.Contains("共有0个单词", Ui.Page());
        }

        [Fact]
        public void TheNotebookMenuDisablesWhatTheSystemNotebookForbids()
        {
            VocaFrm frm = Ui.Start();
            Ui.Do(() => frm.GetNotebookSingleSelected(FCNoteBookUnit.Default.GUID));
            bool[] enabled = Ui.Do(delegate()
            {
                // With the system notebook selected, items 1 and 2 must be disabled while the menu
                // shows. They are read in the same UI call, before the menu is closed.
                frm.ShowNotebookContextMenu(10, 10);
                ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(frm, "NotebookContextMenuStrip");
                bool[] e = { menu.Items[1].Enabled, menu.Items[2].Enabled, menu.Visible };
                menu.Close();
                return e;
            });
            Assert.Equal(new[] { false, false, true }, enabled);
        }
    }
}
